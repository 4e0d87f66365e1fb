/*
 * Declares a library node that also holds child nodes, with add and remove, an expanded state, and
 * a query of its items narrowed by an ItemFilter.
 */
using System.Collections.Generic;
using Catalog.Nodes;

namespace Library.Folders
{
    /// <summary>
    /// Represents a library folder.
    /// </summary>
    internal interface ILibraryFolder : ILibraryNode
    {
        bool GetIsExpanded();

        bool AddItem(ILibraryNode item);

        bool RemoveItem(ILibraryNode item);

        IEnumerable<ILibraryNode> QueryItems(ItemFilter filter);
    }
}
