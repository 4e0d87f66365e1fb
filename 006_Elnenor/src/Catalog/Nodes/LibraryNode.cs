using System.Drawing;
using System.IO;
using Catalog.Collections;
using Library.Folders;

namespace Catalog.Nodes
{
    /// <summary>
    /// A node of the media catalog: a folder or a file on disk. Its ID is its full path, its
    /// parent's ID the full path of the folder that holds it; its name is the file name. A node
    /// without a path is the catalog's root, the folder of its sources, which is on no disk. The
    /// catalog shows no icons.
    /// </summary>
    internal abstract class LibraryNode : ILibraryNode
    {
        private ICatalogCollection owner;

        protected LibraryNode(string path)
        {
            ID = string.Empty;
            Name = string.Empty;
            if (path == null)
                return;
            ID = Path.GetFullPath(path);
            ParentID = Path.GetDirectoryName(ID);
            Name = Path.GetFileName(ID);
        }

        public string ID { get; private set; }

        public string ParentID { get; set; }

        public string Name { get; set; }

        public Image Icon
        {
            get { return null; }
        }

        public abstract ItemFilter GetItemType();

        public ICatalogCollection GetOwnerCollection()
        {
            return owner;
        }

        public void SetOwnerCollection(ICatalogCollection collection)
        {
            owner = collection;
        }

        public abstract bool CanExpand();

        /// <summary>
        /// Moves the file or folder on disk into the folder, and the node from its folder in the
        /// catalog to that one. False when the folder is not on disk, already holds something of
        /// that name, or is this folder or one inside it.
        /// </summary>
        public bool MoveToFolder(ILibraryFolder folder)
        {
            string target = Path.Combine(folder.ID, Path.GetFileName(ID));
            if (!folder.Validate() || folder.ID == ID || folder.ID.StartsWith(ID + Path.DirectorySeparatorChar) || File.Exists(target) || Directory.Exists(target))
                return false;
            Move(target);
            var oldFolder = owner == null ? null : owner.FindItemById(ParentID) as ILibraryFolder;
            if (oldFolder != null)
                oldFolder.RemoveItem(this);
            ID = target;
            folder.AddItem(this);
            return true;
        }

        /// <summary>
        /// True while the file or folder is on disk.
        /// </summary>
        public abstract bool Validate();

        protected abstract void Move(string target);
    }
}
