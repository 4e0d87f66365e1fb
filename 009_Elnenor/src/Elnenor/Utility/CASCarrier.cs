/*
 * TCP transport that either listens and accepts clients or dials out, keeping every live socket in
 * a numbered slot list shared by the accept, read and send paths. Each connection gets a
 * background thread that polls the socket and raises DataAppeared; the event handler must then
 * call Receive to take the bytes, which land in the slot's ReceiveBuffer. A send failure, a peer
 * close, Disconnect and Dispose all end in one Close routine, which runs once per connection and
 * raises Disconnected unless the carrier is being disposed. A static name-to-IP history, filled by
 * successful outgoing connects, is shared by every carrier in the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Elnenor.Utility
{
	/// <summary>
	/// TCP carrier under CasTalker and the FlashNet client. As a server it listens on a port and
	/// accepts clients; as a client it connects out. Each connection has a slot (index) and an ID.
	/// A reader thread per connection raises DataAppeared while bytes wait on the socket; the
	/// handler then pulls exactly what it needs with Receive, which leaves them in ReceiveBuffer.
	/// </summary>
	public sealed class CASCarrier : IDisposable
	{
		public enum CommunicationEvents { ClientAccepted, ConnectionMade, Disconnected, DataAppeared }

		public enum OperationModes { Blocking }

		/// <summary>
		/// Client: a connection this carrier accepted as a server. Server: a connection this carrier
		/// made to a server.
		/// </summary>
		public enum ConnectionType { NotAssigned, Client, Server }

		public delegate void CommunicationEventEventHandler(object sender, CommunicationEvents eventType, ConnectionInfo connectionInfo);

		public event CommunicationEventEventHandler CommunicationEvent;

		public class ConnectionInfo
		{
			public int index;
			public string ID;
			public string IP;
			public string Name;
			public int Port;
			public ConnectionType connectionType;
		}

		/// <summary>
		/// Per-slot state; the slot index in connectionInfo is how Send, Receive and Disconnect
		/// find it again.
		/// </summary>
		public class ConnectionInfoEx
		{
			public ConnectionInfo connectionInfo;
			/// <summary>
			/// Local address the listener accepted this client on; it stays null for outgoing
			/// connections.
			/// </summary>
			public string AcceptSocketIP;
			public bool IsAlive;
			public Socket socket;
			/// <summary>
			/// Starts empty and is replaced on every Receive call, so it holds only the bytes of
			/// the latest read.
			/// </summary>
			public byte[] ReceiveBuffer = new byte[0];
			/// <summary>
			/// Set once through Interlocked.Exchange so Close does its work only one time.
			/// </summary>
			internal int Closed;
		}

		/// <summary>
		/// Static and case-insensitive, so names learned by any carrier resolve for all of them.
		/// </summary>
		static readonly Dictionary<string, string> s_IPHistory = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Caps the slot count; slots whose connection has died are reused before the list grows.
		/// </summary>
		readonly int m_MaxConnections;
		readonly List<ConnectionInfoEx> m_Connections = new List<ConnectionInfoEx>();
		readonly List<Socket> m_Listeners = new List<Socket>();
		bool m_Disposed;

		public CASCarrier(int maxConnections)
		{
			m_MaxConnections = maxConnections;
		}

		public bool EnableLog { get; set; }

		public bool IsServer { get { return m_Listeners.Count > 0; } }

		public ConnectionInfoEx this[int index]
		{
			// The index comes from ConnectionInfo.index, and the lock guards against AddConnection
			// replacing a slot at the same time.
			get { lock (m_Connections) return m_Connections[index]; }
		}

		#region Statics
		/// <summary>
		/// This machine's name with its domain, if it has one.
		/// </summary>
		public static string GetFullName()
		{
			IPGlobalProperties props = IPGlobalProperties.GetIPGlobalProperties();
			// For host "ws1" with domain "lab" this gives "ws1.lab"; an empty domain or the text
			// "(none)" gives just "ws1".
			if (string.IsNullOrEmpty(props.DomainName) || props.DomainName == "(none)")
				return props.HostName;
			return props.HostName + "." + props.DomainName;
		}

		public static string GetFullName(string computerName)
		{
			if (string.IsNullOrEmpty(computerName) || IsIP(computerName))
				return computerName;
			try
			{
				// A name DNS cannot resolve comes back unchanged instead of throwing.
				return Dns.GetHostEntry(computerName).HostName;
			}
			catch (SocketException)
			{
				return computerName;
			}
		}

		/// <summary>
		/// The IPv4 addresses of this machine's working network interfaces, loopback last.
		/// </summary>
		public static List<string> GetAllIPs()
		{
			List<string> ips = new List<string>();
			List<string> loopback = new List<string>();
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				// Interfaces that are down are skipped, except the loopback interface, whose
				// addresses are collected separately and appended last.
				if (ni.OperationalStatus != OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					continue;
				foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
				{
					if (ua.Address.AddressFamily != AddressFamily.InterNetwork)
						continue;
					List<string> list = IPAddress.IsLoopback(ua.Address) ? loopback : ips;
					if (!list.Contains(ua.Address.ToString()))
						list.Add(ua.Address.ToString());
				}
			}
			ips.AddRange(loopback);
			return ips;
		}

		/// <summary>
		/// The IPv4 addresses a name resolves to; an IP gives itself, an unknown name none.
		/// </summary>
		public static List<string> GetAllIPs(string computerName)
		{
			List<string> ips = new List<string>();
			if (string.IsNullOrEmpty(computerName))
				return ips;
			if (IsIP(computerName))
			{
				ips.Add(computerName);
				return ips;
			}
			try
			{
				foreach (IPAddress ip in Dns.GetHostAddresses(computerName))
					if (ip.AddressFamily == AddressFamily.InterNetwork && !ips.Contains(ip.ToString()))
						ips.Add(ip.ToString());
			}
			catch (SocketException)
			{
			}
			return ips;
		}

		public static string GetMachineIp()
		{
			List<string> ips = GetAllIPs();
			return ips.Count > 0 ? ips[0] : null;
		}

		public static string GetMachineIp(string computerName)
		{
			List<string> ips = GetAllIPs(computerName);
			return ips.Count > 0 ? ips[0] : null;
		}

		public static bool IsIP(string text)
		{
			IPAddress ip;
			if (string.IsNullOrEmpty(text) || !IPAddress.TryParse(text, out ip))
				return false;
			// IPAddress.TryParse also accepts short IPv4 forms, so "10.1" parses, but it has only
			// two dot-separated parts and is rejected here; IPv6 needs no such check.
			return ip.AddressFamily == AddressFamily.InterNetworkV6 || text.Split('.').Length == 4;
		}

		/// <summary>
		/// The name up to its first dot; an IP stays whole.
		/// </summary>
		public static string GetShortName(string computerName)
		{
			if (string.IsNullOrEmpty(computerName) || IsIP(computerName))
				return computerName;
			int dot = computerName.IndexOf('.');
			return dot < 0 ? computerName : computerName.Substring(0, dot);
		}

		/// <summary>
		/// The IP that a name was last reached at through a carrier, or null.
		/// </summary>
		public static string GetIPFromHistory(string computerName)
		{
			if (string.IsNullOrEmpty(computerName))
				return null;
			lock (s_IPHistory)
			{
				string ip;
				if (s_IPHistory.TryGetValue(computerName, out ip))
					return ip;
				// AddToHistory stores both the full and the short name, so a connect to "ws1.lab"
				// is also found later when asked for "ws1".
				if (s_IPHistory.TryGetValue(GetShortName(computerName), out ip))
					return ip;
			}
			return null;
		}

		static void AddToHistory(string name, string ip)
		{
			// IPs are not recorded as names, so the history maps only real computer names.
			if (string.IsNullOrEmpty(name) || IsIP(name))
				return;
			lock (s_IPHistory)
			{
				s_IPHistory[name] = ip;
				s_IPHistory[GetShortName(name)] = ip;
			}
		}
		#endregion

		#region Server
		/// <summary>
		/// Listens on the port at each IP of the list (at every address when the list is empty).
		/// </summary>
		public void Open(int port, bool reuseAddress, List<string> ipList)
		{
			List<IPAddress> addresses = new List<IPAddress>();
			// IPAddress.Any binds every local interface; otherwise each listed text is parsed, and
			// bad text throws before anything is bound.
			if (ipList == null || ipList.Count == 0)
				addresses.Add(IPAddress.Any);
			else
				foreach (string ip in ipList)
					addresses.Add(IPAddress.Parse(ip));

			foreach (IPAddress address in addresses)
			{
				Socket listener = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, reuseAddress);
				listener.Bind(new IPEndPoint(address, port));
				// Once this listener is added, IsServer becomes true.
				listener.Listen(100);
				lock (m_Listeners)
					m_Listeners.Add(listener);
				Log("Listening on " + listener.LocalEndPoint);
				StartThread(() => AcceptLoop(listener, port), "CASCarrier_Accept");
			}
		}

		void AcceptLoop(Socket listener, int port)
		{
			while (!m_Disposed)
			{
				Socket socket;
				try
				{
					socket = listener.Accept();
				}
				catch (Exception ex)
				{
					// Dispose closes the listener, which makes Accept throw; the disposed flag
					// keeps that expected exit out of the log.
					if (!m_Disposed)
						Log("Accept stopped: " + ex.Message);
					return;
				}

				ConnectionInfo info = new ConnectionInfo();
				info.IP = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
				// An accepted client is known only by its address, so its name starts as its IP.
				info.Name = info.IP;
				info.Port = port;
				info.connectionType = ConnectionType.Client;
				ConnectionInfoEx connection = AddConnection(socket, info);
				// A null result means every slot was in use; AddConnection has already closed the
				// socket.
				if (connection == null)
					continue;
				connection.AcceptSocketIP = ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
				Log("Accepted " + info.IP);
				// Raised before the read thread starts, so handlers see ClientAccepted before any
				// DataAppeared for this connection.
				Raise(CommunicationEvents.ClientAccepted, info);
				StartThread(() => ReadLoop(connection), "CASCarrier_Read");
			}
		}
		#endregion

		#region Client
		/// <summary>
		/// Connects to ip:port and returns the slot index, or -1 with the socket error in error.
		/// </summary>
		public int Connect(string ip, int port, string name, ref int error)
		{
			error = 0;
			IPAddress address;
			// Only literal addresses are accepted; names are not resolved here and fail as
			// HostNotFound.
			if (!IPAddress.TryParse(ip, out address))
			{
				error = (int)SocketError.HostNotFound;
				return -1;
			}

			Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				IAsyncResult ar = socket.BeginConnect(new IPEndPoint(address, port), null, null);
				// Waits at most 5000 ms for the connect; on timeout the socket is closed and
				// TimedOut is returned.
				if (!ar.AsyncWaitHandle.WaitOne(5000))
				{
					socket.Close();
					error = (int)SocketError.TimedOut;
					return -1;
				}
				socket.EndConnect(ar);
			}
			catch (SocketException ex)
			{
				socket.Close();
				error = ex.ErrorCode;
				Log("Connect to " + ip + ":" + port + " failed: " + ex.Message);
				return -1;
			}

			ConnectionInfo info = new ConnectionInfo();
			info.IP = ip;
			info.Name = name;
			info.Port = port;
			info.connectionType = ConnectionType.Server;
			ConnectionInfoEx connection = AddConnection(socket, info);
			if (connection == null)
			{
				error = (int)SocketError.TooManyOpenSockets;
				return -1;
			}
			// Only a connection that got a slot is recorded in the shared name-to-IP history.
			AddToHistory(name, ip);
			Log("Connected to " + name + " " + ip + ":" + port);
			Raise(CommunicationEvents.ConnectionMade, info);
			StartThread(() => ReadLoop(connection), "CASCarrier_Read");
			return info.index;
		}
		#endregion

		#region Connections
		ConnectionInfoEx AddConnection(Socket socket, ConnectionInfo info)
		{
			// Disables Nagle batching so small command packets go out at once.
			socket.NoDelay = true;
			// A reused slot gets a new ID, so IsOnline for an old connection's ID no longer finds
			// a live entry under that ID.
			info.ID = Guid.NewGuid().ToString();
			ConnectionInfoEx ex = new ConnectionInfoEx();
			ex.connectionInfo = info;
			ex.socket = socket;
			ex.IsAlive = true;
			lock (m_Connections)
			{
				// Example with a limit of 2: slots [alive, dead] put the new connection at index
				// 1; with [alive, alive] the socket is refused.
				int index = m_Connections.FindIndex(c => !c.IsAlive);
				if (index < 0 && m_Connections.Count >= m_MaxConnections)
				{
					socket.Close();
					Log("No free slot for " + info.IP);
					return null;
				}
				if (index < 0)
				{
					index = m_Connections.Count;
					m_Connections.Add(ex);
				}
				else
					m_Connections[index] = ex;
				info.index = index;
			}
			return ex;
		}

		void ReadLoop(ConnectionInfoEx ex)
		{
			try
			{
				while (ex.IsAlive && !m_Disposed)
				{
					// Waits up to 0.2 s so the loop re-checks IsAlive and the disposed flag
					// regularly.
					if (!ex.socket.Poll(200000, SelectMode.SelectRead))
						continue;
					// A readable socket with nothing available means the peer closed the
					// connection, so the loop ends and the connection is closed.
					if (ex.socket.Available == 0)
						break;
					try
					{
						// The handler is expected to take the waiting bytes with Receive; bytes it
						// leaves behind make the next poll raise DataAppeared again.
						Raise(CommunicationEvents.DataAppeared, ex.connectionInfo);
					}
					catch (Exception e)
					{
						// A failing handler is only logged; the connection keeps being read.
						Log("DataAppeared handler failed: " + e);
					}
				}
			}
			catch (Exception e)
			{
				Log("Read stopped: " + e.Message);
			}
			Close(ex);
		}

		void Close(ConnectionInfoEx ex)
		{
			// ReadLoop, a failed Send, Disconnect and Dispose can all reach here; only the first
			// caller gets past this check.
			if (Interlocked.Exchange(ref ex.Closed, 1) == 1)
				return;
			ex.IsAlive = false;
			try
			{
				ex.socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			ex.socket.Close();
			Log("Disconnected " + ex.connectionInfo.IP);
			// During Dispose no Disconnected events are raised.
			if (!m_Disposed)
				Raise(CommunicationEvents.Disconnected, ex.connectionInfo);
		}

		public bool IsOnline(string connectionID)
		{
			lock (m_Connections)
				foreach (ConnectionInfoEx ex in m_Connections)
					if (ex.connectionInfo.ID == connectionID)
						return ex.IsAlive;
			return false;
		}

		public void Disconnect(ConnectionInfo connectionInfo)
		{
			Close(this[connectionInfo.index]);
		}

		/// <summary>
		/// Sends the whole buffer; a failed send closes the connection.
		/// </summary>
		public bool Send(ConnectionInfo connectionInfo, byte[] buffer, OperationModes mode)
		{
			ConnectionInfoEx ex = this[connectionInfo.index];
			if (!ex.IsAlive || buffer == null)
				return false;
			try
			{
				// Locking the slot keeps concurrent senders from interleaving their buffers on the
				// stream.
				lock (ex)
				{
					int sent = 0;
					while (sent < buffer.Length)
						sent += ex.socket.Send(buffer, sent, buffer.Length - sent, SocketFlags.None);
				}
				return true;
			}
			catch (Exception e)
			{
				Log("Send to " + connectionInfo.IP + " failed: " + e.Message);
				Close(ex);
				return false;
			}
		}

		/// <summary>
		/// Reads exactly length bytes into the slot's ReceiveBuffer; returns how many came before
		/// the connection ended.
		/// </summary>
		public int Receive(ConnectionInfo connectionInfo, int length, OperationModes mode)
		{
			ConnectionInfoEx ex = this[connectionInfo.index];
			byte[] buffer = new byte[length];
			int received = 0;
			try
			{
				while (received < length)
				{
					// Blocks until data comes; a return of 0 means the peer closed the connection.
					int n = ex.socket.Receive(buffer, received, length - received, SocketFlags.None);
					if (n == 0)
						break;
					received += n;
				}
			}
			catch (Exception e)
			{
				Log("Receive from " + connectionInfo.IP + " failed: " + e.Message);
			}
			if (received < length)
				Array.Resize(ref buffer, received);
			ex.ReceiveBuffer = buffer;
			return received;
		}
		#endregion

		void Raise(CommunicationEvents eventType, ConnectionInfo info)
		{
			// Copied to a local so an unsubscribe between the check and the call cannot null it;
			// handlers run on the carrier's accept and read threads.
			CommunicationEventEventHandler handler = CommunicationEvent;
			if (handler != null)
				handler(this, eventType, info);
		}

		static void StartThread(ThreadStart start, string name)
		{
			Thread thread = new Thread(start);
			thread.Name = name;
			thread.IsBackground = true;
			thread.Start();
		}

		void Log(string message)
		{
			if (EnableLog)
				Trace.WriteLine("CASCarrier: " + message);
		}

		public void Dispose()
		{
			// Set first so the accept and read loops stop and the closes below raise no
			// Disconnected events.
			m_Disposed = true;
			lock (m_Listeners)
			{
				foreach (Socket listener in m_Listeners)
					listener.Close();
				m_Listeners.Clear();
			}
			List<ConnectionInfoEx> connections;
			lock (m_Connections)
				connections = new List<ConnectionInfoEx>(m_Connections);
			foreach (ConnectionInfoEx ex in connections)
				Close(ex);
		}
	}
}
