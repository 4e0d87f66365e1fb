/*
 * Reads and writes per-user field permissions, project tasks and their per-user assignments, the
 * action history log, and category selections for objects, all against PostgreSQL. Nearly every
 * method follows one pattern: SetCommand prepares a command for a named server function, the
 * method adds and fills its parameters, and then either runs it for a scalar or fills a DataTable
 * through an NpgsqlDataAdapter and turns the rows into model objects. disposeDataItems releases
 * the command, table or adapter after use, so results are copied out of the table first unless the
 * table itself is returned. Two task flag methods send SQL text against the GIVEN_TASKS table
 * instead of calling a named function. Every history entry goes through setAddActionParams, which
 * fills the same parameter set for each AddAction overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Security.Cryptography;
using Elnenor.Library;
using NpgsqlTypes;
using Npgsql;
using System.Reflection.Emit;
using Elnenor.MAM.Services;
using System.Threading.Tasks;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Concrete implementation of a database.
    /// Uses Npgsql for Core
    /// </summary>
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Builds one permission entry per field for the given user by merging all rows the server
        /// function returns. Rows whose FieldID no longer resolves are skipped. Groups the user
        /// belongs to can add full rights, as described further down. For example, if field 7 comes
        /// back once with Read only and once with Edit only, the result holds a single entry for
        /// field 7 with Read and Edit true and Delete false.
        /// </summary>
        public IList<CasFieldSecurity> FieldSecurityGetUser(string userGUID)
        {
            List<CasFieldSecurity> fieldSecurities = new List<CasFieldSecurity>();

            NpgsqlCommand cmd = SetCommand("fieldsecuritygetuser");
            cmd.Parameters.Add(new NpgsqlParameter("p_puserguid", NpgsqlDbType.Varchar) { Value = userGUID });

            DataTable table = new DataTable();

            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd))
            {
                try
                {
                    nullsToDBNull(cmd);
                    if (adapter.Fill(table) > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // FieldGet resolves the field definition, and a null result drops the
                            // row, so entries are produced only for fields that still exist.
                            CasField field = FieldGet(Convert.ToInt32(row["FieldID"]));
                            if (field != null)
                            {
                                CasFieldSecurity security = new CasFieldSecurity(field);
                                // The UserID column is stored as the entry's UserGUID, and the
                                // group loop below compares that value against group IDs.
                                security.UserGUID = Convert.ToString(row["UserID"]);
                                security.AssignValues(row);
                                fieldSecurities.Add(security);
                            }
                        }
                    }
                }
                catch (Exception CasException)
                {
                    // Fill and mapping errors are reported through the application informer and
                    // not rethrown, so the merge below runs on whatever rows were collected before
                    // the failure.
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(CasException));
                }
                finally
                {
                    table.Dispose();
                }
            }

            disposeDataItems(cmd, table, null);

            var res = new List<CasFieldSecurity>();
            // GroupBy uses deferred execution, so this grouping is only built when the foreach
            // further down enumerates it, and it therefore includes the entries added in the group
            // loop.
            var multiples = fieldSecurities.GroupBy(x => x.FieldID);

            var allGroups = new CasGroupCollection();

            // GroupsGetAll fills allGroups. The usergroups query that follows is also lazy and is
            // evaluated again on each pass of the field loop, keeping only groups whose member
            // list contains the user GUID.
            GroupsGetAll(allGroups, true);

            var usergroups = allGroups
                               .Cast<CasGroup>()
                                .Where(x => x.GroupUsers.IsIDExists(userGUID));

            var distinctfields = fieldSecurities
                                    .Select(x => x.FieldID)
                                    .Distinct()
                                    .ToList();

            // Each field that appears in at least one row is checked against every group the user
            // belongs to. Any such group without an entry of its own for that field adds an entry
            // granting Read, Edit and Delete. Because the merge ORs the flags, this gives the
            // field full rights. For example, if the user is in groups A and B and field 7 only
            // has a Read entry for group A, group B adds a full entry and field 7 comes out with
            // all three rights.
            foreach (int i in distinctfields)
            {
                // The loop value is copied into a local so the Exists lambda below captures the
                // current field ID.
                int fieldId = i;

                foreach (CasGroup group in usergroups)
                {
                    if (!fieldSecurities.Exists(x => x.UserGUID == group.GroupID && x.FieldID == fieldId))
                    {
                        fieldSecurities.Add(new CasFieldSecurity(fieldId, userGUID) { Delete = true, Edit = true, Read = true });
                    }
                }
            }

            // Each FieldID group collapses into a new entry for the requesting user. A right is
            // true if any entry in the group grants it, so a denial in one row never removes a
            // grant from another row.
            foreach (var ss in multiples)
            {
                CasFieldSecurity security = new CasFieldSecurity(ss.Key, userGUID);
                security.Edit = ss.Any(x => x.Edit);
                security.Read = ss.Any(x => x.Read);
                security.Delete = ss.Any(x => x.Delete);
                res.Add(security);
            }

            return res;
        }



        /// <summary>
        /// Returns one ObmenoProjectTask per row of tasksgetalltasks, in row order. An empty result
        /// gives an empty list. Errors from Fill are not caught here, and if one occurs
        /// disposeDataItems is not reached.
        /// </summary>
        public List<ObmenoProjectTask> TasksGetAll()
        {
            NpgsqlCommand cmd = SetCommand("tasksgetalltasks");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            System.Data.DataTable dt = new System.Data.DataTable();
            da.Fill(dt);

            // The list capacity is set to the row count because every row becomes exactly one
            // task.
            List<ObmenoProjectTask> tasks = new List<ObmenoProjectTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
                tasks.Add(ObmenoProjectTask.FromDataRow(dt.Rows[i]));

            disposeDataItems(cmd, null, da);

            return tasks;
        }

        public List<ObmenoProjectTask> TasksGetExpired()
        {
            NpgsqlCommand cmd = SetCommand("tasksgetexpiredtasks");
            // The local current time is sent as p_pdate, and the server function decides which
            // tasks count as expired relative to that moment.
            cmd.Parameters.Add("p_pdate", NpgsqlDbType.Timestamp).Value = DateTime.Now;
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            System.Data.DataTable dt = new System.Data.DataTable();
            da.Fill(dt);

            List<ObmenoProjectTask> tasks = new List<ObmenoProjectTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
                tasks.Add(ObmenoProjectTask.FromDataRow(dt.Rows[i]));

            disposeDataItems(cmd, null, da);

            return tasks;
        }

        public List<ObmenoProjectTask> TasksGetCurrent()
        {
            NpgsqlCommand cmd = SetCommand("tasksgetcurrenttasks");
            // This uses the same pattern and the same local timestamp as TasksGetExpired, but
            // tasksgetcurrenttasks selects which tasks are current.
            cmd.Parameters.Add("p_pdate", NpgsqlDbType.Timestamp).Value = DateTime.Now;
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            System.Data.DataTable dt = new System.Data.DataTable();
            da.Fill(dt);

            List<ObmenoProjectTask> tasks = new List<ObmenoProjectTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
                tasks.Add(ObmenoProjectTask.FromDataRow(dt.Rows[i]));

            disposeDataItems(cmd, null, da);

            return tasks;
        }

        /// <summary>
        /// TasksAddNew adds a new task to the project.
        /// </summary>
        public bool TasksAddNew(ObmenoProjectTask task)
        {
            NpgsqlCommand cmd = SetCommand("tasksadd");
            // The sizes 40, 100 and 1000 declare the varchar lengths for creator, title and
            // content.
            cmd.Parameters.Add("p_pcreator", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_ptitle", NpgsqlDbType.Varchar, 100);
            cmd.Parameters.Add("p_ptask", NpgsqlDbType.Varchar, 1000);
            cmd.Parameters.Add("p_ppriority", NpgsqlDbType.Smallint);
            cmd.Parameters.Add("p_pcreateddate", NpgsqlDbType.Timestamp);
            cmd.Parameters.Add("p_pduedate", NpgsqlDbType.Timestamp);
            cmd.Parameters["p_pcreator"].Value = task.CreatorID;
            cmd.Parameters["p_ptitle"].Value = task.Title;
            cmd.Parameters["p_ptask"].Value = task.TaskContent;
            // The Priority enum is cast to byte and sent through a smallint parameter.
            cmd.Parameters["p_ppriority"].Value = (byte)task.Priority;
            cmd.Parameters["p_pcreateddate"].Value = task.CreatedDate;
            cmd.Parameters["p_pduedate"].Value = task.DueDate;
            // The method returns true only when the scalar returned by the function is a positive
            // integer; zero or a negative value reports failure.
            return (commandExecuteIntScalar(cmd) > 0);
        }

        /// <summary>
        /// TasksAssignTask assigns a task that has been created to user
        /// </summary>
        public bool TasksAssignTask(int TaskID, string UserID, string AssignerID)
        {
            NpgsqlCommand cmd = SetCommand("tasksassign");
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_passignerid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_passigneddate", NpgsqlDbType.Timestamp);
            cmd.Parameters["p_ptaskid"].Value = TaskID;
            cmd.Parameters["p_puserid"].Value = UserID;
            cmd.Parameters["p_passignerid"].Value = AssignerID;
            // The assignment date comes from the local clock at call time, not from the caller.
            cmd.Parameters["p_passigneddate"].Value = System.DateTime.Now;
            return (commandExecuteIntScalar(cmd) > 0);
        }

        public bool TasksUnAssignTask(int TaskID, string UserID)
        {
            NpgsqlCommand cmd = SetCommand("tasksunassign");
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_ptaskid"].Value = TaskID;
            cmd.Parameters["p_puserid"].Value = UserID;
            // As with the other write methods, success means the function returned a positive
            // scalar.
            return (commandExecuteIntScalar(cmd) > 0);
        }

        /// <summary>
        /// TasksUpdateTask updates a task. Task is found by use of TaskID of ObmenoProjectTask
        /// </summary>
        public bool TasksUpdateTask(ObmenoProjectTask task)
        {
            // CreatorID and CreatedDate are not sent, so an update can change only the title,
            // content, priority and due date of the task matched by TaskID.
            NpgsqlCommand cmd = SetCommand("tasksupdatetask");
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_ptitle", NpgsqlDbType.Varchar, 100);
            cmd.Parameters.Add("p_ptask", NpgsqlDbType.Varchar, 1000);
            cmd.Parameters.Add("p_ppriority", NpgsqlDbType.Smallint);
            cmd.Parameters.Add("p_pduedate", NpgsqlDbType.Timestamp);
            cmd.Parameters["p_ptaskid"].Value = task.TaskID;
            cmd.Parameters["p_ptitle"].Value = task.Title;
            cmd.Parameters["p_ptask"].Value = task.TaskContent;
            cmd.Parameters["p_ppriority"].Value = (byte)task.Priority;
            cmd.Parameters["p_pduedate"].Value = task.DueDate;
            return (commandExecuteIntScalar(cmd) > 0);
        }

        /// <summary>
        /// TasksDeleteTask deletes whole task by provided TaskID
        /// </summary>
        public bool TasksDeleteTask(int TaskID)
        {
            NpgsqlCommand cmd = SetCommand("tasksdelete");
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters["p_ptaskid"].Value = TaskID;
            return (commandExecuteIntScalar(cmd) > 0);
        }

        /// <summary>
        /// TasksGetTask gets Task by using TaskID
        /// </summary>
        public ObmenoProjectTask TasksGetTask(int TaskID)
        {
            NpgsqlCommand cmd = SetCommand("tasksgettask");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            // The parameters are added after the adapter is created. This works because the
            // adapter holds the same command object and reads its parameters when Fill runs.
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters["p_ptaskid"].Value = TaskID;
            System.Data.DataTable dt = new System.Data.DataTable();
            da.Fill(dt);
            // The table is filled before the command and adapter are released, so its rows can
            // still be read afterwards.
            disposeDataItems(cmd, null, da);
            // If no row matches, the method returns null. If several rows come back, only the
            // first is used.
            if (dt.Rows.Count == 0) return null;
            return ObmenoProjectTask.FromDataRow(dt.Rows[0]);
        }

        public ObmenoUserTask TasksGetUserTask(int TaskID, string UserID)
        {
            NpgsqlCommand cmd = SetCommand("tasksgetusertask");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_ptaskid"].Value = TaskID;
            cmd.Parameters["p_puserid"].Value = UserID;
            System.Data.DataTable dt = new System.Data.DataTable();
            nullsToDBNull(cmd);
            da.Fill(dt);
            disposeDataItems(cmd, null, da);
            if (dt.Rows.Count == 0) return null;
            // The same row supplies both the assignment fields and the task fields, so the
            // function's result has to carry both sets of columns.
            ObmenoUserTask mt = ObmenoUserTask.FromDataRow(dt.Rows[0]);
            mt.Task = ObmenoProjectTask.FromDataRow(dt.Rows[0]);
            return mt;
        }

        public List<ObmenoUserTask> TasksGetAllUserTasks(string strUserID)
        {
            NpgsqlCommand cmd = SetCommand("tasksgetallusertasks");
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_puserid"].Value = strUserID;
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            System.Data.DataTable dt = new System.Data.DataTable();
            nullsToDBNull(cmd);
            da.Fill(dt);

            // Each row yields an assignment with its Task filled from the same row, so every user
            // task in the list carries its task data.
            List<ObmenoUserTask> tasks = new List<ObmenoUserTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ObmenoUserTask mt = ObmenoUserTask.FromDataRow(dt.Rows[i]);
                mt.Task = ObmenoProjectTask.FromDataRow(dt.Rows[i]);
                tasks.Add(mt);
            }

            disposeDataItems(cmd, null, da);
            return tasks;
        }

        public List<ObmenoUserTask> TasksGetUserTaskList(string strUserID, byte taskStatus)
        {
            NpgsqlCommand cmd = SetCommand("tasksgetgiventasks");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint);
            cmd.Parameters["p_puserid"].Value = strUserID;
            // The status byte passes through a smallint parameter, and the server function filters
            // the user's tasks by that value.
            cmd.Parameters["p_pstatus"].Value = taskStatus;
            System.Data.DataTable dt = new System.Data.DataTable();
            nullsToDBNull(cmd);
            da.Fill(dt);

            List<ObmenoUserTask> tasks = new List<ObmenoUserTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ObmenoUserTask mt = ObmenoUserTask.FromDataRow(dt.Rows[i]);
                mt.Task = ObmenoProjectTask.FromDataRow(dt.Rows[i]);
                tasks.Add(mt);
            }

            disposeDataItems(cmd, null, da);
            return tasks;
        }

        /// <summary>
        /// Returns the first column of each row as a string. A DBNull value becomes an empty string
        /// through ToString.
        /// </summary>
        public ArrayList TasksGetAssignedUsers(int TaskID)
        {
            NpgsqlCommand cmd = SetCommand("tasksgetassignedusers");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters["p_ptaskid"].Value = TaskID;
            System.Data.DataTable dt = new System.Data.DataTable();
            ArrayList users = new ArrayList();
            da.Fill(dt);
            for (int i = 0; i < dt.Rows.Count; i++)
                users.Add(dt.Rows[i][0].ToString());

            disposeDataItems(cmd, dt, da);

            return users;
        }

        public bool TasksUpdateUserTaskStatus(string userID, int taskID, CasTaskStatus status, byte percent)
        {
            NpgsqlCommand cmd = SetCommand("tasksupdateusertaskstatus");
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint);
            cmd.Parameters.Add("p_ppercent", NpgsqlDbType.Smallint);
            cmd.Parameters["p_puserid"].Value = userID;
            cmd.Parameters["p_ptaskid"].Value = taskID;
            // Status and percent are cast to short for their smallint parameters. Percent is not
            // range-checked here, so any byte up to 255 is sent unchanged.
            cmd.Parameters["p_pstatus"].Value = ((short)status);
            cmd.Parameters["p_ppercent"].Value = (short)percent;
            return (commandExecuteIntScalar(cmd) > 0);
        }


        /// <summary>
        /// Marks one user's assignment as done in a single call by writing Completed status, 100
        /// percent and the local completion time, whatever status and percent were stored before.
        /// </summary>
        public bool TasksSetTaskCompleted(string userID, int taskID)
        {
            NpgsqlCommand cmd = SetCommand("taskssettaskcompleted");
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_ptaskid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint);
            cmd.Parameters.Add("p_ppercent", NpgsqlDbType.Smallint);
            cmd.Parameters.Add("p_pcompleteddate", NpgsqlDbType.Timestamp);
            cmd.Parameters["p_puserid"].Value = userID;
            cmd.Parameters["p_ptaskid"].Value = taskID;
            cmd.Parameters["p_pstatus"].Value = (byte)CasTaskStatus.Completed;
            cmd.Parameters["p_ppercent"].Value = 100;
            cmd.Parameters["p_pcompleteddate"].Value = System.DateTime.Now;
            return (commandExecuteIntScalar(cmd) > 0);
        }

        public List<ObmenoUserTask> TasksGetUserTasksByFlag(string userID, MtsTaskTrackFlags flg)
        {
            int xflg = (int)flg;
            NpgsqlCommand cmd = SetCommand("SELECT * FROM \"GIVEN_TASKS\" WHERE \"UserID\"=@userID AND \"TrackFlags\"=" + xflg.ToString());
            // Setting the command type to Text makes the string run as SQL text instead of being
            // treated as a function name.
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.Parameters.Add("userID", NpgsqlDbType.Varchar).Value = (object)userID ?? DBNull.Value;
            System.Data.DataTable dt = new System.Data.DataTable();
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            List<ObmenoUserTask> tasks = new List<ObmenoUserTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                tasks.Add(ObmenoUserTask.FromDataRow(dt.Rows[i]));
            }
            disposeDataItems(cmd, dt, da);
            return tasks;
        }

        public bool TasksUpdateTaskFlag(string userID, int taskId, MtsTaskTrackFlags flg)
        {
            int dbFlag = (int)flg;
            // Single quotes are doubled so that a user ID containing an apostrophe still matches
            // as literal text inside the quoted SQL value.
            string safeUserID = userID == null ? userID : userID.Replace("'", "''");
            // The stored TrackFlags value is replaced outright, not combined with the old flags.
            // The method returns true when at least one row was updated.
            return ExecuteNonQuery("UPDATE \"GIVEN_TASKS\" SET \"TrackFlags\"=" + dbFlag.ToString() + " WHERE \"UserID\"='" + safeUserID + "' AND \"TaskID\"=" + taskId.ToString()) > 0;
        }



        private void deleteHistoryItemByID(string strID)
        {
            NpgsqlCommand m_Command = SetCommand("actiondeletebyid");
            m_Command.Parameters.Add("p_pid", NpgsqlDbType.Bigint);
            // Convert.ToInt64 throws on non-numeric text before the command runs, so a bad ID
            // never reaches the server.
            m_Command.Parameters["p_pid"].Value = Convert.ToInt64(strID);
            commandExecuteNonQuery(m_Command);
        }
        private void setAddActionParams(NpgsqlCommand m_Command, CasActionGroup Group, string ObjectName, CasActionType type, string Description, int objectID, CasUser user, string userIp = null)
        {
            if (user == null)
                user = CasStatics.AnonymousUser;
            m_Command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            // The user level, group and action enums are each sent as their integer value through
            // a smallint parameter.
            m_Command.Parameters.Add("p_puserlevel", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pgroup", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pobjectname", NpgsqlDbType.Varchar);
            m_Command.Parameters.Add("p_paction", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pdescription", NpgsqlDbType.Varchar);
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_psysteminfo", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters["p_puserid"].Value = user.UserID;
            m_Command.Parameters["p_puserlevel"].Value = ((int)user.SecurityLevel);
            m_Command.Parameters["p_pgroup"].Value = ((int)Group);
            m_Command.Parameters["p_pobjectname"].Value = ObjectName;
            if (String.IsNullOrEmpty(ObjectName))
                m_Command.Parameters["p_pobjectname"].Value = "";
            m_Command.Parameters["p_paction"].Value = ((int)type);
            m_Command.Parameters["p_pdescription"].Value = Description;
            m_Command.Parameters["p_pobjectid"].Value = objectID;
            if (userIp == null)
                m_Command.Parameters["p_psysteminfo"].Value = string.Format("{0}-{1}\\{2}: {3}, {4}", Environment.MachineName, Environment.UserDomainName, Environment.UserName, System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion);
            else
                m_Command.Parameters["p_psysteminfo"].Value = string.Format("{0}\\{1}: {2}, {3}", userIp, Environment.UserName, System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion);
        }


        public void DeleteHistoryItemsByID(string[] itemID)
        {
            // IDs are deleted one call at a time in array order. If one conversion fails, the loop
            // stops and the IDs before it have already been sent for deletion.
            for (int i = 0; i < itemID.Length; i++)
            {
                deleteHistoryItemByID(itemID[i]);
            }
        }
        /// <summary>
        /// adds a history action
        /// </summary>
        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description)
        {
            // Delegates with a null IP, so the entry records the local machine, domain and
            // account.
            AddAction(group, objectName, type, description, null);
        }

        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, string userIp)
        {
            NpgsqlCommand cmd = SetCommand("actionadd");
            // Uses the project's current user, or the anonymous user if none is set. The object ID
            // is always 0 for this overload.
            CasUser u = OwnerProject.CurrentUser ?? CasStatics.AnonymousUser;
            setAddActionParams(cmd, group, objectName, type, description, 0, u, userIp);
            commandExecuteNonQuery(cmd);
        }
        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, int objectID, string userGUID)
        {
            // Delegates with a null IP, so the local machine details are recorded.
            AddAction(group, objectName, type, description, objectID, userGUID, null);
        }

        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, int objectID, string userGUID, string userIp)
        {
            NpgsqlCommand cmd = SetCommand("actionadd");
            CasUser u = CasStatics.AnonymousUser;
            // A null or empty GUID keeps the anonymous user. If UserGet returns null for an
            // unknown GUID, setAddActionParams falls back to the anonymous user again.
            if (!String.IsNullOrEmpty(userGUID))
                u = UserGet(userGUID);
            setAddActionParams(cmd, group, objectName, type, description, objectID, u, userIp);
            commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Returns the filled DataTable without disposing it, so the caller owns it. Page number,
        /// page size and the sort text (declared with a size of 50) are passed straight to the
        /// server function, which applies them.
        /// </summary>
        public System.Data.DataTable ActionGetByUserIDAndDateTime(string userID, System.DateTime date1, System.DateTime date2, int pageNo, int pageSize, string sortExpression)
        {
            NpgsqlCommand cmd = SetCommand("actiongetbyuseridanddatetime");
            cmd.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters.Add("p_pdate1", NpgsqlDbType.Timestamp);
            cmd.Parameters.Add("p_pdate2", NpgsqlDbType.Timestamp);
            cmd.Parameters.Add("p_ppageno", NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_ppagesize", NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_psortexpression", NpgsqlDbType.Varchar, 50);
            cmd.Parameters["p_puserid"].Value = userID;
            cmd.Parameters["p_pdate1"].Value = date1;
            cmd.Parameters["p_pdate2"].Value = date2;
            cmd.Parameters["p_ppageno"].Value = pageNo;
            cmd.Parameters["p_ppagesize"].Value = pageSize;
            cmd.Parameters["p_psortexpression"].Value = sortExpression;
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            System.Data.DataTable dt = new System.Data.DataTable();
            nullsToDBNull(cmd);
            da.Fill(dt);
            disposeDataItems(cmd, null, da);
            return dt;
        }

        /// <summary>
        /// gets the list of categories for a cas object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="allCats"></param>
        public void CategoriedObjectsGetCategories(CasObject obj, bool allCats)
        {
            // Loads category rows for the object; with allCats set, the server function is asked
            // for all categories, each flagged with whether it is selected for this object.
            NpgsqlCommand cmd = SetCommand("categoriedobjectsgetcategories");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pall", NpgsqlDbType.Boolean);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            cmd.Parameters["p_pall"].Value = allCats;
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                da.Fill(dt);
                disposeDataItems(cmd, null, da);
                // An existing Categories list is cleared and reused, so other holders of the same
                // list see the new contents. A new ArrayList is created only when none exists.
                if (obj.Categories == null)
                    obj.Categories = new System.Collections.ArrayList(dt.Rows.Count);
                else
                    obj.Categories.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row becomes a CasObjectCategory built from its CategoryID and its
                    // Selected flag.
                    CasObjectCategory ci = new CasObjectCategory(Convert.ToInt32(row["CategoryID"]), Convert.ToBoolean(row["Selected"]));
                    obj.Categories.Add(ci);
                }
                dt.Dispose();
            }
            catch (NpgsqlException e)
            {
                // Only NpgsqlException is caught here, and it is reported only when an informer
                // service is registered. Any other exception type propagates to the caller.
                if (ServiceLocator.GetService<IApplicationInformer>()!=null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CategoriedObjectsGetCategories: ", e));
            }
            finally
            {
                disposeDataItems(cmd, dt, da);
            }
        }
    }
}
