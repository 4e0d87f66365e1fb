/*
 * Declares bindable project settings with change notice: a settable playlist-end operation and a
 * read-only format settings object.
 */
using System.ComponentModel;

namespace Project.Settings
{
    /// <summary>
    /// Represents the project settings.
    /// </summary>
    internal interface IProjectSettings : INotifyPropertyChanged
    {
        Elnenor.Player.Engine.Playlist.PlaylistEndOperationType PlaylistEndOperation { get; set; }

        Elnenor.Player.Project.ProjectFormatSettings Format { get; }
    }
}
