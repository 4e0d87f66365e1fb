/*
 * Enumerates network servers of a chosen type, optionally limited to one domain, and reads the
 * type of a single named server. The type and domain are settable properties, and each
 * GetEnumerator call passes their current values to a new ServerEnumerator, so a change affects
 * only later enumerations. GetServerType works alone: it asks the server for its level-101 info,
 * casts the reported type field to ServerType and frees the returned buffer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace Elnenor.Win32.Network
{
    public class CasServers : IEnumerable
    {

        private ServerType serverType;
        public ServerType Type { get { return serverType; }  set { serverType=value;} }
        private string domainName;
        public string DomainName { get { return domainName; } set { domainName = value; } }
        public CasServers()
        {
            this.Type = ServerType.None;
        }
        public CasServers(ServerType aServerType)
        {
            this.Type = aServerType;
        }
        public CasServers(ServerType aServerType, string DomainName)
        {
            this.Type = aServerType;
            domainName = DomainName;
        }

        public IEnumerator GetEnumerator()
        {
            return new ServerEnumerator(serverType, domainName);
        }

        public static ServerType GetServerType(string serverName)
        {
            ServerType returnType = ServerType.None;
            IntPtr serverInfoPtr = IntPtr.Zero;
            uint returnCode = Win32API.NetServerGetInfo(serverName, 101, ref serverInfoPtr);//101 is server_info level for major mino
            
            // Any nonzero return code leaves the result at ServerType.None, and no buffer is read
            // or freed.
            if (returnCode == 0)
            {
                // The reported type is cast as is, so a value that matches no single named
                // ServerType member still passes through unchanged.
                returnType = (ServerType)((Win32API.SERVER_INFO_101)Marshal.PtrToStructure(serverInfoPtr, typeof(Win32API.SERVER_INFO_101))).dwType;
                Win32API.NetApiBufferFree(serverInfoPtr);
                serverInfoPtr = IntPtr.Zero;
            }

            return returnType;
        }
    }
}
