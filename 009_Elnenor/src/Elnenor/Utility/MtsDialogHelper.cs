using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Elnenor.Library;

namespace Elnenor.Utility
{
	public static class MtsDialogHelper
	{
		#region Member Variables

		/// <summary>
		/// Remembered for the process lifetime and used as the start folder when SelectFolder gets
		/// null.
		/// </summary>
		private static string s_LastSelFolder; // used by SelectFolder dialog

		#endregion
		#region Methods - Color & Font

		/// <summary>
		/// shows the color selector dialog and returns the color
		/// </summary>
		/// <param name="initialCol">color to be shown as default</param>
		/// <param name="result">returns true when the usbar has clicked OK/Apply; otherwise returns false</param>
		/// <returns>selected color</returns>
		public static Color SelectColor(Color initialCol, out bool result )
		{
			ColorDialog cd = new ColorDialog();
			cd.Color = initialCol;
			cd.AnyColor = true;
			cd.AllowFullOpen = true;
			cd.ShowHelp=false;

			result = false;
			Color returnCol = Color.Empty;
			if ( cd.ShowDialog()==DialogResult.OK )
			{
				returnCol = cd.Color;
				result = true;
			}
			cd.Dispose();

			return returnCol;
		}

		/// <summary>
		/// shows the font selector dialog and returns the font
		/// </summary>
		/// <param name="initialFont">font to be shown as default</param>
		/// <returns>selected font, when cancelled returns null</returns>
		public static Font SelectFont( Font initialFont )
		{
			FontDialog fontDlg = new FontDialog();
			fontDlg.ShowEffects = false;
			fontDlg.ShowHelp = false;

			if( initialFont != null )
				fontDlg.Font = initialFont;

			Font returnFont = null;
			if( fontDlg.ShowDialog() == DialogResult.OK )
				returnFont = fontDlg.Font;

			fontDlg.Dispose();

			return returnFont;
		}
		#endregion Methods - Color & Font
		#region Methods - Dialogs (Video Paradise)

		/// <summary>
		/// creates a new file on here; shows save file dialog
		/// </summary>
		/// <param name="filter">how to filter data in the dialog</param>
		/// <param name="defDir">sets the default directory (when not specified path is ignored)</param>
		/// <param name="defaultExt"></param>
		/// <returns>selected path, when cancelled returns null</returns>
		public static string NewFile( string filter, string defDir, string defaultExt )
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.RestoreDirectory = true;
			sfd.CheckFileExists = false;
			sfd.Filter = filter;
			sfd.DefaultExt = defaultExt;
			sfd.AddExtension = true;

			if( !string.IsNullOrEmpty( defDir ) )
				sfd.InitialDirectory = defDir;

			string filePath = null;
			if( sfd.ShowDialog() == DialogResult.OK )
			{
				filePath = sfd.FileName;
			}

			sfd.Dispose();

			return filePath;
		}

		/// <summary>
		/// browse on machine for selecting a file
		/// </summary>
		/// <param name="filter">how to filter data in the dialog</param>
		/// <param name="defDir">sets the default directory (when not specified path is ignored)</param>
		/// <returns>selected path, when cancelled returns null</returns>
		public static string SelectFile( string filter, string defDir )
		{
			return SelectFile( filter, -1, defDir, null );
		}

		/// <summary>
		/// filterIndex is one-based in the dialog and only applied when a filter is given and the
		/// index is not -1; defFile preselects a file name.
		/// </summary>
		public static string SelectFile( string filter, int filterIndex, string defDir, string defFile )
		{
			OpenFileDialog ofd = createDialog( filter, filterIndex, defDir, defFile );

			string filePath = null;
			if( ofd.ShowDialog() == DialogResult.OK )
			{
				filePath = ofd.FileName;
			}

			ofd.Dispose();

			return filePath;
		}

		/// <summary>
		/// browse on machine for selecting a folder
		/// </summary>
		/// <param name="defDir">sets the default directory (when not specified path is ignored); if null the last selected path is displayed as default</param>
		/// <returns>selected path, when cancelled returns null</returns>
		public static string SelectFolder( string defDir )
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();

			// set defDir when only it is specified
			if( defDir == null)
				defDir = s_LastSelFolder;
			// A start folder that no longer exists is ignored.
			if( !string.IsNullOrEmpty( defDir ) && Directory.Exists( defDir ) )
				fbd.SelectedPath = defDir;
				
			fbd.ShowNewFolderButton = true;

			string folderPath = null;
			if( fbd.ShowDialog() == DialogResult.OK )
			{
				folderPath = fbd.SelectedPath;
				// Only a confirmed choice becomes the next default.
				s_LastSelFolder = folderPath;
			}

			fbd.Dispose();

			return folderPath;
		}
		
		#endregion Methods - Dialogs (Video Paradise)
		#region Methods - PRIV

		/// <summary>
		/// general create open file dialog method;
		/// used for selecting a file and starting a file explorer
		/// </summary>
		/// <param name="filter">how to filter data in the dialog</param>
		/// <param name="defDir">sets the default directory (when not specified path is ignored)</param>
		/// <returns>opendialog</returns>
		private static OpenFileDialog createDialog( string filter, int filterIndex, string defDir, string defFile )
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.RestoreDirectory = true;
			ofd.Multiselect = false;
			ofd.CheckFileExists = true;
			ofd.Filter = filter;

			if( !string.IsNullOrEmpty( filter ) && filterIndex > -1 )
				ofd.FilterIndex = filterIndex;

			if( !string.IsNullOrEmpty( defFile ) )
				ofd.FileName = defFile;

			if( !string.IsNullOrEmpty( defDir ) )
				ofd.InitialDirectory = defDir;

			return ofd;
		}

		#endregion Methods - DIALOGS


	}
}
