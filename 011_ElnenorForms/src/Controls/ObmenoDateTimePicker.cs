/*
 * Subclasses the WinForms DateTimePicker with an empty constructor; it adds no behaviour or state
 * of its own.
 */
#region Using Directives

using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Elnenor.Forms.Utils;

#endregion

namespace Elnenor.Forms.Controls
{
    public class ObmenoDateTimePicker : DateTimePicker
    {
        public ObmenoDateTimePicker()
        {
            
        }
    }
}
