using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Base;
using Data;
using Elnenor.Forms;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Items;
using MediaFactories;
using MenuBinding;
using Playout;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The Player's main window: the main menu, built by the menu manager from the registered
    /// operations, above the playlist, and a status line. A file given at start, or opened from
    /// the File menu, is added to the playlist, the one the playback controller plays, as a clip.
    /// </summary>
    public class FrmMain : ObmenoForm
    {
        private readonly IEventHub eventHub;
        private readonly string startFile;
        private readonly MenuStrip menuStrip = new MenuStrip();
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
        private readonly List<PlaylistClip> playlist = ServiceLocator.GetService<PlaybackController>().Items;

        public FrmMain(IEventHub eventHub, string filePath)
        {
            this.eventHub = eventHub;
            startFile = filePath;

            Text = ProductData.ProductNameShort;
            ClientSize = new Size(1024, 640);
            StartPosition = FormStartPosition.CenterScreen;
            statusStrip.Items.Add(statusLabel);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;

            var operations = ServiceLocator.GetService<IOperationManager>();
            operations.RegisterOperation(new Operation("Operation.File.Open", "Open...", "File", context => OpenFileFromDialog()));
            operations.RegisterOperation(new Operation("Operation.File.Exit", "Exit", "File", context => Close()));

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
        /// Adds the file to the playlist as a clip spanning the whole file, with the media
        /// information read from it.
        /// </summary>
        internal void OpenFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                statusLabel.Text = "File not found: " + filePath;
                return;
            }

            playlist.Add(MediaFactory.OpenMedia(Path.GetFullPath(filePath)) ?? new PlaylistClip(Path.GetFullPath(filePath), new TimeCode(0), Path.GetFileNameWithoutExtension(filePath)));
            statusLabel.Text = playlist.Count + " clip(s) - last added: " + Path.GetFileName(filePath);
        }

        /// <summary>
        /// The menu is bound once the composition host has let the plug-ins add their items.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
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
