/*
 * Base class for playlist nodes: it stores one rundown item at construction that outside code can
 * read through GetFirstItem but only this class can set.
 */
using App.Timestamps;
using Records;

internal class PlaylistNode : TimestampBase
{
    IRundownItem firstItem;

    public IRundownItem GetFirstItem()
    {
        return firstItem;
    }

    private void SetFirstItem(IRundownItem item)
    {
        firstItem = item;
    }

    public PlaylistNode(IRundownItem item)
    {
        SetFirstItem(item);
    }
}
