/*
 * Serves as the base window for the update dialogs. Window_Loaded reads the window's extended
 * style, ORs in WS_EX_TOOLWINDOW and writes it back, which keeps the dialog off the taskbar. The
 * static SetWindowLong wrapper hides the 32/64-bit split in user32, where a 32-bit process must
 * call SetWindowLong and a 64-bit one SetWindowLongPtr.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using CheckUpdateAPI.Properties;

namespace com.dormetro.windows
{
    public class CustomWindow : Window
    {
        public enum GetWindowLongFields
        {
            GWL_EXSTYLE = (-20),
            
        }

        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        static extern int IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void SetLastError(int dwErrorCode);

        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            // Win32 SetWindowLong doesn't clear error on success
            SetLastError(0);

            // IntPtr.Size is 4 only in a 32-bit process, where user32 exports no SetWindowLongPtr
            // entry point. Either branch returns the previous value of the field.
            if (IntPtr.Size == 4)
            {
                
                // use SetWindowLong
                int tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                // use SetWindowLongPtr
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }

            return result;
        }

        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // Keeps the low 32 bits; unchecked stops an overflow exception when the high bits are
            // set.
            return unchecked((int)intPtr.ToInt64());
          
        }

        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists once Loaded fires. Reading the style before OR-ing in the
            // new flag keeps the other extended bits set.
            var hwnd = new WindowInteropHelper(this);
            var value = (int)GetWindowLong(hwnd.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);
            value |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            SetWindowLong(hwnd.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)value);
        }

  
	}
}
