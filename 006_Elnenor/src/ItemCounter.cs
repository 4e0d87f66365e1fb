/// <summary>
/// A playlist node carrying a count that only the class itself can set; it starts at zero.
/// </summary>
internal class ItemCounter : PlaylistNode
{
    int count;

    public ItemCounter(Records.IRundownItem item) : base(item)
    {
    }

    public int GetCount()
	{
		return count;
	}

    private void SetCount(int value)
	{
		count = value;
	}
}
