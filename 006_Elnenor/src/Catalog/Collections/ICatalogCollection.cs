/*
 * Declares a collection of library nodes that is opened and closed, adds, removes, moves and finds
 * nodes by id, and answers text queries narrowed by an ItemFilter.
 */
using System.Collections.Generic;
using Catalog.Nodes;
using Library.Folders;

namespace Catalog.Collections
{
    /// <summary>
    /// Represents a catalog collection.
    /// </summary>
    internal interface ICatalogCollection
    {
        void Open();

        void Close();

        bool AddItem(ILibraryNode item);

        bool RemoveItem(ILibraryNode item);

        bool MoveItem(ILibraryNode item, ILibraryFolder folder);

        bool ContainsItem(ILibraryNode item);

        ILibraryNode FindItemById(string id);

        IEnumerable<ILibraryNode> QueryItems(string query, ItemFilter filter);
    }
}
