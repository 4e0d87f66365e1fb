using System;
using System.Runtime.InteropServices;

namespace Elnenor.Win32.Network;

/// <summary>
/// Summary description for IPCData.
/// </summary>
[Guid("166B7E0F-03CE-413a-91DB-9F6317F884A1")]
public interface IPCData
{
	string Name{get;}
	int totShares{get;}
	/// <summary>
	/// indexNo selects one share name, and totShares gives how many are available.
	/// </summary>
	string Shares(int indexNo);
}
