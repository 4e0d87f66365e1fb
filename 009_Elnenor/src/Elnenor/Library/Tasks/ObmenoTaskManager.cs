/*
 * Runs a background control thread that ticks about once per second. On every sixth tick it
 * fetches each registered project's user tasks whose track flag is None, raises NewTaskAlert with
 * them and marks each one AlertShown in the database. On every tick it checks the projects placed
 * under session control, and raises SessionExpire once for a project whose user has been inactive
 * longer than its timeout, unless the user is anonymous or this machine is in the project's
 * exception list. UpdateUserActivityTime resets that inactivity timer. Project registration is
 * guarded by m_TaskSync, and the session table uses its own synchronized lock.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

using Sys = System;

namespace Elnenor.Library.Tasks
{
    public static class ObmenoTaskManager
    {
        #region Private Members

            /// <summary>
            /// Projects whose tasks are polled; the control thread copies the list to an array
            /// before each round.
            /// </summary>
            private static readonly MtsThreadSafeList<MLProject> m_Projects;
            // 6 seconds checks the tasks
            private const int m_CheckPeriod = 6000;

            // 30 seconds wait between projects
            private const int m_DifProjectDelay = 30000;

            // exit control thread flag
            private static bool m_ExitThread;

            /// <summary>
            /// Serializes Initialize, Shutdown, RegisterProject and UnregisterProject; the locks
            /// nest because Monitor locks are re-entrant.
            /// </summary>
            private static readonly object m_TaskSync;
            private static bool m_Initialized;
            /// <summary>
            /// Each key is a project under session-expiry control, mapped to its last activity
            /// time, timeout in milliseconds and active flag.
            /// </summary>
            private static readonly Hashtable m_ProjectsWithSession;       // Key: Project, Value:SessionControlInfo

            /// <summary>
            /// Tick counter incremented by the control thread once per loop; a task check runs
            /// whenever it is a multiple of 6.
            /// </summary>
            private static int m_TotalSeconds = 0;

        #endregion  Private Members

        static ObmenoTaskManager()
        {
            m_ProjectsWithSession = Hashtable.Synchronized(new Hashtable());
            m_TaskSync = new object();
            m_Projects = new MtsThreadSafeList<MLProject>(1);
            m_ExitThread = false;
            m_Initialized = false;
        }

        /// <summary>
        /// Only projects already registered through StartSessionExpireControl are updated. Setting
        /// IsActive again re-arms expiry, so a session that expired earlier can expire again after
        /// a new stretch of inactivity. Any exception is swallowed.
        /// </summary>
        public static void UpdateUserActivityTime(MLProject project)
        {
            try
            {
                if (project == null)
                {
                    return;
                }

                if (project.Database == null)
                {
                    return;
                }

                lock (m_ProjectsWithSession.SyncRoot)
                {
                    if (m_ProjectsWithSession.ContainsKey(project))
                    {
                        ObmenoSessionControlInfo controlInfo = m_ProjectsWithSession[project] as ObmenoSessionControlInfo;
                        if (controlInfo != null)
                        {
                            controlInfo.LastActivityTime = DateTime.Now;
                            controlInfo.IsActive = true;
                        }
                    }
                }
            }
            catch (Exception)
            {                
            }
        }

        private static void SessionExpireControl()
        {
            // Expired sessions are collected while the lock is held and raised afterwards, so
            // handlers run outside the lock and the table is not changed while it is being
            // enumerated.
            List<KeyValuePair<MLProject, int>> expiredSessions = new List<KeyValuePair<MLProject, int>>();

            lock (m_ProjectsWithSession.SyncRoot)
            {
                foreach (MLProject project in m_ProjectsWithSession.Keys)
                {
                    ObmenoSessionControlInfo controlInfo = m_ProjectsWithSession[project] as ObmenoSessionControlInfo;
                    if (controlInfo != null)
                    {
                        var totalTime = DateTime.Now - controlInfo.LastActivityTime;
                        // IsActive is cleared on expiry, so each period of inactivity raises the
                        // event only once. For example, with a timeout of 600000 ms and the last
                        // activity 11 minutes ago, the session expires here.
                        if (controlInfo.IsActive && totalTime.TotalMilliseconds > controlInfo.Timeout)
                        {
                            expiredSessions.Add(new KeyValuePair<MLProject, int>(project, controlInfo.Timeout));
                            controlInfo.IsActive = false;
                        }
                    }
                }
            }

            foreach (var pr in expiredSessions)
            {
                MLProject project = pr.Key;
                int timeout = pr.Value;

                if (project.CurrentUser != CasStatics.AnonymousUser)
                {
                    // The exception list is a semicolon-separated list of machine names, compared
                    // case-insensitively. A missing property becomes an empty string, which
                    // matches no machine name.
                    string exceptionList  = Sys.Convert.ToString(project.Database.ObjectPropertiesGet(project.GUID, MtsProjectPropertyKeys.SessionExpireExceptionList));
                    var machineExceptions = exceptionList.Split(';').Select(m => m.ToLowerInvariant());

                    if (!machineExceptions.Contains(Environment.MachineName.ToLowerInvariant()))
                        InvokeSessionExpire(new ObmenoSessionExpireEventArgs(project, timeout));
                }
            }
        }

        /// <summary>
        /// Starts the control thread only once; later calls return at once because m_Initialized
        /// stays true.
        /// </summary>
        public static void Initialize()
        {
            lock (m_TaskSync)
            {
                if (m_Initialized)
                {
                    return;
                }
                m_ExitThread = false;
                var controlThread = new Thread(new ThreadStart(taskControlThread))
                {
                    Priority = ThreadPriority.BelowNormal,
                    IsBackground = true,
                    Name = "TaskControlThread"
                };

                controlThread.Start();
                m_Initialized = true;
            }
        }

        /// <summary>
        /// Clears the registered projects; the control thread keeps looping, but skips all checks
        /// while the list is empty.
        /// </summary>
        public static void Shutdown()
        {
            lock (m_TaskSync)
            {
                if (!m_Initialized)
                {
                    return;
                }
                m_Projects.Clear();
            }
        }

        public static event ObmenoNewUserTaskAlertHandler NewTaskAlert;

        /// <summary>
        /// Initialize runs first, so registering the first project starts the control thread when
        /// needed.
        /// </summary>
        public static void RegisterProject(MLProject proj)
        {
            lock (m_TaskSync)
            {
                Initialize();
                m_Projects.Add(proj);
            }
        }

        /// <summary>
        /// Removing the last project calls Shutdown, which clears the list.
        /// </summary>
        public static void UnregisterProject(MLProject proj)
        {
            lock (m_TaskSync)
            {
                m_Projects.Remove(proj);
                if (m_Projects.Count == 0)
                {
                    Shutdown();
                }
            }
        }

        /// <summary>
        /// Sets the counter to 55; the loop increments it before testing, so checks resume when it
        /// reaches 60 (the next multiple of 6), about five ticks later.
        /// </summary>
        public static void CheckNow()
        {
            m_TotalSeconds = 55;    // Action in next cycle
        }

        private static void taskControlThread()
        {
            try
            {
                while (true)
                {
                    // Count seconds
                    m_TotalSeconds++;
                    
                    // if exit requested exit
                    if (m_ExitThread) return;

                    // if no projects to check pass
                    if (m_Projects.Count != 0)
                    {
                        // Check tasks
                        if (m_TotalSeconds % 6 == 0)
                        {
                            // The copy lets projects be registered or removed while a round is
                            // running without affecting that round.
                            MLProject[] projects = m_Projects.ToArray();
                            for (int i = 0; i < projects.Length; i++)
                            {
                                checkTasks(projects[i]);
                                if (m_ExitThread) return;
                                // With more than one project, the loop pauses 30 seconds after
                                // each project, so a round over two projects takes about a minute,
                                // and session expiry is not checked until the round ends.
                                if (projects.Length > 1) Thread.Sleep(m_DifProjectDelay);
                            }
                        }

                        // Control all session
                        if (m_TotalSeconds > 0)
                            SessionExpireControl();
                    }

                    // Sleep
                    Thread.Sleep(1000);
                }
            }
            catch (ThreadAbortException)
            {
                //  Thread aborted, but not a technical exception
            }
            catch (Exception aex)
            {
                // Any other exception ends the control thread after being reported; nothing
                // restarts it.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(null,
                    new ObmenoExceptionArg("Task control thread exited abnormally.", aex));
            }
        }

        private static void checkTasks(MLProject prj)
        {
            try
            {
                // A project without a current user is queried with an empty user ID.
                var userID = string.Empty;
                if (prj.CurrentUser != null)
                {
                    userID = prj.CurrentUser.UserID;    
                }
                
                if (prj == null)
                {
                    return;
                }
                
                if (prj.Database == null)
                {
                    return;
                }

                // Get Tasks that are completed or not completed yet
                List<ObmenoUserTask> tasks = prj.Database.TasksGetUserTasksByFlag(userID, MtsTaskTrackFlags.None);
                if (tasks == null || tasks.Count == 0)
                {
                    return;
                }

                ObmenoNewUserTaskEventArgs args = new ObmenoNewUserTaskEventArgs(tasks, prj, userID);

                // Call task alert handler
                var de = NewTaskAlert;
                // Handlers run on the control thread before the flags are written, so a handler
                // that throws leaves every task flag unchanged for this round.
                if (de != null)
                    de.Invoke(args);

                for (int i = 0; i < tasks.Count; i++)
                {
                    ObmenoUserTask tsk = tasks[i];
                    
                    // show alert
                    tsk.TrackFlags = MtsTaskTrackFlags.AlertShown;
                    // Each task is marked AlertShown in the database so the None-flag query no
                    // longer matches it.
                    prj.Database.TasksUpdateTaskFlag(userID, tsk.TaskID, tsk.TrackFlags);
                }
            }
            catch (Exception aex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(null,
                    new ObmenoExceptionArg("Task Control failed.", aex));
            }
        }


        public static event EventHandler<ObmenoSessionExpireEventArgs> SessionExpire;
        
        /// <summary>
        /// Copying the delegate first keeps the null check and the call on the same list of
        /// handlers; the sender is null because the class is static.
        /// </summary>
        private static void InvokeSessionExpire(ObmenoSessionExpireEventArgs e)
        {
            var de = SessionExpire;
            if (de != null)
                de(null, e);
        }

        public static void StartSessionExpireControl(MLProject project)
        {
            lock (m_ProjectsWithSession.SyncRoot)
            {
                // Session control starts only when the project property SessionExpireTimeEnabled
                // converts to true. A missing value counts as false.
                var enabled = project.Database.ObjectPropertiesGet(project.GUID, "SessionExpireTimeEnabled") ?? false;
                if (Sys.Convert.ToBoolean(enabled))
                {
                    // The timeout is in milliseconds and defaults to 600000 (10 minutes). An
                    // existing entry for the project is replaced, which restarts its timer.
                    var timeout = project.Database.ObjectPropertiesGet(project.GUID, "SessionExpireTime") ?? (60 * 10 * 1000); // 10 Min
                    m_ProjectsWithSession[project] = new ObmenoSessionControlInfo(DateTime.Now, Sys.Convert.ToInt32(timeout));
                }
            }
        }

        public static void StopSessionExpireControl(MLProject project)
        {
            lock (m_ProjectsWithSession.SyncRoot)
            {
                m_ProjectsWithSession.Remove(project);
            }
        }

        /// <summary>
        /// Per-project session state, shared between the control thread and callers of
        /// UpdateUserActivityTime under the table's lock.
        /// </summary>
        private class ObmenoSessionControlInfo
        {
            public ObmenoSessionControlInfo(DateTime lastActivityTime, int timeout)
            {
                LastActivityTime = lastActivityTime;
                Timeout = timeout;
                // A new entry starts active, so it can expire once its timeout passes with no
                // activity.
                IsActive = true;
            }
            public DateTime LastActivityTime { get; set; }
            public int Timeout { get; set; }
            public bool IsActive { get; set; }
        }
    }


    /// <summary>
    /// Carries the project whose session expired and its timeout in milliseconds; the
    /// single-argument constructor leaves Timeout at 0.
    /// </summary>
    public class ObmenoSessionExpireEventArgs : EventArgs
    {
        private readonly MLProject m_Project;
        public ObmenoSessionExpireEventArgs(MLProject project)
        {
            m_Project = project;
        }
        public ObmenoSessionExpireEventArgs(MLProject project, int timeout)
            : this(project)
        {
            Timeout = timeout;
        }
        public MLProject Project
        {
            get { return m_Project; }
        }
        public int Timeout { get; set; }
    }

    /// <summary>
    /// Receives the tasks of a user that were not alerted yet.
    /// </summary>
    public delegate void ObmenoNewUserTaskAlertHandler(ObmenoNewUserTaskEventArgs e);

    /// <summary>
    /// Represents new user task event arguments.
    /// </summary>
    public class ObmenoNewUserTaskEventArgs : EventArgs
    {
        public List<ObmenoUserTask> TaskList { get; private set; }
        public MLProject Project { get; private set; }
        public string UserID { get; private set; }

        /// <summary>
        /// Creates a new instance of ObmenoNewUserTaskEventArgs
        /// </summary>
        /// <param name="tsklist">Tasks assigned by the user.</param>
        /// <param name="prj">Owner Project object.</param>
        /// <param name="usr">User ID.</param>
        public ObmenoNewUserTaskEventArgs(List<ObmenoUserTask> tsklist, MLProject prj, string usr)
        {
            TaskList = tsklist;
            Project = prj;
            UserID = usr;
        }
    }

    /// <summary>
    /// Represents a user task. This class is a container for
    /// tasks from MLTasksUser table.
    /// </summary>
    public class ObmenoUserTask
    {
        /// <summary>
        /// Associated task.
        /// </summary>
        public ObmenoProjectTask Task;
        /// <summary>
        /// User ID that owns the task.
        /// </summary>
        public string UserID;
        /// <summary>
        /// User ID that assigned the task.
        /// </summary>
        public string AssignerID;
        /// <summary>
        /// Task ID.
        /// </summary>
        public int TaskID;
        /// <summary>
        /// Task status.
        /// </summary>
        public CasTaskStatus Status;
        /// <summary>
        /// Completed percentage.
        /// </summary>
        public byte Percent;
        /// <summary>
        /// Creation date.
        /// </summary>
        public DateTime AssignedDate;
        /// <summary>
        /// Date that task completed.
        /// </summary>
        public DateTime CompletedDate;
        /// <summary>
        /// Track flags.
        /// </summary>
        public MtsTaskTrackFlags TrackFlags;

        public ObmenoUserTask()
        {
        }

        /// <summary>
        /// Creates a new instance of ObmenoUserTask
        /// </summary>
        /// <param name="usrId">User ID, the other user id.</param>
        /// <param name="assigner">Starter User ID.</param>
        /// <param name="tskId">Task id.</param>
        /// <param name="stat">Status ID.</param>
        /// <param name="perc">Completed percantage.</param>
        /// <param name="asgDate">Assigned date.</param>
        /// <param name="compDate">Completed date.</param>
        /// <param name="flg">Track flags.</param>
        public ObmenoUserTask(string usrId, string assigner, int tskId,
            CasTaskStatus stat, byte perc, DateTime asgDate, DateTime compDate,
            MtsTaskTrackFlags flg)
        {
            UserID = usrId;
            AssignerID = assigner;
            TaskID = tskId;
            Status = stat;
            Percent = perc;
            AssignedDate = asgDate;
            CompletedDate = compDate;
            TrackFlags = flg;
        }

        /// <summary>
        /// Creates and declares a new instance of ObmenoUserTask
        /// class from given datatable row.
        /// </summary>
        /// <param name="row">Database row.</param>
        /// <returns>Declared new instance of ObmenoUserTask</returns>
        public static ObmenoUserTask FromDataRow(DataRow row)
        {
            // Status is converted to int and then cast to byte before the enum cast. Percent must
            // fit in a byte, or Convert.ToByte throws. A DBNull completion date becomes
            // DateTime.MinValue. The Task field is not filled here.
            ObmenoUserTask tsk = new ObmenoUserTask
            {
                UserID = row["UserID"].ToString(),
                AssignerID = row["Assigner"].ToString(),
                TaskID = Sys.Convert.ToInt32(row["TaskID"]),
                Status = (CasTaskStatus)(byte)Sys.Convert.ToInt32(row["Status"]),
                Percent = Sys.Convert.ToByte(row["Percent"]),
                AssignedDate = Sys.Convert.ToDateTime(row["AssignedDate"]),
                CompletedDate =
                    row["CompletedDate"] != System.DBNull.Value
                    ? Sys.Convert.ToDateTime(row["CompletedDate"]) : DateTime.MinValue,
                TrackFlags = (MtsTaskTrackFlags)Sys.Convert.ToInt32(row["TrackFlags"])
            };

            return tsk;
        }
    }

    /// <summary>
    /// Represents a project task. This class is a container
    /// for tasks from MLTasks table.
    /// </summary>
    public class ObmenoProjectTask
    {
        /// <summary>
        /// Task ID.
        /// </summary>
        public int TaskID;
        /// <summary>
        /// Creator user id.
        /// </summary>
        public string CreatorID;
        /// <summary>
        /// Related priority.
        /// </summary>
        public CasTaskPriority Priority;
        /// <summary>
        /// Created date. 
        /// </summary>
        public DateTime CreatedDate;
        /// <summary>
        /// Suggested due date.
        /// </summary>
        public DateTime DueDate;
        /// <summary>
        /// Task title.
        /// </summary>
        public string Title;
        /// <summary>
        /// Contents.
        /// </summary>
        public string TaskContent;
        /// <summary>
        /// Modified date.
        /// </summary>
        public DateTime ModifiedDate;
        /// <summary>
        /// Modifier user id.
        /// </summary>
        public string ModifierID;

        /// <summary>
        /// Creates declares a new instance of ObmenoProjectTask class
        /// from given datatable row.
        /// </summary>
        /// <param name="row">Database row.</param>
        /// <returns>Declared new instance of ObmenoProjectTask</returns>
        public static ObmenoProjectTask FromDataRow(DataRow row)
        {
            // TaskID, Creator, Priority, CreatedDate, DueDate and Title must be present in the
            // row. Task, UpdatedDate and UpdaterID are read only when their columns exist. DBNull
            // dates become DateTime.MinValue, and a DBNull UpdaterID becomes null.
            ObmenoProjectTask tsk = new ObmenoProjectTask
            {
                TaskID = Sys.Convert.ToInt32(row["TaskID"]),
                CreatorID = row["Creator"].ToString(),
                Priority = (CasTaskPriority)(byte)Sys.Convert.ToInt32(row["Priority"])
            };

            if (row.Table.Columns.Contains("Task"))
            {
                tsk.CreatedDate =
                    row["CreatedDate"] != System.DBNull.Value ?
                        Sys.Convert.ToDateTime(row["CreatedDate"]) : DateTime.MinValue;
            }

            tsk.CreatedDate =
                row["CreatedDate"] != System.DBNull.Value ?
                    Sys.Convert.ToDateTime(row["CreatedDate"]) : DateTime.MinValue;

            tsk.DueDate =
                row["DueDate"] != System.DBNull.Value ?
                    Sys.Convert.ToDateTime(row["DueDate"]) : DateTime.MinValue;

            tsk.Title = row["Title"].ToString();

            if (row.Table.Columns.Contains("Task"))
            {
                tsk.TaskContent = row["Task"].ToString();
            }

            if (row.Table.Columns.Contains("UpdatedDate"))
            {
                tsk.ModifiedDate =
                    row["UpdatedDate"] != System.DBNull.Value ?
                        Sys.Convert.ToDateTime(row["UpdatedDate"]) : DateTime.MinValue;
            }

            if (row.Table.Columns.Contains("UpdaterID"))
            {
                tsk.ModifierID =
                    row["UpdaterID"] != System.DBNull.Value ? row["UpdaterID"].ToString() : null;
            }

            return tsk;
        }

        public ObmenoProjectTask()
        {
        }
    }
}
