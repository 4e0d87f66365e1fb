/*
 * Sets up or looks up the local account named in CasServersStatics, plus a reader account, and
 * keeps the outcome in static fields exposed by read-only properties. CreateArchiveUser creates
 * the main and reader accounts when they are missing and then resolves the SID; GetArchiveUser
 * only checks for an existing account. One of the two must run before the properties hold values,
 * and a null ValidUserName marks failure. With clustering enabled, no accounts are created and the
 * configured local name is used as is.
 */
using System;
using Elnenor.Library;

namespace Elnenor.Win32.Security
{
    public class ElnenorUserController
    {
        /// <summary>
        /// Process-wide state written by the setup methods and read through the properties below,
        /// so the last method to run decides their values.
        /// </summary>
        static bool m_bInDomain;
        static string m_UserName, m_LocalUserName, m_SID, m_GroupName, m_PWD;
        public static bool InDomain { get { return m_bInDomain; } }
        public static string ValidSID { get { return m_SID; } }
        public static string ValidUserName { get { return m_UserName; } }
        public static string ValidGroupName { get { return m_GroupName; } }
        public static string LocalUserName { get { return m_LocalUserName; } }
        public static string PWD { get { return m_PWD; } }

        /// <summary>
        /// Creates the user and adds it to the local group only when clustering is off and the
        /// account is missing. A create error other than 2224 clears the name and password, so
        /// ValidUserName then reports failure. A failed group add leaves them set, and the group
        /// name is set in every case.
        /// </summary>
        private static void AddLocalUser()
        {
            m_UserName = CasServersStatics.MAS_LOCALUSERNAME;
            m_PWD = CasServersStatics.MAS_PWD;
            if (!CasServersStatics.ClusterEnabled && !CasNetUser.UserExists(null, m_UserName))
            {
                int Err = CasNetUser.CreateUser(null, m_UserName, m_PWD);
                if (Err == 0)
                {
                    Err = CasNetUser.SetLocalGroup(null, m_UserName, CasServersStatics.MAS_LOCALGROUPNAME);
                }
                else if (Err != 2224)
                {
                    m_PWD = null;
                    m_UserName = null;
                }//already exist then ignore
            }
            m_GroupName = CasServersStatics.MAS_LOCALGROUPNAME;
        }

        /// <summary>
        /// Returns the create or group-add status, with 2224 mapped to 0. It returns -1 when
        /// clustering is on or the reader account already exists, so -1 does not by itself mean
        /// failure.
        /// </summary>
        public static int AddReaderLocalUser()
        {
            string UserName, PWD;
            UserName = CasServersStatics.MAS_READERUSERNAME;
            PWD = CasServersStatics.MAS_RPWD;
            if (!CasServersStatics.ClusterEnabled && !CasNetUser.UserExists(null, UserName))
            {
                int Err = CasNetUser.CreateUser(null, UserName, PWD);
                if (Err == 0)
                {
                    Err = CasNetUser.SetLocalGroup(null, UserName, CasServersStatics.MAS_LOCALGROUPNAME);
                }
                else if (Err == 2224) //already exist then ignore
                    Err = 0; //never mind failing on adding to group as cclusterScan=0 runs on local not in domain in test mode
                return Err;
            }
            return -1;
        }

        /// <summary>
        /// On success, or on 2224, the name gets the current user's domain as a prefix
        /// (DOMAIN\name); any other create error clears the name and password. Only the create
        /// status decides this: the group-add result is not checked.
        /// </summary>
        private static void AddADUser()
        {
            m_UserName = CasServersStatics.MAS_GLOBALUSERNAME;
            m_PWD = CasServersStatics.MAS_PWD;
            string serverName = "";//local user
            int Err = CasNetUser.CreateUser(serverName, m_UserName, m_PWD);
            if (Err == 0)
            {
                Err = CasNetUser.SetGlobalGroup(serverName, m_UserName, CasServersStatics.MAS_GLOBALGROUPNAME);
                m_UserName = System.Environment.UserDomainName + "\\" + m_UserName;
            }
            else if (Err == 2224) //already exist then ignore
                m_UserName = System.Environment.UserDomainName + "\\" + m_UserName;
            else
            {
                m_UserName = null; m_PWD = null;
            }
            m_GroupName = CasServersStatics.MAS_GLOBALGROUPNAME;
        }

        /// <summary>
        /// Order matters, because SetSID reads ValidUserName, which AddLocalUser sets or clears.
        /// The reader account's status is ignored, so the result depends only on the main account.
        /// </summary>
        public static bool CreateArchiveUser()
        {
            AddLocalUser();
            AddReaderLocalUser();
            SetSID();
            return ValidUserName != null;
        }

        /// <summary>
        /// In cluster mode the method returns true without checking the account. Otherwise the
        /// fields are set only when the local account exists; when it is missing, they keep
        /// whatever an earlier call left, and the result reflects that.
        /// </summary>
        public static bool GetArchiveUser()
        {
            if (CasServersStatics.ClusterEnabled)
            {
                m_UserName = CasServersStatics.MAS_LOCALUSERNAME;
                m_PWD = CasServersStatics.MAS_PWD;
                SetSID();
                return true;
            }

            if (CasNetUser.UserExists(null, CasServersStatics.MAS_LOCALUSERNAME))
            {
                m_UserName = CasServersStatics.MAS_LOCALUSERNAME; m_LocalUserName = CasServersStatics.MAS_LOCALUSERNAME;
                m_PWD = CasServersStatics.MAS_PWD; m_GroupName = CasServersStatics.MAS_LOCALGROUPNAME;
            }
            SetSID();
            return ValidUserName != null;
        }

        public static bool ReaderUserExists()
        {
            return (CasNetUser.UserExists(null, CasServersStatics.MAS_READERUSERNAME));
        }

        /// <summary>
        /// The SID is resolved only for a non-null name; with a null name, the previous m_SID value
        /// remains.
        /// </summary>
        private static void SetSID()
        {
            if (ValidUserName != null)
            {
                Sid VSid = new Sid(ValidUserName);
                m_SID = VSid.SidString;
            }
        }

    }
}
