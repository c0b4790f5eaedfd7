/*
 * Shows the outcome of an update check as a message with one of two button sets: a lone OK, or
 * Cancel plus Download. Download closes the dialog and then opens the link given to displayMode,
 * or the vendor's download page when none was given.
 * Callers set the text with setTextBlock and choose the buttons with displayMode.
 */
using System.Windows;

namespace com.dormetro.windows
{
    /// <summary>
    /// Result_CheckUpdateAlertWindow.xaml 的互動邏輯
    /// </summary>
    public partial class Result_CheckUpdateAlertWindow : CustomWindow
    {

        public delegate void delegateClick();
        public delegateClick cancelClick;
        public delegateClick okClick;
        string downloadUrl = "https://www.vendor.example/software/download/visualizer#download";

        public Result_CheckUpdateAlertWindow()
        {
           

            InitializeComponent();
            // Download stays hidden until displayMode(2) shows it. Cancel and OK keep the
            // visibility set in the markup, so a mode other than 1 or 2 shows both of them.
            gotoWebBtn.Visibility = Visibility.Hidden;
        }
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void gotoWebBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            System.Diagnostics.Process.Start(downloadUrl);
        }
        public void displayMode(int mode,string appDownloadUrl="")
        {
           if(mode==1)
         {
                cancelBtn.Visibility = Visibility.Hidden;
                okBtn.Visibility = Visibility.Visible;
                gotoWebBtn.Visibility = Visibility.Hidden;
           }
           if (mode == 2)
           {
                if (!string.IsNullOrEmpty(appDownloadUrl))
                {
                    downloadUrl = appDownloadUrl;
                }
               cancelBtn.Visibility = Visibility.Visible;
                okBtn.Visibility = Visibility.Hidden;
               gotoWebBtn.Visibility = Visibility.Visible;
           }
            
        }
        public void setTextBlock(string str)
        {
            MessageTextBlock.Text = str;
        }
    }
}
