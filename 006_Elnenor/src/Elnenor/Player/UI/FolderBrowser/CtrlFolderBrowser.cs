/*
 * Browses the media catalog as a folder tree beside a grid of the selected folder's contents. A
 * FolderNode supplies the root, a FolderItemSource that wraps the catalog's root category.
 * Expanding a tree node loads only its subfolders; selecting one lists all its children in the
 * grid and shows the node's path above it. Children are read on a worker task, but both callers
 * block on the task's Result, so the interface waits for each load. The tree stays empty until
 * ReloadFolders is called.
 */
using Catalog.Nodes;
using Device.Options;
using Elnenor.Player.Services;
using Library.Folders;
using MediaSources;
using Playback.Control;
using RemoteSources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Catalog.Collections;

namespace Elnenor.Player.UI.FolderBrowser
{
    using Device.Options;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using CancelNodeEventArgs = Crownwood.DotNetMagic.Controls.CancelNodeEventArgs;
    using Node = Crownwood.DotNetMagic.Controls.Node;
    using NodeEventArgs = Crownwood.DotNetMagic.Controls.NodeEventArgs;
    using StartDragEventArgs = Crownwood.DotNetMagic.Controls.StartDragEventArgs;
    using TreeControl = Crownwood.DotNetMagic.Controls.TreeControl;

    public class CtrlFolderBrowser : UserControl
    {
        private IContainer components;
        private TreeControl treeControl;
        private Panel treePanel;
        private Panel gridPanel;
        private Splitter splitter;
        private DataGridView grid;
        private TextBox pathTextBox;
        private DataGridViewImageColumn iconColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn infoColumn;
        private IDeviceOptions deviceOptions;
        private IBrowsableItem currentItem;
        private Rectangle dragBox;
        /// <summary>
        /// Created with the components container, so disposing the control disposes the timer too.
        /// </summary>
        private System.Windows.Forms.Timer refreshTimer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Windows Forms docks the last-added control first, so the left tree panel and the
        /// splitter are placed before the filling grid panel takes the rest. Likewise, the top path
        /// box is placed before the grid beneath it. The icon column's NullValue is null, so rows
        /// without an icon show an empty cell.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.treePanel = new Panel();
            this.treeControl = new TreeControl();
            this.splitter = new Splitter();
            this.gridPanel = new Panel();
            this.grid = new DataGridView();
            this.iconColumn = new DataGridViewImageColumn();
            this.nameColumn = new DataGridViewTextBoxColumn();
            this.infoColumn = new DataGridViewTextBoxColumn();
            this.pathTextBox = new TextBox();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            // treeControl
            this.treeControl.Dock = DockStyle.Fill;
            this.treeControl.BeforeExpand += (sender, e) => this.OnTreeBeforeExpand(this.treeControl, new CancelNodeEventArgs((Node)e.Node));
            this.treeControl.AfterCollapse += (sender, e) => this.OnTreeAfterCollapse(this.treeControl, new NodeEventArgs((Node)e.Node));
            this.treeControl.ItemDrag += (sender, e) => this.OnTreeStartDrag(this.treeControl, new StartDragEventArgs());
            this.treeControl.AfterSelect += (sender, e) => this.ShowItem((IBrowsableItem)e.Node.Tag);
            // treePanel
            this.treePanel.Controls.Add(this.treeControl);
            this.treePanel.Dock = DockStyle.Left;
            this.treePanel.Width = 250;
            // splitter
            this.splitter.Dock = DockStyle.Left;
            // grid
            this.iconColumn.HeaderText = string.Empty;
            this.iconColumn.Width = 24;
            this.iconColumn.DefaultCellStyle.NullValue = null;
            this.nameColumn.HeaderText = "Name";
            this.nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.infoColumn.HeaderText = "Info";
            this.grid.AllowUserToAddRows = false;
            this.grid.ReadOnly = true;
            this.grid.RowHeadersVisible = false;
            this.grid.Columns.AddRange(new DataGridViewColumn[] { this.iconColumn, this.nameColumn, this.infoColumn });
            this.grid.Dock = DockStyle.Fill;
            this.grid.MouseDown += this.OnGridMouseDown;
            this.grid.MouseMove += this.OnGridMouseMove;
            this.grid.MouseUp += this.OnGridMouseUp;
            // pathTextBox
            this.pathTextBox.Dock = DockStyle.Top;
            this.pathTextBox.ReadOnly = true;
            // gridPanel
            this.gridPanel.Controls.Add(this.grid);
            this.gridPanel.Controls.Add(this.pathTextBox);
            this.gridPanel.Dock = DockStyle.Fill;
            // refreshTimer
            this.refreshTimer.Tick += this.OnRefreshTimerTick;
            // CtrlFolderBrowser
            this.Controls.Add(this.gridPanel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.treePanel);
        }

        public CtrlFolderBrowser()
        {
            this.InitializeComponent();
            // The device options are created after the controls and give the tree its root each
            // time it is filled.
            this.deviceOptions = new FolderNode();
        }

        internal void ReloadFolders()
        {
            this.PopulateTree();
        }

        /// <summary>
        /// One node for the browse root, opened on its folders: the catalog's sources.
        /// </summary>
        private void PopulateTree()
        {
            // Clearing first lets ReloadFolders rebuild from scratch, dropping every loaded
            // folder.
            this.treeControl.Nodes.Clear();
            var root = new Node { Text = "Catalog", Tag = this.deviceOptions.GetBrowserRoot() };
            // An empty child makes the root expandable before its folders are loaded; the Expand
            // below goes through the BeforeExpand handler to ExpandNode, which swaps it for the
            // real folders.
            root.Nodes.Add(new Node());
            this.treeControl.Nodes.Add(root);
            root.Expand();
        }

        /// <summary>
        /// The node's item's folders become its nodes; one that may hold more gets an empty node,
        /// so that it can be opened.
        /// </summary>
        private void ExpandNode(Node itemNode)
        {
            // Clearing removes the placeholder and any earlier children, so each expansion reloads
            // the folders from the catalog; Result blocks the calling thread until the worker load
            // ends.
            itemNode.Nodes.Clear();
            foreach (var item in ((IBrowsableItem)itemNode.Tag).LoadChildrenAsync(BrowseFilter.Folders).Result)
            {
                var node = new Node { Text = item.GetDisplayName(), Tag = item };
                // Only expandable folders get a placeholder, so other folders show no expander.
                if (item.IsExpandable())
                    node.Nodes.Add(new Node());
                itemNode.Nodes.Add(node);
            }
        }

        private void OnTreeAfterCollapse(TreeControl sender, NodeEventArgs e)
        {
        }

        private void OnTreeBeforeExpand(TreeControl sender, CancelNodeEventArgs e)
        {
            this.ExpandNode(e.Node);
        }

        private void OnTreeStartDrag(TreeControl sender, StartDragEventArgs e)
        {
        }

        /// <summary>
        /// The grid lists all the item's children, folders and files; the path box shows where the
        /// item is in the tree.
        /// </summary>
        private void ShowItem(IBrowsableItem item)
        {
            this.currentItem = item;
            // The path comes from the selected tree node, not from the item passed in.
            this.pathTextBox.Text = this.treeControl.SelectedNode.FullPath;
            this.grid.Rows.Clear();
            // Rows list folders first, then files, each as icon, display name and type name.
            foreach (var child in item.LoadChildrenAsync(BrowseFilter.All).Result)
                this.grid.Rows.Add(child.Icon, child.GetDisplayName(), child.TypeName);
        }

        private void OnGridMouseDown(object sender, MouseEventArgs e)
        {
        }

        private void OnGridMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void OnGridMouseUp(object sender, MouseEventArgs e)
        {
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
        }
    }
}

/// <summary>
/// Device options for the browser: it always reports itself available, returns null for device
/// names, and supplies the catalog root.
/// </summary>
internal class FolderNode : IDeviceOptions
{
    private RemoteSource remoteSource;
    private bool isAvailable;
    private ICollection<string> deviceNames;

    public bool GetIsAvailable()
    {
        return true;
    }

    public void SetIsAvailable(bool value)
    {
    }

    public ICollection<string> GetDeviceNames()
    {
        return null;
    }

    private void SetDeviceNames(ICollection<string> value)
    {
    }

    public FolderNode()
    {
    }

    /// <summary>
    /// The media catalog's root, whose folders are the catalog's sources.
    /// </summary>
    public IBrowsableItem GetBrowserRoot()
    {
        // Returns a new root item on each call, so each tree fill wraps the catalog root fetched
        // again from the catalog provider.
        return new DefaultItemSource();
    }
}

/// <summary>
/// Adds nothing; built with no arguments, it takes FolderItemSource's root constructor.
/// </summary>
internal class DefaultItemSource : FolderItemSource
{
}

/// <summary>
/// A node of the media catalog as the folder browser shows it: a folder, whose children are its
/// subfolders and files, or a file. Made without a node, it is the catalog's root.
/// </summary>
internal class FolderItemSource : MediaSource
{
    private readonly ILibraryNode node;
    private BindingList<IBrowsableItem> items;
    private Dictionary<string, IBrowsableItem> itemsByPath;
    private IPlaybackController controller;

    /// <summary>
    /// Chains to the node constructor with the root category of the ICatalogProvider from the
    /// service locator.
    /// </summary>
    public FolderItemSource() : this(ServiceLocator.GetService<ICatalogProvider>().GetRootCategory())
    {
    }

    public FolderItemSource(ILibraryNode node)
    {
        this.node = node;
        Name = node.Name;
        TypeName = node.GetItemType().ToString();
        Icon = node.Icon;
    }

    public override BrowseFilter GetItemKind()
    {
        // A node that is an ILibraryFolder counts as a folder and any other node as a file;
        // LoadChildrenAsync filters on this kind.
        return node is ILibraryFolder ? BrowseFilter.Folders : BrowseFilter.Files;
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// The subfolders, then the files, of the kinds in the filter, read off the caller's thread.
    /// </summary>
    public override Task<IEnumerable<IBrowsableItem>> LoadChildrenAsync(BrowseFilter arguments)
    {
        // An item passes when its kind shares a flag with the filter. ToList runs the lazy queries
        // inside Task.Run, so the catalog is read on the worker thread rather than when the caller
        // enumerates.
        return Task.Run(() => GetFolderItems().Concat(GetFileItems()).Where(item => (item.GetItemKind() & arguments) != 0).ToList().AsEnumerable());
    }

    private Task<IEnumerable<IBrowsableItem>> LoadFolderItemsAsync()
    {
        return null;
    }

    private Task<IEnumerable<IBrowsableItem>> LoadItemsAsync()
    {
        return null;
    }

    public override void Open()
    {
    }

    private void OnFileChanged(IPlaybackController sender, string filePath)
    {
    }

    private void OnPathChanged(IPlaybackController sender, string customPath)
    {
    }

    private IEnumerable<IBrowsableItem> GetFolderItems()
    {
        var folder = node as ILibraryFolder;
        // A node that is not a folder has no children, so a file's list is empty; each child gets
        // a new wrapper on every load.
        return folder == null ? Enumerable.Empty<IBrowsableItem>() : folder.QueryItems(ItemFilter.Folder).Select(child => new FolderItemSource(child));
    }

    private IEnumerable<IBrowsableItem> GetFileItems()
    {
        var folder = node as ILibraryFolder;
        return folder == null ? Enumerable.Empty<IBrowsableItem>() : folder.QueryItems(ItemFilter.Clip).Select(child => new FolderItemSource(child));
    }
}

internal class PlainDataSource : MediaSource
{
}
