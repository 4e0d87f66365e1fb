using Contracts;
using Data;
using Project.Settings;
using Elnenor.Player.Project;
using Elnenor.Player.Engine.Playlist;
using System.ComponentModel;

namespace PlaybackOptions
{
    /// <summary>
    /// Project-level playback settings exposed through IProjectSettings. The end operation is the
    /// playback controller's, so a change applies to the playlist at once.
    /// </summary>
    class ProjectPlaybackSettings : ObservableModel, IProjectSettings, INotifyPropertyChanged
    {
        private PlaybackController playbackController;

        public ProjectPlaybackSettings(PlaybackController playbackController)
        {
            this.playbackController = playbackController;
            Format = new ProjectFormatSettings();
        }

        /// <summary>
        /// The Format reference cannot be replaced after construction, though the object it points
        /// to may still change.
        /// </summary>
        public ProjectFormatSettings Format { get; }
        public PlaylistEndOperationType PlaylistEndOperation
        {
            get { return playbackController.PlaylistEndOperation; }
            set
            {
                playbackController.PlaylistEndOperation = value;
                OnPropertyChanged("PlaylistEndOperation");
            }
        }
    }
}
