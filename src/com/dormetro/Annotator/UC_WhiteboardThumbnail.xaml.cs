/*
 * A thumbnail tile for one whiteboard page. It shows an image and a label, paints a highlight
 * behind the image when IsSelected is set, and reports check-box changes through checkbox_action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_WhiteboardThumbnail.xaml
    /// </summary>
    public partial class UC_WhiteboardThumbnail : UserControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
         DependencyProperty.Register("IsSelected", typeof(bool),
         typeof(UC_WhiteboardThumbnail), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            // Only assignments through this property repaint the highlight. The registration has
            // no change callback, so a value set on IsSelectedProperty directly, as a binding
            // does, leaves the fill as it was.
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

        /// <summary>
        /// Opaque dark grey marks the selected tile. The unselected brush has alpha 0, so it is
        /// fully transparent.
        /// </summary>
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

        // the whiteboard this thumbnail shows
        public string wb_ID { get; set; }

        // called when the check box is ticked or cleared
        public System.Action checkbox_action { get; set; }

        public void set_ThumbnailChecked(bool isChecked)
        {
            thumbCheckBox.IsChecked = isChecked;
        }

        public bool ThumbnailChecked()
        {
            // IsChecked is a nullable bool, so a box in the indeterminate (null) state counts as
            // unchecked.
            return thumbCheckBox.IsChecked == true;
        }

        private void thumbCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // If no action is assigned, changes to the box do nothing.
            if (checkbox_action != null)
            {
                checkbox_action();
            }
        }
    }
}
