namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    /// <summary>
    /// Event notification sent to the remote clients.
    /// </summary>
    public class NotificationEventInfo
    {
        /// <summary>
        /// Event name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Event data
        /// </summary>
        public object EventData { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Event name</param>
        /// <param name="eventData">Event data</param>
        public NotificationEventInfo(string name, object eventData)
        {
            // The setters are private, so name and data are fixed here. This object is what
            // raiseEvent broadcasts to every client.
            Name = name;
            EventData = eventData;
        }
    }
}
