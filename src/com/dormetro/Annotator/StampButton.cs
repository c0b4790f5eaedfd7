using System.Windows.Controls;

namespace com.dormetro.annotator
{
    /// <summary>
    /// A button of the floating colour plate (undo, redo).
    /// </summary>
    public class StampButton : Button
    {
    }
}
