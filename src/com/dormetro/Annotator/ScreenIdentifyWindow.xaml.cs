/*
 * Shows a window whose only label displays whatever text the caller passes to SetIdentifyContent,
 * any time after construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for ScreenIdentifyWindow.xaml
    /// </summary>
    public partial class ScreenIdentifyWindow : Window
    {

        public ScreenIdentifyWindow()
        {
            InitializeComponent();
        }

        public void SetIdentifyContent(string str)
        {
            identifyStr.Content = str;
        }

    }
}
