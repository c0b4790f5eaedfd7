using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.dormetro.annotator {
    /// <summary>
    /// slider
    /// </summary>
    public class EllipseSlider : Slider {
        // Using a DependencyProperty as the backing store for TrackHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TrackHeightProperty = DependencyProperty.Register("TrackHeight",
            typeof(int), typeof(EllipseSlider), new PropertyMetadata(0));

        // Using a DependencyProperty as the backing store for TrackColor.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TrackColorProperty = DependencyProperty.Register("TrackColor",
            typeof(SolidColorBrush), typeof(EllipseSlider), new PropertyMetadata(null));

        /// <summary>
        /// TrackHeight
        /// </summary>
        public int TrackHeight {
            get {
                return (int)GetValue(TrackHeightProperty);
            }
            set {
                SetValue(TrackHeightProperty, value);
            }
        }

        /// <summary>
        /// TrackColor
        /// </summary>
        public SolidColorBrush TrackColor {
            get {
                return (SolidColorBrush)GetValue(TrackColorProperty);
            }
            set {
                SetValue(TrackColorProperty, value);
            }
        }
    }
}
