using System;
using Elnenor.Library.Enums;

namespace Elnenor.Servers
{
	/// <summary>
	/// Where a connection's project database is, as a server hands it to its clients.
	/// </summary>
	[Serializable]
	public struct DatabaseInfo
	{
		public string ConnectionString;
		public string DbLocation;
		public string DbUser;
		public string DbPwd;
		public CasDatabaseType Type;
	}
}
