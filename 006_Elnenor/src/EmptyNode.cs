/// <summary>
/// A playlist node that adds nothing to its base and only stores the rundown item.
/// </summary>
internal class EmptyNode : PlaylistNode
{
    public EmptyNode(Records.IRundownItem item) : base(item)
    {
    }
}
