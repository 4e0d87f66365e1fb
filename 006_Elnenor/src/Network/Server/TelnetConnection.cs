/*
 * Runs a UDP listener that reads text datagrams shaped as name<LINE>payload and keeps the latest
 * payload for each name. Start binds the socket and begins an asynchronous receive loop, in which
 * ReceiveCallback parses each datagram, stores it, sends a reply and starts the next receive.
 * After each store, the payload of the entry whose name sorts last is sent back to the sender's
 * address at remotePort. Stop sends the stored GENERIC_TEXT_PDK payload to its sender and then
 * closes every socket, which ends the receive loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
 
using Elnenor.Player.Logging;
using Network.Connections;

namespace Network.Server
{
    internal class TelnetConnection
    {
        private Socket socket;
        /// <summary>
        /// Holds the latest message for each name; ReceiveCallback is the only code that adds or
        /// removes entries, and it does so under a lock on this list.
        /// </summary>
        private List<ChannelMessage> messages;
        private ILogger logger;
        /// <summary>
        /// Stored and returned only; Start binds to the endpoint it is given, not to this port.
        /// </summary>
        private int localPort;
        /// <summary>
        /// Port that replies go to; it is read whenever a message is stored and again in Stop, so
        /// set it before Start.
        /// </summary>
        private int remotePort;
        private ClientEventHandler clientConnected;
        private ClientEventHandler clientDisconnected;
        private ConnectionStateHandler connectionState;

        public TelnetConnection()
        {
            messages = new List<ChannelMessage>();
            logger = Elnenor.Player.Services.ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(TelnetConnection));
        }

        /// <summary>
        /// Binds to listenPoint and starts the first receive; any failure is logged and Start
        /// returns without listening, so the caller sees no exception.
        /// </summary>
        public void Start(IPEndPoint listenPoint)
        {
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // Does not claim the address exclusively, so other sockets may share it.
                socket.ExclusiveAddressUse = false;
                socket.Bind(listenPoint);
                // A 10 MiB buffer (10 × 1024 × 1024 bytes), passed as AsyncState so every later
                // receive reuses the same array with this same length.
                byte[] buffer = new byte[10485760];
                EndPoint newClientEndPoint = new IPEndPoint(IPAddress.Any, 0);
                socket.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref newClientEndPoint, ReceiveCallback, buffer);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
                logger.ErrorException("Error in UdpTextServer.Listen", ex);
            }
        }
        
        /// <summary>
        /// Start must run first, since Stop uses the socket it creates; the finally block closes
        /// the sockets even when sending fails.
        /// </summary>
        public void Stop()
        {
            try
            {
                socket.SendBufferSize = 10485760;
                socket.Ttl = 20;
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Takes the first payload with that name; if none exists, the return still runs
                // finally, so the sockets are closed.
                byte[] array = (from ChannelMessage s in messages
                                where s.GetName().Equals("GENERIC_TEXT_PDK")
                                select s.GetPayload()).FirstOrDefault<byte[]>(); 
                if (array == null) return;
                int num = 0;
                // Because ReceiveCallback keeps at most one entry per name, this sends at most one
                // datagram, to the stored sender's address at the current remotePort.
                foreach (ChannelMessage message in messages)
                {
                    if (message.GetName().Equals("GENERIC_TEXT_PDK"))
                    {
                        IPEndPoint next = message.GetSender();
                        if (next != null)
                        {
                            socket.SendTo(array, new IPEndPoint(next.Address, remotePort));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
                logger.ErrorException("Error in UdpTextServer.TryToSend", ex);
            }
            finally
            {
                // Closing the listening socket ends the pending receive with
                // ObjectDisposedException, which ReceiveCallback treats as the end of the loop.
                socket.Close();
                foreach (ChannelMessage message in messages)
                {
                    message.GetSocket().Close();
                }
            }
        }
        
        private void ReceiveCallback(IAsyncResult ar)
        {
            // Receive callbacks run on pool threads, and the lock keeps two of them from changing
            // the list at once.
            lock (messages)
            {
                try
                {
                    EndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                    // Fills endPoint with the datagram's source; only its address is kept, and the
                    // port is replaced by remotePort.
                    int count = socket.EndReceiveFrom(ar, ref endPoint);
                    if (count > 0)
                    {
                        string @string = Encoding.UTF8.GetString((byte[])ar.AsyncState, 0, count);
                        // Only the first two parts are used: "chat<LINE>hello<LINE>x" gives name
                        // "chat" and payload "hello", and "x" is dropped.
                        string[] array = @string.Split(new string[]
                        {
                            "<LINE>"
                        }, StringSplitOptions.None);
                        // Text with no <LINE> marker is ignored, and the receive is started again
                        // before returning so the loop goes on.
                        if (array.Length < 2)
                        {
                            socket.BeginReceiveFrom((byte[])ar.AsyncState, 0, 10485760, SocketFlags.None, ref endPoint, ReceiveCallback, ar.AsyncState);
                            return;
                        }
                        string name = array[0];
                        byte[] bytes = Encoding.UTF8.GetBytes(array[1]);
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug(string.Format("Message received from {0}", endPoint));
                        }

                        // A new message replaces an older one of the same name, and the old socket
                        // is closed, leaving one entry and one open socket per name.
                        ChannelMessage iteration = messages.FirstOrDefault(c => c.GetName().Equals(name));
                        if (iteration != null)
                        {
                            messages.Remove(iteration);
                            iteration.GetSocket().Close();
                        }

                        // Each message gets a fresh UDP socket, which is closed when a same-named
                        // message replaces it or when Stop runs.
                        messages.Add(new ChannelMessage(name, new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
                        {
                            ExclusiveAddressUse = false
                        }, bytes, new IPEndPoint(((IPEndPoint)endPoint).Address, remotePort)));
                        // Picks the entry whose name sorts last under the default string comparer,
                        // not necessarily the one just stored: with "alpha" and "beta" stored,
                        // receiving "alpha<LINE>x" sends beta's payload to this sender.
                        ChannelMessage port = messages.OrderByDescending(d => d.GetName()).FirstOrDefault();
                        if (port != null)
                        {
                            // The reply goes out through the chosen entry's own socket.
                            port.GetSocket().SendTo(port.GetPayload(), SocketFlags.None, new IPEndPoint(((IPEndPoint)endPoint).Address, remotePort));
                        }
                    }
                    // After a message, or an empty datagram that is passed over, receiving goes on.
                    socket.BeginReceiveFrom((byte[])ar.AsyncState, 0, 10485760, SocketFlags.None, ref endPoint, ReceiveCallback, ar.AsyncState);
                }
                catch (ObjectDisposedException)
                {
                    // Stop closed the socket, so receiving ends here.
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error in UdpTextServer", ex);
                    // A failed message does not stop the server receiving the next, unless Stop
                    // has closed the socket meanwhile.
                    try
                    {
                        EndPoint nextEndPoint = new IPEndPoint(IPAddress.Any, 0);
                        socket.BeginReceiveFrom((byte[])ar.AsyncState, 0, 10485760, SocketFlags.None, ref nextEndPoint, ReceiveCallback, ar.AsyncState);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Receives datagrams and discards them, starting the next receive after each; an error is
        /// logged and ends this loop.
        /// </summary>
        private void ContinueReceive(IAsyncResult ar)
        {
            try
            {
                EndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                socket.EndReceiveFrom(ar, ref endPoint);
                socket.BeginReceiveFrom((byte[])ar.AsyncState, 0, 10485760, SocketFlags.None, ref endPoint, ContinueReceive, ar.AsyncState);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
                logger.ErrorException("Error in UdpTextServer", ex);
            }
        }

        public int GetLocalPort()
        {
            return localPort;
        }

        public void SetLocalPort(int port)
        {
            localPort = port;
        }

        public int GetRemotePort()
        {
            return remotePort;
        }

        /// <summary>
        /// Affects only messages stored afterwards and the next Stop, because stored sender
        /// endpoints keep the port in force when they arrived.
        /// </summary>
        public void SetRemotePort(int port)
        {
            remotePort = port;
        }

        /// <summary>
        /// Handlers are combined with +=, so adding one twice registers it twice, and removing one
        /// that was never added leaves the delegate unchanged.
        /// </summary>
        public void AddClientConnected(ClientEventHandler handler)
        {
            clientConnected += handler;
        }

        public void RemoveClientConnected(ClientEventHandler handler)
        {
            clientConnected -= handler;
        }

        public void AddClientDisconnected(ClientEventHandler handler)
        {
            clientDisconnected += handler;
        }

        public void RemoveClientDisconnected(ClientEventHandler handler)
        {
            clientDisconnected -= handler;
        }

        public void AddConnectionState(ConnectionStateHandler handler)
        {
            connectionState += handler;
        }

        public void RemoveConnectionState(ConnectionStateHandler handler)
        {
            connectionState -= handler;
        }
    }
}
