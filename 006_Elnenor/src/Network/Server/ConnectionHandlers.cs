using System.Net;

namespace Network.Server
{
    /// <summary>
    /// A client of the text server came or went.
    /// </summary>
    internal delegate void ClientEventHandler(TelnetConnection sender, IPEndPoint client);

    /// <summary>
    /// The text server's socket opened or closed.
    /// </summary>
    internal delegate void ConnectionStateHandler(TelnetConnection sender, bool connected);
}
