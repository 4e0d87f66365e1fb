using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Catalog.Nodes;
using Elnenor.MAM.Collections;
using Library.Browsing;
using Library.Folders;

namespace Catalog.Collections
{
    /// <summary>
    /// The media catalog the Player browses: its sources are folders on disk, kept in the settings
    /// under CatalogFolders (full paths separated by ';'), and under them their subfolders and
    /// files. The root category holds the sources; a source's name is its folder's name. Open
    /// reads the sources (their folders are read from disk as they are browsed), Close lets them
    /// go.
    /// </summary>
    internal class MediaCatalog : ICatalogCollection, ICatalogProvider, ILibraryBrowser
    {
        public const string SourcesKey = "CatalogFolders";

        private readonly IPropertyBag settings;
        private LibraryFolder root;

        public MediaCatalog(IPropertyBag settings)
        {
            this.settings = settings;
        }

        public ICollection<string> Names
        {
            get { return Sources.Select(source => source.Name).ToList(); }
        }

        public ILibraryNode GetRootCategory()
        {
            return root;
        }

        public void Open()
        {
            root = new LibraryFolder(null);
            root.SetOwnerCollection(this);
            foreach (string path in (settings.GetString(SourcesKey) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                root.AddItem(new LibraryFolder(path));
        }

        public void Close()
        {
            root = null;
        }

        /// <summary>
        /// A node goes into the catalog's folder that its ParentID names; a folder whose parent is
        /// not in the catalog becomes a source.
        /// </summary>
        public bool AddItem(ILibraryNode item)
        {
            if (ContainsItem(item))
                return false;
            var folder = FindItemById(item.ParentID) as ILibraryFolder;
            if (folder == null && item is ILibraryFolder)
                folder = root;
            if (folder == null || !folder.AddItem(item))
                return false;
            if (folder == root)
                SaveSources();
            return true;
        }

        public bool RemoveItem(ILibraryNode item)
        {
            var folder = FindItemById(item.ParentID) as ILibraryFolder;
            if (folder == null || !folder.RemoveItem(item))
                return false;
            if (folder == root)
                SaveSources();
            return true;
        }

        public bool MoveItem(ILibraryNode item, ILibraryFolder folder)
        {
            return item.MoveToFolder(folder);
        }

        public bool ContainsItem(ILibraryNode item)
        {
            return FindItemById(item.ID) != null;
        }

        /// <summary>
        /// Finds the node through the folders from its source down; null when it is in no source.
        /// </summary>
        public ILibraryNode FindItemById(string id)
        {
            if (id == null)
                return null;
            if (id == root.ID)
                return root;
            var source = Sources.FirstOrDefault(folder => id == folder.ID || id.StartsWith(folder.ID + Path.DirectorySeparatorChar));
            if (source == null)
                return null;
            ILibraryNode node = source;
            foreach (string name in id.Substring(source.ID.Length).Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                var folder = node as ILibraryFolder;
                node = folder == null ? null : folder.QueryItems(ItemFilter.All).FirstOrDefault(child => child.ID == Path.Combine(folder.ID, name));
                if (node == null)
                    return null;
            }
            return node;
        }

        /// <summary>
        /// The nodes of every source, at any depth, of the kinds in the filter whose name holds the
        /// query (any case); no query matches every name.
        /// </summary>
        public IEnumerable<ILibraryNode> QueryItems(string query, ItemFilter filter)
        {
            var found = new List<ILibraryNode>();
            var folders = new Stack<ILibraryFolder>(Sources);
            while (folders.Count > 0)
            {
                foreach (var node in folders.Pop().QueryItems(ItemFilter.All))
                {
                    if ((node.GetItemType() & filter) != 0 && (string.IsNullOrEmpty(query) || node.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0))
                        found.Add(node);
                    if (node is ILibraryFolder)
                        folders.Push((ILibraryFolder)node);
                }
            }
            return found;
        }

        public ILibraryNode FindNode(string source, string folder, string name)
        {
            var found = GetFolder(source, folder);
            return found == null ? null : found.QueryItems(ItemFilter.All).FirstOrDefault(node => node.Name == name);
        }

        public ILibraryNode GetNode(string id)
        {
            return FindItemById(id);
        }

        /// <summary>
        /// The folder at the path under the source of that name; an empty path is the source.
        /// </summary>
        public ILibraryFolder GetFolder(string source, string path)
        {
            var folder = Sources.FirstOrDefault(node => node.Name == source);
            if (folder == null)
                return null;
            return string.IsNullOrEmpty(path) ? folder : FindItemById(Path.Combine(folder.ID, path)) as ILibraryFolder;
        }

        private IEnumerable<ILibraryFolder> Sources
        {
            get { return root.QueryItems(ItemFilter.Folder).Cast<ILibraryFolder>(); }
        }

        private void SaveSources()
        {
            settings[SourcesKey] = string.Join(";", Sources.Select(source => source.ID));
        }
    }
}
