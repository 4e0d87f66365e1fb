using Device.Options;
using MediaSources;
using Playback.Control;
using RemoteSources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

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

    /// <summary>
    /// Folder browser made of a tree and a file grid, with a path box and a refresh timer.
    /// </summary>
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
        /// The Forms timer raises Tick on the UI thread, so its handler can touch the controls
        /// directly.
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

        private void InitializeComponent()
        {
        }

        public CtrlFolderBrowser()
        {
            this.InitializeComponent();
        }

        internal void ReloadFolders()
        {
        }

        private void PopulateTree()
        {
        }

        private void ExpandNode(Node itemNode)
        {
        }

        private void OnTreeAfterCollapse(TreeControl sender, NodeEventArgs e)
        {
        }

        /// <summary>
        /// Children are loaded right before a node opens, and the expand is never cancelled here.
        /// </summary>
        private void OnTreeBeforeExpand(TreeControl sender, CancelNodeEventArgs e)
        {
            this.ExpandNode(e.Node);
        }

        private void OnTreeStartDrag(TreeControl sender, StartDragEventArgs e)
        {
        }

        private void ShowItem(IBrowsableItem item)
        {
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
/// Device options object. GetIsAvailable always returns true, and the setter ignores its value.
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

    /// <summary>
    /// Always returns null, so callers have to handle a missing device list.
    /// </summary>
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
    /// Always returns null, so there is no browse root to start from.
    /// </summary>
    public IBrowsableItem GetBrowserRoot()
    {
        return null;
    }
}

/// <summary>
/// Adds nothing to FolderItemSource and behaves exactly like it.
/// </summary>
internal class DefaultItemSource : FolderItemSource
{
}

/// <summary>
/// Media source whose item loaders all return null tasks, so awaiting them throws a
/// NullReferenceException.
/// </summary>
internal class FolderItemSource : MediaSource
{
    private BindingList<IBrowsableItem> items;
    /// <summary>
    /// Lookup from path to item, kept alongside the bound items list.
    /// </summary>
    private Dictionary<string, IBrowsableItem> itemsByPath;
    private IPlaybackController controller;

    public override void Dispose()
    {
    }

    public override Task<IEnumerable<IBrowsableItem>> LoadChildrenAsync(BrowseFilter arguments)
    {
        return null;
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
        return null;
    }

    private IEnumerable<IBrowsableItem> GetFileItems()
    {
        return null;
    }
}

internal class PlainDataSource : MediaSource
{
}
