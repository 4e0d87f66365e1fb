/*
 * Talks to a FlashNet server over one socket connection held by a CASCarrier, trying the first
 * cluster node and falling back to the second. Connect opens the link, but Send only gets its
 * connection handle when the carrier raises ConnectionMade, so Send depends on that event having
 * fired. Send clears the shared reply text, writes the command and polls until the text parses as
 * a whole reply. Meanwhile the DataAppeared handler appends incoming bytes to that same text. A
 * lock keeps one command and its reply from mixing with another.
 */
using System;
using System.Net.Sockets;
using System.Text;
using Elnenor.Library;
using Elnenor.Utility;

namespace PridaRex.FlashNetSGL
{
    /// <summary>
    /// Operation result
    /// </summary>
    public class FlashNetSGLOperationResult
    {
        public string ErrorString { get; set; }
        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// Connect tries ClusterNode1 first and ClusterNode2 only when that fails; each may be a host
    /// name or an IP address, and both use PortNumber.
    /// </summary>
    public class FlashNetSGLServerParam
    {
        public string ClusterNode1 { get; set; }
        public string ClusterNode2 { get; set; }
        public int PortNumber { get; set; }
    }

    public class FlashNetSGLArchiveParam
    {
        public string GUID { get; set; }
        public string FullFileName { get; set; }
        public string VolumeGroup { get; set; }
        public string UserName { get; set; }
        public int VerifyFiles { get; set; } // 0, 1, 2
        public string DisplayName { get; set; }
    }


    public class FlashNetSGLRestoreParam
    {
        public string GUID { get; set; }
        public string FullFileName { get; set; }
        public string VolumeGroup { get; set; }
        public string UserName { get; set; }
        public int VerifyFiles { get; set; } // 0, 1, 2
    }

    // Communication with SGL FlashNet Server
    public sealed class FlashNetServerTalker : IDisposable
    {
        /// <summary>
        /// Owns the socket; Dispose sets it to null, after which Connect and Send cannot be used.
        /// </summary>
        private CASCarrier m_Carrier;
        /// <summary>
        /// Filled only by the ConnectionMade event; its index selects the socket slot that the
        /// event handler and Send read from.
        /// </summary>
        private CASCarrier.ConnectionInfo m_FlashNetConnection;
        private FlashNetSGLServerParam m_ServerParam;
        private bool m_bIsServerConnected;
        /// <summary>
        /// Reply text for the command in progress; Send resets it to null and polls it, and the
        /// DataAppeared handler is its only other writer.
        /// </summary>
        private string m_strlastResponce;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server">SGL Flashnet Server Info</param>
        public FlashNetServerTalker(FlashNetSGLServerParam server)
        {
            m_ServerParam = server;
            m_Carrier = new CASCarrier(16); // set buffer to 16 bytes to reduce the memory usage
            m_Carrier.CommunicationEvent += m_Carrier_CommunicationEvent;
        }

        /// <summary>
        /// Connect
        /// </summary>
        /// <returns>-1 means failed</returns>
        public int Connect()
        {
            int error = 0;
            int nIndex = -1;
            string clusterNode1Ip = m_ServerParam.ClusterNode1;
            if (!CASCarrier.IsIP(m_ServerParam.ClusterNode1))
            {
                // Translate Name to IP
                clusterNode1Ip = CASCarrier.GetMachineIp(m_ServerParam.ClusterNode1);
            }
            string clusterNode2Ip = m_ServerParam.ClusterNode2;
            if (!CASCarrier.IsIP(m_ServerParam.ClusterNode2))
            {
                // Translate Name to IP
                clusterNode2Ip = CASCarrier.GetMachineIp(m_ServerParam.ClusterNode2);
            }

            nIndex = m_Carrier.Connect(clusterNode1Ip, m_ServerParam.PortNumber, m_ServerParam.ClusterNode1, ref error);
            if (nIndex < 0)
            {
                nIndex = m_Carrier.Connect(clusterNode2Ip, m_ServerParam.PortNumber, m_ServerParam.ClusterNode2, ref error);
            }
            return nIndex;
        }

        /// <summary>
        /// Callback event for SGL CASCarrier
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventType"></param>
        /// <param name="connectionInfo"></param>
        private void m_Carrier_CommunicationEvent(object sender, CASCarrier.CommunicationEvents eventType, CASCarrier.ConnectionInfo connectionInfo)
        {
            switch (eventType)
            {
                case CASCarrier.CommunicationEvents.DataAppeared:
                    if (m_Carrier[m_FlashNetConnection.index].socket.Available > 0)
                    {
                        using (System.IO.MemoryStream receiveOriginal = new System.IO.MemoryStream())
                        {
                            // Each Receive asks for the byte count the socket reports as waiting,
                            // and the data is then taken from the slot's ReceiveBuffer.
                            m_Carrier.Receive(m_FlashNetConnection, m_Carrier[m_FlashNetConnection.index].socket.Available, CASCarrier.OperationModes.Blocking);
                            byte[] chunk = m_Carrier[m_FlashNetConnection.index].ReceiveBuffer;
                            receiveOriginal.Write(chunk, 0, chunk.Length);
                            // Short pauses let the rest of a reply arrive, so one reply is joined
                            // from several chunks. A reply that arrives more slowly is split
                            // across two events; the later part is added to the earlier one.
                            System.Threading.Thread.Sleep(100);
                            while (m_Carrier[m_FlashNetConnection.index].socket.Available > 0)
                            {
                                m_Carrier.Receive(m_FlashNetConnection, m_Carrier[m_FlashNetConnection.index].socket.Available, CASCarrier.OperationModes.Blocking);
                                chunk = m_Carrier[m_FlashNetConnection.index].ReceiveBuffer;
                                receiveOriginal.Write(chunk, 0, chunk.Length);
                                System.Threading.Thread.Sleep(10);
                            }
                            // GetBuffer returns the stream's whole backing array, which can be
                            // longer than the data written, so decoding is bounded by Length.
                            string result = Encoding.UTF8.GetString(receiveOriginal.GetBuffer(), 0, (int)receiveOriginal.Length);
                            // Appending to null yields just the new text, so the first chunk after
                            // Send's reset starts the reply.
                            m_strlastResponce += result;
                        }
                    }
                    break;
                case CASCarrier.CommunicationEvents.Disconnected:
                    m_bIsServerConnected = false;
                    break;
                case CASCarrier.CommunicationEvents.ConnectionMade:
                    // Only here does the talker learn its connection handle; Send and the
                    // DataAppeared branch both index the carrier with it.
                    m_FlashNetConnection = connectionInfo;
                    m_bIsServerConnected = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Serialises Send so that the shared reply text belongs to one command at a time.
        /// </summary>
        private object m_objSyncSend = new object();

        /// <summary>
        /// Send
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public string Send(string cmd)
        {
            lock (m_objSyncSend)
            {
                // Cleared before sending so that text left from an earlier reply cannot make the
                // wait loop end at once.
                m_strlastResponce = null;
                if (m_Carrier[m_FlashNetConnection.index].IsAlive)
                {
                    m_Carrier.Send(m_FlashNetConnection, Encoding.UTF8.GetBytes(cmd), CASCarrier.OperationModes.Blocking);
                    System.Threading.Thread.Sleep(50);
                    // Waits with no timeout while the connection is alive, until the reply is a
                    // whole Reply document. If the connection drops first, this returns what came
                    // (null when nothing did).
                    while (m_Carrier[m_FlashNetConnection.index].IsAlive && ReplyDTO.Generate(m_strlastResponce) == null)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    return m_strlastResponce;
                }
                else
                {
                    throw new Exception("Connection is not alive");
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (m_Carrier != null)
            {
                m_Carrier.Dispose();
            }
            m_Carrier = null;
        }
    }
}
