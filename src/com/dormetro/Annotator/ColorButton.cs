/*
 * Makes a colour-plate button that draws itself as a circle filled with its own Background and
 * shows a white ring while IsSelected is true. The template builder SwatchTemplate is shared: the
 * custom-colour button calls it with a cross-shaped mark geometry, so both kinds of swatch look
 * alike.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace com.dormetro.annotator
{
    /// <summary>
    /// A colour of the colour plate: a round swatch of its Background, ringed while it is the selected colour.
    /// </summary>
    public class ColorButton : Button
    {
        /// <summary>
        /// Registered with a false default, so a new swatch shows no ring until IsSelected is set.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(ColorButton), new FrameworkPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public ColorButton()
        {
            Template = SwatchTemplate(typeof(ColorButton), null);
        }

        // Grid > [swatch filled with Background, ring shown while IsSelected, optional mark]
        internal static ControlTemplate SwatchTemplate(System.Type owner, string markGeometry)
        {
            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            // A transparent background, rather than none, makes the whole cell hit-testable, so
            // clicks between the swatch edge and the cell border still reach the button.
            grid.SetValue(Panel.BackgroundProperty, Brushes.Transparent);

            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Ellipse));
            swatch.SetValue(FrameworkElement.MarginProperty, new Thickness(4));
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            // Fill follows the button's Background through a TemplatedParent binding, so changing
            // Background recolours the swatch.
            swatch.SetBinding(Shape.FillProperty, new Binding("Background") { RelativeSource = RelativeSource.TemplatedParent });
            grid.AppendChild(swatch);

            FrameworkElementFactory ring = new FrameworkElementFactory(typeof(Ellipse));
            ring.SetValue(Shape.StrokeProperty, Brushes.White);
            ring.SetValue(Shape.StrokeThicknessProperty, 2.0);
            // The ring has no margin, so it sits 4 units outside the swatch;
            // BooleanToVisibilityConverter turns false into Collapsed.
            ring.SetBinding(UIElement.VisibilityProperty, new Binding("IsSelected") { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            grid.AppendChild(ring);

            if (markGeometry != null)
            {
                FrameworkElementFactory mark = new FrameworkElementFactory(typeof(Path));
                mark.SetValue(Path.DataProperty, Geometry.Parse(markGeometry));
                mark.SetValue(Shape.StrokeProperty, Brushes.Gray);
                mark.SetValue(Shape.StrokeThicknessProperty, 2.0);
                mark.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                mark.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                grid.AppendChild(mark);
            }
            return new ControlTemplate(owner) { VisualTree = grid };
        }
    }
}
