/*
 * Declares a flag set of session user types and delegate signatures for invocation, progress,
 * connection, explorer and project callbacks. The flag values overlap. Normal is 3 (binary 011)
 * and so also holds Admin's bit 2. Elnenor is 5 (101). Any is 7 (111) and holds every bit of the
 * other three. A bitwise test for Admin is therefore true for Normal and Any, but false for
 * Elnenor, since 5 & 2 is 0.
 */
using System;
using System.Collections;
using Elnenor.Library;
using Elnenor.Servers;

namespace Elnenor.Utility;

/// <summary>
/// Flags for ConnectionHandler.GetSession
/// </summary>
[Serializable]
[Flags]
public enum CasSessionUserType
{
	/// <summary>
	/// Admin user
	/// </summary>
	Admin = 2,

	/// <summary>
	/// Normal user
	/// </summary>
	Normal = 3,

	/// <summary>
	/// Elnenor user
	/// </summary>
	Elnenor = 5,

	/// <summary>
	/// Represent normal and admin account
	/// </summary>
	Any= 7,
};

public delegate void MtsInvokerHandler();

public delegate void MtsInvokerStringHandler(string strMsg);

public delegate void MtsInvokerIntHandler(int val);

public delegate void MtsInvokerBoolHandler(bool blnValue);

public delegate void MtsArrayListHandler(ArrayList arr);

/// <summary>
/// Instances of this delegate are what the Progress parameter key is documented to carry.
/// </summary>
public delegate void ProgressArgHandler(MtsProgressArg arg);

public delegate void MtsInvokerObjectHandler(object obj);

public delegate void MtsInvokerCasObjectHandler(CasObject obj);

public delegate void ElnenorConnectionHandler(ElnenorConnection con);

public delegate void ElnenorExplorerHandler(IMtsExplorer explorer);

/// <summary>
/// Carries both the old and new parent, the same shape used by the explorer manager's move
/// notification.
/// </summary>
public delegate void ObjectMovedHandler(object sender, CasObject obj, CasObject oldParent, CasObject newParent);

public delegate void ServerConnectionEventHandler(MLProject project);

public delegate void MtsInvokerCasObjectCollectionHandler(CasObjectCollection objColl);

public delegate void MtsInvokerProjectHandler(MLProject project);

public delegate void OnInformaionEventHandler(object sender, object args);
