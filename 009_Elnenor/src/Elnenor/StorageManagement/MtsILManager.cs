using System;
using System.Collections.Generic;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Servers;
using Elnenor.Utility;

namespace Elnenor.StorageManagement
{
    /// <summary>What an expired deletion request gets when nobody answered it.</summary>
    public enum MtsRequestDefaultActions
    {
        None = 0,
        Approve,
        Reject
    }

    /// <summary>What the old asset deletion removes from the oldest assets of a full disk.</summary>
    public enum MtsOldAssetsDeletionType
    {
        SourceFile = 0,
        Asset
    }

    /// <summary>The lifecycle managers of the archive server, by project ID (null for a project without one).</summary>
    public class MtsILManagerList : Dictionary<string, MtsILManager>
    {
        public new MtsILManager this[string projectID]
        {
            get
            {
                MtsILManager manager;
                return projectID != null && TryGetValue(projectID, out manager) ? manager : null;
            }
            set { base[projectID] = value; }
        }

        /// <summary>Runs a rule of the connection's project at once (in the background).</summary>
        public void RunRuleNow(ElnenorConnection conn, string ruleGUID)
        {
            MtsILManager manager = conn == null ? null : this[conn.ProjectID];
            if (manager != null)
                manager.RunRuleNow(ruleGUID);
        }
    }

    /// <summary>
    /// Applies one project's lifecycle (ILM) rules on the archive server: every ILM period the
    /// enabled rules run in order; each finds the objects its search and criteria match and
    /// that it was not applied to yet, applies its action (export, double copy, shelve to the
    /// offline archive) and marks them with the rule's GUID.
    /// </summary>
    public class MtsILManager : IDisposable
    {
        private readonly CasMultiArchiver m_Archiver;
        private readonly string m_ProjectID;
        private readonly ManualResetEvent m_Wake = new ManualResetEvent(false);
        private Thread m_Thread;
        private volatile bool m_Paused;
        private volatile bool m_Disposed;

        public MtsILManager(CasMultiArchiver archiver, string projectID)
        {
            m_Archiver = archiver;
            m_ProjectID = projectID;
        }

        /// <summary>A manager for a project the archive server has open; null for another.</summary>
        public static MtsILManager CreateILManager(CasMultiArchiver archiver, string projectID)
        {
            if (archiver == null || archiver.ProjectPool == null || !archiver.ProjectPool.Contains(projectID))
                return null;
            return new MtsILManager(archiver, projectID);
        }

        public MLProject Project
        {
            get { return m_Archiver == null || m_Archiver.ProjectPool == null ? null : m_Archiver.ProjectPool[m_ProjectID]; }
        }

        public bool IsPaused { get { return m_Paused; } }

        public void Start()
        {
            if (m_Thread != null)
                return;
            m_Thread = new Thread(run);
            m_Thread.IsBackground = true;
            m_Thread.Name = "ILM " + m_ProjectID;
            m_Thread.Start();
        }

        public void Pause()
        {
            m_Paused = true;
        }

        public void Resume()
        {
            m_Paused = false;
        }

        private void run()
        {
            while (!m_Disposed)
            {
                MLProject project = Project;
                if (!m_Paused && project != null)
                {
                    try
                    {
                        RunRules(project);
                    }
                    catch (Exception e)
                    {
                        if (m_Archiver != null)
                            m_Archiver.WriteLog(this, "ILM: " + e.Message);
                    }
                }
                MtsILMOptions options = project == null ? null : project.ArchiveProject.ILMOptions;
                int period = options == null ? 1 : options.ILMPeriod;
                TimeSpan wait = options != null && options.ILMPeriodIsMinute ? TimeSpan.FromMinutes(period) : TimeSpan.FromHours(period);
                m_Wake.WaitOne(wait);
            }
        }

        /// <summary>
        /// Runs one rule of the project (by GUID) in the background, out of its period; the rules
        /// are read again first, as a client asks for this after saving one.
        /// </summary>
        public void RunRuleNow(string ruleGUID)
        {
            MLProject project = Project;
            if (project == null)
                return;
            project.ArchiveProject.LoadILM();
            MtsILMRule rule = project.ArchiveProject.ILMRuleList[ruleGUID];
            if (rule != null)
                ThreadPool.QueueUserWorkItem(state => RunRule(project, rule, m_Archiver));
        }

        /// <summary>Runs the project's enabled rules in their order.</summary>
        public void RunRules(MLProject project)
        {
            MtsILMRuleList rules = project.ArchiveProject.ILMRuleList;
            rules.Reorder();
            foreach (MtsILMRule rule in rules.ToArray())
            {
                if (m_Disposed || m_Paused)
                    return;
                if (!rule.Disable)
                    RunRule(project, rule, m_Archiver);
            }
        }

        /// <summary>
        /// Applies a rule to the objects it matches and was not applied to; the number of objects
        /// it was applied to. Jobs for the disks of the archive server the rule runs on go to its
        /// archiver of the project.
        /// </summary>
        public static int RunRule(MLProject project, MtsILMRule rule, CasMultiArchiver archiver)
        {
            CasObjectCollection found = new CasObjectCollection();
            if (rule.SearchParam != null)
            {
                // the rule's own search (a copy would need the desktop's settings for its row limit)
                CasSearch search = rule.SearchParam;
                search.ProjectsToSearch = new CasObjectCollection() { project };
                search.Tag = rule;
                search.Search();
                if (search.ResultList != null)
                {
                    foreach (CasObject obj in search.ResultList)
                    {
                        if (obj.Metadata == null)
                            obj.LoadMetadata();
                        if (IsObjectStable(obj) && !CheckedAppliedBefore(obj, rule) && rule.CheckRule(obj))
                            found.Add(obj);
                    }
                }
            }
            if (found.Count == 0)
                return 0;

            if (rule.ExportParams != null)
            {
                new MtsILMExporter(project, found, rule, rule.Name).Export();
                return found.Count;
            }
            int applied = 0;
            foreach (CasObject obj in found)
            {
                if (applyAction(project, rule, obj, archiver))
                {
                    AddAppliedRule(obj, rule.GUID, rule.Name);
                    applied++;
                }
            }
            return applied;
        }

        private static bool applyAction(MLProject project, MtsILMRule rule, CasObject obj, CasMultiArchiver archiver)
        {
            if (rule.ActionType == MtsILMActionType.None)
                return true;
            MtsDisk disk = pickDisk(rule);
            // the rule keeps copies of its disks: the project's own entry knows the disk's server
            if (disk != null)
                disk = project.ArchiveProject.ArchiveServerList.GetDiskBySerialNumber(disk.SerialNumber) ?? disk;
            bool onThisServer = archiver != null && disk != null && disk.OwnerServer != null
                && string.Equals(disk.OwnerServer.Name, CasServersStatics.FULL_COMPUTER_NAME, StringComparison.OrdinalIgnoreCase);
            if (disk == null || (!onThisServer && MtsArchiverServerInfo.IsNullOrOffline(disk.OwnerServer)))
                return false;
            CasArchivePackage package;
            if (rule.ActionType == MtsILMActionType.Shelve)
            {
                package = project.ArchiveProject.CreateOfflinePackage(obj, disk, rule.ProxyOffline, rule.DoubleOfflineState);
            }
            else
            {
                package = new CasArchivePackage();
                package.Type = CasArchiveCommand.DoubleCopy;
                package.Job.Name = obj.ObjectName;
                package.Job.ObjectGUID = obj.GUID;
                package.Job.ObjectID = obj.ObjectID;
                package.Job.ObjectType = obj.ObjectType;
                package.Job.AssetType = obj.AssetType;
                package.Job.OwnerProjectGUID = project.GUID;
                package.Job.DiskSerialNumber = disk.SerialNumber;
            }
            package.Job.ILMRuleGUID = rule.GUID;
            package.Job.ILMRuleName = rule.Name;
            if (onThisServer)
                return archiver.AddArchiveCommand(project.GUID, package);
            project.ArchiveProject.SendPackageToServer(package, disk.OwnerServer);
            return true;
        }

        /// <summary>The rule's first active disk: of its disk list, else of its disk sets.</summary>
        private static MtsDisk pickDisk(MtsILMRule rule)
        {
            if (rule.DiskList != null)
                foreach (MtsDisk disk in rule.DiskList)
                    if (disk.State == MtsDiskState.Active)
                        return disk;
            if (rule.DiskSetList != null)
                foreach (MtsDiskSet set in rule.DiskSetList)
                    if (set.DiskList != null)
                        foreach (MtsDisk disk in set.DiskList)
                            if (disk.State == MtsDiskState.Active)
                                return disk;
            return null;
        }

        /// <summary>
        /// True when no job is working on the object: it is not being restored, synchronized or
        /// waiting for a request.
        /// </summary>
        public static bool IsObjectStable(CasObject obj)
        {
            return !obj.StatusContains(CasObjectStatus.Restoring)
                && !obj.StatusContains(CasObjectStatus.Synchronizing)
                && !obj.StatusContains(CasObjectStatus.Requested);
        }

        /// <summary>True when the object is stable and archived, so it can be retrieved.</summary>
        public static bool IsObjectStableForRetrieve(CasObject obj)
        {
            return IsObjectStable(obj) && (obj.ObjectType != CasObjectType.Asset || obj.StatusContains(CasObjectStatus.Archived));
        }

        /// <summary>
        /// True when the rule was applied to the object before (its GUID is in the object's
        /// applied rules) and may be applied only once.
        /// </summary>
        public static bool CheckedAppliedBefore(CasObject obj, MtsILMRule rule)
        {
            if (rule.ApplyMultipleTimes || obj.Metadata == null)
                return false;
            string applied = obj.Metadata.GetString(CFields.Elnenor_Asset_Applied_Rules);
            return !string.IsNullOrEmpty(applied) && applied.Contains(rule.GUID);
        }

        /// <summary>Marks the object with the rule's GUID and logs the rule's name and date.</summary>
        public static void AddAppliedRule(CasObject obj, string ruleGUID, string ruleName)
        {
            if (obj.Metadata == null)
                obj.LoadMetadata();
            string applied = (obj.Metadata.GetString(CFields.Elnenor_Asset_Applied_Rules) ?? string.Empty).Trim();
            if (!applied.Contains(ruleGUID))
                applied = applied.Length == 0 ? ruleGUID : applied + CasStatics.STRING_SEPERATOR_CHAR + ruleGUID;
            string log = obj.Metadata.GetString(CFields.Elnenor_Asset_Applied_Rules_Log);
            log = (string.IsNullOrEmpty(log) ? "" : log + Environment.NewLine) + DateTime.Now.ToString("s") + " " + ruleName;
            obj.Metadata.AddItem(CFields.Elnenor_Asset_Applied_Rules, applied);
            obj.Metadata.AddItem(CFields.Elnenor_Asset_Applied_Rules_Log, log);
            obj.Metadata.Save(false);
        }

        public void Dispose()
        {
            m_Disposed = true;
            m_Wake.Set();
        }
    }
}
