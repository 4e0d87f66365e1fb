using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Elnenor.Forms;
using Elnenor.Library;
using Crownwood.DotNetMagic.Controls;
using System.Linq;
using Elnenor.Player.SearchMAM;
using Elnenor.Player.Services;
using Elnenor.Player.UI.MediaBrowser;
using ProjectManagement;


namespace Elnenor.Player.UI.MAMBrowser
{
    /// <summary>
    /// CtrlMAMBrowser browses the media asset store and performs text searches on it.
    /// </summary>
    public partial class CtrlMAMBrowser : UserControl
    {
        /// <summary>
        /// The same collaborators are used by the search, refresh and command handlers below.
        /// </summary>
        private ProjectController _projectController;

        private IEventHub _eventHub;
        private Rectangle _defaultLocation;
        
        /// <summary>
        /// BindingList raises list-change notifications when results are added or removed.
        /// </summary>
        readonly BindingList<CasObject> _resultsProvider = new BindingList<CasObject>();
        
        private ElnenorSearch _Search;
        
        private CtrlSearchResults _SearchResults;
        private Crownwood.DotNetMagic.Controls.TabPage _MAMTab;
        private Crownwood.DotNetMagic.Controls.TabPage _megadeck;
        private bool _searchInProgress;
        /// <summary>
        /// Fields that hold earlier visibility state of the search panels.
        /// </summary>
        bool oldVisibleSearchM;
        bool oldVisibleSearchSMA;
        private Thread _searchThread;

        #region "Windows Form Designer generated code "

        /// <summary>
        /// Nécessaire pour la prise en charge du Concepteur Windows Forms
        /// Ne modifiez pas l'ordre des instructions dans ce code à l'aide de l'éditeur de code.
        /// </summary>
        public CtrlMAMBrowser()
        {
            BuildLayout();
        }

        /// <summary>
        /// UserControl remplace la méthode Dispose interne modifiée pour nettoyer les composants quand la liste des composants est supprimée d'Windows Form Designer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer components container is disposed here.
            if (disposing)
            {if (components != null){components.Dispose();}components = null;}
            base.Dispose(disposing);
        }
        //Requis par le Concepteur Windows Forms
        private System.ComponentModel.IContainer components;
        private CtrlProjectExplorer m_ProjectExplorer;
        internal System.Windows.Forms.DataGridView m_DataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        internal System.Windows.Forms.ToolStrip DropDownButton_Duration;
        internal System.Windows.Forms.ToolStripSplitButton DropDownButton_search;
        internal System.Windows.Forms.ToolStripTextBox m_txtSearch;
        internal System.Windows.Forms.ToolStripSplitButton DropDownButton_Preference;
        internal System.Windows.Forms.ContextMenuStrip ContextMenuStrip2;
        internal System.Windows.Forms.ToolStripMenuItem ToolStrip_ProjectExplore;
        internal System.Windows.Forms.ToolStripMenuItem MAMSearchToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        internal System.Windows.Forms.ToolStripMenuItem ViewSettingsToolStripMenuItem;
        internal System.Windows.Forms.ContextMenuStrip ContextMenuStrip_MAM;
        internal System.Windows.Forms.ToolStripMenuItem PreviewToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem DoubleClickToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        internal System.Windows.Forms.ToolStripMenuItem AdvancedPreviewToolStripMenuItem;
        internal System.Windows.Forms.ToolStripButton ToolStrip_MAMSearch;
        internal System.Windows.Forms.ToolStripButton ToolStrip_MegaDeck;
        internal System.Windows.Forms.ToolStripButton ToolStrip_ProjectExplorer;
        internal System.Windows.Forms.Panel pnlMAMSearch;
        internal System.Windows.Forms.TextBox txtMAMSearch;
        internal System.Windows.Forms.Splitter Splitter_MAMSeach;
        public Crownwood.DotNetMagic.Controls.TabControl m_TabControl;


        #endregion

        /// <summary>
        /// Opens the MAM project of the project file (.mlp): the explorer shows its containers and
        /// the list the objects of the one selected, at first the project's own; a search lists its
        /// hits. False when the project can't be opened.
        /// </summary>
        public bool OpenProject(string projectFile)
        {
            MLProject project = string.IsNullOrEmpty(projectFile) ? null : MLProject.LoadFromFile(projectFile);
            if (project == null)
                return false;
            Disposed += (sender, e) => project.Dispose();
            _Search = new ElnenorSearch(new SearchMAMManager(project, _SearchResults));
            _Search.ExpressionChanged += (sender, e) => _Search.AccessManager.Run(_Search);
            m_ProjectExplorer.Open(new ProjectExplorerTreeManager(project, _SearchResults));
            return true;
        }

        private void OnMenuCommandClick(object sender, EventArgs e)
        {
            ReDispatchMenuCommand(sender);
        }

        private void ReDispatchMenuCommand(object sender)
        {
            if (sender == null) return;
            // With no active project view there is no manager to dispatch to, so the command is
            // dropped.
            if (_SearchResults.ProjectView == null) return;

            MediaAccessManager projectManager = _SearchResults.ProjectView.Manager;
            if (projectManager == null) return;

            // Dispatch the event from manage to the recent view appropriated, depend on view type...
            if (projectManager.GetType() == typeof(SearchMAMManager))
            {
                projectManager.MenuCommandHandler(sender, EventArgs.Empty);
            }
            else if (projectManager.GetType() == typeof(ProjectExplorerTreeManager))
            {
                projectManager.MenuCommandHandler(sender, EventArgs.Empty);
            }
            else
                if (projectManager.GetType() == typeof(RecentAssetManager))
                {
                    projectManager.MenuCommandHandler(sender, EventArgs.Empty);
                }
        }

        private void OnRefreshClick(object sender, EventArgs e)
        {
            // Unlike ReDispatchMenuCommand, this does no null checks; a null project view or
            // manager throws.
            _SearchResults.ProjectView.Manager.RefreshClickHandle();
        }

        /// <summary>
        /// handle keypress to enable enter to start a search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMAMSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                // Enter is handled only while the search panel is visible; otherwise the key goes
                // through unchanged.
                if (pnlMAMSearch.Visible == true)
                {
                    e.Handled = true;

                    // Leading and trailing spaces are trimmed, so an all-space entry becomes an
                    // empty expression.
                    string mam_searchPattern = txtMAMSearch.Text.Trim();

                    // build search request
                    ElnenorSearch search = new ElnenorSearch(_Search.AccessManager);
                    search.Expression = mam_searchPattern;
                    
                    search.resultsCount = 0;
                    search.results.Clear();

                    // Only _Search receives the new expression. The request built above is not
                    // stored or run anywhere in this method.
                    _Search.Expression = mam_searchPattern;
                }
            }
        }

        private void OnSelectionModeClick(object sender, EventArgs e)
        {
            // Passes the current multi-selection mode to the command panel so it can show the
            // matching commands.
            _SearchResults.ProjectView.GetProjectService().GetCommandPanel().ShowSelectionModeCommands(_SearchResults.ProjectView.GetProjectService().GetMultiSelectionMode());
        }

        private void UpdateCommandsState()
        {
            _SearchResults.ProjectView.GetProjectService().GetCommandPanel().QueryCommandsStateContext();
        }
    }
}
