/*
 * Draws a filled circle in the InnerColor brush, outlined by a 1-pixel gray pen, centred in the
 * element and as large as its smaller side allows.
 */
using System.Windows;
using System.Windows.Media;

namespace com.dormetro.annotator
{
    /// <summary>
    /// The preview of the pen on the colour plate: a dot of the pen's colour (InnerColor).
    /// </summary>
    public class ThicknessIcon : FrameworkElement
    {
        /// <summary>
        /// AffectsRender makes WPF call OnRender again each time InnerColor changes, so the dot
        /// follows the pen colour; unset, it is black.
        /// </summary>
        public static readonly DependencyProperty InnerColorProperty = DependencyProperty.Register(
            "InnerColor", typeof(SolidColorBrush), typeof(ThicknessIcon),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public SolidColorBrush InnerColor
        {
            get { return (SolidColorBrush)GetValue(InnerColorProperty); }
            set { SetValue(InnerColorProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Half the smaller side keeps the circle inside the element: 20 wide by 30 high gives
            // radius 10.
            double r = System.Math.Min(ActualWidth, ActualHeight) / 2;
            dc.DrawEllipse(InnerColor, new Pen(Brushes.Gray, 1), new Point(ActualWidth / 2, ActualHeight / 2), r, r);
        }
    }
}
