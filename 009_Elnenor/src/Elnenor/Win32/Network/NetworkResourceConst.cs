using System;
using System.Runtime.InteropServices;

namespace Elnenor.Win32.Network;

/// <summary>
/// Specifies API filter for NetworkEnum property.
/// </summary>
public enum ResourceScope
{
	/// <summary>
	/// Currently connected resources. 
	/// The formatting of a data structure that contains this information is not defined in the current version of Windows. Therefore, do not rely on this parameter to obtain any data structure information.
	/// Explorer attempts to restore persistent connections, using connections specified in the persistent list, even if you specify RESOURCE_CONNECTED for the Scope parameter. Even if no connections exist in the connected list, attempting user restoration of the persistent connections might cause connections to appear in the connected list.
	/// If the calling application does not have the correct account privileges, NetworkEnum might be unable to enumerate the list of persistent connections. Typically, this anomaly occurs in applications with the NT Authority\NETWORK SERVICE account. In cases where the persistent list contains connections to remote servers that cannot be authenticated for with the default user token, attempts to access the remote file system will result in a failure to authenticate message being displayed to the calling application. In this situation, the calling application must enumerate the persistent connections list using the RESOURCE_REMEMBERED scope. 
	/// </summary>
	RESOURCE_CONNECTED = 0x00000001,

	/// <summary>
	/// All resources on the network.
	/// </summary>
	RESOURCE_GLOBALNET = 0x00000002,

	/// <summary>
	///All persistent connections. This includes remote servers that use a persistent connection mapping but are unavailable at the time of this call.
	/// </summary>
	RESOURCE_REMEMBERED = 0x00000003,

	/// <summary>
	/// All currently available persistent connections.
	/// The formatting of a data structure that contains this information is not defined in the current version of Windows. Therefore, do not rely on this parameter to obtain any data structure information.
	/// If no files or connections are currently in the recent list, no error is returned. 
	/// </summary>
	RESOURCE_RECENT = 0x00000004,

	/// <summary>
	/// This option is valid only when RESOURCE_GLOBALNET is specified. It enumerates only those network resources that are located in the network neighborhood of the user.
	/// </summary>
	RESOURCE_CONTEXT = 0x00000005
}

/// <summary>
/// Specifies the API filter for NetworkEnum property.
/// </summary>
public enum ResourceType
{
	/// <summary>
	/// All resources.
	/// </summary>
	RESOURCETYPE_ANY = 0x00000000,

	/// <summary>
	/// Disk resources.
	/// </summary>
	RESOURCETYPE_DISK = 0x00000001,

	/// <summary>
	/// Print resources.
	/// </summary>
	RESOURCETYPE_PRINT = 0x00000002,

	/// <summary>
	/// Reserved.
	/// </summary>
	RESOURCETYPE_RESERVED = 0x00000003
}

/// <summary>
/// Specifies API filter for NetworkEnum property.
/// </summary>
public enum ResourceUsage
{
	/// <summary>
	/// Resources that can be connected to.
	/// </summary>
	RESOURCEUSAGE_CONNECTABLE = 0x00000001,

	/// <summary>
	/// Resources that are containers.
	/// </summary>
	RESOURCEUSAGE_CONTAINER = 0x00000002,

	/// <summary>
	/// This flag is valid when RESOURCE_GLOBALNET is given to NetworkEnum.
	/// </summary>
	/// <remarks>No documentation on what it does.</remarks>
	RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,

	/// <summary>
	/// Resources that are siblings.
	/// </summary>
	RESOURCEUSAGE_SIBLING = 0x00000008,

	/// <summary>
	/// Resources that were previously attached.
	/// </summary>
	RESOURCEUSAGE_ATTACHED = 0x00000010,

	/// <summary>
	/// Ecumerates all resources.
	/// </summary>
	RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED)
}

/// <summary>
/// Special values for the NetShareEnum method.
/// </summary>
[Serializable]
[Flags]
public enum ShareType
{
	/// <summary>
	/// The share is a disk device.
	/// </summary>
	Disk = 0x0,

	/// <summary>
	/// The share is a printer.
	/// </summary>
	Printer = 0x1,

	/// <summary>
	/// The share is a communication device.
	/// </summary>
	Device = 0x2,

	/// <summary>
	/// The share is an interprocess communication (IPC) resource.
	/// </summary>
	IPC = 0x3,

	/// <summary>
	/// A special share reserved for interprocess communication (IPC$)
	/// or remote administration of the server (ADMIN$). Can also refer
	/// to administrative shares such as C$, D$, E$, and so forth.
	/// </summary>
	Special = unchecked((int)0x80000000),

	/// <summary>
	/// Dummy value used by this framework.
	/// </summary>
	NotShared = 0xB
}

/// <summary>
/// Sets how far a group member lookup reaches: only the group's own domain, or its subdomains as
/// well.
/// </summary>
public enum DomainGetGroupMembersMethod
{
	SearchGroupDomain,
	IncludeSubdomains
}
