using System.ComponentModel;
using System.Windows.Forms;

namespace Elnenor.Player.UI
{
    public partial class CtrlPlaylistProperties
    {
        private IContainer components;
        private DataGridView projectPropertiesGrid;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private Panel bottomPanel;
        private Label playbackModeLabel;
        private ComboBox playbackModeComboBox;
    }
}
