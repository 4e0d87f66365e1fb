/*
 * ComboBox subclass whose ForeColor override just passes through to the base property.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Elnenor.Forms.Controls
{
    public class ObmenoComboBox : ComboBox
    {

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }
    }
}
