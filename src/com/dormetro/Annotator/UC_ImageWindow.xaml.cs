using System.Windows;
using System.Windows.Media;

namespace com.dormetro.annotator
{
    /// <summary>
    /// A window of its own showing a captured picture on the desktop.
    /// </summary>
    public partial class UC_ImageWindow : Window
    {
        public UC_ImageWindow()
        {
            InitializeComponent();
            MaxWidth = SystemParameters.WorkArea.Width;
            MaxHeight = SystemParameters.WorkArea.Height;
        }

        public void setImgContent(ImageSource imgSrc)
        {
            imgContent.Source = imgSrc;
        }
    }
}
