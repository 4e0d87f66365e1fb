using System.Collections.Generic;
using Catalog.Nodes;

namespace sf8JiONt6fG6cLpDrQe
{
    /// <summary>
    /// Names lists the catalog names. GetRootCategory gives the top node of the tree.
    /// </summary>
    internal interface ICatalogProvider
    {
        ICollection<string> Names { get; }

        ILibraryNode GetRootCategory();
    }
}
