namespace Elnenor.Player.Stats
{
    /// <summary>
    /// Published when the playout statistics (items played, remaining) change.
    /// </summary>
    public class StatsChangedEvent
    {
    }
}
