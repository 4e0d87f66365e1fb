/*
 * Declares a provider that gives a collection of names and a root category node.
 */
using System.Collections.Generic;
using Catalog.Nodes;

namespace Catalog.Collections
{
    internal interface ICatalogProvider
    {
        ICollection<string> Names { get; }

        ILibraryNode GetRootCategory();
    }
}
