/*
 * Hides, shows and measures the Windows taskbar. The constructor looks up the taskbar window once
 * by its Shell_TrayWnd class name, and Show and Hide pass that stored handle to ShowWindow.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace iwb
{
    public class TaskbarInfo
    {
        [DllImport("user32.dll")]
        private static extern int FindWindow(string className,
        string windowText);
        [DllImport("user32.dll")]
        private static extern int ShowWindow(int hwnd, int command);
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 1;

        private int taskbarHandle;
        public TaskbarInfo()
        {
            taskbarHandle = FindWindow("Shell_TrayWnd", "");
        }
        public void Show()
        {
            ShowWindow(taskbarHandle, SW_SHOW);
        }
        public void Hide()
        {
            ShowWindow(taskbarHandle, SW_HIDE);
        }
        /// <summary>
        /// Measures the taskbar as the gap between the primary screen's bounds and its working
        /// area, read fresh on each access. For example, bounds 1080 high with a working area 1040
        /// high gives 40. A taskbar docked at the side gives 0 here and shows its size in
        /// TaskbarWidth.
        /// </summary>
        public int TaskbarHeight
        {
            get
            {
                Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return (bounds.Height - System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
            }  
        }
        public int TaskbarWidth
        {
            get
            {
                Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return (bounds.Width - System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width); 
            }
        }
    }

}
