/*
 * Wraps the WinForms save, open and folder dialogs behind IFileDialog; each method disposes its
 * dialog and returns the chosen path or paths, or null unless the user confirms with OK. The
 * shorter SelectFile and SelectFolder pass fixed defaults to their fuller overloads.
 * ToolTipProvider keeps one ToolTip for every control it is given.
 */
using System.Windows.Forms;

namespace Elnenor.Player.UI.Common
{
	/// <summary>
	/// File and folder choosers over the WinForms dialogs; each returns null when cancelled.
	/// </summary>
	public class FileDialogService : IFileDialog
	{
		public string NewFile(string filter, string defDir, string defaultExt)
		{
			using (var dialog = new SaveFileDialog { Filter = filter, InitialDirectory = defDir, DefaultExt = defaultExt })
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
		}

		public string SelectFile(string filter, string defDir)
		{
			// FilterIndex counts from 1, so this selects the first filter pair, with no default
			// file name.
			return SelectFile(filter, 1, defDir, null);
		}

		public string[] SelectFileMulti(string filter, string defDir)
		{
			using (var dialog = new OpenFileDialog { Filter = filter, InitialDirectory = defDir, Multiselect = true })
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileNames : null;
		}

		public string SelectFile(string filter, int filterIndex, string defDir, string defFile)
		{
			using (var dialog = new OpenFileDialog { Filter = filter, FilterIndex = filterIndex, InitialDirectory = defDir, FileName = defFile })
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
		}

		public string SelectFolder(string defDir)
		{
			return SelectFolderWithInput(defDir, null, null);
		}

		public string SelectFolderWithInput(string defDir, string customTitle, object ownerWindow)
		{
			// An owner that is not an IWin32Window becomes null through the as cast.
			using (var dialog = new FolderBrowserDialog { SelectedPath = defDir, Description = customTitle, ShowNewFolderButton = true })
				return dialog.ShowDialog(ownerWindow as IWin32Window) == DialogResult.OK ? dialog.SelectedPath : null;
		}
	}

	/// <summary>
	/// Tool tips of the Player's controls, over one WinForms ToolTip.
	/// </summary>
	public class ToolTipProvider : IToolTipProvider
	{
		private readonly ToolTip toolTip = new ToolTip();

		public bool Active
		{
			get { return toolTip.Active; }
			set { toolTip.Active = value; }
		}

		public void SetToolTip(object control, string caption)
		{
			// The cast throws InvalidCastException for anything that is not a WinForms Control.
			toolTip.SetToolTip((Control)control, caption);
		}
	}
}
