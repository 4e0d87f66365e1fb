/*
 * Pairs a playback controller with a source path. Both stay fixed after construction, because
 * their setters are private.
 */
using App.Timestamps;
using Data;

internal class PlaylistSession : TimestampBase
{
    private string sourcePath;
    private PlaybackController playlist;

    public string GetSourcePath()
    {
        return sourcePath;
    }

    private void SetSourcePath(string value)
    {
        sourcePath = value;
    }

    //
    // Summary:
    //     Gets the playlist
    public PlaybackController Playlist
    {
        get
        {
            return playlist;
        }
        private set
        {
            playlist = value;
        }
    }

    //
    // Parameters:
    //   playlist:
    //     The playlist
    //
    //   sourcePath:
    //     The source path
    public PlaylistSession(PlaybackController playlist, string sourcePath)
    {
        // The constructor assigns the fields directly rather than through the private setters, and
        // checks neither argument for null.
        this.playlist = playlist;
        this.sourcePath = sourcePath;
    }
}
