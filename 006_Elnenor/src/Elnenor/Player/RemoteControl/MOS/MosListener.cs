namespace Elnenor.Player.RemoteControl.MOS
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using Logging;
    using Messages;
    using Services;

    /// <summary>
    /// MOS protocol listener that can handle multiple connections from NRCS
    /// </summary>
    public class MosListener : IDisposable
    {
        #region Fields

        /// <summary>
        /// Both loggers are resolved when the type is first used, so the service locator must
        /// already hold an ILoggerFactory by then.
        /// </summary>
        private static readonly ILogger Logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MosListener));
        private static readonly ILogger MosRxTxLogger = ServiceLocator.GetService<ILoggerFactory>().GetLogger("MosRxTx");

        private readonly List<MosReceiver> clients;
        private readonly int port;
        private readonly IPAddress address;

        private readonly object clientsSync;
        private readonly IMosProtocolAdapter protocolAdapter;

        private TcpListener listener;

        private bool disposed;
        private string asRunLogPath;

        #endregion

        public event EventHandler ClientConnected;

        public event EventHandler ClientDisconnected;

        /// <summary>
        /// Reads Count without taking clientsSync, so the result may be stale while a client is
        /// connecting or disconnecting.
        /// </summary>
        public bool HasAnyClients => this.clients.Count > 0;

        public MosListener(IPAddress address, int port, IMosProtocolAdapter protocolAdapter)
        {
            this.address = address;
            this.port = port;
            this.protocolAdapter = protocolAdapter;
            this.clients = new List<MosReceiver>();
            this.clientsSync = new object();
        }

        /// <summary>
        /// Starts listening and posts the first accept; every later accept is posted from
        /// OnListenerAccept. Binding fails if the port is in use.
        /// </summary>
        public void Listen()
        {
            Logger.Debug("MosListener.Listen()");
            this.listener = new TcpListener(this.address, this.port);
            this.listener.Start();
            var r = this.listener.BeginAcceptSocket(this.OnListenerAccept, null);
        }

        private void OnListenerAccept(IAsyncResult ar)
        {
            Logger.Debug("MosListener.OnListenerAccept()");
            // A listener that was never created means no further accepts are posted.
            if (this.listener == null)
            {
                return;
            }

            Socket socket = null;
            MosReceiver receiver = null;
            try
            {
                // After Stop() in Dispose this throws ObjectDisposedException, which the catch
                // logs and the accept loop then ends.
                socket = this.listener.EndAcceptSocket(ar);
                // Posted at once after a successful accept, so a client whose set-up below fails
                // does not stop further connections.
                this.listener.BeginAcceptSocket(this.OnListenerAccept, null);
                receiver = new MosReceiver(socket, this.protocolAdapter);
                receiver.Disconnected += this.OnReceiverDisconnected;
                receiver.MosMessageReceived += this.OnReceiverMessageReceived;

                lock (this.clientsSync)
                {
                    this.clients.Add(receiver);
                }

                if (this.ClientConnected != null)
                {
                    this.ClientConnected(this, EventArgs.Empty);
                }

                receiver.Start();
            }
            catch (Exception ex)
            {
                Logger.Error("Error accepting client connection: " + ex);
                // A client whose set-up failed is let go: its receiver leaves the list and closes
                // the socket, or the socket is closed when no receiver was made.
                if (receiver != null)
                {
                    lock (this.clientsSync)
                    {
                        this.clients.Remove(receiver);
                    }

                    receiver.Dispose();
                }
                else if (socket != null)
                {
                    socket.Close();
                }
            }
        }

        /// <summary>
        /// Called when a connected receiver gets disconnected
        /// </summary>
        /// <param name="sender">The MOS Receiver</param>
        /// <param name="e">Event Args</param>
        private void OnReceiverDisconnected(object sender, EventArgs e)
        {
            var receiver = (MosReceiver)sender;
            lock (this.clientsSync)
            {
                // Removes every entry with this reference, so a receiver added once leaves no
                // stale entry behind.
                this.clients.RemoveAll(client => client == receiver);
            }

            if (this.ClientDisconnected != null)
            {
                this.ClientDisconnected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends the adapter's reply back to the NRCS that sent the message. It is a response, so
        /// it does not wait for one.
        /// </summary>
        private void OnReceiverMessageReceived(object sender, MosMessageReceivedEventArgs e)
        {
            ((MosReceiver)sender).SendMessage(e.Message, false);
        }

        /// <summary>
        /// Sends with waitResponse true, so each client can block up to 20 seconds in turn. The
        /// clients are sent to from a copy taken under clientsSync, so a client that disconnects
        /// meanwhile (holding its own lock) can remove itself from the list.
        /// </summary>
        public void SendToAllClients(IMOS message)
        {
            List<MosReceiver> receivers;
            lock (this.clientsSync)
            {
                receivers = new List<MosReceiver>(this.clients);
            }

            foreach (var client in receivers)
            {
                client.SendMessage(message, true);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Cleans all resources used by mos-handler, releases listeners
        /// </summary>
        public void Dispose()
        {
            // Disposing twice does nothing more. Stopping the listener first stops new clients
            // being added while the list is cleared.
            if (!this.disposed)
            {
                if (this.listener != null)
                {
                    this.listener.Stop();
                }

                if (this.clients != null)
                {
                    // A client that disconnects meanwhile removes itself from the list, so the
                    // list is emptied under clientsSync and the clients disposed from a copy.
                    List<MosReceiver> closing;
                    lock (this.clientsSync)
                    {
                        closing = new List<MosReceiver>(this.clients);
                        this.clients.Clear();
                    }

                    foreach (var client in closing)
                    {
                        client.Dispose();
                    }
                }

                this.disposed = true;
            }
        }

        #endregion
    }
}
