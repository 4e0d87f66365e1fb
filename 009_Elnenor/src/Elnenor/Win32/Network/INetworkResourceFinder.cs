/*
 * Declares a contract, identified by a fixed GUID, for scanning the network for computers, reading
 * their data by index, and converting paths to UNC.
 */
using System;
using System.Runtime.InteropServices;

namespace Elnenor.Win32.Network;

/// <summary>
/// Summary description for INetworkResourceFinder.
/// </summary>
[Guid("1561FF41-38B3-45a1-92E4-9FA284B5B843")]
public interface INetworkResourceFinder
{
	void SearchNetwork();
	PCData GetCompInfo(int intNo);
	int Count{get;}
	void Dispose();
	void FindLocals();
	string PathToUNC(string fileName);
}
