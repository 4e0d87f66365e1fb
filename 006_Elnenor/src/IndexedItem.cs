/// <summary>
/// A playlist node with an index and a new index that outside code can read but only the class can
/// write; the constructor sets neither, so both start at zero.
/// </summary>
internal class IndexedItem : PlaylistNode
{
    int index;
    int newIndex;

    public IndexedItem(Records.IRundownItem item) : base(item)
    {
    }

    public int GetIndex()
    {
        return index;
    }

    private void SetIndex(int value)
    {
        index = value;
    }

    //
    // Summary:
    //     Gets the new index.
    public int NewIndex
    {
        get
        {
            return newIndex;
        }
        private set
        {
            newIndex = value;
        }
    }
}
