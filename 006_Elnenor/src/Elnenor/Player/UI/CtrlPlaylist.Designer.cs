using Elnenor.Player.UI.Controls;
using System.ComponentModel;
using System.Drawing;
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

        /// <summary>
        /// The title above the grid of clips (read-only rows, one selected at a time or more) and
        /// the edit buttons below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.headerPanel = new Panel3D();
            this.titleLabel = new Label();
            this.dataGridView = new DataGridView();
            this.indexColumn = new DataGridViewTextBoxColumn { HeaderText = "#", Name = "indexColumn", Width = 36 };
            this.thumbnailColumn = new DataGridViewImageColumn { HeaderText = "", Name = "thumbnailColumn", Width = 40, ImageLayout = DataGridViewImageCellLayout.Zoom };
            this.nameColumn = new DataGridViewTextBoxColumn { HeaderText = "Name", Name = "nameColumn", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            this.inColumn = new DataGridViewTextBoxColumn { HeaderText = "In", Name = "inColumn", Width = 72 };
            this.outColumn = new DataGridViewTextBoxColumn { HeaderText = "Out", Name = "outColumn", Width = 72 };
            this.durationColumn = new DataGridViewTextBoxColumn { HeaderText = "Duration", Name = "durationColumn", Width = 72 };
            this.statusColumn = new DataGridViewImageColumn { HeaderText = "", Name = "statusColumn", Width = 28 };
            this.remarksColumn = new DataGridViewTextBoxColumn { HeaderText = "Remarks", Name = "remarksColumn", Width = 80 };
            this.buttonPanel = new Panel();
            this.addButton = new Button { Text = "Add", AutoSize = true };
            this.deleteButton = new Button { Text = "Delete", AutoSize = true };
            this.moveUpButton = new Button { Text = "Up", AutoSize = true };
            this.moveDownButton = new Button { Text = "Down", AutoSize = true };
            this.infoButton = new Button { Text = "Preview", AutoSize = true };
            this.resetButton = new Button { Text = "Clear", AutoSize = true, Name = "resetButton" };
            this.optionCheckBox = new CheckBox { Text = "Thumbnails", AutoSize = true };
            ((ISupportInitialize)this.dataGridView).BeginInit();
            this.SuspendLayout();

            this.titleLabel.Dock = DockStyle.Fill;
            this.titleLabel.Text = "Playlist";
            this.titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.headerPanel.Dock = DockStyle.Top;
            this.headerPanel.Height = 24;
            this.headerPanel.Controls.Add(this.titleLabel);

            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.indexColumn, this.thumbnailColumn, this.nameColumn, this.inColumn, this.outColumn, this.durationColumn, this.statusColumn, this.remarksColumn });
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = false;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.VirtualMode = true;
            foreach (DataGridViewColumn column in this.dataGridView.Columns)
                column.ReadOnly = column != this.nameColumn;
            // A clip without a thumbnail or status mark shows an empty cell.
            this.thumbnailColumn.DefaultCellStyle.NullValue = null;
            this.statusColumn.DefaultCellStyle.NullValue = null;
            this.dataGridView.CellValueNeeded += new DataGridViewCellValueEventHandler(this.OnCellValueNeeded);
            this.dataGridView.CellValuePushed += new DataGridViewCellValueEventHandler(this.OnCellValuePushed);
            this.dataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.OnCellEndEdit);
            this.dataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(this.OnCellMouseDown);
            this.dataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.OnCellDoubleClick);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.OnSelectionChanged);

            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.Height = 32;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill };
            buttons.Controls.AddRange(new Control[] { this.addButton, this.deleteButton, this.moveUpButton, this.moveDownButton, this.infoButton, this.resetButton, this.optionCheckBox });
            this.buttonPanel.Controls.Add(buttons);
            this.addButton.Click += (sender, e) => _viewModel.AddNewItem();
            this.deleteButton.Click += (sender, e) => _viewModel.RemoveSelectedItems();
            this.moveUpButton.Click += (sender, e) => _viewModel.MoveItemUp();
            this.moveDownButton.Click += (sender, e) => _viewModel.MoveItemDown();
            this.infoButton.Click += (sender, e) => EditSelectedItem();
            this.resetButton.Click += (sender, e) => _viewModel.ClearPlaylist(true);
            this.optionCheckBox.CheckedChanged += (sender, e) => ShowThumbnails = optionCheckBox.Checked;

            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.buttonPanel);
            this.Name = "CtrlPlaylist";
            this.Size = new Size(520, 360);
            ((ISupportInitialize)this.dataGridView).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The rows' menu: preview (edit), rename, delete and move.
        /// </summary>
        private void InitializeContextMenus()
        {
            _cmRow = new ContextMenuStrip(components);
            _editProperties = new ToolStripMenuItem("Preview", null, (sender, e) => EditSelectedItem());
            _renameItem = new ToolStripMenuItem("Rename", null, (sender, e) => RenameSelectedItem());
            _deleteProperties = new ToolStripMenuItem("Delete", null, (sender, e) => _viewModel.RemoveSelectedItems());
            _moveUpProperties = new ToolStripMenuItem("Move up", null, (sender, e) => _viewModel.MoveItemUp());
            _moveDownProperties = new ToolStripMenuItem("Move down", null, (sender, e) => _viewModel.MoveItemDown());
            _cmRow.Items.AddRange(new ToolStripItem[] { _editProperties, _renameItem, _deleteProperties, _moveUpProperties, _moveDownProperties });
            dataGridView.ContextMenuStrip = _cmRow;
        }
    }
}
