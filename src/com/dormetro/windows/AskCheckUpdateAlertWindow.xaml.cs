/*
 * Asks whether to check for a new version, reports the answer through the optional yesClick or
 * noClick, and then closes itself. The callback runs before Close, so the time stamp and any
 * follow-up action happen while the dialog is still open.
 */
using System.Windows;

namespace com.dormetro.windows
{
    /// <summary>
    /// AskCheckUpdateAlertWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AskCheckUpdateAlertWindow : CustomWindow
    {
        public delegate void delegateClick();
        public delegateClick yesClick;
        public delegateClick noClick;

        public AskCheckUpdateAlertWindow()
        {
           
            InitializeComponent();
           
        }

        private void yesCheckNewVersion_Click(object sender, RoutedEventArgs e)
        {
            if(yesClick!=null)
            {
                yesClick();
            }

            this.Close();
        }

     

        private void noCheckNewVersion_Click(object sender, RoutedEventArgs e)
        {
            if (noClick != null)
            {
                noClick();
            }
            this.Close();
        }



	}
}
