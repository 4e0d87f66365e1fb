/*
 * Keeps track of client connections and the users behind them. ElnenorConnection holds
 * per-connection data, and its live socket details are reached through ConnInfoEx.
 * ElnenorConnections wraps a thread-safe list of connections. It offers lookups by index,
 * connection ID, IP and port, or name and port, and two ways of building user lists from the
 * connections. ElnenorUser and ElnenorUsers are the serializable user records those lists carry.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Utility;
using static Elnenor.Utility.CASCarrier;
using Elnenor.Library;
using Elnenor.Library.Enums;
namespace Elnenor.Servers
{
	#region .: ElnenorConnection :.
	[Serializable]
	public class ElnenorConnection
	{
		[NonSerialized] public int Port;
        public string ComputerName = String.Empty;
		public string ProjectName;
		public string ProjectID;
		public CasProjectType ProjectType;
		/// <summary>
		/// Port, ConnInfoEx and CreatedDate are marked NonSerialized, so a copy made by binary
		/// serialization comes back without them, and the Online and Connection* properties then
		/// have no ConnInfoEx to read.
		/// </summary>
		[NonSerialized]public ConnectionInfoEx ConnInfoEx;
		public DatabaseInfo DatabaseInfo;
		public ArrayList ShareNames;
		public CasSecurityLevel SecurityLevel;
        public ElnenorUsers Metususers;
		public CasNetConnParam ConnParam;
		public string ApplicationID;
        public string NickName;
       
		public bool ShareFilterEnable = true;
		public ElnenorUser Metususer;
		public bool MPSExists;
        public string AlternativeIP;
        public string RemotehostIP = "";
		[NonSerialized]public DateTime CreatedDate;
		public ElnenorConnection()
		{
			// CreatedDate is local time taken at construction, and Metususers starts as an empty
			// list rather than null.
			this.CreatedDate = DateTime.Now;
			this.Metususers = new ElnenorUsers();
		}
		public override string ToString()
		{
			return this.ComputerName;
		}

        /// <summary>
        /// Online, ConnectionType, ConnectionID and ConnectionIndex all read through ConnInfoEx, so
        /// it must be set before any of them is used.
        /// </summary>
        public bool Online { get { return this.ConnInfoEx.IsAlive; } }

		public ConnectionType ConnectionType { get { return this.ConnInfoEx.connectionInfo.connectionType; } }
		public string ConnectionID { get { return this.ConnInfoEx.connectionInfo.ID;} }
		public int ConnectionIndex { get { return this.ConnInfoEx.connectionInfo.index;} }
	}
	#endregion
	#region ..: ElnenorConnections :
	public class ElnenorConnections
	{
		/// <summary>
		/// Every member goes through this list by index, so each lookup scans in list order and
		/// returns the first match it finds.
		/// </summary>
		MtsThreadSafeList<ElnenorConnection> m_List = null;
		public ElnenorConnections()
		{
			m_List = new MtsThreadSafeList<ElnenorConnection>();
		}
		public int Count { get { return this.m_List.Count;} }

		public void Add(ElnenorConnection metusconn) { this.m_List.Add(metusconn); }
		public void Remove(ElnenorConnection metusconn) { this.m_List.Remove(metusconn); }
		public bool Contains(ElnenorConnection metusconn) { return this.m_List.Contains(metusconn); }

		/// <summary>
		/// Gives each connection's user a GUID MessageID when it has none. This changes the user
		/// object held by the connection itself, so later calls return the same ID.
		/// </summary>
		public ArrayList GetUsers()
		{
			ArrayList arr = new ArrayList();
			for(int i=0; i < this.m_List.Count;i++)
			{
                ElnenorUser user = this.m_List[i].Metususer;

                if (user.MessageID == null || user.MessageID.Length == 0)
                {
                    user.MessageID = Guid.NewGuid().ToString();
                }
                
                // The connection's own ElnenorUser instance is added, not a copy.
                arr.Add(user);
			} // for
			 
			return arr;
		}
		/// <summary>
		/// Unlike the overload above, builds fresh ElnenorUser records holding only IP,
		/// ComputerName and ProjectType. ProjectID must match exactly, using case-sensitive Equals.
		/// </summary>
		public ArrayList GetUsers(string projectID)
		{
			ArrayList arr = new ArrayList(this.m_List.Count);
			for(int i=0; i < this.m_List.Count;i++)
			{
				if( this.m_List[i].ProjectID.Equals(projectID))
				{
                    arr.Add((new ElnenorUser()
                        {
                            IP = this.m_List[i].ConnInfoEx.socket.RemoteEndPoint.ToString(),
                            ComputerName = this.m_List[i].ComputerName,
                            ProjectType = this.m_List[i].ProjectType
                        }));

                }
			} // for
			 
			return arr;
		}
		public ElnenorConnection[] ToArray()
		{
			return this.m_List.ToArray();
		}

		/// <summary>
		/// The name may match either the connection info's Name or ComputerName, ignoring case. The
		/// port must also match, so the same host on another port gives null.
		/// </summary>
		public ElnenorConnection GetByName(string name, int port)
		{
			ElnenorConnection conn = null;
			for(int i=0; i < this.Count;i++)
			{
				conn = this[i];
				if( string.Compare(conn.ConnInfoEx.connectionInfo.Name, name, true) == 0 ||
					string.Compare(conn.ComputerName, name, true) == 0)
				{
					if( conn.ConnInfoEx.connectionInfo.Port == port)
						return conn;
				}
			} // for

			return null;
		}
		/// <summary>
		/// ip, port로 Connection을 리턴
		/// </summary>
		public ElnenorConnection this[string ip, int port]
		{
			get
			{
				ElnenorConnection metusconn = null;
				for(int i=0; i < this.Count; i++)
				{
					metusconn = this[i];
					// IP is compared with exact string equality, so the caller must use the same
					// text form as the stored connection info.
					if( metusconn.ConnInfoEx.connectionInfo.IP == ip && 
						 metusconn.ConnInfoEx.connectionInfo.Port == port)
						return metusconn;
				}
				return null;
			}
		}
		public ElnenorConnection this[int index]
		{
			get
			{
				return this.m_List[index];
			}
		}
		public ElnenorConnection this[string connectionID]
		{
			get
			{
				for(int i=0; i < this.m_List.Count;i++)
				{
					// ID comparison is case-sensitive, and an unknown ID gives null.
					if( this.m_List[i].ConnInfoEx.connectionInfo.ID.Equals(connectionID))
						return this.m_List[i];
				} // for

				return null;
			}
		}
	}
	#endregion

	#region ..: ElnenorUsers :
	[Serializable]
	public class ElnenorUser
	{

		public string UserName;
		/// <summary>
		/// CAS10 UserID
		/// </summary>
		public string UserID;

		public string MessageID;
		/// <summary>
		/// Connection의 IP
		/// </summary>
		public string IP;

		public string ComputerName;
		public string ProjectID;
		public CasProjectType ProjectType;
		public string ProjectName;
		public string DomainName;

		public override string ToString()
		{
			// A UserName of admin and a ComputerName of PC1 give "admin (PC1)".
			return this.UserName + " (" + this.ComputerName + ")";
		}
        public ElnenorUser()
        { }

        public ElnenorUser(string UserName)
        { this.UserName = UserName; }

        public ElnenorUser(string UserName,string UserID,CasProjectType Type)
        { this.UserName = UserName; this.UserID = UserID; this.ProjectType = Type; }
	}
	/// <summary>
	/// ElnenorUsers adds nothing to List&lt;ElnenorUser&gt; beyond being marked Serializable.
	/// </summary>
	[Serializable]
	public class ElnenorUsers : List<ElnenorUser>
	{
		#region ..: ElnenorUsers :
		public ElnenorUsers() 
		{ 
		}
		#endregion
	}
	#endregion
}
