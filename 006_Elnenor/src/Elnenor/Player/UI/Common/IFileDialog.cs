/*
 * File and folder picker abstraction that starts from a default directory; each method returns the
 * chosen path as a string, or an array of paths for multi-select.
 */
namespace Elnenor.Player.UI.Common
{
	public interface IFileDialog
	{
		string NewFile(string filter, string defDir, string defaultExt);

		string SelectFile(string filter, string defDir);

		string[] SelectFileMulti(string filter, string defDir);

		string SelectFile(string filter, int filterIndex, string defDir, string defFile);

		string SelectFolder(string defDir);

		string SelectFolderWithInput(string defDir, string customTitle, object ownerWindow);
	}
}
