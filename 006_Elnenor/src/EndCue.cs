using Elnenor.Player;

internal class EndCue : PlaylistNode
{
    /// <summary>
    /// Set once, by the constructor.
    /// </summary>
    TimeCode time;

    /// <summary>
    /// The item left the air at the time code.
    /// </summary>
    public EndCue(Records.IRundownItem item, TimeCode time) : base(item)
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
