// Stand-in for Crownwood DotNetMagic's controls (a third-party WinForms library that is not
// served): each is the plain WinForms control of the same kind, with the members the Player calls.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>
    /// A tab control; BeginInit and EndInit suspend and resume its layout.
    /// </summary>
    public class TabControl : System.Windows.Forms.TabControl, ISupportInitialize
    {
        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }

        /// <summary>
        /// Docked to the top as the bar of its tabs, it reaches down to its parent's bottom, so
        /// that its selected page shows under the bar as its callers place the pages.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (Dock == DockStyle.Top && Parent != null)
                height = Parent.ClientSize.Height - y;
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }

    /// <summary>
    /// A tab page whose caption is its Title.
    /// </summary>
    public class TabPage : System.Windows.Forms.TabPage
    {
        public TabPage()
        {
        }

        /// <summary>
        /// A page titled so, holding the control.
        /// </summary>
        public TabPage(string title, Control control) : base(title)
        {
            Controls.Add(control);
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>
    /// A group of tab controls; it asks before one is closed.
    /// </summary>
    public class TabbedGroups : Panel
    {
    }

    public class TGCloseRequestEventArgs : CancelEventArgs
    {
    }

    public class TreeControl : TreeView
    {
    }

    public class Node : TreeNode
    {
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; }
    }

    public class CancelNodeEventArgs : CancelEventArgs
    {
        public CancelNodeEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; }
    }

    public class StartDragEventArgs : EventArgs
    {
    }
}
