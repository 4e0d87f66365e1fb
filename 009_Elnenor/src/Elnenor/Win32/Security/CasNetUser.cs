/*
 * Wraps Netapi32 account calls that create users, test whether a user exists, rewrite a user's
 * flags, change passwords and add users to local or global groups. The structs mirror the native
 * level-specific records: they are laid out sequentially with Unicode strings so they can be
 * passed by reference to the imports. Most public methods build one record or argument set, make
 * one native call and return its status code unchanged, where 0 means success; UserExists turns
 * the code into a bool instead. GetDomainControllerName goes through CasServers rather than
 * calling Netapi32 directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Elnenor.Win32.Security
{
    public class CasNetUser
    {
        // We'll use Netapi32.dll for calling the functions w/c we need
        #region Structures that are needed to compile
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_1
        {
            /// <summary>
            /// Field order and types must match the native level-1 user record exactly, because the
            /// marshaller copies members in declaration order; reordering them would break
            /// NetUserAdd, NetUserSetInfo and the PtrToStructure read in UnlockUser.
            /// </summary>
            public string sUsername;
            public string sPassword;
            public UInt32 uiPasswordAge;
            public UInt32 uiPriv;
            public string sHome_Dir;
            public string sComment;
            public UInt32 uiFlags;
            public string sScript_Path;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct GROUP_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sGroupName;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_MEMBERS_INFO_3
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lgrmi3_domainandname;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lgrpi1_name;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lgrpi1_comment;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct GROUP_USERS_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sGroupName;
        }
        #endregion

        #region External Calls
        /// <summary>
        /// The level argument must match the record passed by reference, here USER_INFO_1 for level
        /// 1; no caller in this class reads the parm_err output.
        /// </summary>
        [DllImport("netapi32.dll", EntryPoint = "NetUserAdd", CharSet = CharSet.Unicode, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetUserAdd([MarshalAs(UnmanagedType.LPWStr)] string servername, UInt32 level, ref USER_INFO_1 userInfo, out UInt32 parm_err);

        [DllImport("netapi32.dll", EntryPoint = "NetUserSetInfo", CharSet = CharSet.Unicode, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetUserSetInfo(string serverName, string userName, UInt32 level, ref USER_INFO_1 userInfo, out UInt32 parm_err);

        [DllImport("netapi32.dll", EntryPoint = "NetUserChangePassword", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern int NetUserChangePassword(string domain, string user, string oldPassword, string newPassword);

        [DllImport("netapi32.dll", EntryPoint = "NetUserSetGroups", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern int NetUserSetGroups([MarshalAs(UnmanagedType.LPWStr)] string servername, string username, UInt32 level, ref GROUP_INFO_0 grp, out UInt32 parm_err);

        [DllImport("netapi32.dll", EntryPoint = "NetGroupAddUser", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern int NetGroupAddUser(string servername, string GroupName, string username);

        [DllImport("netapi32.dll", EntryPoint = "NetGroupAdd", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern int NetGroupAdd([MarshalAs(UnmanagedType.LPWStr)]string servername, UInt32 level, ref GROUP_INFO_0 grp, out UInt32 parm_err);

        [DllImport("Netapi32.dll"), SuppressUnmanagedCodeSecurity]
        private static extern int NetLocalGroupAdd([MarshalAs(UnmanagedType.LPWStr)] string servername, Int32 level, ref LOCALGROUP_INFO_1 buf, Int32 parm_err);

        [DllImport("NetApi32.dll", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetLocalGroupAddMembers(string servername, string groupname, UInt32 level, ref LOCALGROUP_MEMBERS_INFO_3 buf, UInt32 totalentries);

        /// <summary>
        /// A second overload of NetUserSetGroups, chosen by the compiler from the record type and
        /// from the count being passed by value rather than as an out parameter.
        /// </summary>
        [DllImport("NetApi32.dll", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetUserSetGroups(string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname, UInt32 level, ref GROUP_USERS_INFO_0 buf, UInt32 totalentries);

        /// <summary>
        /// ExactSpelling binds to the export name exactly as written. The buffer returned in BufPtr
        /// is allocated by the API and has to be released with NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetUserGetInfo([MarshalAs(UnmanagedType.LPWStr)]     string ServerName, [MarshalAs(UnmanagedType.LPWStr)]     string UserName, int level, out IntPtr BufPtr);

        [DllImport("Netapi32.dll"), SuppressUnmanagedCodeSecurity]
        private static extern int NetApiBufferFree(IntPtr hEnum);

        #endregion

        /// <summary>
        /// Returns the string form of the first server yielded for the DomainController type, or
        /// null when the enumeration yields none. The loop body returns on its first pass, so
        /// MoveNext is called at most once. No domain is given, so the enumerator receives a null
        /// domain name.
        /// </summary>
        public static string GetDomainControllerName()
        {
            Elnenor.Win32.Network.CasServers cServers = new Elnenor.Win32.Network.CasServers(Network.ServerType.DomainController);
            System.Collections.IEnumerator vEnumCServers = cServers.GetEnumerator();

            while (vEnumCServers.MoveNext())
                return vEnumCServers.Current.ToString();

            return null;
        }

        #region Create & Manage Users
        /// <summary>
        /// Adds the account at level 1 with a fixed comment, privilege 1 and flags 65536. The
        /// controller class passes a null or empty server, which Netapi32 takes as the local
        /// machine. The raw status is returned, for example 0 on success or the 2224 code that the
        /// controller treats as already existing.
        /// </summary>
        public static int CreateUser(string server, string userName, string password)
        {
            USER_INFO_1 uInfo = new USER_INFO_1();
            uInfo.sPassword = password;
            uInfo.sUsername = userName;
            uInfo.sComment = "This user is created by Elnenor. Please do NOT change password and do NOT delete this user!";
            uInfo.uiPriv = 1;
            uInfo.uiFlags = 65536;
            UInt32 ErrVal;
            int Err = NetUserAdd(server, 1, ref uInfo, out ErrVal);
            return Err;
        }

        /// <summary>
        /// Only a zero status from the level-1 lookup counts as existence; any other code, access
        /// errors included, and any exception thrown during the call give false.
        /// </summary>
        public static bool UserExists(string server, string UserName)
        {
            try
            {
                IntPtr bufPtr;
                int iError = NetUserGetInfo(server, UserName, 1, out bufPtr);
                // The buffer is released before the status is examined, since only the status code
                // is needed.
                NetApiBufferFree(bufPtr);
                bufPtr = IntPtr.Zero;

                if (iError == 0)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes a full level-1 record in which only the name, the account's current privilege
        /// and the flags are filled. The other fields are left null or zero.
        /// </summary>
        public static int UnlockUser(string server, string userName, string password)
        {
            USER_INFO_1 uInfo = new USER_INFO_1();
            uInfo.sUsername = userName;
            // Privilege 2 is only a fallback: when the lookup succeeds it is replaced by the
            // account's current privilege, so writing the record keeps that value.
            uInfo.uiPriv = 2;
            IntPtr bufPtr;
            if (NetUserGetInfo(server, userName, 1, out bufPtr) == 0)
                uInfo.uiPriv = ((USER_INFO_1)Marshal.PtrToStructure(bufPtr, typeof(USER_INFO_1))).uiPriv;
            // Freed whenever the lookup returned a buffer, even when the status was not zero.
            if (bufPtr != IntPtr.Zero)
                NetApiBufferFree(bufPtr);
            // Overwrites the account's flags with 65536, the same value CreateUser sets, replacing
            // whatever flags the account had before.
            uInfo.uiFlags = 65536;
            UInt32 ErrVal;
            int Err = NetUserSetInfo(server, userName, 1, ref uInfo, out ErrVal);
            return Err;
        }

        public static int ChangePassword(string domain, string userName, string oldPwd, string newPwd)
        {
            int iRet = NetUserChangePassword(domain, userName, oldPwd, newPwd);
            return iRet;
        }
        #endregion

        #region Misc. Functions
        public static int SetLocalGroup(string server, string userName, string groupName)
        {
            int Err;
            LOCALGROUP_MEMBERS_INFO_3 sLGMI3 = new LOCALGROUP_MEMBERS_INFO_3();
            // In the DomainAndName member of the LOCALGROUP_MEMBERS_INFO_3 data structure,the "/"character is not allowed as a separator in the user name string.You must use the "\"character and between the DomainName and the UserName.
            // And clearly, the user or group must exist before you use NetLocalGroupAddMembers function
            sLGMI3.lgrmi3_domainandname = Environment.MachineName + "\\" + userName;
            // Level 3 matches the LOCALGROUP_MEMBERS_INFO_3 record, and the count 1 says the
            // buffer holds exactly that one entry. The member's domain part is always this
            // machine's name, whatever server is passed.
            Err = NetLocalGroupAddMembers(server, groupName, 3, ref sLGMI3, 1);
            return Err;
        }

        /// <summary>
        /// Adds an existing user to a global group on the given server; the native call takes the
        /// group before the user, so the arguments are reordered.
        /// </summary>
        public static int SetGlobalGroup(string server, string userName, string groupName)
        {
            int Err = NetGroupAddUser(server, groupName, userName);
            return Err;
        }
        #endregion

    }
}
