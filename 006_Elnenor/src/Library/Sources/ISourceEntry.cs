using Catalog.Nodes;

namespace Library.Sources
{
    /// <summary>
    /// Represents a library node with a source path.
    /// </summary>
    internal interface ISourceEntry : ILibraryNode
    {
        /// <summary>
        /// Path of the media this library node points to.
        /// </summary>
        string SourcePath { get; }
    }
}
