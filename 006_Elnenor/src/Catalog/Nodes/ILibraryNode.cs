/*
 * Declares a node of the library tree: a read-only id, a settable parent id and name, an icon, its
 * ItemFilter type, and the owning collection, read and assigned through a pair of methods.
 */
using System.Drawing;
using Catalog.Collections;
using Library.Folders;

namespace Catalog.Nodes
{
    /// <summary>
    /// Represents a library node.
    /// </summary>
    internal interface ILibraryNode
    {
        string ID { get; }

        string ParentID { get; set; }

        string Name { get; set; }

        Image Icon { get; }

        ItemFilter GetItemType();

        ICatalogCollection GetOwnerCollection();

        void SetOwnerCollection(ICatalogCollection collection);

        bool CanExpand();

        bool MoveToFolder(ILibraryFolder folder);

        bool Validate();
    }
}
