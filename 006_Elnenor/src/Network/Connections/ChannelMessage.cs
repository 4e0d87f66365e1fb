/*
 * Holds one received message as a record that never changes after construction: its name, payload
 * bytes, reply endpoint and a UDP socket of its own for sending it.
 */
using System.Net;
using System.Net.Sockets;
 
namespace Network.Connections
{
    internal class ChannelMessage
    {
        private readonly string name;
        private readonly Socket socket;
        private readonly byte[] payload;
        private readonly IPEndPoint sender;

        /// <summary>
        /// Stores references only, so the byte array and socket are shared with the caller rather
        /// than copied.
        /// </summary>
        public ChannelMessage(string name, Socket s, byte[] bytes, IPEndPoint from)
        {
            this.name = name;
            socket = s;
            payload = bytes;
            sender = from;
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

        /// <summary>The address the message came from, at the reply port.</summary>
        public IPEndPoint GetSender()
        {
            return sender;
        }
    }
}
