/*
 * Holds a playback controller together with a previous item and a next item. All three are fixed
 * at construction, because their setters are private and only the constructor calls them.
 */
using App.Timestamps;
using Data;
using Records;

internal class PlaylistNavigator : TimestampBase
{
    PlaybackController playlist;
    IRundownItem previousItem;
    IRundownItem nextItem;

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

    public IRundownItem GetPreviousItem()
    {
        return previousItem;
    }

    private void SetPreviousItem(IRundownItem item)
    {
        previousItem = item;
    }

    public IRundownItem GetNextItem()
    {
        return nextItem;
    }

    private void SetNextItem(IRundownItem item)
    {
        nextItem = item;
    }

    public PlaylistNavigator(PlaybackController playlist, IRundownItem previousItem, IRundownItem nextItem)
	{
        Playlist = playlist;
        // Both items are stored exactly as given, with no null check, so callers must handle a
        // missing neighbor.
        SetPreviousItem(previousItem);
        SetNextItem(nextItem);
    }
}
