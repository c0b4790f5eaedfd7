using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for UC_WhiteboardThumbnail.xaml
    /// </summary>
    public partial class UC_WhiteboardThumbnail : UserControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
         DependencyProperty.Register("IsSelected", typeof(bool),
         typeof(UC_WhiteboardThumbnail), new UIPropertyMetadata(null));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set
            {
                SetValue(IsSelectedProperty, value);
                if (wbImage != null)
                {
                    if (value == true)
                    {
                        wbImage.rectRegion.Fill = selectedColor;
                    }
                    else
                    {
                        wbImage.rectRegion.Fill = unSelectedColor;
                    }
                }
            }
        }

        SolidColorBrush selectedColor = new SolidColorBrush(Color.FromArgb(255, 90, 90, 90));
        SolidColorBrush unSelectedColor = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        public UC_WhiteboardThumbnail()
        {
            this.InitializeComponent();
        }

        public void setThumbImage(ImageSource imgSrc)
        {
            wbImage.thumbImage.Source = imgSrc;
        }
        public void setLabel(string labelText)
        {
            wbLabel.Content = labelText;
        }
    }
}
