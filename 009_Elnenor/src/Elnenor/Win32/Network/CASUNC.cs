using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Elnenor.Win32.Network
{
    /// <summary>
    /// Server roles as NetServerGetInfo reports them (SV_TYPE_* bits).
    /// </summary>
    [Flags]
    public enum ServerType : uint
    {
        None = 0,
        Workstation = 0x00000001,
        Server = 0x00000002,
        SqlServer = 0x00000004,
        DomainController = 0x00000008,
        BackupDomainController = 0x00000010,
        TimeSource = 0x00000020,
        AppleFilingProtocol = 0x00000040,
        Novell = 0x00000080,
        DomainMember = 0x00000100,
        PrintQueue = 0x00000200,
        Dialin = 0x00000400,
        Xenix = 0x00000800,
        NT = 0x00001000,
        WFW = 0x00002000,
        ServerMFPN = 0x00004000,
        ServerNT = 0x00008000,
        PotentialBrowser = 0x00010000,
        BackupBrowser = 0x00020000,
        MasterBrowser = 0x00040000,
        DomainMaster = 0x00080000,
        Windows = 0x00400000,
        DFS = 0x00800000,
        ClusterNT = 0x01000000,
        TerminalServer = 0x02000000,
        ClusterVirtualServer = 0x04000000,
        DCE = 0x10000000,
        AlternateTransport = 0x20000000,
        LocalListOnly = 0x40000000,
        PrimaryDomain = 0x80000000,
        All = 0xFFFFFFFF
    }

    /// <summary>
    /// The netapi32/mpr calls the network helpers use.
    /// </summary>
    public static class Win32API
    {
        public const int NERR_Success = 0;
        public const int ERROR_MORE_DATA = 234;
        public const int MAX_PREFERRED_LENGTH = -1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SERVER_INFO_101
        {
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpszServerName;
            public int dwVersionMajor;
            public int dwVersionMinor;
            public int dwType;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpszComment;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHARE_INFO_2
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_netname;
            public ShareType shi2_type;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_remark;
            public int shi2_permissions;
            public int shi2_max_uses;
            public int shi2_current_uses;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_path;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_passwd;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHARE_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string shi1_netname;
            public ShareType shi1_type;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi1_remark;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint NetServerGetInfo(string serverName, int level, ref IntPtr bufPtr);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetServerEnum(string serverName, int level, ref IntPtr bufPtr, int prefMaxLen,
            ref int entriesRead, ref int totalEntries, ServerType serverType, string domain, IntPtr resumeHandle);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetShareEnum(string serverName, int level, out IntPtr bufPtr, int prefMaxLen,
            out int entriesRead, out int totalEntries, ref int resumeHandle);

        [DllImport("netapi32.dll", SetLastError = true)]
        public static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
    }

    /// <summary>
    /// Walks the machines NetServerEnum lists for a role and domain; yields their names.
    /// </summary>
    public class ServerEnumerator : IEnumerator
    {
        private readonly List<string> m_Names = new List<string>();
        private int m_Position = -1;

        public ServerEnumerator(ServerType type, string domain)
        {
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int read = 0, total = 0;
                int rc = Win32API.NetServerEnum(null, 101, ref buffer, Win32API.MAX_PREFERRED_LENGTH, ref read, ref total, type, domain, IntPtr.Zero);
                if (rc == Win32API.NERR_Success && buffer != IntPtr.Zero)
                {
                    int size = Marshal.SizeOf(typeof(Win32API.SERVER_INFO_101));
                    for (int i = 0; i < read; i++)
                    {
                        IntPtr p = new IntPtr(buffer.ToInt64() + (long)i * size);
                        Win32API.SERVER_INFO_101 info = (Win32API.SERVER_INFO_101)Marshal.PtrToStructure(p, typeof(Win32API.SERVER_INFO_101));
                        m_Names.Add(info.lpszServerName);
                    }
                }
            }
            catch (Exception)
            {
                // not on Windows, or the browser service is off: no servers
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    try { Win32API.NetApiBufferFree(buffer); } catch (Exception) { }
            }
        }

        public object Current
        {
            get { return m_Names[m_Position]; }
        }

        public bool MoveNext()
        {
            return ++m_Position < m_Names.Count;
        }

        public void Reset()
        {
            m_Position = -1;
        }
    }

    /// <summary>
    /// A shared resource of a machine: its share name, the local path it exposes and its kind.
    /// </summary>
    [Serializable]
    public class Share
    {
        public Share(string server, string netName, string path, ShareType type, string remark)
        {
            if (type == ShareType.Special && netName == "IPC$")
                type |= ShareType.IPC;
            Server = server;
            NetName = netName;
            Path = path;
            ShareType = type;
            Remark = remark;
        }

        public string Server { get; private set; }
        public string NetName { get; private set; }
        public string Path { get; private set; }
        public ShareType ShareType { get; private set; }
        public string Remark { get; private set; }

        /// <summary>A disk share whose local path is known.</summary>
        public bool IsFileSystem
        {
            get
            {
                if ((ShareType & ShareType.Device) != 0 || (ShareType & ShareType.IPC) != 0 || (ShareType & ShareType.Printer) != 0)
                    return false;
                return !string.IsNullOrEmpty(Path);
            }
        }

        /// <summary>Administrative shares such as C$ and ADMIN$.</summary>
        public bool IsSpecial
        {
            get { return (ShareType & ShareType.Special) != 0; }
        }

        /// <summary>\\server\share.</summary>
        public string UNC
        {
            get { return @"\\" + (string.IsNullOrEmpty(Server) ? Environment.MachineName : Server.TrimStart('\\')) + @"\" + NetName; }
        }

        public override string ToString()
        {
            return UNC;
        }
    }

    /// <summary>
    /// The shares of a machine. LocalShares lists this machine's, with their local paths.
    /// Off Windows, or when the machine cannot be asked, the list is empty.
    /// </summary>
    [Serializable]
    public class ShareCollection : List<Share>
    {
        public ShareCollection()
        {
        }

        public string Server { get; set; }

        public static ShareCollection LocalShares
        {
            get { return GetShares(null); }
        }

        public static ShareCollection GetShares(string server)
        {
            ShareCollection list = new ShareCollection();
            list.Server = server;
            if (!string.IsNullOrEmpty(server) && !server.StartsWith(@"\\"))
                server = @"\\" + server;
            try
            {
                if (!Enumerate(list, server, 2))
                    Enumerate(list, server, 1);
            }
            catch (Exception)
            {
            }
            return list;
        }

        private static bool Enumerate(ShareCollection list, string server, int level)
        {
            IntPtr buffer;
            int read, total, resume = 0;
            int rc = Win32API.NetShareEnum(server, level, out buffer, Win32API.MAX_PREFERRED_LENGTH, out read, out total, ref resume);
            if (rc != Win32API.NERR_Success && rc != Win32API.ERROR_MORE_DATA)
                return false;
            try
            {
                Type t = level == 2 ? typeof(Win32API.SHARE_INFO_2) : typeof(Win32API.SHARE_INFO_1);
                int size = Marshal.SizeOf(t);
                for (int i = 0; i < read; i++)
                {
                    IntPtr p = new IntPtr(buffer.ToInt64() + (long)i * size);
                    if (level == 2)
                    {
                        Win32API.SHARE_INFO_2 s = (Win32API.SHARE_INFO_2)Marshal.PtrToStructure(p, t);
                        list.Add(new Share(server, s.shi2_netname, s.shi2_path, s.shi2_type, s.shi2_remark));
                    }
                    else
                    {
                        Win32API.SHARE_INFO_1 s = (Win32API.SHARE_INFO_1)Marshal.PtrToStructure(p, t);
                        list.Add(new Share(server, s.shi1_netname, null, s.shi1_type, s.shi1_remark));
                    }
                }
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    Win32API.NetApiBufferFree(buffer);
            }
            return true;
        }

        /// <summary>
        /// The disk share (not an administrative one when another fits) whose path holds the
        /// given local path most closely, or null.
        /// </summary>
        public Share FindBestShare(string localPath)
        {
            if (string.IsNullOrEmpty(localPath))
                return null;
            string full = NormalizeDir(localPath);
            Share best = null;
            foreach (Share s in this)
            {
                if (!s.IsFileSystem)
                    continue;
                string root = NormalizeDir(s.Path);
                if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (best == null || root.Length > NormalizeDir(best.Path).Length || (root.Length == NormalizeDir(best.Path).Length && best.IsSpecial && !s.IsSpecial))
                    best = s;
            }
            return best;
        }

        /// <summary>The share with this name, or null.</summary>
        public Share this[string netName]
        {
            get
            {
                foreach (Share s in this)
                    if (string.Equals(s.NetName, netName, StringComparison.OrdinalIgnoreCase))
                        return s;
                return null;
            }
        }

        internal static string NormalizeDir(string path)
        {
            string p = path.Replace('/', '\\');
            return p.EndsWith("\\") ? p : p + "\\";
        }
    }

    /// <summary>
    /// UNC path helpers: whether a path is on the network, the UNC form of a local or mapped path,
    /// and the local path behind a UNC path of this machine.
    /// </summary>
    public static class CASUNC
    {
        /// <summary>"\\server\share..." with both parts present.</summary>
        public static bool IsUNCForm(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith(@"\\"))
                return false;
            string[] parts = path.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length >= 2;
        }

        /// <summary>A UNC path, or a path on a mapped network drive.</summary>
        public static bool IsNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (path.StartsWith(@"\\"))
                return true;
            string mapped = MappedDriveRemote(path);
            return mapped != null;
        }

        /// <summary>A local path that lies in one of this machine's disk shares.</summary>
        public static bool IsShared(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\"))
                return false;
            return ShareCollection.LocalShares.FindBestShare(path) != null;
        }

        /// <summary>
        /// The UNC form of a path: a UNC path is returned as is, a mapped drive gives its remote
        /// path, a local path in a share gives \\machine\share\rest. Null when there is none.
        /// </summary>
        public static string GetUNC(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (path.StartsWith(@"\\"))
                return path;
            string remote = MappedDriveRemote(path);
            if (remote != null)
                return remote.TrimEnd('\\') + path.Substring(2);
            return GetUNC(Environment.MachineName, path);
        }

        /// <summary>\\machine\share\rest for a local path in one of this machine's shares, else null.</summary>
        public static string GetUNC(string machineName, string localPath)
        {
            if (string.IsNullOrEmpty(localPath))
                return null;
            if (localPath.StartsWith(@"\\"))
                return localPath;
            Share share = ShareCollection.LocalShares.FindBestShare(localPath);
            if (share == null)
                return null;
            string root = ShareCollection.NormalizeDir(share.Path);
            string rest = ShareCollection.NormalizeDir(localPath).Substring(root.Length).TrimEnd('\\');
            string unc = @"\\" + machineName + @"\" + share.NetName;
            return rest.Length == 0 ? unc : unc + @"\" + rest;
        }

        /// <summary>
        /// The local path behind a UNC path on this machine (machineName), through its shares;
        /// null when the path is not on this machine or the share is unknown.
        /// </summary>
        public static string GetLocalPath(string uncPath, string machineName)
        {
            if (!IsUNCForm(uncPath))
                return null;
            string[] parts = uncPath.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            string host = parts[0];
            bool local = string.Equals(host, machineName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(host.Split('.')[0], (machineName ?? "").Split('.')[0], StringComparison.OrdinalIgnoreCase)
                || host == "localhost" || host == "127.0.0.1";
            if (!local)
                return null;
            Share share = ShareCollection.LocalShares[parts[1]];
            if (share == null || string.IsNullOrEmpty(share.Path))
                return null;
            string path = ShareCollection.NormalizeDir(share.Path);
            for (int i = 2; i < parts.Length; i++)
                path += parts[i] + (i < parts.Length - 1 ? @"\" : "");
            return path;
        }

        /// <summary>
        /// Both forms of a path: the local one (null when it is on another machine) and the UNC
        /// one (null when it has none).
        /// </summary>
        public static void GetPaths(string path, out string localPath, out string uncPath)
        {
            localPath = null;
            uncPath = null;
            if (string.IsNullOrEmpty(path))
                return;
            if (path.StartsWith(@"\\"))
            {
                uncPath = path;
                localPath = GetLocalPath(path, Environment.MachineName);
            }
            else
            {
                localPath = MappedDriveRemote(path) == null ? path : null;
                uncPath = GetUNC(path);
            }
        }

        private static string MappedDriveRemote(string path)
        {
            if (path.Length < 2 || path[1] != ':' || !char.IsLetter(path[0]))
                return null;
            try
            {
                StringBuilder sb = new StringBuilder(512);
                int len = sb.Capacity;
                if (Win32API.WNetGetConnection(path.Substring(0, 2), sb, ref len) == 0)
                    return sb.ToString();
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    /// <summary>
    /// A machine and its share names, as INetworkResourceFinder lists them.
    /// </summary>
    public class PCData : IPCData
    {
        private readonly List<string> m_Shares;

        public PCData(string name, List<string> shares)
        {
            Name = name;
            m_Shares = shares ?? new List<string>();
        }

        public string Name { get; private set; }

        public int totShares
        {
            get { return m_Shares.Count; }
        }

        public string Shares(int indexNo)
        {
            return indexNo >= 0 && indexNo < m_Shares.Count ? m_Shares[indexNo] : null;
        }
    }

    /// <summary>
    /// Finds the shares of this machine (FindLocals) or of the network's servers
    /// (SearchNetwork) and turns local paths into UNC paths through them.
    /// </summary>
    public class NetworkResourceFinder : INetworkResourceFinder, IDisposable
    {
        private readonly string m_ComputerName;
        private readonly List<PCData> m_Found = new List<PCData>();
        private ShareCollection m_LocalShares = new ShareCollection();

        public NetworkResourceFinder(string computerName)
        {
            m_ComputerName = string.IsNullOrEmpty(computerName) ? Environment.MachineName : computerName;
        }

        public int Count
        {
            get { return m_Found.Count; }
        }

        public void FindLocals()
        {
            m_LocalShares = ShareCollection.LocalShares;
        }

        public void SearchNetwork()
        {
            m_Found.Clear();
            foreach (object name in new CasServers(ServerType.Server))
            {
                string n = name as string;
                if (string.IsNullOrEmpty(n))
                    continue;
                m_Found.Add(new PCData(n, GetValidShareNames(n)));
            }
        }

        public PCData GetCompInfo(int intNo)
        {
            return intNo >= 0 && intNo < m_Found.Count ? m_Found[intNo] : null;
        }

        /// <summary>
        /// The UNC path of a file in one of this machine's shares, or the path unchanged when it is
        /// already UNC or not shared.
        /// </summary>
        public string PathToUNC(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName.StartsWith(@"\\"))
                return fileName;
            Share share = m_LocalShares.FindBestShare(fileName);
            if (share == null)
                return fileName;
            string root = ShareCollection.NormalizeDir(share.Path);
            string rest = ShareCollection.NormalizeDir(fileName).Substring(root.Length).TrimEnd('\\');
            string unc = @"\\" + m_ComputerName + @"\" + share.NetName;
            return rest.Length == 0 ? unc : unc + @"\" + rest;
        }

        /// <summary>The disk shares of a machine other than the administrative ones.</summary>
        public static List<string> GetValidShareNames(string computerName)
        {
            List<string> names = new List<string>();
            foreach (Share s in ShareCollection.GetShares(computerName))
                if (!s.IsSpecial && (s.ShareType & (ShareType.Printer | ShareType.Device | ShareType.IPC)) == 0)
                    names.Add(s.NetName);
            return names;
        }

        public void Dispose()
        {
            m_Found.Clear();
        }
    }
}
