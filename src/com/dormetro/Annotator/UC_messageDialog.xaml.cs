/*
 * A dismissable message control hosted inside a Canvas: either button hides that Canvas and
 * removes the control from it, and only the OK button then raises okBtnClickEvent for subscribers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_MessageDialog.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MessageDialog : UserControl
    {
        public delegate void SampleEventHandler(object sender, SampleEventArgs e);

        public event SampleEventHandler okBtnClickEvent;

        public UC_MessageDialog()
        {
            InitializeComponent();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Canvas).Visibility = Visibility.Hidden;
            (this.Parent as Canvas).Children.Remove(this);
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Canvas).Visibility = Visibility.Hidden;
            (this.Parent as Canvas).Children.Remove(this);
            // Raised after removal, so subscribers see the dialog already detached; the args
            // always carry an empty string.
            if (okBtnClickEvent != null)
            {
                okBtnClickEvent(this, new SampleEventArgs(""));
            }
        }


    }

    /// <summary>
    /// Carries a single read-only string set once through the constructor.
    /// </summary>
    public class SampleEventArgs
    {
        public SampleEventArgs(string s)
        {
            Text = s;
        }

        public string Text { get; private set; }
    }
}
