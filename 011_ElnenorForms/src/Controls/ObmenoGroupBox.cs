/*
 * GroupBox subclass that adds nothing to the base control.
 */
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    public class ObmenoGroupBox : GroupBox
    {
    }
}
