/*
 * Declares a folder source giving folder names and video previews for a folder, with a create
 * flag, or for the root.
 */
using System.Collections.Generic;
using Video.Output;

namespace Storage.Browsing
{
    internal interface IFolderBrowser
    {
        IList<string> GetFolderNames();

        IVideoPreview GetFolder(bool create);

        IVideoPreview GetRootFolder();
    }
}
