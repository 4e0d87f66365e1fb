using Elnenor.Player;

internal class StartCue : PlaylistNode
{
    /// <summary>
    /// Set once, by the constructor.
    /// </summary>
    TimeCode time;

    /// <summary>
    /// The item went on air at the time code.
    /// </summary>
    public StartCue(Records.IRundownItem item, TimeCode time) : base(item)
    {
        Time = time;
    }

    //
    // Summary:
    //     Gets the current time code.
    public TimeCode Time
    {
        get
        {
            return time;
        }
        private set
        {
            time = value;
        }
    }
}
