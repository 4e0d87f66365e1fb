/*
 * ComboBox column subclass that adds nothing to the base column.
 */
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    public class ObmenoDataGridViewComboBoxColumn : DataGridViewComboBoxColumn
    {
    }
}
