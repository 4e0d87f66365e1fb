// Stand-in for the MultiIP library (not served here) that 009's CasMultiArchiver uses for its
// Multi Ethernet setting: a pool of the archive server's addresses on one network, handing each
// client the least used one. Only the members CasMultiArchiver calls.
using System.Collections.Generic;

namespace MultiIP
{
    /// <summary>
    /// One address of a pool and how many clients were given it.
    /// </summary>
    public class MASIPEntry
    {
        public MASIPEntry(string ip)
        {
            IP = ip;
        }

        public string IP { get; private set; }

        public int UseCount { get; internal set; }
    }

    /// <summary>
    /// The addresses of an archive server on one network (one Ethernet group). Clients that
    /// reach the server on any address of the group are handed the least used one, so transfers
    /// spread over the group's network cards.
    /// </summary>
    public class MASIPPool
    {
        private readonly List<MASIPEntry> m_Entries = new List<MASIPEntry>();
        private readonly object m_Sync = new object();

        public void Initialize(IEnumerable<string> ips)
        {
            lock (m_Sync)
            {
                m_Entries.Clear();
                if (ips == null)
                    return;
                foreach (string ip in ips)
                    if (!string.IsNullOrEmpty(ip) && m_Entries.Find(e => e.IP == ip) == null)
                        m_Entries.Add(new MASIPEntry(ip));
            }
        }

        /// <summary>True when the address belongs to this pool.</summary>
        public bool IsInGroup(string ip)
        {
            if (string.IsNullOrEmpty(ip))
                return false;
            lock (m_Sync)
                return m_Entries.Exists(e => e.IP == ip);
        }

        /// <summary>
        /// The least used address (the first on a tie), counted as used once more; an entry with
        /// no IP when the pool is empty.
        /// </summary>
        public MASIPEntry GetProperIP()
        {
            lock (m_Sync)
            {
                MASIPEntry best = null;
                foreach (MASIPEntry e in m_Entries)
                    if (best == null || e.UseCount < best.UseCount)
                        best = e;
                if (best == null)
                    return new MASIPEntry(null);
                best.UseCount++;
                return best;
            }
        }

        /// <summary>A client given this address left: it is counted as used once less.</summary>
        public void RemoveIP(string ip)
        {
            lock (m_Sync)
            {
                MASIPEntry e = m_Entries.Find(x => x.IP == ip);
                if (e != null && e.UseCount > 0)
                    e.UseCount--;
            }
        }
    }
}
