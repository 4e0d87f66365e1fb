/*
 * Keeps a list of server connections behind a lock on the list itself, with at most one connection
 * per computer name, compared case-insensitively. Add raises ConnectionAdded for each new entry,
 * lookups find a connection by ID or by server name, and ToArray gives callers a copy they can
 * walk outside the lock.
 */
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Utility;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    public class MPSConnectionList
    {
        /// <summary>
        /// Also the lock object for every member, so calls from different threads take turns.
        /// </summary>
        private List<ElnenorConnection> m_List;

        /// <summary>
        /// 
        /// </summary>
        public event ElnenorConnectionHandler ConnectionAdded;

        /// <summary>
        /// 
        /// </summary>
        public MPSConnectionList()
        {
            m_List = new List<ElnenorConnection>();
        }

        /// <summary>
        /// 
        /// </summary>
        public int Count
        {
            get
            {
                lock (m_List)
                {
                    return m_List.Count;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        public void Add(ElnenorConnection con)
        {
            // ConnectionAdded is raised while the lock is held, so a handler that uses this list
            // from another thread waits until Add returns; a handler on the same thread can
            // re-enter, because C# locks are reentrant.
            lock (m_List)
            {
                // do not add same connection
                if (checkIfServerExists(con.ComputerName))
                {
                    // A duplicate returns without adding or raising the event, and the existing
                    // connection is kept.
                    return;
                }

                m_List.Add(con);

                if (ConnectionAdded != null)
                {
                    ConnectionAdded(con);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        public void Remove(ElnenorConnection con)
        {
            lock (m_List)
            {
                // Removes by the connection's equality; a connection not in the list is ignored.
                m_List.Remove(con);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public ElnenorConnection this[int x]
        {
            get
            {
                lock (m_List)
                {
                    // An out-of-range index throws as List<T> does; the lock does not keep an
                    // index valid between a Count read and this call.
                    return m_List[x];
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public ElnenorConnection LocalMPSConnection
        {
            get
            {
                // Looks up the connection for this machine's full name and gives null if none was
                // added.
                return GetByServerName(CasServersStatics.FULL_COMPUTER_NAME);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ElnenorConnection GetByConnectionID(string id)
        {
            lock (m_List)
            {
                for (int i = 0; i < m_List.Count; i++)
                {
                    // Exact, case-sensitive ID match; the first match wins.
                    if (m_List[i].ConnectionID == id)
                    {
                        return m_List[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        public ElnenorConnection GetByServerName(string serverName)
        {
            lock (m_List)
            {
                for (int i = 0; i < m_List.Count; i++)
                {
                    ElnenorConnection con = m_List[i];

                    // Connections with an empty computer name are skipped, even if their
                    // connection-info name would match.
                    if (!string.IsNullOrEmpty(con.ComputerName))
                    {
                        if (string.Compare(con.ComputerName, serverName, true) == 0)
                        {
                            return con;
                        }
                        
                        // Fallback match on the connection-info name, which, unlike the line
                        // above, is case-sensitive.
                        if (string.Compare(con.ConnInfoEx.connectionInfo.Name, serverName) == 0)
                        {
                            return con;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public ElnenorConnection[] ToArray()
        {
            lock (m_List)
            {
                return m_List.ToArray();
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        private bool checkIfServerExists(string serverName)
        {
            // Has no lock of its own; it is only called from Add, which already holds the list
            // lock.
            for (int i = 0; i < m_List.Count; i++)
            {
                if (string.Compare(m_List[i].ComputerName, serverName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
