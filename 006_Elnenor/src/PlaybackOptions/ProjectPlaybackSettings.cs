using Contracts;
using Data;
using Project.Settings2;
using Elnenor.Player.Project;
using Elnenor.Player.Engine.Playlist;
using System.ComponentModel;

namespace PlaybackOptions
{
    /// <summary>
    /// Project-level playback settings exposed through IProjectSettings.
    /// </summary>
    class ProjectPlaybackSettings : ObservableModel, IProjectSettings, INotifyPropertyChanged
    {
        private PlaybackController playbackController;

        /// <summary>
        /// The Format reference cannot be replaced after construction, though the object it points
        /// to may still change.
        /// </summary>
        public ProjectFormatSettings Format { get; }
        public PlaylistEndOperationType PlaylistEndOperation { get; set; }
    }
}
