/// <summary>
/// A playlist node with a label that outside code can read but only the class can set; the label
/// starts as null.
/// </summary>
internal class LabeledValue : PlaylistNode
{
    string label;

    public LabeledValue(Records.IRundownItem item) : base(item)
    {
    }

    public string GetLabel()
    {
        return label;
    }

    void SetLabel(string value)
    {
		label = value;
    }
}
