namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    /// <summary>
    /// A call exchanged with a hub: the hub method and its argument.
    /// </summary>
    public class HubMessage
    {
        public string Method { get; set; }

        public object Data { get; set; }
    }
}
