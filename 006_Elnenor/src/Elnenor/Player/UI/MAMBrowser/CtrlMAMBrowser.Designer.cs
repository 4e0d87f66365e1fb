using System.ComponentModel;
using System.Windows.Forms;
using Elnenor.Player.UI.MediaBrowser;

namespace Elnenor.Player.UI.MAMBrowser
{
    public partial class CtrlMAMBrowser
    {
        /// <summary>
        /// The toolbar and the search box above the tabs; the MAM tab holds the project explorer
        /// on the left and the list of objects (the grid of the search results) beside it.
        /// </summary>
        private void BuildLayout()
        {
            this.components = new Container();
            this.DropDownButton_Duration = new ToolStrip();
            this.ToolStrip_ProjectExplorer = new ToolStripButton();
            this.ToolStrip_MAMSearch = new ToolStripButton();
            this.ToolStrip_MegaDeck = new ToolStripButton();
            this.DropDownButton_search = new ToolStripSplitButton();
            this.m_txtSearch = new ToolStripTextBox();
            this.DropDownButton_Preference = new ToolStripSplitButton();
            this.ContextMenuStrip2 = new ContextMenuStrip(this.components);
            this.ToolStrip_ProjectExplore = new ToolStripMenuItem();
            this.MAMSearchToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.ViewSettingsToolStripMenuItem = new ToolStripMenuItem();
            this.ContextMenuStrip_MAM = new ContextMenuStrip(this.components);
            this.PreviewToolStripMenuItem = new ToolStripMenuItem();
            this.DoubleClickToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.AdvancedPreviewToolStripMenuItem = new ToolStripMenuItem();
            this.pnlMAMSearch = new Panel();
            this.txtMAMSearch = new TextBox();
            this.m_TabControl = new Crownwood.DotNetMagic.Controls.TabControl();
            this._MAMTab = new Crownwood.DotNetMagic.Controls.TabPage();
            this._megadeck = new Crownwood.DotNetMagic.Controls.TabPage();
            this.m_ProjectExplorer = new CtrlProjectExplorer();
            this.Splitter_MAMSeach = new Splitter();
            this._SearchResults = new CtrlSearchResults();
            this.m_DataGridView = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.SuspendLayout();
            // 
            // DropDownButton_Duration: the toolbar
            // 
            this.ToolStrip_ProjectExplorer.Text = "Project Explorer";
            this.ToolStrip_MAMSearch.Text = "MAM Search";
            this.ToolStrip_MegaDeck.Text = "MegaDeck";
            this.DropDownButton_search.Text = "Search";
            this.DropDownButton_Preference.Text = "Preferences";
            this.DropDownButton_Preference.DropDown = this.ContextMenuStrip2;
            this.DropDownButton_Duration.Items.AddRange(new ToolStripItem[] { this.ToolStrip_ProjectExplorer, this.ToolStrip_MAMSearch, this.ToolStrip_MegaDeck, this.DropDownButton_search, this.m_txtSearch, this.DropDownButton_Preference });
            this.DropDownButton_Duration.Name = "DropDownButton_Duration";
            // 
            // ContextMenuStrip2
            // 
            this.ToolStrip_ProjectExplore.Text = "Project Explorer";
            this.MAMSearchToolStripMenuItem.Text = "MAM Search";
            this.ViewSettingsToolStripMenuItem.Text = "View Settings";
            this.ContextMenuStrip2.Items.AddRange(new ToolStripItem[] { this.ToolStrip_ProjectExplore, this.MAMSearchToolStripMenuItem, this.toolStripSeparator2, this.ViewSettingsToolStripMenuItem });
            // 
            // ContextMenuStrip_MAM: the list's commands
            // 
            this.PreviewToolStripMenuItem.Text = "Preview";
            this.DoubleClickToolStripMenuItem.Text = "Double Click";
            this.AdvancedPreviewToolStripMenuItem.Text = "Advanced Preview";
            this.ContextMenuStrip_MAM.Items.AddRange(new ToolStripItem[] { this.PreviewToolStripMenuItem, this.DoubleClickToolStripMenuItem, this.toolStripSeparator3, this.AdvancedPreviewToolStripMenuItem });
            // 
            // pnlMAMSearch: Enter in the box searches the project
            // 
            this.txtMAMSearch.Dock = DockStyle.Fill;
            this.txtMAMSearch.Name = "txtMAMSearch";
            this.txtMAMSearch.KeyPress += new KeyPressEventHandler(this.txtMAMSearch_KeyPress);
            this.pnlMAMSearch.Controls.Add(this.txtMAMSearch);
            this.pnlMAMSearch.Dock = DockStyle.Top;
            this.pnlMAMSearch.Height = 24;
            this.pnlMAMSearch.Name = "pnlMAMSearch";
            // 
            // m_DataGridView: the objects listed, by name
            // 
            this.Column1.DataPropertyName = "ObjectName";
            this.Column1.HeaderText = "Name";
            this.Column1.Name = "Column1";
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.m_DataGridView.AutoGenerateColumns = false;
            this.m_DataGridView.Columns.Add(this.Column1);
            this.m_DataGridView.AllowUserToAddRows = false;
            this.m_DataGridView.ReadOnly = true;
            this.m_DataGridView.MultiSelect = false;
            this.m_DataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.m_DataGridView.ContextMenuStrip = this.ContextMenuStrip_MAM;
            this.m_DataGridView.Dock = DockStyle.Fill;
            this.m_DataGridView.Name = "m_DataGridView";
            this.m_DataGridView.DataSource = this._resultsProvider;
            // 
            // _SearchResults
            // 
            this._SearchResults.Results = this._resultsProvider;
            this._SearchResults.Grid = this.m_DataGridView;
            this._SearchResults.Controls.Add(this.m_DataGridView);
            this._SearchResults.Dock = DockStyle.Fill;
            // 
            // _MAMTab: the project explorer beside the list
            // 
            this.m_ProjectExplorer.Dock = DockStyle.Left;
            this.m_ProjectExplorer.Width = 200;
            this.Splitter_MAMSeach.Dock = DockStyle.Left;
            this._MAMTab.Title = "MAM";
            this._MAMTab.Controls.Add(this._SearchResults);
            this._MAMTab.Controls.Add(this.Splitter_MAMSeach);
            this._MAMTab.Controls.Add(this.m_ProjectExplorer);
            this._megadeck.Title = "MegaDeck";
            // 
            // m_TabControl
            // 
            this.m_TabControl.Dock = DockStyle.Fill;
            this.m_TabControl.Controls.Add(this._MAMTab);
            this.m_TabControl.Controls.Add(this._megadeck);
            // 
            // CtrlMAMBrowser
            // 
            this.Controls.Add(this.m_TabControl);
            this.Controls.Add(this.pnlMAMSearch);
            this.Controls.Add(this.DropDownButton_Duration);
            this.Name = "CtrlMAMBrowser";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
