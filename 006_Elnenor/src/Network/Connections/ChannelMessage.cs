using System.Net.Sockets;
 
namespace Network.Connections
{
    /// <summary>
    /// Latest payload received under a name, together with the socket it is sent on.
    /// TelnetConnection closes that socket when a newer message with the same name replaces it.
    /// </summary>
    internal class ChannelMessage
    {
        private readonly string name;
        private readonly Socket socket;
        private readonly byte[] payload;

        public ChannelMessage(string name, Socket s, byte[] bytes)
        {
            this.name = name;
            socket = s;
            payload = bytes;
        }

        public string GetName()
        {
            return name;
        }

        public Socket GetSocket()
        {
            return socket;
        }

        public byte[] GetPayload()
        {
            return payload;
        }
    }
}
