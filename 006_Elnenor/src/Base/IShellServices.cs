/*
 * Declares the shell-level services the rest of the code reaches through one interface: message
 * and file dialogs, the menu manager, tooltips, the UI synchronization context, recent files and
 * status text, plus actions to open, show, export, trim and resolve media files, and to create
 * editors and progress dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Editors;
using Media;
using Elnenor.Player;
using Elnenor.Player.UI.Common;
using Selections;
using Sessions;

namespace Base
{
    /// <summary>
    /// Represents the shell services.
    /// </summary>
    internal interface IShellServices
    {
        IMessageBox GetMessageBox();

        IFileDialog GetFileDialog();

        Elnenor.Player.UI.Menu.IMenuManager GetMenuManager();

        SynchronizationContext GetSynchronizationContext();

        IToolTipProvider GetToolTipProvider();

        IList<string> GetRecentFiles();

        string GetStatusText();

        void Notify();

        void Shutdown();

        void OpenFile(string filePath);

        void ShowInFolder(string filePath);

        IRundownEditor CreateEditor();

        bool TryStartExport(string filter, string defaultPath, string defaultFileName, FileEntry entry, CancelEventHandler cancelEventHandler, EventHandler fileOkHandler);

        /// <summary>
        /// position is passed by ref, so the trim can hand an updated position back to the caller;
        /// converter may be omitted and then arrives as null.
        /// </summary>
        bool TryTrimClip(string sourcePath, string title, TimeCode inTime, TimeCode outTime, ref TimeCode position, ITimeCodeConverter converter = null);

        /// <summary>
        /// Both filePath and position are passed by ref, so the call can replace the caller's path
        /// and position; prompt is passed through to the implementation.
        /// </summary>
        bool TryResolveFile(ref string filePath, ref TimeCode position, bool prompt);

        IProgressDialog CreateProgressDialog(string title, string message, int maximum);
    }
}
