using App.Timestamps;

namespace ProxyEvents
{
    /// <summary>
    /// This event adds nothing to TimestampBase; the type alone identifies it: the proxy detection
    /// settings were saved.
    /// </summary>
    class ProxyDetectionEvent : TimestampBase
    {
        public ProxyDetectionEvent()
        {
        }
    }
}
