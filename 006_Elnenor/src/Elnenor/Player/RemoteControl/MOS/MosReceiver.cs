namespace Elnenor.Player.RemoteControl.MOS
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Logging;
    using Messages;
    using Elnenor.Player.Services;

    /// <summary>
    /// One NRCS connection: reads bytes asynchronously, splits them into messages, hands each to
    /// the protocol adapter and raises MosMessageReceived for any reply object it returns.
    /// </summary>
    public class MosReceiver : IDisposable
    {
        #region Fields

        private static readonly ILogger Logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MosListener));
        private static readonly ILogger MosRxTxLogger = ServiceLocator.GetService<ILoggerFactory>().GetLogger("MosRxTx");

        private readonly object sync;
        private readonly byte[] receiveBuffer;
        private readonly MosMessageBuffer messageBuffer;
        private readonly Encoding encoding;
        private readonly Decoder decoder;
        private readonly IMosProtocolAdapter protocolAdapter;
        private readonly IPEndPoint remoteEndPoint;

        private readonly ManualResetEvent responseEvent;
        private Socket socket;
        private string expectedMessageId;

        private bool waitingForResponse;

        #endregion

        #region Properties

        public bool IsDisposed { get; private set; }

        #endregion

        #region Events

        public event EventHandler Disconnected;

        /// <summary>
        /// Event occurs when a MOS message is received
        /// </summary>
        public event EventHandler<MosMessageReceivedEventArgs> MosMessageReceived;

        #endregion

        public void OnMosMessageReceived(MosMessageReceivedEventArgs e)
        {
            if (this.MosMessageReceived != null)
            {
                this.MosMessageReceived(this, e);
            }
        }

        public MosReceiver(Socket socket, IMosProtocolAdapter adapter)
        {
            this.socket = socket;
            // Read before receiving starts; throws if the socket is not connected.
            this.remoteEndPoint = (IPEndPoint)this.socket.RemoteEndPoint;
            this.responseEvent = new ManualResetEvent(false);

            this.sync = new object();
            this.receiveBuffer = new byte[1024];
            this.messageBuffer = new MosMessageBuffer();
            // MOS messages travel as UTF-16 big-endian text. The decoder keeps a byte that ends
            // one read until the next, so a message split across two reads decodes the same as
            // if read whole.
            this.encoding = Encoding.BigEndianUnicode;
            this.decoder = this.encoding.GetDecoder();
            this.protocolAdapter = adapter;
        }

        /// <summary>
        /// Starts receiving. The caller subscribes to MosMessageReceived first, so no reply to a
        /// message that arrives at once is lost.
        /// </summary>
        public void Start()
        {
            this.socket.BeginReceive(this.receiveBuffer, 0, 1024, SocketFlags.None, this.OnReceive, this.socket);
        }

        #region Private methods

        private void WaitForResponse()
        {
            if (this.waitingForResponse)
            {
                // Blocks the calling thread up to 20000 ms. The event is reset before each send and
                // set by OnReceive when the next message arrives.
                if (this.responseEvent.WaitOne(20000, false))
                {
                    Logger.Debug("HandleMessages first block");
                }
                else
                {
                    Logger.Debug("Timeout happened waiting for STARTED too.");
                }
            }
        }

        private void OnReceive(IAsyncResult ar)
        {
            // Holds the same lock as SendMessage and Dispose. A send waits for its response
            // outside the lock, so this handler can take the response in.
            lock (this.sync)
            {
                if (this.IsDisposed)
                {
                    return;
                }

                try
                {
                    Logger.Debug("MosReceiver.OnReceive()");

                    int bytesRead;
                    try
                    {
                        bytesRead = this.socket.EndReceive(ar);

                        Logger.Debug("EndReceive() - bytesRead: " + bytesRead);

                        // Zero bytes means the peer closed the connection.
                        if (bytesRead == 0)
                        {
                            this.HandleDisconnect();
                            return;
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignore closed ones
                        return;
                    }

                    var chars = new char[this.decoder.GetCharCount(this.receiveBuffer, 0, bytesRead)];
                    this.decoder.GetChars(this.receiveBuffer, 0, bytesRead, chars, 0);
                    var s = new string(chars);
                    // Array.Initialize does nothing on a byte array; the buffer keeps old bytes,
                    // which is harmless because only bytesRead bytes are decoded.
                    this.receiveBuffer.Initialize();

                    this.messageBuffer.Write(s);

                    var gotAck = false;
                    while (this.messageBuffer.HasMessage())
                    {
                        var message = this.messageBuffer.GetMessage();
                        var data = message;

                        MosRxTxLogger.Debug(data, true);

                        try
                        {
                            Logger.Debug("Waiting for messages: " + this.waitingForResponse);

                            // A message arriving while a send waits is taken as its response
                            // and ends the wait.
                            if (this.waitingForResponse)
                            {
                                this.responseEvent.Set();
                            }

                            // Cleared before handling, so a send made from the handler or its
                            // event does not wait for a response.
                            this.waitingForResponse = false;
                            this.RaiseMessageReceived(this.protocolAdapter.HandleMessage(data));
                        }
                        catch (Exception ex)
                        {
                            // Carriage returns are replaced so the failing message stays on one
                            // log line. A failing message does not stop the rest from being
                            // handled.
                            Logger.Error("HandleMessage() - " + ex.Message + ": " + data.Replace('\r', ' '));
                        }
                    }

                    // Receiving restarts only after all queued messages are handled, so messages
                    // from one connection are processed in order.
                    this.socket.BeginReceive(this.receiveBuffer, 0, 1024, SocketFlags.None, this.OnReceive, this.socket);
                }
                catch (SocketException ex)
                {
                    Logger.Error("Error in receiving: " + ex);
                    this.HandleDisconnect();
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sends a message to the connected NRCS
        /// </summary>
        /// <param name="message">The message sent</param>
        /// <param name="waitResponse">if true waits for response within 20 seconds</param>
        public void SendMessage(IMOS message, bool waitResponse)
        {
            var wait = false;
            lock (this.sync)
            {
                if (!this.IsDisposed)
                {
                    Logger.Debug("SendMessage: IsDisposed = false");
                    // Save message or code to handle only expected message reply
                    this.expectedMessageId = message.MessageId;

                    // waitResponse is false if this is the response and prevents deadlock
                    this.waitingForResponse = waitResponse;
                    this.responseEvent.Reset();

                    var textData = message.ToString();
                    var data = this.encoding.GetBytes(textData);

                    // A socket that is null, disconnected or not writable within 1 microsecond is
                    // treated as a disconnect.
                    if (this.socket != null && this.socket.Connected && this.socket.Poll(1, SelectMode.SelectWrite))
                    {
                        int sent;
                        try
                        {
                            sent = this.socket.Send(data);
                        }
                        catch (SocketException ex)
                        {
                            // A peer that reset the connection is a disconnect too, so a send to
                            // all clients goes on to the rest.
                            Logger.Error("Could Not Send Message: " + ex.Message);
                            this.HandleDisconnect();
                            return;
                        }

                        if (MosRxTxLogger.IsDebugEnabled)
                        {
                            MosRxTxLogger.Debug("TX: " + textData, true);
                        }
                        else
                        {
                            Logger.Info("TX: " + message.ConversionId + " " + message.GetType());
                        }

                        if (sent > 0)
                        {
                            // waitResponse is false if this is the response and prevents deadlock
                            wait = waitResponse;
                        }
                        else
                        {
                            this.responseEvent.Set();
                            // With a null socket this Poll call throws, so the earlier check keeps
                            // it to a live socket.
                            Logger.Debug("Timeout happened without proper response. Socket available: " + this.socket.Poll(1, SelectMode.SelectWrite));
                        }
                    }
                    else
                    {
                        Logger.Error("Could Not Send Message, Poll return notAvailable " + this.socket.Poll(1, SelectMode.SelectWrite));
                        this.HandleDisconnect();
                    }
                }
            }

            // The wait is outside the lock, so OnReceive can take the response in.
            if (wait)
            {
                this.WaitForResponse();
            }
        }

        private void RaiseMessageReceived(IMOS in_msg)
        {
            if (in_msg != null)
            {
                this.OnMosMessageReceived(new MosMessageReceivedEventArgs(in_msg));
            }
        }

        public void Dispose()
        {
            lock (this.sync)
            {
                if (!this.IsDisposed)
                {
                    // Set first so OnReceive and SendMessage, which check it under the same lock,
                    // stop using the socket.
                    this.IsDisposed = true;
                    Logger.Debug("disposing");

                    if (this.socket != null)
                    {
                        Logger.Debug("socket close");
                        try
                        {
                            // Shutdown throws on an unconnected socket; the catch keeps Close
                            // failures from escaping Dispose.
                            this.socket.Shutdown(SocketShutdown.Both);
                            this.socket.Close();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Error closing the socket: " + ex.Message);
                        }

                        this.socket = null;
                    }
                }
            }
        }

        private void HandleDisconnect()
        {
            // Raises Disconnected only on the first call, so the listener removes the client once.
            if (!this.IsDisposed)
            {
                // Just in case
                Dispose();

                if (this.Disconnected != null)
                {
                    this.Disconnected(this, EventArgs.Empty);
                }
            }
        }

        #endregion
    }
}
