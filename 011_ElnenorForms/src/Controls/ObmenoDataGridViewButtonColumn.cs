/*
 * Button column whose buttons all show the column's Text rather than the cell values.
 */
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    public class ObmenoDataGridViewButtonColumn : DataGridViewButtonColumn
    {
        public ObmenoDataGridViewButtonColumn()
        {
            this.UseColumnTextForButtonValue = true;
        }
    }
}
