using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.dormetro.annotator
{
    /// <summary>
    /// One thumbnail of the photo viewer and of the whiteboard thumbnail list;
    /// the frame (rectRegion) around the picture shows whether it is selected.
    /// </summary>
    public partial class UC_ImageThumbnail : UserControl
    {
        SolidColorBrush selectedColor = new SolidColorBrush(Color.FromArgb(255, 90, 90, 90));
        SolidColorBrush unSelectedColor = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        private bool m_isSelected = false;

        public UC_ImageThumbnail()
        {
            InitializeComponent();
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                m_isSelected = value;
                rectRegion.Fill = value ? selectedColor : unSelectedColor;
            }
        }

        public void setThumbImage(BitmapSource bmpSrc)
        {
            thumbImage.Source = bmpSrc;
        }
    }
}
