using System.Collections.Generic;
using System.Windows.Forms;
using Elnenor.Library;

namespace Elnenor.Player.UI.MediaBrowser
{
    /// <summary>
    /// The MAM browser's list of objects: its grid shows Results, filled by the view shown last
    /// (a container's objects or a search's hits). It is the views' command panel: the grid's
    /// context menu holds their commands, each acting on one selected object.
    /// </summary>
    public class CtrlSearchResults : UserControl
    {
        public IList<CasObject> Results { get; set; }

        public DataGridView Grid { get; set; }

        public ProjectView ProjectView { get; private set; }

        public void Show(ProjectView view, IEnumerable<CasObject> objects)
        {
            ProjectView = view;
            Results.Clear();
            foreach (CasObject obj in objects)
                Results.Add(obj);
        }

        public CtrlSearchResults GetCommandPanel()
        {
            return this;
        }

        public bool GetMultiSelectionMode()
        {
            return Grid.MultiSelect;
        }

        /// <summary>
        /// The commands act on one object: they are hidden while several may be selected.
        /// </summary>
        public void ShowSelectionModeCommands(bool multiSelection)
        {
            foreach (ToolStripItem item in Grid.ContextMenuStrip.Items)
                item.Visible = !multiSelection;
        }

        /// <summary>
        /// The commands are enabled while one object is selected.
        /// </summary>
        public void QueryCommandsStateContext()
        {
            foreach (ToolStripItem item in Grid.ContextMenuStrip.Items)
                item.Enabled = Grid.SelectedRows.Count == 1;
        }
    }
}
