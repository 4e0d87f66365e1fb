using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace Elnenor.Win32.Network
{
    public class MtsDFS
    {
        [DllImport("Netapi32.dll", SetLastError = true),SuppressUnmanagedCodeSecurity]
        static extern int NetApiBufferFree(IntPtr Buffer);// used to free memory allocated by some functions

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true),SuppressUnmanagedCodeSecurity]
        public static extern int NetDfsGetInfo([MarshalAs(UnmanagedType.LPWStr)]  string DfsEntryPath,  [MarshalAs(UnmanagedType.LPWStr)]  string   ServerName,  [MarshalAs(UnmanagedType.LPWStr)]  string ShareName,   int Level,out IntPtr Buffer);

        static Dictionary<string, int> DFSCache= new Dictionary<string,int>();

        /// <summary>
        /// Returns -1 for input that is not a UNC path with a server, a share and one more
        /// separator. Otherwise it returns the NetDfsGetInfo status, where 0 means the share is a
        /// DFS path.
        /// </summary>
        public static int IsFileOnDFS(string filePathUNC, bool useCache)
        {
            if (string.IsNullOrEmpty(filePathUNC))
                return -1;
            if (!CASUNC.IsUNCForm(filePathUNC))
                return - 1; // not on network so not a dfs file
            if (filePathUNC.Length < "\\\\v\\s\\".Length) // minimum: \\server\share\
                return -1;
            // Starting at 3 ensures the server name has at least one character. For
            // "\\srv\share\f.txt" this finds index 5, the next search finds 11, and the prefix is
            // "\\srv\share".
            int i = filePathUNC.IndexOf("\\", 3, (filePathUNC.Length-3));// start from 3 as \\v\s.. v(server) minimum 1
            if (i < 1)
                return -1;

            i = filePathUNC.IndexOf("\\", i + 1, (filePathUNC.Length - i - 1));// start from after last match
            if (i < 1)// the path ends right after the share name
                return -1;
            string refUnc = filePathUNC.Substring(0, i);

            // The cache is keyed by the exact share prefix. Error codes are cached too and kept
            // for the life of the process.
            if (useCache && DFSCache.ContainsKey(refUnc))
                return DFSCache[refUnc];

            IntPtr pBuffer;
      int retVal = NetDfsGetInfo(refUnc , null, null, 1,     out pBuffer);
      // Only the status is needed, so the buffer is freed unread.
      NetApiBufferFree(pBuffer);

      if (useCache && !DFSCache.ContainsKey(refUnc)) 
          DFSCache.Add(refUnc, retVal);

      return retVal;
    }
    }
}
