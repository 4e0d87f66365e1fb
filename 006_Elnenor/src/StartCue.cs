using Elnenor.Player;

internal class StartCue : PlaylistNode
{
    /// <summary>
    /// Only a private setter exists, so this keeps the default time code.
    /// </summary>
    TimeCode time;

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
