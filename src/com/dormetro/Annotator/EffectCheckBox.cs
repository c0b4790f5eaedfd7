using System.Windows.Controls;

namespace com.dormetro.annotator
{
    /// <summary>
    /// A pen effect of the colour plate (fountain pen, disappearing ink) that is switched on and off.
    /// </summary>
    public class EffectCheckBox : CheckBox
    {
    }
}
