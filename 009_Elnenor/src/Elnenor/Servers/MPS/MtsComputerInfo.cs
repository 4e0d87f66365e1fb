/*
 * Serializable description of a computer: name, IP, an optional domain, a list of alternative IPs
 * and a port that defaults to 6213. The constructor sets only name and IP and starts the
 * alternative list empty, so Domain stays null until it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Elnenor.Library;
using Elnenor.Utility;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class MtsComputerInfo
    {
        /// <summary>
        /// 
        /// </summary>
        public string Name;

        /// <summary>
        /// 
        /// </summary>
        public string IP;

        public string Domain;

        /// <summary>
        /// 
        /// </summary>
        public List<string> AlternativeIps;

        /// <summary>
        /// 
        /// </summary>
        public int Port = 6213;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ip"></param>
        public MtsComputerInfo(string name, string ip)
        {
            Name = name;
            IP = ip;
            AlternativeIps = new List<string>();
        }
        
    }
}
