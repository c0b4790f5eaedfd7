/*
 * Provides a button that shows an image beside its content, using a template built in code rather
 * than in a style. The constructor installs the tree from CreateTemplate. There, Bind ties each
 * part to the button's own properties and Frame wraps the result in a Border. Subclasses can
 * override CreateTemplate and reuse both helpers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace com.dormetro.wpf_lib
{
    // A flat button that shows its Image (and its Content, if any) over its Background.
    public class GraphicButton : Button
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof(ImageSource), typeof(GraphicButton), new FrameworkPropertyMetadata(null));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public GraphicButton()
        {
            // CreateTemplate is virtual and is called here, so an override runs before the derived
            // constructor body and cannot rely on fields set there.
            Template = CreateTemplate();
            // With no Background the Border draws nothing, so the button stays flat unless a
            // caller sets a brush.
            Background = null;
        }

        protected static FrameworkElementFactory Bind(FrameworkElementFactory f, DependencyProperty target, string source, IValueConverter converter = null)
        {
            // TemplatedParent makes source a property path on the button that uses the template,
            // such as Image or Background.
            f.SetBinding(target, new Binding(source) { RelativeSource = RelativeSource.TemplatedParent, Converter = converter });
            return f;
        }

        // Border (Background) > StackPanel (transparent, so that all of the button takes clicks) > [Image, Content]
        protected virtual ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // A transparent brush is hit-tested, unlike null, so clicks between the image and the
            // content still reach the button.
            panel.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            panel.AppendChild(Bind(new FrameworkElementFactory(typeof(System.Windows.Controls.Image)), System.Windows.Controls.Image.SourceProperty, "Image"));
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(content);
            // GetType() makes the template target the actual runtime subclass rather than
            // GraphicButton itself.
            return new ControlTemplate(GetType()) { VisualTree = Frame(panel) };
        }

        protected static FrameworkElementFactory Frame(FrameworkElementFactory child)
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            Bind(border, Border.BackgroundProperty, "Background");
            Bind(border, Border.PaddingProperty, "Padding");
            border.AppendChild(child);
            return border;
        }
    }
}
