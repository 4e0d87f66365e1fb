using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Threading;
using Elnenor;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Database;
using Elnenor.Library.Database;
using Elnenor.Utility;

namespace Elnenor.Servers
{
	public sealed class CasMSSManager: IDisposable
	{
		string m_GlobalFilesPath = "\\Data";
		CasTalker m_Talker;
		int m_PortNumber;
		string m_FullComputerName;
		bool m_LogEnable;
		System.Threading.AutoResetEvent m_SendUserList_Lock;
				
		public CasMSSManager(int portNumber)
		{
			this.m_SendUserList_Lock = new System.Threading.AutoResetEvent(true);
			this.m_FullComputerName = CASCarrier.GetFullName();
			this.m_PortNumber = portNumber < 0 ? 6211 : portNumber;
			
			bool useAll = CasServersStatics.CONFIG.GetBooleanValue("ListenAllIps", false);
			System.Collections.Generic.List<string> ips = CASCarrier.GetAllIPs();
			if (useAll == false && ips.Count > 1)
				ips.RemoveRange(1, ips.Count - 1);
			
			this.m_Talker = new CasTalker(portNumber <= 1024 ? 6211 : portNumber, ips, 12288);
			this.m_Talker.OnConnectionMade += new CasTalker.OnConnectionMadeEventHandler(this.m_Talker_OnConnectionMade);
			this.m_Talker.OnHandShake += new CasTalker.OnConnectionMadeEventHandler(this.m_Talker_OnHandShake);
			this.m_Talker.OnDisconnect += new CasTalker.OnDisconnectEventHandler(this.m_Talker_OnDisconnect);
			this.m_Talker.OnMSSCommand += new CasTalker.OnGeneralManagerEventHandler(this.m_Talker_OnMSSCommand);
			this.m_LogEnable = CasServersStatics.CONFIG.GetBooleanValue("LogEnable", false);
		}
		
		private void m_Talker_OnConnectionMade(CasTalker objTalker, ElnenorConnection elnenorConn)
		{
		}

		private void m_Talker_OnDisconnect(CasTalker objTalker, ElnenorConnection elnenorConn)
		{
			m_Talker.ElnenorConnections.Remove(elnenorConn);
			SendUserList();
		}

		private void m_Talker_OnHandShake(CasTalker objTalker, ElnenorConnection elnenorConn)
		{
			ElnenorConnection connection = new ElnenorConnection();
			connection.ProjectType = CasProjectType.MSS;
			connection.ComputerName = CasServersStatics.FULL_COMPUTER_NAME;
			DatabaseInfo info = default(DatabaseInfo);
			info.ConnectionString = "";
			info.DbLocation = "";
			info.DbPwd = "";
			info.DbUser = "";
			info.Type = CasDatabaseType.None;
			connection.DatabaseInfo =  info;

			CasCommand command = new CasCommand(CasCommandTypes.HandShake, MtsConverter.ToByteArray(connection));
			m_Talker.Send(elnenorConn, command);
			SendUserList();
		}
		
		void RemoveUser(string projectID)
		{
			ArrayList removeList = new ArrayList();
			for(int i = 0; i < m_Talker.ElnenorConnections.Count; i++)
			{
				foreach(ElnenorUser metususer in m_Talker.ElnenorConnections[i].Metususers)
				{
					if (metususer.ProjectID == projectID)
						removeList.Add(metususer);
				}
			}
			
			foreach(ElnenorUser metususer in removeList)
			{
				for(int i = 0; i < m_Talker.ElnenorConnections.Count; i++)
				{
					m_Talker.ElnenorConnections[i].Metususers.Remove(metususer);
				}
			}
			SendUserList();
		}
		
		void SendMessage(CasMSSPackage package, CasMSSCommand command)
		{
			ArrayList receivers = (ArrayList)package.GetArrayList(CasMSSStatics.kReceivers);
			
			CasCommand mssCommand = null;
			package.Command = command;
			bool done = false;
			foreach(ElnenorUser metususer in receivers)
			{
				ElnenorConnection connection = null;
				done = false;
				for(int i = 0; i < m_Talker.ElnenorConnections.Count; i++)
				{
					connection = m_Talker.ElnenorConnections[i];
					if (connection.Metususer != null && metususer.MessageID == connection.Metususer.MessageID)
					{
						mssCommand = new CasCommand(CasCommandTypes.MSSManager, MtsConverter.ToByteArray(package));
						m_Talker.Send(connection, mssCommand);
						done = true;
						break;
					}
				}
			}
		}
				
		private void m_Talker_OnMSSCommand(CasTalker objTalker, ElnenorConnection elnenorConn, object obj)
		{
			CasMSSPackage package = (CasMSSPackage)obj;
			switch(package.Command)
			{
				case CasMSSCommand.Message:
					SendMessage(package, CasMSSCommand.MessageTo);
					break;
				case CasMSSCommand.TaskTo:
					SendMessage(package, CasMSSCommand.TaskTo);
					break;
				case CasMSSCommand.GetUserList:
					SendUserList();
					break;
				case CasMSSCommand.UserList:
					elnenorConn.Metususer = package.GetObject(CasMSSStatics.kUserList) as ElnenorUser;
					SendUserList();
					break;
				case CasMSSCommand.DomainChanged:
					RemoveUser(package.GetString(CasMSSStatics.kProjectID));
					SendDomaindChanged(package);
				  break;
			}
		}
		
		void SendDomaindChanged(CasMSSPackage package)
		{
			CasCommand mssCommand = new CasCommand(CasCommandTypes.MSSManager, MtsConverter.ToByteArray(package));
			for(int i = 0; i < m_Talker.ElnenorConnections.Count; i++)
			{
				ElnenorConnection connection = m_Talker.ElnenorConnections[i];

				if (connection.ProjectID == package.GetString(CasMSSStatics.kProjectID))
					m_Talker.Send(connection, mssCommand);
			}
			mssCommand.Dispose();
			mssCommand = null;
		}
		
		void SendUserList()
		{
			m_SendUserList_Lock.WaitOne();
			try{
				ArrayList users = m_Talker.ElnenorConnections.GetUsers();
				if (users.Count > 0)
				{
					CasCommand mssCommand = new CasCommand(CasCommandTypes.UserList, MtsConverter.ToByteArray(users));
					for(int i = 0; i < m_Talker.ElnenorConnections.Count; i++)
					{
						ElnenorConnection connection = m_Talker.ElnenorConnections[i];
						if (connection != null && connection.Online)
							m_Talker.Send(connection, mssCommand);
					}
					mssCommand.Dispose();
					mssCommand = null;
				}
			}catch(Exception){}
			finally{m_SendUserList_Lock.Set();}
		}
		
		#region IDisposable Members

		public void Dispose()
		{
			this.m_Talker.Dispose();
			this.m_Talker = null;
			this.m_SendUserList_Lock = null;
		}
		#endregion
	}
}
