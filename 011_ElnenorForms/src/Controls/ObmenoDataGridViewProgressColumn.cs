/*
 * Image column whose cell template is DataGridViewProgressCell, so its cells draw percentage bars
 * instead of images.
 */
using System.Windows.Forms;
using Elnenor.Forms.Controls;

namespace Elnenor.Forms.Controls
{
    public class ObmenoDataGridViewProgressColumn : DataGridViewImageColumn
    {
        public ObmenoDataGridViewProgressColumn()
        {
            CellTemplate = new DataGridViewProgressCell();
        }        
    }
}
