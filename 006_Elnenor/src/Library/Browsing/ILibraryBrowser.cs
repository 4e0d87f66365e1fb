/*
 * Declares lookups into the library: a node by source, folder and name or by id, and a folder by
 * source and path.
 */
using Catalog.Nodes;
using Library.Folders;

namespace Library.Browsing
{
    /// <summary>
    /// Represents a library browser.
    /// </summary>
    internal interface ILibraryBrowser
    {
        ILibraryNode FindNode(string source, string folder, string name);

        ILibraryNode GetNode(string id);

        ILibraryFolder GetFolder(string source, string path);
    }
}
