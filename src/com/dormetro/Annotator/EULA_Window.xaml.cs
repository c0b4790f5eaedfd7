/*
 * Shows the license text from EULA/agreement.html next to the entry executable and enables Accept
 * only after the text is scrolled to the bottom. It removes the system menu, and with it the close
 * button, from the title bar. Each button reports the choice through eula_result and then hides
 * the window.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shapes;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using com.dormetro.windows;

namespace com.dormetro.annotator
{
    /// Interaction logic for EULA_Window.xaml  
    public partial class EULA_Window : com.dormetro.windows.CustomWindow
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public delegate void deleEULA_result(bool accept);
        /// <summary>
        /// Set by App after Show. While it is null the buttons only hide the window.
        /// </summary>
        public deleEULA_result eula_result = null;

        public EULA_Window()
        {
            InitializeComponent();
            // Reads a key from the language dictionary, so App.GetLanguageDictionary must have run
            // first.
            this.Title = "DORMETRO Annotator - " + App.Current.Resources["lang_eula_agreement"].ToString();
            string myAssembly = Assembly.GetEntryAssembly().Location;            
            string htmlPath = System.IO.Path.GetDirectoryName(myAssembly) + "/EULA/agreement.html";

            string eula_content = File.ReadAllText(htmlPath);
            htmlPanel.Text = eula_content;
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged1;

            // The style change waits for Loaded because the native window handle is only needed
            // and available from then.
            this.Loaded += EULA_Window_Loaded;

        }

        void EULA_Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            IntPtr hwnd = wih.Handle;
            // Clears only WS_SYSMENU in the current style and keeps every other style bit.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void ScrollViewer_ScrollChanged1(object sender, ScrollChangedEventArgs e)
        {
            // When the text fits without scrolling, both values are 0, so the first ScrollChanged
            // enables the button. Nothing disables it again.
            if(scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
            {
                accpetEULA_Btn.IsEnabled = true;
            }
        }

        private void disagreeEULA_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (eula_result != null)
                eula_result(false);

            // Hidden, not closed. After a decline, App has already ended the process.
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void accpetEULA_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (eula_result != null)
                eula_result(true);

            this.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
