/*
 * Draws a menu image button whose template places the bound Image and two small light-gray
 * triangles in one Grid cell, so the triangles sit over the image's bottom corners. Each triangle
 * shows only while its bool property is true, turned into Visible or Collapsed by a
 * BooleanToVisibilityConverter. Both properties default to false, so a plain MenuButton shows just
 * its image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace com.dormetro.wpf_lib
{
    // An image button of the main and sub menus; a small triangle at its left-bottom (HasTriangleIcon)
    // or right-bottom (HasTriangleIcon_RB) corner tells that it opens a sub menu.
    public class MenuButton : GraphicButton
    {
        public static readonly DependencyProperty HasTriangleIconProperty = DependencyProperty.Register(
            "HasTriangleIcon", typeof(bool), typeof(MenuButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasTriangleIcon_RBProperty = DependencyProperty.Register(
            "HasTriangleIcon_RB", typeof(bool), typeof(MenuButton), new FrameworkPropertyMetadata(false));

        public bool HasTriangleIcon
        {
            get { return (bool)GetValue(HasTriangleIconProperty); }
            set { SetValue(HasTriangleIconProperty, value); }
        }

        public bool HasTriangleIcon_RB
        {
            get { return (bool)GetValue(HasTriangleIcon_RBProperty); }
            set { SetValue(HasTriangleIcon_RBProperty, value); }
        }

        // Border (Background) > Grid > [Image, left-bottom triangle, right-bottom triangle]
        protected override ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            // A Transparent background, rather than none, makes the whole grid area take mouse
            // hits and not just the image's drawn pixels.
            grid.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            grid.AppendChild(Bind(new FrameworkElementFactory(typeof(System.Windows.Controls.Image)), System.Windows.Controls.Image.SourceProperty, "Image"));
            // The 6×6 path has its right angle at (0,6), the bottom-left corner. The next one
            // mirrors it to (6,6), the bottom-right corner.
            grid.AppendChild(Triangle("M0,0 L0,6 L6,6Z", HorizontalAlignment.Left, "HasTriangleIcon"));
            grid.AppendChild(Triangle("M6,0 L6,6 L0,6Z", HorizontalAlignment.Right, "HasTriangleIcon_RB"));
            return new ControlTemplate(typeof(MenuButton)) { VisualTree = Frame(grid) };
        }

        private static FrameworkElementFactory Triangle(string data, HorizontalAlignment side, string shownBy)
        {
            FrameworkElementFactory path = new FrameworkElementFactory(typeof(Path));
            path.SetValue(Path.DataProperty, Geometry.Parse(data));
            path.SetValue(Shape.FillProperty, Brushes.LightGray);
            path.SetValue(FrameworkElement.HorizontalAlignmentProperty, side);
            path.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Bottom);
            // Visibility follows the named bool property: true gives Visible and false gives
            // Collapsed.
            return Bind(path, UIElement.VisibilityProperty, shownBy, new BooleanToVisibilityConverter());
        }
    }
}
