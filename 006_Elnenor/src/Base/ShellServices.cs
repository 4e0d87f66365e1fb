using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Editors;
using Elnenor.Player;
using Elnenor.Player.UI;
using Elnenor.Player.UI.Common;
using Elnenor.Player.UI.Menu;
using Media;
using MenuBinding;
using Playout;
using Selections;
using Sessions;

namespace Base
{
    /// <summary>
    /// The services of the Player's shell: message boxes, file dialogs, menus and the main
    /// window's file handling. The main window sets MainWindow when it is created.
    /// </summary>
    internal class ShellServices : IShellServices
    {
        private readonly IMessageBox messageBox = new MessageBoxService();
        private readonly IFileDialog fileDialog = new FileDialogService();
        private readonly IToolTipProvider toolTipProvider = new ToolTipProvider();
        private readonly IMenuManager menuManager = new MenuManager();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;
        private readonly List<string> recentFiles = new List<string>();
        private string statusText = "";

        public FrmMain MainWindow { get; set; }

        public IMessageBox GetMessageBox()
        {
            return messageBox;
        }

        public IFileDialog GetFileDialog()
        {
            return fileDialog;
        }

        public IMenuManager GetMenuManager()
        {
            return menuManager;
        }

        public SynchronizationContext GetSynchronizationContext()
        {
            return synchronizationContext;
        }

        public IToolTipProvider GetToolTipProvider()
        {
            return toolTipProvider;
        }

        public IList<string> GetRecentFiles()
        {
            return recentFiles;
        }

        public string GetStatusText()
        {
            return statusText;
        }

        /// <summary>
        /// Brings the main window to the front.
        /// </summary>
        public void Notify()
        {
            if (MainWindow != null)
                MainWindow.Activate();
        }

        public void Shutdown()
        {
            if (MainWindow != null)
                MainWindow.Close();
        }

        /// <summary>
        /// Opens the file in the main window and puts it first in the recent files.
        /// </summary>
        public void OpenFile(string filePath)
        {
            MainWindow.OpenFile(filePath);
            recentFiles.Remove(filePath);
            recentFiles.Insert(0, filePath);
            statusText = filePath;
        }

        public void ShowInFolder(string filePath)
        {
            Process.Start(Path.GetDirectoryName(Path.GetFullPath(filePath)));
        }

        /// <summary>
        /// No rundown editor window is part of the Player's files.
        /// </summary>
        public IRundownEditor CreateEditor()
        {
            throw new NotSupportedException("The Player has no rundown editor window.");
        }

        public bool TryStartExport(string filter, string defaultPath, string defaultFileName, FileEntry entry, CancelEventHandler cancelEventHandler, EventHandler fileOkHandler)
        {
            using (var dialog = new SaveFileDialog { Filter = filter, InitialDirectory = defaultPath, FileName = defaultFileName })
            {
                if (cancelEventHandler != null)
                    dialog.FileOk += cancelEventHandler;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                if (fileOkHandler != null)
                    fileOkHandler(dialog, EventArgs.Empty);
                return true;
            }
        }

        /// <summary>
        /// No trim window is part of the Player's files.
        /// </summary>
        public bool TryTrimClip(string sourcePath, string title, TimeCode inTime, TimeCode outTime, ref TimeCode position, ITimeCodeConverter converter = null)
        {
            throw new NotSupportedException("The Player has no trim window.");
        }

        /// <summary>
        /// A file that exists resolves as it is; a missing one can be looked for by the user when
        /// prompt is true. The position is kept.
        /// </summary>
        public bool TryResolveFile(ref string filePath, ref TimeCode position, bool prompt)
        {
            if (File.Exists(filePath))
                return true;
            if (!prompt)
                return false;

            string found = fileDialog.SelectFile("All files (*.*)|*.*", Path.GetDirectoryName(filePath));
            if (found == null)
                return false;
            filePath = found;
            return true;
        }

        public IProgressDialog CreateProgressDialog(string title, string message, int maximum)
        {
            return new ProgressDialog(title, message, maximum);
        }
    }
}
