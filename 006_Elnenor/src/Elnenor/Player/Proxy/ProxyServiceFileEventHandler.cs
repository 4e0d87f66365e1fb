namespace Elnenor.Player.Proxy
{
    /// <summary>
    /// Raised by the proxy service for a created or deleted file.
    /// </summary>
    public delegate void ProxyServiceFileEventHandler(object sender, ProxyServiceFileEvent e);
}
