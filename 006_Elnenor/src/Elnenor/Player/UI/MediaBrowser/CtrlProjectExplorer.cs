using System.Windows.Forms;
using Elnenor.Library;
using Elnenor.Player.SearchMAM;

namespace Elnenor.Player.UI.MediaBrowser
{
    /// <summary>
    /// The tree of a MAM project's containers: the project, its bins and folders. The objects of
    /// the one selected are listed through the tree manager.
    /// </summary>
    public class CtrlProjectExplorer : UserControl
    {
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private ProjectExplorerTreeManager manager;

        public CtrlProjectExplorer()
        {
            Controls.Add(tree);
            tree.AfterSelect += (sender, e) =>
            {
                if (e.Node.Tag != manager.SelectedContainer)
                    Select((CasObject)e.Node.Tag);
            };
        }

        /// <summary>
        /// Shows the tree of the manager's project and lists the project's objects.
        /// </summary>
        public void Open(ProjectExplorerTreeManager treeManager)
        {
            manager = treeManager;
            tree.Nodes.Clear();
            TreeNode root = AddContainer(tree.Nodes, manager.Project);
            Select(manager.Project);
            tree.SelectedNode = root;
        }

        private void Select(CasObject container)
        {
            manager.SelectedContainer = container;
            manager.RefreshClickHandle();
        }

        private static TreeNode AddContainer(TreeNodeCollection nodes, CasObject container)
        {
            if (container.ObjectName == null)
                container.LoadName();
            TreeNode node = nodes.Add(container.ObjectName);
            node.Tag = container;
            container.LoadChildObjects(false);
            foreach (CasObject child in container.ChildObjects)
                if (CasObject.CheckIfContainerType(child.ObjectType))
                    AddContainer(node.Nodes, child);
            return node;
        }
    }
}
