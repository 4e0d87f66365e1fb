/*
 * TextBox column subclass that adds nothing to the base column.
 */
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    public class ObmenoDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
    }
}
