/*
 * Wraps a CASCarrier socket layer in a connection registry and a set of typed events, for both the
 * accepting (server) side and the connecting (client) side. Connections enter ElnenorConnections
 * when the carrier reports ClientAccepted or ConnectionMade, and are looked up by ID, name or IP
 * for sending and disconnecting. Incoming data is decoded in m_Carrier_CommunicationEvent: a
 * command-type byte, then a length-prefixed parameter string, then a payload whose size is the
 * first parameter. Outgoing commands go straight to the carrier on a server, but on a client they
 * are queued and written by the Sender thread, which Initializer starts only when Port is 0.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using Elnenor.Extensions;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using Elnenor.Win32.Network;
using PridaRex.Servers.MIRS;

namespace Elnenor.Servers
{
	/// <summary>
	///A component which helps you to make server and client calling things simple and short.
	/// </summary>
	public sealed class CasTalker : IDisposable
	{
		#region Private Members
		/// <summary>
		/// Fixed "en" culture used by Contains for lower-casing names, so the comparison does not
		/// depend on the current thread culture.
		/// </summary>
		private CultureInfo m_EnCulture;
		private CASCarrier m_Carrier;
		private ElnenorConnections m_ElnenorConnections;
		private int m_Port;
		/// <summary>
		/// Connection index counter passed by ref to every CASCarrier.Connect call made by the two
		/// AddConnection overloads that take no index argument.
		/// </summary>
		private int m_refConnectionIndex = 0;

		public string m_URLProjectFolder;
		public string m_FullComputerName;
		public string m_GlobalFilesFolder;

		/// <summary>
		/// Commands waiting for the Sender thread; filled by Send(ElnenorConnection, CasCommand)
		/// when the carrier is not a server, and cleared by Dispose.
		/// </summary>
		private ConcurrentQueue<SendJob> m_SendQueue;
		/// <summary>
		/// Keeps the Sender loop running; Dispose sets it false and then signals m_MRESend so the
		/// thread wakes, finds the flag cleared and returns.
		/// </summary>
		private bool m_IsSending = false;
		public Thread m_thSender = null;
		/// <summary>
		/// Wakes the Sender thread; it is created signaled, so the first WaitOne returns at once,
		/// and each Enqueue is followed by Set.
		/// </summary>
		private ManualResetEvent m_MRESend;
		/// <summary>
		/// Passed to the CASCarrier constructor, so both constructors assign it before calling
		/// Initializer.
		/// </summary>
		private int m_MaxAllowedConnections;

		#endregion

		#region Events        
		/// <summary>
		/// Raised on the server side with the command type read from the first payload byte of a
		/// CommandCancel packet.
		/// </summary>
		public delegate void OnCommandCancelEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, CasCommandTypes commandType);
		public event OnCommandCancelEventHandler OnCommandCancel;

		public delegate void OnConnectionMadeEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn);
		public event OnConnectionMadeEventHandler OnConnectionMade;

		/// <summary>
		/// Shares the connection delegate; raised after a HandShake payload has been copied into
		/// the registered connection.
		/// </summary>
		public event OnConnectionMadeEventHandler OnHandShake;

		public delegate void OnMessageEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, int count, string senderName, string message, string[] receivers);
		public event OnMessageEventHandler OnMessage;

		public delegate void OnMessageToEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, string senderName, string message);
		public event OnMessageToEventHandler OnMessageTo;

		public delegate void OnUserListEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, int count, ArrayList userList);
		public event OnUserListEventHandler OnUserList;

		public delegate void OnTaskEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, int count, string senderName, string[] receivers);
		public event OnTaskEventHandler OnTask;

		public delegate void OnTaskToEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, string senderName);
		public event OnTaskToEventHandler OnTaskTo;

		public delegate void OnDisconnectEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn);
		public event OnDisconnectEventHandler OnDisconnect;

		public delegate void OnResponseEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, ResponseTypes response, CasCommandTypes commandtype, string commandID);
		public event OnResponseEventHandler OnResponse;

		public delegate void OnGeneralManagerEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, object obj);
		public event OnGeneralManagerEventHandler OnArchiveCommand;

		public event OnGeneralManagerEventHandler OnMSSCommand;

		public event OnGeneralManagerEventHandler OnMPSCommand;

		public event OnGeneralManagerEventHandler OnMIRSCommand;

		/// <summary>
		/// Client-side event for traffic on ports outside 6210 to 6215; the buffer holds every byte
		/// read until the socket reported nothing more available.
		/// </summary>
		public delegate void OnNoneCommandDataEventHandler(CasTalker objTalker, ElnenorConnection elnenorConn, byte[] recievedBuffer);
		public event OnNoneCommandDataEventHandler OnNoneCommandData;
		#endregion

		/// <summary>
		/// Port is assigned before Initializer because Initializer decides from it whether to start
		/// the Sender thread; Open comes last since it needs the carrier that Initializer creates.
		/// </summary>
		public CasTalker(int port, List<string> ipList, int maxConnections)
		{
			m_MaxAllowedConnections = maxConnections;

			Port = port;
			Initializer();
			// Opens the carrier on this port with the given IP list; the port is non-zero here in
			// normal use, so no Sender thread is started.
			m_Carrier.Open(Port, true, ipList);
		}

		/// <summary>
		/// Port 0 makes Initializer start the Sender thread, and the carrier is not opened;
		/// connections are made later through AddConnection.
		/// </summary>
		public CasTalker(int maxConnections)
		{
			m_MaxAllowedConnections = maxConnections;

			Port = 0;
			Initializer();
		}

		/// <summary>
		/// All accepted connections info 
		/// </summary>
		public ArrayList Users
		{
			get
			{
				// Delegates to the registry, so the list reflects connections added by the carrier
				// events up to this moment.
				return ElnenorConnections.GetUsers();
			}
		}

		public ArrayList AllShares
		{
			get
			{
				// Asks each registered computer for its valid share names and concatenates them in
				// registry order; names shared by several computers appear once per computer.
				ArrayList arr = new ArrayList();
				for (int i = 0; i < ElnenorConnections.Count; i++)
				{
					arr.AddRange(NetworkResourceFinder.GetValidShareNames(ElnenorConnections[i].ComputerName));
				}

				return arr;
			}
		}

		/// <summary>
		/// Gets or Sets the Port
		/// </summary>
		public int Port
		{
			get
			{
				return m_Port;
			}
			set
			{
				m_Port = value;
			}
		}

		public ElnenorConnections ElnenorConnections
		{
			get
			{
				return m_ElnenorConnections;
			}
		}

		/// <summary>
		/// Builds all shared state in a fixed order: the send event, the local full name, the
		/// registry, the carrier with its event hook, the culture and the queue, and then the
		/// Sender thread when Port is 0.
		/// </summary>
		private void Initializer()
		{
			m_MRESend = new ManualResetEvent(true);
			m_FullComputerName = CASCarrier.GetFullName();
			m_ElnenorConnections = new ElnenorConnections();
			m_Carrier = new CASCarrier(m_MaxAllowedConnections);
			// From here on, every accept, connect, disconnect and data arrival reported by the
			// carrier runs through m_Carrier_CommunicationEvent.
			m_Carrier.CommunicationEvent += new CASCarrier.CommunicationEventEventHandler(m_Carrier_CommunicationEvent);
			m_EnCulture = new CultureInfo("en");

			m_SendQueue = new ConcurrentQueue<SendJob>();
			if (Port == 0)//This is AdminClient
			{
				//Start the Sender
				m_IsSending = true;
				m_thSender = new Thread(Sender);
				m_thSender.Name = "Talker_Sender";
				// The Sender thread runs above normal priority and is not marked as a background
				// thread.
				m_thSender.Priority = ThreadPriority.AboveNormal;
				m_thSender.Start();
			}
		}

		/// <summary>
		/// Adds new connection
		/// </summary>
		/// <param name="computerName">Computer name or IP address</param>
		/// <param name="port">Port to connect</param>
		public int AddConnection(string computerName, int port)
		{
			// Returns -10 when a connection to this full name and port is already registered.
			// Otherwise it tries each resolved IP in order and returns the first non-negative
			// index from Connect. If no IP resolves, the result is -1; if every attempt fails, it
			// is the last Connect result.
			ElnenorConnection elnenorConn = Contains(CASCarrier.GetFullName(computerName), port);

			if (elnenorConn == null)
			{
				List<string> ipList = CASCarrier.GetAllIPs(computerName);
				int retIndex = -1;

				foreach (string ip in ipList)
				{
					retIndex = m_Carrier.Connect(ip, port, computerName, ref m_refConnectionIndex);
					if (retIndex >= 0) return retIndex;
				}

				return retIndex;
			}

			return -10;
		}

		/// <summary>
		/// Same as the two-argument overload, except that the caller's alternative IPs are appended
		/// after the resolved ones and so are tried only when every resolved address has failed.
		/// </summary>
		public int AddConnection(string computerName, List<string> alternativeIPs, int port)
		{
			ElnenorConnection elnenorConn = Contains(CASCarrier.GetFullName(computerName), port);
			if (elnenorConn == null)
			{
				List<string> ipList = CASCarrier.GetAllIPs(computerName);
				int retIndex = -1;

				// A null list is skipped, so with no alternatives this behaves exactly like
				// AddConnection(computerName, port).
				if (alternativeIPs != null)
					ipList.AddRange(alternativeIPs);

				foreach (string ip in ipList)
				{
					retIndex = m_Carrier.Connect(ip, port, computerName, ref m_refConnectionIndex);
					if (retIndex >= 0) return retIndex;
				}

				return retIndex;
			}
			return -10;
		}

		/// <summary>
		/// When bAddNewConn is false it behaves like AddConnection(computerName, port) but hands
		/// the caller's index to Connect. When it is true, the duplicate check is skipped, so a
		/// second connection to an already registered name and port can be made.
		/// </summary>
		public int AddConnection(string computerName, int port, bool bAddNewConn, ref int index)
		{
			if (!bAddNewConn)
			{
				ElnenorConnection elnenorConn = Contains(CASCarrier.GetFullName(computerName), port);
				if (elnenorConn == null)
				{
					List<string> ipList = CASCarrier.GetAllIPs(computerName);
					int retIndex = -1;

					foreach (string ip in ipList)
					{
						retIndex = m_Carrier.Connect(ip, port, computerName, ref index);
						if (retIndex >= 0) return retIndex;
					}

					return retIndex;
				}
				return -10;
			}
			else
			{
				List<string> ipList = CASCarrier.GetAllIPs(computerName);
				int retIndex = -1;

				foreach (string ip in ipList)
				{
					retIndex = m_Carrier.Connect(ip, port, computerName, ref index);
					if (retIndex >= 0) return retIndex;
				}

				return retIndex;
			}
		}

		/// <summary>
		/// Combines the alternative-IP and bAddNewConn overloads: the duplicate check runs only
		/// when bAddNewConn is false, resolved IPs are tried before alternativeIps, the caller's
		/// index goes to Connect, and -10 signals an existing match.
		/// </summary>
		public int AddConnection(string computerName, List<string> alternativeIps, int port, bool bAddNewConn, ref int index)
		{
			if (!bAddNewConn)
			{
				ElnenorConnection elnenorConn = Contains(CASCarrier.GetFullName(computerName), port);
				if (elnenorConn == null)
				{
					List<string> ipList = CASCarrier.GetAllIPs(computerName);
					int retIndex = -1;
					if (alternativeIps != null)
						ipList.AddRange(alternativeIps);

					foreach (string ip in ipList)
					{
						retIndex = m_Carrier.Connect(ip, port, computerName, ref index);
						if (retIndex >= 0) return retIndex;
					}

					return retIndex;
				}
				return -10;
			}
			else
			{
				List<string> ipList = CASCarrier.GetAllIPs(computerName);
				int retIndex = -1;
				if (alternativeIps != null)
					ipList.AddRange(alternativeIps);

				foreach (string ip in ipList)
				{
					retIndex = m_Carrier.Connect(ip, port, computerName, ref index);
					if (retIndex >= 0) return retIndex;
				}

				return retIndex;
			}
		}

		/// <summary>
		/// Determines if a client is still connected
		/// </summary>
		/// <param name="connection">The connection to control</param>
		public bool IsOnline(ElnenorConnection connection)
		{
			// Checks by the carrier connection ID stored on the connection, not by name or port.
			return m_Carrier.IsOnline(connection.ConnInfoEx.connectionInfo.ID);
		}

		/// <summary>
		/// Sends straight to the carrier in blocking mode and bypasses the send queue, even on a
		/// client; IDs not found in the registry are skipped.
		/// </summary>
		public void Send(String[] ConnectionIDs, CasCommand cmd)
		{
			for (int i = 0; i < ConnectionIDs.Length; ++i)
				if (ElnenorConnections[ConnectionIDs[i]] != null)
					m_Carrier.Send(ElnenorConnections[ConnectionIDs[i]].ConnInfoEx.connectionInfo, cmd.package, CASCarrier.OperationModes.Blocking);
		}

		/// <summary>
		/// Single-ID form of the overload above; an unknown ID sends nothing.
		/// </summary>
		public void Send(String ConnectionID, CasCommand cmd)
		{
			if (ElnenorConnections[ConnectionID] != null)
				m_Carrier.Send(ElnenorConnections[ConnectionID].ConnInfoEx.connectionInfo, cmd.package, CASCarrier.OperationModes.Blocking);
		}

		/// <summary>
		/// Sends a command
		/// </summary>
		/// <param name="cmd">The command to send</param>
		/// <param name="ComputerName">Computer name to send command</param>
		/// <param name="port">Port to send command</param>
		public bool Send(CasCommand cmd, string ComputerName, int port)
		{
			// Finds the connection with Contains, so the name may also match its IP or carrier
			// name; returns false when nothing matches or Send rejects it.
			ElnenorConnection elnenorConn = Contains(ComputerName, port);
			return elnenorConn != null && Send(elnenorConn, cmd);
		}

		/// <summary>
		/// Send a command back to the client
		/// </summary>
		/// <param name="elnenorConn">The elnenor connection to control</param>
		/// <param name="cmd">The package to send back</param>
		public bool Send(ElnenorConnection elnenorConn, CasCommand cmd)
		{
			// Returns false without sending when the connection is unassigned, has no socket, is
			// not alive or has no ID. True means the command was written on a server or queued on
			// a client, not that it was delivered.
			if (elnenorConn == null) return false;
			if (elnenorConn.ConnectionType == CASCarrier.ConnectionType.NotAssigned) return false;

			CASCarrier.ConnectionInfoEx connInfoEx = elnenorConn.ConnInfoEx;
			if (connInfoEx.socket == null) return false;
			if (!connInfoEx.IsAlive) return false;
			if (connInfoEx.connectionInfo.ID == null) return false;

			// A server writes synchronously on the calling thread; a client queues the job, and
			// Set wakes the Sender thread, which writes the jobs in order with a pause between
			// them.
			if (m_Carrier.IsServer)
				m_Carrier.Send(connInfoEx.connectionInfo, cmd.package, CASCarrier.OperationModes.Blocking);
			else
			{
				m_SendQueue.Enqueue(new SendJob(elnenorConn, cmd));
				m_MRESend.Set();
			}

			return true;
		}

		/// <summary>
		/// Each connection goes through Send(ElnenorConnection, CasCommand), so unusable ones are
		/// skipped silently and no result is returned.
		/// </summary>
		public void Send(ElnenorConnections elnenorConns, CasCommand cmd)
		{
			for (int i = 0; i < elnenorConns.Count; i++)
				Send(elnenorConns[i], cmd);
		}

		/// <summary>
		/// Broadcasts to the whole registry in index order, with the same silent skipping.
		/// </summary>
		public void Send(CasCommand cmd)
		{
			for (int i = 0; i < ElnenorConnections.Count; i++)
				Send(ElnenorConnections[i], cmd);
		}

		/// <summary>
		/// Collects Administrator-level connections whose non-null ProjectID equals the given
		/// connection's ProjectID; the given connection is included when it is itself such an
		/// administrator.
		/// </summary>
		public ElnenorConnections GetMyAdmins(ElnenorConnection elnenorConn)
		{
			ElnenorConnections cs = new ElnenorConnections();

			for (int i = 0; i < m_ElnenorConnections.Count; i++)
			{
				ElnenorConnection mc = m_ElnenorConnections[i];
				if (mc.SecurityLevel == CasSecurityLevel.Administrator && mc.ProjectID != null && mc.ProjectID == elnenorConn.ProjectID)
				{
					cs.Add(mc);
				}
			}

			return cs;
		}

		/// <summary>
		/// Looks if this client registered
		/// </summary>
		/// <param name="computerName">The client's name</param>
		/// <param name="port">The client's port</param>
		public ElnenorConnection Contains(string computerName, int port)
		{
			// A null name returns null. For each registered connection the port must match, and
			// then any of three checks succeeds: a case-insensitive match on ComputerName, or an
			// exact-case match on the carrier IP or carrier Name, where those are not empty. The
			// first connection that matches is returned.
			if (computerName != null)
				for (int i = 0; i < ElnenorConnections.Count; i++)
				{
					ElnenorConnection elnenorConn = ElnenorConnections[i];
					if (elnenorConn.ComputerName.ToLower(m_EnCulture).Equals(computerName.ToLower(m_EnCulture)) && elnenorConn.Port == port)
						return elnenorConn;

					if (!string.IsNullOrEmpty(elnenorConn.ConnInfoEx.connectionInfo.IP))
					{
						if (elnenorConn.ConnInfoEx.connectionInfo.IP.Equals(computerName) && elnenorConn.Port == port)
							return elnenorConn;

						if (!string.IsNullOrEmpty(elnenorConn.ConnInfoEx.connectionInfo.Name))
							if (elnenorConn.ConnInfoEx.connectionInfo.Name.Equals(computerName) && elnenorConn.Port == port)
								return elnenorConn;
					}
				}

			return null;
		}

		public void Disconnect(ElnenorConnection metusconn)
		{
			// A null connection is ignored; otherwise the carrier closes it, and any Disconnected
			// event arrives through m_Carrier_CommunicationEvent.
			if (metusconn == null) return;

			m_Carrier.Disconnect(metusconn.ConnInfoEx.connectionInfo);
		}

		/// <summary>
		/// Disconnects a client
		/// </summary>
		/// <param name="computerName">The client to disconnect</param>
		/// <param name="port">The port the client is on</param>
		public void Disconnect(string computerName, int port)
		{
			// Looks the connection up with Contains first, so an unknown name and port does
			// nothing.
			ElnenorConnection elnenorConn = Contains(computerName, port);
			if (elnenorConn != null)
				m_Carrier.Disconnect(elnenorConn.ConnInfoEx.connectionInfo);
		}

		/// <summary>
		/// Reads one byte holding the parameter length, so the parameter string can be at most 255
		/// bytes, then reads that many bytes and decodes the entire ReceiveBuffer as UTF-8. Callers
		/// use element 0 as the payload length that follows.
		/// </summary>
		private string[] GetParameters(CASCarrier.ConnectionInfo connInfo)
		{
			m_Carrier.Receive(connInfo, 1, CASCarrier.OperationModes.Blocking);
			int LengthCommandParameters = m_Carrier[connInfo.index].ReceiveBuffer[0];

			m_Carrier.Receive(connInfo, LengthCommandParameters, CASCarrier.OperationModes.Blocking);

			string StrCommandParameters = Encoding.UTF8.GetString(m_Carrier[connInfo.index].ReceiveBuffer);

			// For example, parameters that decode to "120", "x", "2" and "bob", joined by the
			// separator, give a four-element array; callers would then read a payload of 120
			// bytes.
			return StrCommandParameters.Split(CasStatics.STRING_SEPERATOR_CHAR);
		}

		public void SetLogForSocket(bool enable)
		{
			m_Carrier.EnableLog = enable;
		}

		/// <summary>
		/// Drains the queue on its own thread. Resetting the event before draining means a Set that
		/// comes during the drain leaves the event signaled, so the next WaitOne returns at once
		/// and that job is still sent. A job with no connection or no package is dropped.
		/// </summary>
		void Sender()
		{
			do
			{
				m_MRESend.WaitOne();
				m_MRESend.Reset();

				while (m_SendQueue.Count > 0)
				{
					// Checked before every dequeue, so after Dispose no further job is written
					// even if the queue still holds items.
					if (!m_IsSending)
						return;

					SendJob sendJob;
					if (!m_SendQueue.TryDequeue(out sendJob))
						break;

					if (sendJob.Mconn != null && sendJob.Command.package != null)
					{
						m_Carrier.Send(sendJob.Mconn.ConnInfoEx.connectionInfo, sendJob.Command.package, CASCarrier.OperationModes.Blocking);
					}

					// Spaces consecutive writes by 17 ms, so a burst of 10 queued commands takes
					// at least about 170 ms to drain.
					Thread.Sleep(17);
				}
			} while (m_IsSending);
		}

		/// <summary>
		/// Inclusive range check; on the client side it chooses between command decoding and raw
		/// reading of incoming data.
		/// </summary>
		private bool IsElnenorPorts(int port)
		{
			if (port >= 6210 && port <= 6215)
				return true;

			return false;
		}

		/// <summary>
		/// Handles every carrier notification. A connection of type Client is a remote peer that
		/// connected to us, so that branch is server-side handling; otherwise this instance made
		/// the outgoing connection. The carrier's ConnectionInfo ID is used as the key into the
		/// registry throughout.
		/// </summary>
		private void m_Carrier_CommunicationEvent(object sender, CASCarrier.CommunicationEvents eventType, CASCarrier.ConnectionInfo connectionInfo)
		{
			//if server event
			if (connectionInfo.connectionType == CASCarrier.ConnectionType.Client)
			{
				switch (eventType)
				{
					case CASCarrier.CommunicationEvents.ClientAccepted:
						{
							ElnenorConnection elnenorConn = new ElnenorConnection();
							// The registry entry wraps the carrier's own connection record at this
							// index, so liveness and socket checks in Send see the carrier's
							// state.
							elnenorConn.ConnInfoEx = m_Carrier[connectionInfo.index];

							ElnenorConnections.Add(elnenorConn);

							if (OnConnectionMade != null) OnConnectionMade(this, elnenorConn);
						}
						break;
					case CASCarrier.CommunicationEvents.Disconnected:
						{
							try
							{
								if (OnDisconnect != null)
								{
									// Each handler is invoked separately inside the try; an
									// exception from any handler is caught and discarded, and
									// handlers later in the list are not run.
									Delegate[] dels = OnDisconnect.GetInvocationList();
									foreach (Delegate del in dels)
									{
										del.DynamicInvoke(this, ElnenorConnections[connectionInfo.ID]);
									}
								}
							}
							catch (Exception) { }
						}
						break;
					case CASCarrier.CommunicationEvents.DataAppeared:

						// The first byte of every framed packet is the command type, and it
						// selects the decoding below.
						m_Carrier.Receive(connectionInfo, 1, CASCarrier.OperationModes.Blocking);

						CasCommandTypes type = (CasCommandTypes)m_Carrier[connectionInfo.index].ReceiveBuffer[0];
						switch (type)
						{
							case CasCommandTypes.HandShake:
								{
									// The payload is a serialized ElnenorConnection; its fields
									// are copied onto the registered entry, so that entry keeps
									// its carrier record.
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									ElnenorConnection knownMc = MtsConverter.ToElnenorConnection(m_Carrier[connectionInfo.index].ReceiveBuffer);
									//permanent information
									ElnenorConnection myMc = ElnenorConnections[connectionInfo.ID];
									// When the ID is not registered the method returns, but only
									// after the payload has been read, so the stream stays aligned
									// for the next packet.
									if (myMc == null) return;
									myMc.ComputerName = knownMc.ComputerName;
									myMc.ProjectID = knownMc.ProjectID;
									myMc.ProjectName = knownMc.ProjectName;
									myMc.ProjectType = knownMc.ProjectType;
									myMc.Metususers = knownMc.Metususers;
									myMc.DatabaseInfo = knownMc.DatabaseInfo;

									// A user whose MessageID is empty gets a new GUID string
									// before it is stored.
									if (knownMc.Metususer != null && string.IsNullOrEmpty(knownMc.Metususer.MessageID))
										knownMc.Metususer.MessageID = Guid.NewGuid().ToString();

									myMc.Metususer = knownMc.Metususer;
									myMc.ShareNames = knownMc.ShareNames;
									myMc.ShareFilterEnable = knownMc.ShareFilterEnable;
									myMc.ConnParam = knownMc.ConnParam;
									myMc.MPSExists = knownMc.MPSExists;
									myMc.RemotehostIP = knownMc.RemotehostIP;

									if (OnHandShake != null) OnHandShake(this, myMc);
								}
								break;
							case CasCommandTypes.Message:
								{
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									// Example: with parameters[2] equal to "2" and a payload
									// "a|b|hello", msgs is ["a","b","hello"]; the handler gets
									// count 2, sender parameters[3], message msgs[2] = "hello",
									// and the whole msgs array as receivers.
									string strMessages = Encoding.UTF8.GetString(m_Carrier[connectionInfo.index].ReceiveBuffer);

									string[] msgs = strMessages.Split(CasStatics.STRING_SEPERATOR_CHAR);

									int receiverCount = Convert.ToInt32(parameters[2]);

									if (OnMessage != null) OnMessage(this, ElnenorConnections[connectionInfo.ID], receiverCount, parameters[3], msgs[receiverCount], msgs);
								}
								break;
							case CasCommandTypes.Task:
								{
									string[] parameters = GetParameters(connectionInfo);

									// The payload holds the receiver list only; the count comes
									// from parameters[2] and the sender name from parameters[3].
									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									string receivers = Encoding.UTF8.GetString(m_Carrier[connectionInfo.index].ReceiveBuffer);
									string[] recList = receivers.Split(CasStatics.STRING_SEPERATOR_CHAR);

									int receiverCount = Convert.ToInt32(parameters[2]);

									if (OnTask != null) OnTask(this, ElnenorConnections[connectionInfo.ID], receiverCount, parameters[3], recList);
								}
								break;
							case CasCommandTypes.CommandCancel:
								{
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									// The cancelled command type is the first byte of the payload.
									if (OnCommandCancel != null) OnCommandCancel(this, ElnenorConnections[connectionInfo.ID], (CasCommandTypes)m_Carrier[connectionInfo.index].ReceiveBuffer[0]);
								}
								break;
							case CasCommandTypes.ArchiveManager:
								{
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									if (OnArchiveCommand != null)
									{
										ElnenorConnection elnenorConn = ElnenorConnections[connectionInfo.ID];
										OnArchiveCommand(this, elnenorConn, MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
									}
								}
								break;
							case CasCommandTypes.MSSManager:
								{
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									if (OnMSSCommand != null)
									{
										// The deserialized payload is cast to CasMSSPackage, so an
										// object of any other type throws InvalidCastException
										// here.
										OnMSSCommand(this, ElnenorConnections[connectionInfo.ID], (CasMSSPackage)MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
									}
								}
								break;
							case CasCommandTypes.MPSManager:
								{
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									if (OnMPSCommand != null)
									{
										OnMPSCommand(this, ElnenorConnections[connectionInfo.ID], MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
									}
								}
								break;
							case CasCommandTypes.MIRS:
								{
									string[] parameters = GetParameters(connectionInfo);

									m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
									if (OnMIRSCommand != null)
									{
										// The deserialized payload is cast to MIRSJob before it is
										// handed to the handler.
										OnMIRSCommand(this, ElnenorConnections[connectionInfo.ID], (MIRSJob)MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
									}
								}
								break;
							default:
								// An unknown type byte drains whatever is available, then answers
								// with a plain ASCII line naming both IPs.
								m_Carrier.Receive(connectionInfo, m_Carrier[connectionInfo.index].socket.Available, CASCarrier.OperationModes.Blocking);
								byte[] responder = System.Text.Encoding.ASCII.GetBytes("Hello from " + CasServersStatics.IP + " to " + connectionInfo.IP + "\r\n");
								m_Carrier.Send(connectionInfo, responder, CASCarrier.OperationModes.Blocking);
								break;
						}
						break;
				}
			}
			else //client event
			{
				switch (eventType)
				{
					case CASCarrier.CommunicationEvents.ConnectionMade:

						// On the client side, the port and name come from the carrier's connection
						// info; the handshake later overwrites ComputerName.
						ElnenorConnection elnenorC = new ElnenorConnection();
						elnenorC.ConnInfoEx = m_Carrier[connectionInfo.index];
						elnenorC.Port = connectionInfo.Port;
						elnenorC.ComputerName = connectionInfo.Name;
						ElnenorConnections.Add(elnenorC);
						if (OnConnectionMade != null) OnConnectionMade(this, elnenorC);
						break;
					case CASCarrier.CommunicationEvents.Disconnected:
						if (OnDisconnect != null) OnDisconnect(this, ElnenorConnections[connectionInfo.ID]);
						break;
					// Traffic from ports 6210 to 6215 is decoded as framed commands; anything else
					// is read raw and given to OnNoneCommandData.
					case CASCarrier.CommunicationEvents.DataAppeared:
						if (!IsElnenorPorts(connectionInfo.Port))
						{
							// The 100 ms pauses before each read let more bytes arrive, so the
							// loop below ends only when the socket has stayed empty for one pause.
							Thread.Sleep(100);
							m_Carrier.Receive(connectionInfo, m_Carrier[connectionInfo.index].socket.Available, CASCarrier.OperationModes.Blocking);

							// The buffer starts at no less than 0xC8000 bytes and doubles when
							// needed. For example, a first read of 500 bytes puts offset at 500,
							// and a second read of 1000 bytes is copied at 500, leaving offset at
							// 1500.
							byte[] buffer = new byte[Math.Max(0xC8000, m_Carrier[connectionInfo.index].ReceiveBuffer.Length)];
							Array.Copy(m_Carrier[connectionInfo.index].ReceiveBuffer, buffer, m_Carrier[connectionInfo.index].ReceiveBuffer.Length);
							int offset = m_Carrier[connectionInfo.index].ReceiveBuffer.Length;
							Thread.Sleep(100);
							while (m_Carrier[connectionInfo.index].socket.Available > 0)
							{
								m_Carrier.Receive(connectionInfo, m_Carrier[connectionInfo.index].socket.Available, CASCarrier.OperationModes.Blocking);
								if (offset + m_Carrier[connectionInfo.index].ReceiveBuffer.Length > buffer.Length)
									Array.Resize(ref buffer, Math.Max(buffer.Length * 2, offset + m_Carrier[connectionInfo.index].ReceiveBuffer.Length));
								Array.Copy(m_Carrier[connectionInfo.index].ReceiveBuffer, 0, buffer, offset, m_Carrier[connectionInfo.index].ReceiveBuffer.Length);
								offset = offset + m_Carrier[connectionInfo.index].ReceiveBuffer.Length;
								Thread.Sleep(100);
							}

							// Trims the buffer to the bytes actually collected, 1500 in the
							// example above.
							Array.Resize(ref buffer, offset);
							if (OnNoneCommandData != null)
							{
								OnNoneCommandData(this, ElnenorConnections[connectionInfo.ID], buffer);
							}
						}
						else
						{
							m_Carrier.Receive(connectionInfo, 1, CASCarrier.OperationModes.Blocking);
							CasCommandTypes type = (CasCommandTypes)m_Carrier[connectionInfo.index].ReceiveBuffer[0];
							switch (type)
							{
								case CasCommandTypes.HandShake:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										// The client copies AlternativeIP from the peer but not
										// ShareNames, ShareFilterEnable or MPSExists, and it does
										// not fill in an empty MessageID.
										ElnenorConnection elnenorConn = MtsConverter.ToElnenorConnection(m_Carrier[connectionInfo.index].ReceiveBuffer);
										//permanent information
										ElnenorConnection myElnenorConn = ElnenorConnections[connectionInfo.ID];
										if (myElnenorConn == null) return;
										myElnenorConn.ComputerName = elnenorConn.ComputerName;
										myElnenorConn.ProjectID = elnenorConn.ProjectID;
										myElnenorConn.ProjectName = elnenorConn.ProjectName;
										myElnenorConn.ProjectType = elnenorConn.ProjectType;
										myElnenorConn.Metususers = elnenorConn.Metususers;
										myElnenorConn.Metususer = elnenorConn.Metususer;
										myElnenorConn.DatabaseInfo = elnenorConn.DatabaseInfo;
										myElnenorConn.AlternativeIP = elnenorConn.AlternativeIP;
										myElnenorConn.ConnParam = elnenorConn.ConnParam;
										myElnenorConn.RemotehostIP = elnenorConn.RemotehostIP;

										if (OnHandShake != null) OnHandShake(this, ElnenorConnections[connectionInfo.ID]);
									}
									break;
								case CasCommandTypes.MessageTo:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										string message = Encoding.UTF8.GetString(m_Carrier[connectionInfo.index].ReceiveBuffer);
										if (OnMessageTo != null) OnMessageTo(this, ElnenorConnections[connectionInfo.ID], parameters[2], message);
									}
									break;
								case CasCommandTypes.TaskTo:
									{
										string[] parameters = GetParameters(connectionInfo);
										// TaskTo carries no payload, so no second Receive is made;
										// the first parameter is passed as the sender name.
										if (OnTaskTo != null) OnTaskTo(this, ElnenorConnections[connectionInfo.ID], parameters[0]);
									}
									break;
								case CasCommandTypes.UserList:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										ArrayList userList = MtsConverter.ToArrayList(m_Carrier[connectionInfo.index].ReceiveBuffer);
										// The count passed to the handler is the length of the
										// deserialized list.
										if (OnUserList != null) OnUserList(this, ElnenorConnections[connectionInfo.ID], userList.Count, userList);
									}
									break;
								case CasCommandTypes.Response:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										// The payload's first byte is the response type and its
										// second byte is the command it answers; no command ID is
										// decoded, so null is passed.
										if (OnResponse != null) OnResponse(this, ElnenorConnections[connectionInfo.ID], (ResponseTypes)m_Carrier[connectionInfo.index].ReceiveBuffer[0], (CasCommandTypes)m_Carrier[connectionInfo.index].ReceiveBuffer[1], null);
									}
									break;
								case CasCommandTypes.ArchiveManager:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										if (OnArchiveCommand != null)
										{
											ElnenorConnection elnenorConn = ElnenorConnections[connectionInfo.ID];
											OnArchiveCommand(this, elnenorConn, MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
										}
									}
									break;
								case CasCommandTypes.MSSManager:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										if (OnMSSCommand != null)
										{
											OnMSSCommand(this, ElnenorConnections[connectionInfo.ID], (CasMSSPackage)MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
										}
									}
									break;
								case CasCommandTypes.MPSManager:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										if (OnMPSCommand != null)
										{
											OnMPSCommand(this, ElnenorConnections[connectionInfo.ID], MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
										}
									}
									break;
								case CasCommandTypes.MIRS:
									{
										string[] parameters = GetParameters(connectionInfo);

										m_Carrier.Receive(connectionInfo, Convert.ToInt32(parameters[0]), CASCarrier.OperationModes.Blocking);
										if (OnMIRSCommand != null)
										{
											OnMIRSCommand(this, ElnenorConnections[connectionInfo.ID], (MIRSJob)MtsConverter.ToObject(m_Carrier[connectionInfo.index].ReceiveBuffer));
										}
									}
									break;
								default:
									// Unknown types are drained and ignored; unlike the server
									// side, no reply is sent.
									m_Carrier.Receive(connectionInfo, m_Carrier[connectionInfo.index].socket.Available, CASCarrier.OperationModes.Blocking);
									break;
							}
						}
						break;
				}
			}
		}

		public void Dispose()
		{
			// Clearing first, and then setting the flag and waking the thread, lets the Sender
			// wake to an empty queue and a false flag, so its loop ends.
			if (m_SendQueue != null)
				m_SendQueue.Clear();

			m_IsSending = false;
			if (m_MRESend != null)
				m_MRESend.Set();

			if (m_Carrier != null)
				m_Carrier.Dispose();
		}
	}
}
