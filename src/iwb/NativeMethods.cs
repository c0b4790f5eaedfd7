/*
 * Draws an image onto a layered window through the Win32 UpdateLayeredWindow call, using the
 * image's per-pixel alpha. NativeAPI.UpdateFormDisplay copies the image into a GDI bitmap, selects
 * it into a memory device context compatible with the screen and hands it to the window at its
 * current position. API holds the P/Invoke declarations and blend constants that this path relies
 * on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace iwb
{
    class NativeAPI
    {
        /// <summary>
        /// The form must carry the layered window style for the update to take effect, and the
        /// window takes the image's size. Errors are written to the console and not rethrown.
        /// </summary>
        public static void UpdateFormDisplay(Form formObj, Image backgroundImage)
        {
            IntPtr screenDc = API.GetDC(IntPtr.Zero);
            IntPtr memDc = API.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr hOldBitmap = IntPtr.Zero;
            Bitmap bitmap = null;

            try
            {
                bitmap = new Bitmap(backgroundImage);
                // GetHbitmap creates a separate GDI bitmap that this method owns and must delete;
                // ARGB 0 is passed as the background color.
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                // The previously selected bitmap is kept so it can be restored before cleanup.
                hOldBitmap = API.SelectObject(memDc, hBitmap);

                Size size = bitmap.Size;
                Point pointSource = new Point(0, 0);
                Point topPos = new Point(formObj.Left, formObj.Top);
                API.BLENDFUNCTION blend = new API.BLENDFUNCTION();
                blend.BlendOp = API.AC_SRC_OVER;
                blend.BlendFlags = 0;
                // 255 applies no extra fade, and AC_SRC_ALPHA makes the call blend with each
                // pixel's own alpha.
                blend.SourceConstantAlpha = 255;
                blend.AlphaFormat = API.AC_SRC_ALPHA;

                API.UpdateLayeredWindow(formObj.Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, API.ULW_ALPHA);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                // Disposing the managed copy does not free hBitmap, which is deleted separately
                // below.
                if (bitmap != null) bitmap.Dispose();
                API.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    // The old bitmap goes back into the memory context first, since a GDI object
                    // still selected into a context should not be deleted.
                    API.SelectObject(memDc, hOldBitmap);
                    API.DeleteObject(hBitmap);
                }
                API.DeleteDC(memDc);
            }


        }
    }


    /// <summary>
    /// SetLastError = true lets callers read the Win32 error code with Marshal.GetLastWin32Error
    /// after a failing call.
    /// </summary>
    class API
    {
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pprSrc, Int32 crKey, ref BLENDFUNCTION pblend, Int32 dwFlags);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        public const byte AC_SRC_OVER = 0;
        public const byte AC_SRC_ALPHA = 1;
        public const int ULW_ALPHA = 0x00000002;

        /// <summary>
        /// Sequential layout with Pack = 1 matches the native four-byte BLENDFUNCTION structure
        /// field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }
    }
}
