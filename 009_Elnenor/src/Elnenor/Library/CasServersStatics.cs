using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Elnenor.Library
{
    /// <summary>
    /// Values the servers (archive server, process server, message server) share: their
    /// settings file, this machine's name and address, the keys of their settings and the
    /// accounts the archive server works with.
    /// </summary>
    public static class CasServersStatics
    {
        #region Settings

        /// <summary>
        /// The servers' settings file (ServersConfig.xml), set by the server at start.
        /// </summary>
        public static CasAppOptions CONFIG;

        public const string ClusterEnable = "ClusterEnable";
        public const string ClusterIP = "ClusterIP";
        public const string Cluster_User = "Cluster_User";
        public const string Cluster_Password = "Cluster_Password";
        public const string Cluster_AllowedDiskIDs = "Cluster_AllowedDiskIDs";
        public const string Cluster_MAS_Database_Directory = "Cluster_MAS_Database_Directory";
        public const string AutoFolderCreation = "AutoFolderCreation";
        public const string DefaultShareIP = "DefaultShareIP";
        public const string SERVER_SELECTED_IP_LIST = "ServerSelectedIPList";
        public const string SERVER_LAST_IP = "ServerLastIP";
        public const string COMPUTER_LASTNAME = "ComputerLastName";
        public const string METUSVALIDUSER_SID = "ValidUserSID";
        public const string RUNNERUSER_SID = "RunnerUserSID";

        public static bool ClusterEnabled
        {
            get { return CONFIG != null && CONFIG.GetBooleanValue(ClusterEnable, false); }
        }

        #endregion

        #region This machine

        public const string LOCALHOST_IP = "127.0.0.1";

        /// <summary>
        /// The folder the servers keep their files in, ending with a separator.
        /// </summary>
        public static readonly string WORKING_PATH = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

        public static string FULL_COMPUTER_NAME { get; private set; }

        /// <summary>
        /// The first IPv4 address of this machine, or the loopback address when it has none.
        /// </summary>
        public static string IP { get; private set; }

        static CasServersStatics()
        {
            Refresh();
        }

        /// <summary>
        /// Reads the machine's name and address again, after a network change.
        /// </summary>
        public static void Refresh()
        {
            string name = Environment.MachineName;
            string ip = LOCALHOST_IP;
            try
            {
                name = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                if (address != null)
                    ip = address.ToString();
            }
            catch (SocketException)
            {
            }
            FULL_COMPUTER_NAME = name;
            IP = ip;
        }

        #endregion

        #region Services and accounts

        public const string ELNENOR_ARCHIVE_SERVER_NAME = "ElnenorArchiveServer";
        public const string ELNENOR_PROCESS_SERVER_NAME = "ElnenorProcessServer";

        public const string MAS_LOCALUSERNAME = "ElnenorMAS";
        public const string MAS_READERUSERNAME = "ElnenorMASReader";
        public const string MAS_GLOBALUSERNAME = "ElnenorMASGlobal";
        public const string MAS_LOCALGROUPNAME = "ElnenorMASUsers";
        public const string MAS_GLOBALGROUPNAME = "ElnenorMASGlobalUsers";

        /// <summary>
        /// The passwords of the archive server's accounts come from its settings file.
        /// </summary>
        public static string MAS_PWD
        {
            get { return CONFIG == null ? string.Empty : CONFIG.GetStrValue("MASPassword", string.Empty); }
        }

        public static string MAS_RPWD
        {
            get { return CONFIG == null ? string.Empty : CONFIG.GetStrValue("MASReaderPassword", string.Empty); }
        }

        #endregion
    }
}
