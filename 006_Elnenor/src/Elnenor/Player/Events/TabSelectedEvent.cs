namespace Elnenor.Player.Events
{
    /// <summary>
    /// Published when the user selects a tab of the main window.
    /// </summary>
    public class TabSelectedEvent
    {
        public string TabName { get; set; }
    }
}
