using System.ComponentModel;
using System.Drawing;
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

        private void InitializeComponent()
        {
            this.components = new Container();
            this.projectPropertiesGrid = new DataGridView();
            this.nameColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            this.bottomPanel = new Panel();
            this.playbackModeLabel = new Label();
            this.playbackModeComboBox = new ComboBox();
            ((ISupportInitialize)this.projectPropertiesGrid).BeginInit();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // projectPropertiesGrid
            // 
            this.projectPropertiesGrid.AllowUserToAddRows = false;
            this.projectPropertiesGrid.AllowUserToDeleteRows = false;
            this.projectPropertiesGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.projectPropertiesGrid.Columns.AddRange(new DataGridViewColumn[] { this.nameColumn, this.valueColumn });
            this.projectPropertiesGrid.Dock = DockStyle.Fill;
            this.projectPropertiesGrid.Name = "projectPropertiesGrid";
            this.projectPropertiesGrid.RowHeadersVisible = false;
            this.nameColumn.HeaderText = "Name";
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.Name = "valueColumn";
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.playbackModeComboBox);
            this.bottomPanel.Controls.Add(this.playbackModeLabel);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 32;
            this.bottomPanel.Name = "bottomPanel";
            this.playbackModeLabel.Location = new Point(4, 8);
            this.playbackModeLabel.Name = "playbackModeLabel";
            this.playbackModeLabel.Size = new Size(100, 20);
            this.playbackModeLabel.Text = "Playback mode:";
            this.playbackModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.playbackModeComboBox.Location = new Point(110, 5);
            this.playbackModeComboBox.Name = "playbackModeComboBox";
            this.playbackModeComboBox.Size = new Size(160, 21);
            // 
            // CtrlPlaylistProperties
            // 
            this.Controls.Add(this.projectPropertiesGrid);
            this.Controls.Add(this.bottomPanel);
            this.Name = "CtrlPlaylistProperties";
            this.Size = new Size(300, 200);
            ((ISupportInitialize)this.projectPropertiesGrid).EndInit();
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
