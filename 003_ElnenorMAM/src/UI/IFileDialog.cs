/*
 * Common picker dialogs for a colour, a font, a new file, one or many existing files, and folders;
 * each takes start values and returns the choice.
 */
using System.Drawing;

namespace Elnenor.MAM.UI
{
    public interface IFileDialog
    {
        
        /// <summary>
        /// result is an out flag that the caller reads alongside the returned colour.
        /// </summary>
        Color SelectColor(Color initialCol, out bool result);

        Font SelectFont(Font initialFont);

        string NewFile(string filter, string defDir, string defaultExt);


        string SelectFile(string filter, string defDir);

        string[] SelectFileMulti(string filter, string defDir);


        string SelectFile(string filter, int filterIndex, string defDir, string defFile);

        

        string SelectFolder(string defDir);

        string SelectFolderWithInput(string defDir, string customTitle, object ownerWindow);

    }
}
