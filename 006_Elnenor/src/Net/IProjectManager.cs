/*
 * Declares the project hub: it exposes the current project and its rundown list, selects the
 * rundown whose items form the played playlist, saves, opens, imports, removes and creates
 * projects, and builds and inserts playlist items. Current-project changes come both as an event
 * and as add/remove method pairs; rundown, item and status changes come only through method pairs
 * taking an ItemChangedHandler.
 */
using Items;
using Elnenor.Player.Project;
using ObservableCollections;
using ProjectOutput;
using Records;

namespace Net
{
    /// <summary>
    /// Represents a project manager.
    /// </summary>
    internal interface IProjectManager
    {
        event ProjectChangedHandler CurrentProjectChanged;

        void AddCurrentProjectChanged(ProjectChangedHandler handler);

        void RemoveCurrentProjectChanged(ProjectChangedHandler handler);

        void AddRundownChanged(ItemChangedHandler handler);

        void RemoveRundownChanged(ItemChangedHandler handler);

        void AddItemChanged(ItemChangedHandler handler);

        void RemoveItemChanged(ItemChangedHandler handler);

        void AddStatusChanged(ItemChangedHandler handler);

        void RemoveStatusChanged(ItemChangedHandler handler);

        PlayerProject GetCurrentProject();

        ObservableList<ProjectOutputItem> RundownList { get; }

        ProjectOutputItem GetCurrentRundown();

        /// <summary>
        /// The rundown whose items are the playlist the Player plays; null when none is.
        /// </summary>
        ProjectOutputItem SelectedRundown { get; }

        /// <summary>
        /// The rundown's items become the playlist the Player plays.
        /// </summary>
        void SelectRundown(ProjectOutputItem rundown);

        void SaveProject();

        /// <summary>
        /// Overload of the parameterless SaveProject that takes an explicit file path.
        /// </summary>
        void SaveProject(string filePath);

        void OpenProject();

        bool CanSave();

        bool CanClose();

        /// <summary>
        /// Overload of CanClose that takes a file path.
        /// </summary>
        bool CanClose(string filePath);

        bool ImportProject(string filePath);

        bool RemoveProject(string filePath);

        void CreateProject();

        IRundownItem CreatePlaylistItem(ProjectPlaylistItem item, bool copy = false);

        /// <summary>
        /// index defaults to -1 when omitted, here and in InsertPlaylistItem; what -1 means is left
        /// to the implementation.
        /// </summary>
        bool AddProjectItemToPlaylist(ProjectPlaylistItem item, int index = -1);

        bool InsertPlaylistItem(IRundownItem item, int index = -1);

        void RenameItem(PlaylistClip item, string name);

        void AddRundown(ProjectOutputItem rundown);

        bool RemoveRundown(ProjectOutputItem rundown);

        bool HasRundown(string name);
    }
}
