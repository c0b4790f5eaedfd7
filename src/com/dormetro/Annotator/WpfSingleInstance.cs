/*
 * Enforces a single running instance through a named event. The first process to call Make creates
 * the event and registers a thread-pool wait that activates the app's main window each time the
 * event is set. A later process broadcasts a registered window message, sets the event and exits
 * with code 0. GetProcessHandle separately finds a process by part of its name.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Diagnostics;

namespace com.dormetro.annotator
{
    internal class WpfSingleInstance
    {
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32", EntryPoint = "SendMessageA")]
        private static extern int SendMessage(IntPtr Hwnd, int wMsg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow([MarshalAs(UnmanagedType.LPTStr)] string lpClassName, [MarshalAs(UnmanagedType.LPTStr)] string lpWindowName);

        internal static void Make(string name, Application app)
        {
            EventWaitHandle eventWaitHandle = null;
            // For example "PC1-Annotator". It is built from the machine name, so the same name
            // collides only with launches that share that machine name.
            var eventName = Environment.MachineName + "-" + name;
            var isFirstInstance = false;

            try
            {
                // OpenExisting throws when no such event exists. Any failure here, not only a
                // missing event, marks this process as the first.
                eventWaitHandle = EventWaitHandle.OpenExisting(eventName);
            }
            catch
            {
                isFirstInstance = true;
            }

            if (isFirstInstance)
            {
                // AutoReset releases one wait per Set. With executeOnlyOnce false and no timeout,
                // the callback runs for every later launch, with timedOut always false.
                eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
                ThreadPool.RegisterWaitForSingleObject(eventWaitHandle, waitOrTimerCallback, app, Timeout.Infinite, false);
                eventWaitHandle.Close();
            }
            else
            {
                int WM_SHOWME = RegisterWindowMessage("WM_IS02_SHOW_CONTROL_PANEL");
                // 0xFFFF is HWND_BROADCAST, so every top-level window receives the message, and
                // the call waits until they have handled it.
                SendMessage((IntPtr)0xFFFF, WM_SHOWME, 0, 0);
                eventWaitHandle.Set();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Returns the handle of the first process whose name contains the text, with a
        /// case-sensitive substring match, or IntPtr.Zero if there is none.
        /// </summary>
        public static IntPtr GetProcessHandle(String name)
        {
            foreach (Process p in Process.GetProcesses())
            {
                if (p.ProcessName.Contains(name))
                {
                    return p.Handle;
                }
            }
            return IntPtr.Zero;
        }

        private delegate void activate();

        /// <summary>
        /// Runs on a thread-pool thread, so the activation is posted to the application's
        /// dispatcher.
        /// </summary>
        private static void waitOrTimerCallback(object state, bool timedOut)
        {
            ((Application)state).Dispatcher.BeginInvoke(new activate(() =>
            {
                System.Windows.Application.Current.MainWindow.Activate();
            }));
        }
    }
}
