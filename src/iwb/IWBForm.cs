/*
 * Declares an empty Windows Forms window type with no behavior of its own.
 */
#region Using directives
using System.Drawing.Imaging;
using System.Windows.Forms;
#endregion

namespace iwb
{
    public class IWBForm : System.Windows.Forms.Form
    {
        public IWBForm()
        {

        }
    }   
}
