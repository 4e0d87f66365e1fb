using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Base;
using Clips;
using Controllers;
using Data;
using Elnenor.Forms;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.Player.Settings;
using Elnenor.Player.UI.MAMBrowser;
using Items;
using MenuBinding;
using Net;
using Playout;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The Player's main window: the main menu, built by the menu manager from the registered
    /// operations; the playlist on the left, the preview of a clip and the properties on the right,
    /// the playlist's status with the program's meters below, and a status line. All show the
    /// playlist the playback controller plays, edited through the playlist view model. A file given
    /// at start, or opened from the File menu, is added to the playlist as a clip. The Tools menu
    /// opens the options, the Help menu the about box.
    /// </summary>
    public class FrmMain : ObmenoForm
    {
        private readonly IEventHub eventHub;
        private readonly string startFile;
        private readonly MenuStrip menuStrip = new MenuStrip();
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
        private readonly List<PlaylistClip> playlist = ServiceLocator.GetService<PlaybackController>().Items;
        private readonly IPlaylistViewModel playlistViewModel = ServiceLocator.GetService<IPlaylistViewModel>();
        private readonly SplitContainer split = new SplitContainer();
        private readonly CtrlPlaylist playlistControl = new CtrlPlaylist();
        private readonly CtrlPreviewPlayback previewControl = new CtrlPreviewPlayback();
        private readonly CtrlProperties propertiesControl = new CtrlProperties();
        private readonly CtrlPlaylistStatus statusControl = new CtrlPlaylistStatus();

        public FrmMain(IEventHub eventHub, string filePath)
        {
            this.eventHub = eventHub;
            startFile = filePath;

            Text = ProductData.ProductNameShort;
            ClientSize = new Size(1024, 680);
            StartPosition = FormStartPosition.CenterScreen;
            statusStrip.Items.Add(statusLabel);

            var controller = ServiceLocator.GetService<PlaybackController>();
            playlistControl.Dock = DockStyle.Fill;
            playlistControl.SetPlaylist(playlistViewModel, controller);
            // A project opened or created in place of the current one brings its own playlist.
            ServiceLocator.GetService<IProjectManager>().CurrentProjectChanged += (sender, project) =>
            {
                if (IsHandleCreated)
                    BeginInvoke((Action)playlistControl.RefreshRows);
            };
            // So does a rundown selected for playing (a running order of the newsroom) as it changes.
            ServiceLocator.GetService<IProjectManager>().AddRundownChanged((sender, rundown) =>
            {
                if (IsHandleCreated)
                    BeginInvoke((Action)playlistControl.RefreshRows);
            });
            previewControl.Dock = DockStyle.Top;
            previewControl.SetPreviewPlayer(new PreviewModel(controller));
            propertiesControl.Dock = DockStyle.Fill;
            propertiesControl.SetSelection(new SelectionModels.SelectionViewModel(playlistViewModel));
            statusControl.Dock = DockStyle.Bottom;
            statusControl.SetPlayer(controller);
            statusControl.SetModel(playlistViewModel);
            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(playlistControl);
            split.Panel2.Controls.Add(propertiesControl);
            split.Panel2.Controls.Add(previewControl);

            Controls.Add(split);
            Controls.Add(statusControl);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;

            var operations = ServiceLocator.GetService<IOperationManager>();
            operations.RegisterOperation(new Operation("Operation.File.Open", "Open...", "File", context => OpenFileFromDialog()));
            operations.RegisterOperation(new Operation("Operation.File.Exit", "Exit", "File", context => Close()));
            operations.RegisterOperation(new Operation("Operation.View.MAMBrowser", "MAM Browser", "View", context => ShowMAMBrowser()));
            operations.RegisterOperation(new Operation("Operation.View.FolderBrowser", "Folder Browser", "View", context => ShowFolderBrowser()));
            operations.RegisterOperation(new Operation("Operation.Tools.Options", "Options...", "Tools", context => ServiceLocator.GetService<IApplicationSettingsWindowManager>().ShowSettingsWindow()));
            operations.RegisterOperation(new Operation("Operation.Help.About", "About...", "Help", context => ShowAbout()));

            ((ShellServices)ServiceLocator.GetService<IShellServices>()).MainWindow = this;
        }

        /// <summary>
        /// The clips opened in this window, in playlist order.
        /// </summary>
        internal IList<PlaylistClip> Playlist
        {
            get { return playlist; }
        }

        /// <summary>
        /// Adds the file to the end of the playlist as a clip spanning the whole file, with the
        /// media information read from it.
        /// </summary>
        internal void OpenFile(string filePath)
        {
            if (!playlistViewModel.AddFile(filePath))
            {
                statusLabel.Text = "File not found: " + filePath;
                return;
            }

            statusLabel.Text = playlist.Count + " clip(s) - last added: " + Path.GetFileName(filePath);
        }

        /// <summary>
        /// The MAM browser, in a window of its own, on the MAM project file (.mlp) that the setting
        /// MAMBrowser.ProjectFile names; a project that can't be opened is said so.
        /// </summary>
        private void ShowMAMBrowser()
        {
            string projectFile = ServiceLocator.GetService<ISettingsStore>().Settings.GetString("MAMBrowser.ProjectFile");
            var browser = new CtrlMAMBrowser { Dock = DockStyle.Fill };
            if (!browser.OpenProject(projectFile))
            {
                browser.Dispose();
                ServiceLocator.GetService<IShellServices>().GetMessageBox().Show("The MAM project could not be opened: " + projectFile, MessageBoxButtons.OK, MessageBoxIcon.Warning, false);
                return;
            }
            var window = new ObmenoForm { Text = "MAM Browser", ClientSize = new Size(800, 500), BackColor = BackColor };
            window.Controls.Add(browser);
            window.Show(this);
        }

        /// <summary>
        /// The folder browser, in a window of its own, on the media catalog's source folders.
        /// </summary>
        private void ShowFolderBrowser()
        {
            var browser = new FolderBrowser.CtrlFolderBrowser { Dock = DockStyle.Fill };
            browser.ReloadFolders();
            var window = new ObmenoForm { Text = "Folder Browser", ClientSize = new Size(800, 500), BackColor = BackColor };
            window.Controls.Add(browser);
            window.Show(this);
        }

        private void ShowAbout()
        {
            using (var about = new FrmAbout())
                about.ShowDialog(this);
        }

        /// <summary>
        /// The menu is bound once the composition host has let the plug-ins add their items.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            split.SplitterDistance = ClientSize.Width / 2;
            ((MenuManager)ServiceLocator.GetService<IShellServices>().GetMenuManager()).Bind(menuStrip);
            statusLabel.Text = "Ready";
            if (startFile != null)
                ServiceLocator.GetService<IShellServices>().OpenFile(startFile);
        }

        private void OpenFileFromDialog()
        {
            var filePath = ServiceLocator.GetService<IShellServices>().GetFileDialog().SelectFile("All files (*.*)|*.*", Environment.CurrentDirectory);
            if (filePath != null)
                ServiceLocator.GetService<IShellServices>().OpenFile(filePath);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (var clip in playlist)
                clip.Dispose();
            playlist.Clear();
            base.OnFormClosed(e);
        }
    }
}
