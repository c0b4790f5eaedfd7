using System.Windows;
using System.Windows.Controls;

namespace com.dormetro.annotator
{
    /// <summary>
    /// The user's own colour of the colour plate (a swatch with a "+"); a click opens the colour picker.
    /// </summary>
    public class CustomColorButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(CustomColorButton), new FrameworkPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public CustomColorButton()
        {
            Template = ColorButton.SwatchTemplate(typeof(CustomColorButton), "M0,5 L10,5 M5,0 L5,10");
        }
    }
}
