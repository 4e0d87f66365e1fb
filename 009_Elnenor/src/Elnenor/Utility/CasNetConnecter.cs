/*
 * Connects and disconnects network shares through the mpr.dll calls and returns their Win32 result
 * code instead of throwing. CasNetConnecter only forwards to NativeNet, and CasWin32Error turns
 * those codes, plus the -1 and -2 values used here and by callers, into message text.
 * CasServiceManager separately looks up a Windows service by its service or display name. None of
 * the classes keep state, so the calls can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Elnenor.Utility
{

    /// <summary>
    /// Win32 network connection calls (mpr.dll).
    /// </summary>
    internal static class NativeNet
    {
        public const int RESOURCETYPE_DISK = 1;
        /// <summary>
        /// A temporary connection is not remembered, so Windows does not restore it at the next
        /// logon.
        /// </summary>
        public const int CONNECT_TEMPORARY = 4;

        /// <summary>
        /// Sequential Unicode layout makes the fields marshal in declaration order, and because
        /// this is a class it is passed to WNetAddConnection2 by pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class NETRESOURCE
        {
            public int dwScope;
            /// <summary>
            /// The type defaults to disk, so Connect only sets the remote name. With lpLocalName
            /// left null, the share is connected without a drive letter.
            /// </summary>
            public int dwType = RESOURCETYPE_DISK;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Connects the share with the credentials; 0 on success, else the Win32 error code
        /// (-1 when the call is not available on this system).
        /// </summary>
        public static int Connect(string remote, CasNetConnParam user)
        {
            if (string.IsNullOrEmpty(remote))
                return 67; // ERROR_BAD_NET_NAME
            try
            {
                NETRESOURCE nr = new NETRESOURCE();
                nr.lpRemoteName = remote;
                // The user's ToString() is sent as the user name and z as the password. A null
                // user sends null for both, so Windows uses the current logon's credentials.
                string name = user == null ? null : user.ToString();
                return WNetAddConnection2(nr, user == null ? null : user.z, name, CONNECT_TEMPORARY);
            }
            catch (Exception)
            {
                // A missing DLL or entry point lands here, and GetError reports -1 as connections
                // not being available.
                return -1;
            }
        }

        public static int Disconnect(string remote)
        {
            if (string.IsNullOrEmpty(remote))
                return 0;
            try
            {
                // Passing true for force closes the connection even when files on the share are
                // still open.
                return WNetCancelConnection2(remote, 0, true);
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }


    /// <summary>
    /// Connects and disconnects network shares.
    /// </summary>
    public class CasNetConnecter
    {
        /// <summary>0 on success, else the Win32 error code.</summary>
        public int Connect(string remote, CasNetConnParam user)
        {
            return NativeNet.Connect(remote, user);
        }

        public int Disconnect(string remote)
        {
            return NativeNet.Disconnect(remote);
        }
    }

    /// <summary>
    /// Text for a Win32 error code.
    /// </summary>
    public static class CasWin32Error
    {
        public static string GetError(int code)
        {
            if (code == 0)
                return "The operation completed successfully.";
            if (code == -1)
                return "Network connections are not available on this system.";
            if (code == -2)
                return "No connection was attempted.";
            try
            {
                // Appends the code to the system's own text for it, so the log shows both.
                return new Win32Exception(code).Message + " (" + code + ")";
            }
            catch (Exception)
            {
                return "Error " + code;
            }
        }
    }

    /// <summary>
    /// Windows service queries.
    /// </summary>
    public static class CasServiceManager
    {
        /// <summary>True when the service is installed and running.</summary>
        public static bool ExistsAndRunning(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
                return false;
            try
            {
                foreach (ServiceController sc in ServiceController.GetServices())
                {
                    // A case-insensitive match on either the service name or the display name
                    // settles the result. The first match that is not running gives false, and the
                    // search does not go on.
                    if (string.Equals(sc.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(sc.DisplayName, serviceName, StringComparison.OrdinalIgnoreCase))
                        return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception)
            {
            }
            // Also the result when no service matches or the enumeration throws.
            return false;
        }
    }
}
