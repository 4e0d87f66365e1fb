using System;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Projects kept open by a server (one per project GUID), so each client of the same project
    /// shares one MLProject and its database connection.
    /// </summary>
    public class MLProjectPool : IEnumerable<MLProject>
    {
        private readonly Dictionary<string, MLProject> m_Projects = new Dictionary<string, MLProject>(StringComparer.OrdinalIgnoreCase);
        private readonly object m_Sync = new object();

        public int Count
        {
            get { lock (m_Sync) return m_Projects.Count; }
        }

        /// <summary>The open project with this GUID, or null.</summary>
        public MLProject this[string projectGUID]
        {
            get
            {
                if (string.IsNullOrEmpty(projectGUID))
                    return null;
                lock (m_Sync)
                {
                    MLProject p;
                    return m_Projects.TryGetValue(projectGUID, out p) ? p : null;
                }
            }
        }

        /// <summary>Keeps the project; one already kept under its GUID is replaced.</summary>
        public void Add(MLProject project)
        {
            if (project == null || string.IsNullOrEmpty(project.GUID))
                throw new ArgumentException("A pooled project needs a GUID.", "project");
            lock (m_Sync)
                m_Projects[project.GUID] = project;
        }

        public bool Contains(string projectGUID)
        {
            lock (m_Sync)
                return !string.IsNullOrEmpty(projectGUID) && m_Projects.ContainsKey(projectGUID);
        }

        public bool Remove(string projectGUID)
        {
            lock (m_Sync)
                return !string.IsNullOrEmpty(projectGUID) && m_Projects.Remove(projectGUID);
        }

        /// <summary>Forgets all projects (without closing them).</summary>
        public void Clear()
        {
            lock (m_Sync)
                m_Projects.Clear();
        }

        public IEnumerator<MLProject> GetEnumerator()
        {
            List<MLProject> copy;
            lock (m_Sync)
                copy = new List<MLProject>(m_Projects.Values);
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// What an explorer redraws of an item: the ItemsToUpdate parts (All by default), and
    /// whether its children are redrawn too.
    /// </summary>
    public class MtsExplorerUpdateParam
    {
        public MtsExplorerUpdateParam()
            : this(false, MtsExplorerUpdate.All)
        {
        }

        public MtsExplorerUpdateParam(bool updateChildren, MtsExplorerUpdate itemsToUpdate)
        {
            UpdateChildren = updateChildren;
            ItemsToUpdate = itemsToUpdate;
        }

        public bool UpdateChildren { get; set; }

        public MtsExplorerUpdate ItemsToUpdate { get; set; }

        /// <summary>True when the part is to be redrawn (All redraws everything).</summary>
        public bool Includes(MtsExplorerUpdate part)
        {
            return ItemsToUpdate == MtsExplorerUpdate.All || (ItemsToUpdate & part) == part;
        }
    }
}
