using System.Collections.Generic;
using System.IO;
using System.Linq;
using Catalog.Nodes;
using Library.Sources;

namespace Library.Folders
{
    /// <summary>
    /// A folder of the media catalog. Its subfolders and files are read from disk when it is
    /// first expanded (queried); nodes added or removed later change that list, not the disk.
    /// </summary>
    internal class LibraryFolder : LibraryNode, ILibraryFolder
    {
        private List<ILibraryNode> items;

        public LibraryFolder(string path) : base(path)
        {
        }

        public override ItemFilter GetItemType()
        {
            return ItemFilter.Folder;
        }

        public override bool CanExpand()
        {
            return true;
        }

        public override bool Validate()
        {
            return Directory.Exists(ID);
        }

        public bool GetIsExpanded()
        {
            return items != null;
        }

        /// <summary>
        /// The node becomes this folder's; false when the folder holds a node of that ID already.
        /// </summary>
        public bool AddItem(ILibraryNode item)
        {
            Expand();
            if (items.Any(node => node.ID == item.ID))
                return false;
            item.ParentID = ID;
            item.SetOwnerCollection(GetOwnerCollection());
            items.Add(item);
            return true;
        }

        public bool RemoveItem(ILibraryNode item)
        {
            Expand();
            return items.RemoveAll(node => node.ID == item.ID) > 0;
        }

        public IEnumerable<ILibraryNode> QueryItems(ItemFilter filter)
        {
            Expand();
            return items.Where(node => (node.GetItemType() & filter) != 0).ToList();
        }

        /// <summary>
        /// What the folder held is read again from its new place when next expanded.
        /// </summary>
        protected override void Move(string target)
        {
            Directory.Move(ID, target);
            items = null;
        }

        private void Expand()
        {
            if (items != null)
                return;
            items = new List<ILibraryNode>();
            if (!Validate())
                return;
            foreach (string folder in Directory.GetDirectories(ID))
                items.Add(new LibraryFolder(folder));
            foreach (string file in Directory.GetFiles(ID))
                items.Add(new LibraryEntry(file));
            foreach (var node in items)
                node.SetOwnerCollection(GetOwnerCollection());
        }
    }
}
