using Elnenor.Player.UI.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace Elnenor.Player.UI
{
    public partial class CtrlPlaylist
    {
        private IContainer components;
        private Panel buttonPanel;
        private DataGridView dataGridView;
        private Button addButton;
        private Button deleteButton;
        private Button moveUpButton;
        private Button moveDownButton;
        private Button infoButton;
        private DataGridViewTextBoxColumn indexColumn;
        private DataGridViewImageColumn thumbnailColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn inColumn;
        private DataGridViewTextBoxColumn outColumn;
        private DataGridViewTextBoxColumn durationColumn;
        private DataGridViewImageColumn statusColumn;
        private DataGridViewTextBoxColumn remarksColumn;
        private Panel3D headerPanel;
        private Label titleLabel;
        private Button resetButton;
        private CheckBox optionCheckBox;
    }
}
