/*
 * A catalog node for one file whose ID is the file's path; it counts as a clip, never expands,
 * stays valid only while the file exists, and moves by moving that file on disk.
 */
using System.IO;
using Catalog.Nodes;

namespace Library.Sources
{
    /// <summary>
    /// A file of the media catalog: a clip.
    /// </summary>
    internal class LibraryEntry : LibraryNode, ISourceEntry
    {
        public LibraryEntry(string path) : base(path)
        {
        }

        public string SourcePath
        {
            // The ID is the path itself, so SourcePath always equals ID.
            get { return ID; }
        }

        public override ItemFilter GetItemType()
        {
            return ItemFilter.Clip;
        }

        public override bool CanExpand()
        {
            return false;
        }

        public override bool Validate()
        {
            return File.Exists(ID);
        }

        protected override void Move(string target)
        {
            File.Move(ID, target);
        }
    }
}
