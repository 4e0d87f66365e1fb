using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Base;
using Data;
using Elnenor.Player;
using Elnenor.Player.Data.Services;
using Elnenor.Player.Project;
using Elnenor.Player.Services;
using Items;
using Net;
using ObservableCollections;
using PlaybackOptions;
using Project.Files;
using Project.Settings;
using ProjectOutput;
using Records;

namespace ProjectManagement
{
    /// <summary>
    /// The Player's open project: the playlist the playback controller plays, the rundowns with
    /// their output settings, and the project settings. The project is written to and read from
    /// its file through the project files. The project has unsaved changes while it differs from
    /// what was last created, opened or saved; before such a project is closed the user is asked
    /// whether to save it.
    /// </summary>
    internal class ProjectController : IProjectManager, IYellowDBService, IContainerRecord, IPlaylistItemProvider, IClipProvider
    {
        private const string FileFilter = "Player projects (*.xml)|*.xml|All files (*.*)|*.*";
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(PlayerProject));

        private readonly PlaybackController playbackController;
        private readonly IProjectFiles files;
        private readonly ProjectPlaybackSettings settings;
        private readonly ObservableList<ProjectOutputItem> rundowns = new ObservableList<ProjectOutputItem>();
        private PlayerProject project;
        private ProjectOutputItem currentRundown;
        private string savedContent;

        public event ProjectChangedHandler CurrentProjectChanged;
        private event ItemChangedHandler RundownChanged;
        private event ItemChangedHandler ItemChanged;
        private event ItemChangedHandler StatusChanged;

        public ProjectController(PlaybackController playbackController, IProjectFiles files)
        {
            this.playbackController = playbackController;
            this.files = files;
            settings = new ProjectPlaybackSettings(playbackController);
            ClearProject();
            SetProject(new PlayerProject { ID = Guid.NewGuid().ToString() });
        }

        /// <summary>
        /// The settings of the open project.
        /// </summary>
        public IProjectSettings Settings
        {
            get { return settings; }
        }

        public void AddCurrentProjectChanged(ProjectChangedHandler handler) { CurrentProjectChanged += handler; }

        public void RemoveCurrentProjectChanged(ProjectChangedHandler handler) { CurrentProjectChanged -= handler; }

        public void AddRundownChanged(ItemChangedHandler handler) { RundownChanged += handler; }

        public void RemoveRundownChanged(ItemChangedHandler handler) { RundownChanged -= handler; }

        public void AddItemChanged(ItemChangedHandler handler) { ItemChanged += handler; }

        public void RemoveItemChanged(ItemChangedHandler handler) { ItemChanged -= handler; }

        /// <summary>
        /// Nothing here tells item status changes.
        /// </summary>
        public void AddStatusChanged(ItemChangedHandler handler) { StatusChanged += handler; }

        public void RemoveStatusChanged(ItemChangedHandler handler) { StatusChanged -= handler; }

        /// <summary>
        /// The project as it is now: its settings, its playlist and its rundowns.
        /// </summary>
        public PlayerProject GetCurrentProject()
        {
            project.GeneralSettings = new ProjectGeneralSettings { PlaylistEndOperation = settings.PlaylistEndOperation };
            project.FormatSettings = new ProjectFormatSettings();
            settings.Format.CopyTo(project.FormatSettings);
            project.PlaylistItems = playbackController.Items.Select(ProjectPlaylistItem.CreateFromRecord).ToList();
            project.Rundowns = rundowns.Select(rundown => new ProjectRundown
            {
                ID = rundown.ID,
                Name = rundown.Name,
                OutputSettings = rundown.GetOutputSettings(),
                Items = rundown.GetSlots().Select(ProjectPlaylistItem.CreateFromRecord).ToList()
            }).ToList();
            return project;
        }

        public ObservableList<ProjectOutputItem> RundownList
        {
            get { return rundowns; }
        }

        /// <summary>
        /// The rundown selected for playing, else the first; null without one.
        /// </summary>
        public ProjectOutputItem GetCurrentRundown()
        {
            return currentRundown ?? rundowns.FirstOrDefault();
        }

        public ProjectOutputItem SelectedRundown
        {
            get { return currentRundown; }
        }

        /// <summary>
        /// The rundown becomes the current one, and its items, as they are now, the playlist the
        /// playback controller plays. The playlist is swapped on the windows' thread, where the
        /// Player's other edits of it run; posted, so that the MOS receiver, which holds its
        /// connection's lock, never waits for that thread (it stops the MOS after its loop ends).
        /// </summary>
        public void SelectRundown(ProjectOutputItem rundown)
        {
            currentRundown = rundown;
            var clips = rundown.GetSlots().OfType<PlaylistClip>().ToList();
            var windows = ServiceLocator.GetService<IEventHub>().SynchronizationContext;
            if (windows == null)
                playbackController.SetItems(clips);
            else
                windows.Post(state => playbackController.SetItems(clips), null);
            RundownChanged?.Invoke(this, rundown);
        }

        /// <summary>
        /// A project not saved yet asks for its file.
        /// </summary>
        public void SaveProject()
        {
            string filePath = project.FilePath ?? ServiceLocator.GetService<IShellServices>().GetFileDialog().NewFile(FileFilter, null, "xml");
            if (filePath != null)
                SaveProject(filePath);
        }

        public void SaveProject(string filePath)
        {
            var current = GetCurrentProject();
            if (files.SaveProject(current, filePath))
                savedContent = Serialize(current);
        }

        public void OpenProject()
        {
            if (!CanClose())
                return;
            string filePath = ServiceLocator.GetService<IShellServices>().GetFileDialog().SelectFile(FileFilter, null);
            if (filePath != null)
                ImportProject(filePath);
        }

        /// <summary>
        /// A project with unsaved changes that is not read-only.
        /// </summary>
        public bool CanSave()
        {
            return IsDirty() && !(project.FilePath != null && files.GetIsReadOnly());
        }

        /// <summary>
        /// True without unsaved changes; else the user chooses to save them (the project closes
        /// once saved), to drop them, or to keep the project open.
        /// </summary>
        public bool CanClose()
        {
            if (!IsDirty())
                return true;
            // The message window's first button and its Right key answer Yes.
            var answer = ServiceLocator.GetService<IShellServices>().GetMessageBox().Show("Save the changes to the project?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, false);
            if (answer == DialogResult.Yes || answer == DialogResult.OK)
            {
                SaveProject();
                return !IsDirty();
            }
            return answer == DialogResult.No;
        }

        public bool CanClose(string filePath)
        {
            return !IsCurrentFile(filePath) || CanClose();
        }

        /// <summary>
        /// Opens the project of the file in place of the open one; false when the file holds no
        /// project. The open project is not asked to close here.
        /// </summary>
        public bool ImportProject(string filePath)
        {
            var loaded = files.LoadProject(filePath);
            if (loaded == null)
                return false;
            ClearProject();
            settings.PlaylistEndOperation = loaded.GeneralSettings == null ? default(Elnenor.Player.Engine.Playlist.PlaylistEndOperationType) : loaded.GeneralSettings.PlaylistEndOperation;
            (loaded.FormatSettings ?? new ProjectFormatSettings()).CopyTo(settings.Format);
            foreach (var item in loaded.PlaylistItems ?? Enumerable.Empty<ProjectPlaylistItem>())
                playbackController.Items.Add((PlaylistClip)CreatePlaylistItem(item));
            foreach (var saved in loaded.Rundowns ?? Enumerable.Empty<ProjectRundown>())
            {
                var rundown = new ProjectOutputItem { ID = saved.ID, Name = saved.Name };
                rundown.SetOutputSettings(saved.OutputSettings ?? new ProjectOutputSettings());
                foreach (var item in saved.Items ?? Enumerable.Empty<ProjectPlaylistItem>())
                    rundown.AddSlot(CreatePlaylistItem(item));
                rundowns.Add(rundown);
            }
            SetProject(loaded);
            return true;
        }

        /// <summary>
        /// Closes the project of the file, when it is the open one and may close: an empty project
        /// takes its place. False when that project stays open.
        /// </summary>
        public bool RemoveProject(string filePath)
        {
            if (!IsCurrentFile(filePath))
                return true;
            if (!CanClose())
                return false;
            ClearProject();
            SetProject(new PlayerProject { ID = Guid.NewGuid().ToString() });
            return true;
        }

        /// <summary>
        /// An empty project, in the default format, takes the place of the open one once that may
        /// close.
        /// </summary>
        public void CreateProject()
        {
            if (!CanClose())
                return;
            ClearProject();
            SetProject(new PlayerProject { ID = Guid.NewGuid().ToString() });
        }

        /// <summary>
        /// A clip of the project item, with its file's media details; a copy is a new item, with an
        /// ID of its own.
        /// </summary>
        public IRundownItem CreatePlaylistItem(ProjectPlaylistItem item, bool copy = false)
        {
            var clip = new PlaylistClip(item.SourcePath, item.OriginalDuration ?? TimeCode.Zero, item.Name)
            {
                ItemID = item.ItemID,
                StoryID = item.StoryID,
                Note = item.Note,
                PlaybackAction = item.PlaybackAction,
                MixerSettings = item.MixerSettings,
                ProxyPath = item.ProxyPath,
                ProxyFormat = item.ProxyFormat
            };
            if (!copy && item.ID != null)
                clip.ID = item.ID;
            if (item.InTime != null && item.OutTime != null && !item.OutTime.IsEmpty())
                clip.SetRange(item.InTime, item.OutTime);
            MediaFactories.MediaFactory.ReadMediaDetails(clip);
            return clip;
        }

        public bool AddProjectItemToPlaylist(ProjectPlaylistItem item, int index = -1)
        {
            return InsertPlaylistItem(CreatePlaylistItem(item, true), index);
        }

        /// <summary>
        /// The playlist holds clips: another item is not inserted.
        /// </summary>
        public bool InsertPlaylistItem(IRundownItem item, int index = -1)
        {
            var clip = item as PlaylistClip;
            if (clip == null)
                return false;
            var items = playbackController.Items;
            items.Insert(index < 0 || index > items.Count ? items.Count : index, clip);
            ItemChanged?.Invoke(this, clip);
            return true;
        }

        public void RenameItem(PlaylistClip item, string name)
        {
            item.Name = name;
            ItemChanged?.Invoke(this, item);
        }

        /// <summary>
        /// A rundown without an ID gets one.
        /// </summary>
        public void AddRundown(ProjectOutputItem rundown)
        {
            if (rundown.ID == null)
                rundown.ID = Guid.NewGuid().ToString();
            rundowns.Add(rundown);
            RundownChanged?.Invoke(this, rundown);
        }

        public bool RemoveRundown(ProjectOutputItem rundown)
        {
            if (!rundowns.Remove(rundown))
                return false;
            if (rundown == currentRundown)
                currentRundown = null;
            RundownChanged?.Invoke(this, rundown);
            return true;
        }

        public bool HasRundown(string name)
        {
            return rundowns.Any(rundown => rundown.Name == name);
        }

        /// <summary>
        /// A playlist of the project is a rundown of its ID.
        /// </summary>
        public bool PlaylistItemExists(string itemId)
        {
            return rundowns.Any(rundown => rundown.ID == itemId);
        }

        /// <summary>
        /// The clip of the ID in the playlist, which goes by the current rundown's ID ("main"
        /// without one).
        /// </summary>
        public PlaylistClip GetClip(string itemId, out string playlistId)
        {
            var rundown = GetCurrentRundown();
            playlistId = rundown != null ? rundown.ID : "main";
            return playbackController.Items.FirstOrDefault(clip => clip.ID == itemId);
        }

        private bool IsDirty()
        {
            return Serialize(GetCurrentProject()) != savedContent;
        }

        private bool IsCurrentFile(string filePath)
        {
            return project.FilePath != null && string.Equals(Path.GetFullPath(filePath), project.FilePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stops the playlist and empties it and the rundowns; a new project starts in the default
        /// format.
        /// </summary>
        private void ClearProject()
        {
            playbackController.Stop();
            playbackController.GetPlaybackEngine().Close();
            foreach (var clip in playbackController.Items)
                clip.Dispose();
            playbackController.SetItems(new PlaylistClip[0]);
            rundowns.Clear();
            currentRundown = null;
            settings.PlaylistEndOperation = default(Elnenor.Player.Engine.Playlist.PlaylistEndOperationType);
            new ProjectFormatSettings { Framerate = TimeCode.DefaultFrameRate }.CopyTo(settings.Format);
        }

        private void SetProject(PlayerProject newProject)
        {
            project = newProject;
            savedContent = Serialize(GetCurrentProject());
            CurrentProjectChanged?.Invoke(this, project);
        }

        private static string Serialize(PlayerProject value)
        {
            var text = new StringBuilder();
            using (var writer = new StringWriter(text))
                serializer.Serialize(writer, value);
            return text.ToString();
        }
    }
}
