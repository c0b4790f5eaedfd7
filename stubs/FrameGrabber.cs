/*
 * Stands in for the native desktop frame grabber (createpartialframegrabber, SetCallBack,
 * stopFrameGrabber) that the recorder calls through "using static VideoGenerator". A thread
 * copies the screen rectangle about 30 times a second and hands the callback the top-down 32bpp
 * pixels and their size, as the native grabber does.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace MF_VideoRecording
{
    public partial class VideoGenerator
    {
        public delegate void NewScreenFrameCallback(IntPtr memPtr, int size);

        private static Rectangle grabberRect;
        private static NewScreenFrameCallback grabberCallback;
        private static Thread grabberThread;
        private static volatile bool grabberRunning;

        public static void createpartialframegrabber(int left, int top, int width, int height)
        {
            stopFrameGrabber();
            grabberRect = new Rectangle(left, top, width, height);
            grabberRunning = true;
            grabberThread = new Thread(grabFrames);
            grabberThread.IsBackground = true;
            grabberThread.Start();
        }

        public static void SetCallBack(NewScreenFrameCallback cb)
        {
            grabberCallback = cb;
        }

        public static void stopFrameGrabber()
        {
            grabberRunning = false;
            if (grabberThread != null && grabberThread != Thread.CurrentThread)
            {
                grabberThread.Join();
            }
            grabberThread = null;
        }

        private static void grabFrames()
        {
            Rectangle rect = grabberRect;
            using (Bitmap frame = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppRgb))
            {
                while (grabberRunning)
                {
                    int start = Environment.TickCount;
                    bool grabbed = true;
                    try
                    {
                        using (Graphics g = Graphics.FromImage(frame))
                        {
                            g.CopyFromScreen(rect.Left, rect.Top, 0, 0, rect.Size, CopyPixelOperation.SourceCopy);
                        }
                    }
                    catch (Exception)
                    {
                        // e.g. while the secure desktop is shown: no frame this time
                        grabbed = false;
                    }
                    NewScreenFrameCallback cb = grabberCallback;
                    if (grabbed && cb != null)
                    {
                        BitmapData data = frame.LockBits(new Rectangle(Point.Empty, rect.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
                        cb(data.Scan0, data.Stride * data.Height);
                        frame.UnlockBits(data);
                    }
                    Thread.Sleep(Math.Max(0, 1000 / 30 - (Environment.TickCount - start)));
                }
            }
        }
    }
}
