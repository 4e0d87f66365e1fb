/*
 * Loads and saves project field definitions, per-user field permissions and project tasks in SQL
 * Server, with one command per call. Each call gets its command from SetCommand, fills parameters,
 * and then reads rows through a data reader or a data adapter; disposeDataItems releases the
 * command and reader or adapter afterwards. Field loading shares two pieces of state: the
 * m_AllFields cache, which FieldsGetAll rebuilds under a lock, and
 * OwnerProject.FieldsWithSelectedValue, which FieldGetChilds and FieldsGetAll both update. Most
 * field methods catch SQL errors and pass them to the IApplicationInformer from ServiceLocator
 * instead of throwing. Most task methods let exceptions reach the caller.
 */
#region [Using Directives]

using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Elnenor.MAM.Services;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Elnenor.Library.Database
{
    /// <summary>
    /// See <see cref="ICasProjectDatabase"/> for documentation.
    /// </summary>
    public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        #region [ICasProjectDatabase Members]

        /// <summary>
        /// Loads one field by numeric ID and resolves its unit. Returns null when no row matches or
        /// when a SqlException is reported.
        /// </summary>
        public CasField FieldGet(int ID)
        {
            SqlCommand comm;
            DbDataReader reader = null;

            comm = this.SetCommand("FieldGet");
            comm.Parameters.Add("@pID", SqlDbType.Int, 4);

            comm.Parameters["@pID"].Value = ID;

            // SingleRow tells the provider only one row is wanted, because at most the first row
            // is read below.
            reader = comm.ExecuteReader(System.Data.CommandBehavior.SingleRow);

            CasField field = null;

            try
            {
                if (reader.Read())
                {
                    field = new CasField(reader);
                    // A UnitID of zero or less means the field has no unit. Otherwise the unit is
                    // loaded with a second query through UnitGet before the field is returned.
                    if (field.UnitID > 0)
                    {
                        field.Unit = UnitGet(field.UnitID);
                    }
                }

                return field;
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // The informer is looked up and checked for null first, so the error is only
                // reported when an informer has been registered.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", ex));
            }
            finally
            {
                // Runs on every path, including the early return inside the try, so the command
                // and reader are released whether or not a row was found.
                this.disposeDataItems(comm, null, null, reader);
            }

            // Reached only after a caught exception. The successful path returns from inside the
            // try.
            return null;
        }

        /// <summary>
        /// Same as the ID overload, but the field is found by its GUID string through the
        /// FieldGetWithGUID procedure.
        /// </summary>
        public CasField FieldGet(string GUID)
        {
            SqlCommand comm;
            DbDataReader reader = null;

            comm = this.SetCommand("FieldGetWithGUID");
            // The GUID is sent as VarChar with a declared size of 255.
            comm.Parameters.Add("@pGUID", SqlDbType.VarChar, 255);

            comm.Parameters["@pGUID"].Value = GUID;

            reader = comm.ExecuteReader(System.Data.CommandBehavior.SingleRow);

            CasField field = null;

            try
            {
                if (reader.Read())
                {
                    field = new CasField(reader);
                    if (field.UnitID > 0)
                    {
                        field.Unit = UnitGet(field.UnitID);
                    }
                }

                return field;
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", ex));
            }
            finally
            {
                this.disposeDataItems(comm, null, null, reader);
            }

            return null;
        }

        /// <summary>
        /// Replaces the ChildFields of the given field with its direct children from the database
        /// and links each child back to it. Children are not loaded recursively, so grandchildren
        /// stay empty until this method is called for each child.
        /// </summary>
        public void FieldGetChilds(CasField field)
        {
            // A null field is ignored silently, because its ID is needed for the query.
            if (field == null)
            {
                return;
            }

            SqlCommand comm;
            DbDataReader reader = null;

            comm = this.SetCommand("FieldGetChilds");
            comm.Parameters.Add("@pID", SqlDbType.Int);

            comm.Parameters["@pID"].Value = field.ID;

            try
            {
                reader = comm.ExecuteReader();
                // Creates the collection when it is missing and then clears it, so repeated calls
                // do not leave duplicate or stale children.
                if (field.ChildFields == null)
                {
                    field.ChildFields = new CasFieldCollection();
                }
                field.ChildFields.Clear();

                while (reader.Read())
                {
                    CasField childField = new CasField(reader);
                    if (childField.UnitID > 0)
                    {
                        childField.Unit = UnitGet(childField.UnitID);
                    }

                    childField.ParentField = field;
                    field.ChildFields.Add(childField);

                    // Only non-group children that carry a selected value are registered with the
                    // owner project.
                    if (childField.SelectedValue != null && childField.Type != CasFieldType.Group)
                    {
                        // Removing by GUID before adding replaces any earlier object for the same
                        // field, so the project list ends up holding the instance just loaded.
                        this.OwnerProject.FieldsWithSelectedValue.Remove(childField.GUID);
                        this.OwnerProject.FieldsWithSelectedValue.Add(childField);
                    }

                    // Cleared after the Unit and ParentField assignments, so a freshly loaded
                    // child is reported as unchanged.
                    childField.IsDirty = false;
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // The message includes the parent's DisplayName, which identifies which subtree
                // failed to load.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsFieldGetChilds- GetChildFields of '" + field.DisplayName + "': ", ex));
            }
            finally
            {
                this.disposeDataItems(comm, null, null, reader);
            }
        }

        /// <summary>
        /// Deletes a field together with its whole subtree, depth first, so each child is removed
        /// before its parent. If any delete fails, it returns false at once: children already
        /// deleted stay deleted and the parent is kept.
        /// </summary>
        public bool FieldDelete(CasField field)
        {
            bool res;

            //delete children too
            if (field.ChildFields != null)
                foreach (CasField fl in field.ChildFields)
                {
                    // The recursive call deletes each child's own children before that child.
                    res = this.FieldDelete(fl);

                    if (!res)
                    {
                        return false;
                    }
                }

            // The field's own row is deleted only after every child delete has succeeded.
            res = this.deleteTheField(field);

            return res;
        }

        /// <summary>
        /// Deletes only this field's row and leaves its ChildFields untouched.
        /// </summary>
        public bool FieldDeleteSingle(CasField field)
        {
            return this.deleteTheField(field);
        }

        /// <summary>
        /// Rebuilds the whole field cache from one query and links each Group or Set field to its
        /// children. The caller's rootField object takes the place of the row with the same ID, so
        /// the root the caller holds becomes the cached instance and receives its children. If the
        /// fill fails, fields stays null and the cache is left as it was.
        /// </summary>
        public void FieldsGetAll(CasField rootField)
        {
            SqlCommand comm;
            DataTable dt = new DataTable(); ;
            List<CasField> fields = null;

            comm = this.SetCommand("FieldGetAll");

            try
            {
                using (var da = new SqlDataAdapter(comm))
                {
                    da.Fill(dt);

                    DataRowCollection rows = dt.Rows;
                    // The extra 10 slots are spare capacity. For example, 50 rows give a list
                    // capacity of 60.
                    fields = new List<CasField>(rows.Count + 10);

                    for (int i = 0; i < rows.Count; i++)
                    {
                        DataRow row = rows[i];
                        CasField field = new CasField(row);

                        // Rows that List.Contains judges equal to a field already added, under
                        // CasField's equality, are skipped. Only the first such row is kept.
                        if (!fields.Contains(field))
                        {
                            fields.Add(field);
                        }
                    }
                }

                // When no row has the root's ID, indx is -1 and the root is not added to the
                // cache.
                int indx = fields.FindIndex(f => f.ID == rootField.ID);

                if (indx >= 0)
                {
                    fields[indx] = rootField;
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldsGetAll: ", ex));
            }
            finally
            {
                this.disposeDataItems(comm, dt, null);
            }

            // fields is null only when the fill or conversion threw, and in that case the existing
            // cache is left unchanged.
            if (fields == null)
            {
                return;
            }

            // Clearing and refilling happen under one lock on m_AllFields, so code that also locks
            // it never sees a half-built cache.
            lock (m_AllFields)
            {
                m_AllFields.Clear();

                for (int i = 0; i < fields.Count; i++)
                {
                    CasField field = fields[i];

                    // Each field is added under its ID. Duplicate IDs were removed above only as
                    // far as CasField equality matches on ID.
                    m_AllFields.Add(field.ID, field);

                    if (field.UnitID > 0)
                    {
                        field.Unit = UnitGet(field.UnitID);
                    }

                    if (field.SelectedValue != null && field.Type != CasFieldType.Group)
                    {
                        this.OwnerProject.FieldsWithSelectedValue.Remove(field.GUID);
                        this.OwnerProject.FieldsWithSelectedValue.Add(field);
                    }

                    field.IsDirty = false;

                    // Only Group and Set fields get a child list. Each one collects every loaded
                    // field whose ParentFieldID equals its ID, for example every field with
                    // ParentFieldID 12 under the field with ID 12.
                    if ((field.Type == CasFieldType.Group) || (field.Type == CasFieldType.Set))
                    {
                        if (field.ChildFields == null)
                        {
                            field.ChildFields = new CasFieldCollection();
                        }

                        CasFieldCollection children = field.ChildFields;
                        children.Clear();
                        var _parentId = field.ID;
                        // The ID is copied into a local for each iteration, and the query scans
                        // the full loaded list, not only the fields already placed in the cache.
                        var childs = fields.Where(f => (f.ParentFieldID == _parentId));

                        foreach (CasField child in childs)
                        {
                            child.ParentField = field;
                            // children is cleared first, so a reused ChildFields collection
                            // does not keep entries it held before this call.
                            children.Add(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores a new parent and sort order for a field. parentField must not be null, because
        /// its ID is read directly. The result is whatever commandExecuteNonQuery reports.
        /// </summary>
        public bool FieldMove(CasField field, CasField parentField)
        {
            SqlCommand comm = this.SetCommand("FieldMove");

            comm.Parameters.Add("@pID", SqlDbType.Int, 4);
            comm.Parameters.Add("@pParentID", SqlDbType.Int, 4);
            comm.Parameters.Add("@pOrder", SqlDbType.Float);

            comm.Parameters["@pID"].Value = field.ID;
            comm.Parameters["@pParentID"].Value = parentField.ID;

            // The caller must set field.Order before the call, because it is sent as is as a Float
            // parameter.
            comm.Parameters["@pOrder"].Value = field.Order;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Returns the raw DataSet filled from FieldGetFileFields, which may hold more than one
        /// table if the procedure returns several result sets. Errors are not caught here.
        /// </summary>
        public DataSet GetFileFields()
        {
            DataSet ds = new DataSet();

            SqlCommand comm = this.SetCommand("FieldGetFileFields");

            SqlDataAdapter da = new SqlDataAdapter(comm);
            da.Fill(ds);

            // The adapter's SelectCommand is the command created above, so this releases both the
            // command and the adapter.
            this.disposeDataItems(da.SelectCommand, null, da);

            return ds;
        }

        /// <summary>
        /// Writes the field row using the same parameter builder as adding, with its last argument
        /// set to true. Names and descriptions are written only after the row update reports
        /// success.
        /// </summary>
        public bool FieldUpdate(CasField field)
        {
            SqlCommand comm = this.SetCommand("FieldUpdate");
            this.setFieldParamsForAdd(comm, field, true);

            bool success = this.commandExecuteNonQuery(comm);

            if (success)
            {
                // Skipped on failure, so names and descriptions are never saved for a field whose
                // row update failed.
                this.FieldSetNamesAndDesc(field);
            }

            return success;
        }

        /// <summary>
        /// Loads the fields applied to an object type. Returns null, not an empty collection, when
        /// the query has no rows or a SqlException is reported.
        /// </summary>
        public CasFieldCollection FieldsLoadObjectApplied(string strType)
        {
            SqlCommand comm;
            DbDataReader reader = null;

            comm = this.SetCommand("FieldGetsByObjectType");
            comm.Parameters.Add("@pObjectType", SqlDbType.VarChar, 255);

            comm.Parameters["@pObjectType"].Value = strType;

            CasFieldCollection fieldColl = null;
            try
            {
                reader = comm.ExecuteReader();

                // The collection is created only when rows exist, which is why a query that finds
                // nothing gives null.
                if (reader.HasRows)
                {
                    fieldColl = new CasFieldCollection();

                    while (reader.Read())
                    {
                        // Unlike FieldGet, units are not resolved here, so Unit stays unset for
                        // these fields.
                        CasField field = new CasField(reader);
                        fieldColl.Add(field);
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
            finally
            {
                this.disposeDataItems(comm, null, null, reader);
            }

            return fieldColl;
        }

        /// <summary>
        /// Saves the read, edit and delete flags of one user on one field. Any exception is
        /// reported through the informer rather than thrown.
        /// </summary>
        public void FieldSecuritySet(CasFieldSecurity security)
        {
            SqlCommand comm;

            comm = this.SetCommand("FieldSecuritySet");

            try
            {
                // AddWithValue infers each SQL type from the .NET value, so no sizes or types are
                // declared here.
                comm.Parameters.AddWithValue("@pFieldID", security.FieldID);
                comm.Parameters.AddWithValue("@pUserID", security.UserGUID);
                comm.Parameters.AddWithValue("@pRead", security.Read);
                comm.Parameters.AddWithValue("@pEdit", security.Edit);
                comm.Parameters.AddWithValue("@pDelete", security.Delete);

                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // This catch takes every exception type, not only SQL errors.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
            finally
            {
                this.disposeDataItems(comm);
            }
        }

        /// <summary>
        /// Removes the permission row of one user on one field with an inline SQL statement.
        /// </summary>
        public void FieldSecurityDelete(CasFieldSecurity security)
        {
            SqlCommand comm = this.SetCommand("DELETE FROM FIELD_SECURITY WHERE UserID=@pUserID AND FieldID=@pFieldID");
            // Switching to Text makes the string run as SQL rather than as a procedure name.
            comm.CommandType = CommandType.Text;
            // A null GUID becomes an empty string, because SqlClient rejects a parameter whose
            // value is null rather than DBNull. With an empty string the statement matches only
            // rows whose UserID is empty.
            comm.Parameters.AddWithValue("@pUserID", security.UserGUID ?? string.Empty);
            comm.Parameters.AddWithValue("@pFieldID", security.FieldID);

            try
            {
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
            finally
            {
                this.disposeDataItems(comm);
            }
        }

        /// <summary>
        /// Always returns a security object for the given field and user. When no row exists or a
        /// SqlException is reported, the object keeps whatever defaults its constructor gives.
        /// </summary>
        public CasFieldSecurity FieldSecurityGet(int fieldID, string userGUID)
        {
            CasFieldSecurity security = new CasFieldSecurity(fieldID, userGUID);

            SqlCommand comm = this.SetCommand("FieldSecurityGet");
            comm.Parameters.AddWithValue("@pFieldID", fieldID);
            comm.Parameters.AddWithValue("@pUserGUID", userGUID);

            try
            {
                using (DataTable dt = new DataTable())
                using (SqlDataAdapter da = new SqlDataAdapter(comm))
                {
                    // When several rows come back, only the first is applied.
                    if (da.Fill(dt) > 0)
                    {
                        security.AssignValues(dt.Rows[0]);
                    }
                }
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldSecurityGet", ex));
            }
            finally
            {
                this.disposeDataItems(comm);
            }

            return security;
        }

        /// <summary>
        /// Builds one merged permission entry per field for a user. It loads the user's rows, adds
        /// full-permission entries for the groups that contain the user, and then ORs each flag per
        /// field. Rows whose field no longer loads are dropped.
        /// </summary>
        public IList<CasFieldSecurity> FieldSecurityGetUser(string userGUID)
        {
            List<CasFieldSecurity> list = new List<CasFieldSecurity>();

            SqlCommand comm = this.SetCommand("FieldSecurityGetUser");
            comm.Parameters.AddWithValue("@pUserGUID", userGUID);

            DataTable dt = new DataTable();

            using (SqlDataAdapter da = new SqlDataAdapter(comm))
            {
                try
                {
                    if (da.Fill(dt) > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Each row costs one more FieldGet query, plus a unit query when the
                            // field has a unit.
                            CasField field = this.FieldGet(Convert.ToInt32(row["FieldID"]));

                            if (field != null)
                            {
                                CasFieldSecurity security = new CasFieldSecurity(field);
                                // UserID is read from the row rather than copied from the userGUID
                                // argument.
                                security.UserGUID = Convert.ToString(row["UserID"]);
                                security.AssignValues(row);

                                list.Add(security);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                }
                finally
                {
                    dt.Dispose();
                }
            }

            // The adapter was already disposed by the using block. This call releases the command
            // together with the table.
            this.disposeDataItems(comm, dt, null);

            // Returns early with an empty list, so groups are not loaded for users without any
            // rows.
            if (list.Count == 0)
            {
                return new List<CasFieldSecurity>(0);
            }

            List<CasFieldSecurity> complimentedList = new List<CasFieldSecurity>();

            // GroupBy runs lazily and is only evaluated in the loop below, so the entries added by
            // the complement loop are part of the grouping.
            var groupedByID = list.GroupBy(x => x.FieldID);

            CasGroupCollection allGroups = new CasGroupCollection();
            // Loads every group, including nested ones because recursive is true, so membership
            // can be tested across the whole hierarchy.
            this.GroupsGetAll(allGroups, recursive: true);

            // Keeps only the groups whose GroupUsers contain this user. The filter is lazy and
            // runs again for each fieldId.
            var userGroups = allGroups.Cast<CasGroup>().Where(x => x.GroupUsers.IsIDExists(userGUID));

            // Complement
            List<int> al = list.Select(x => x.FieldID).Distinct().ToList();

            // For each field that has rows and each group of the user, an entry with all three
            // flags true is added when list holds no row whose UserGUID equals that group's ID for
            // the field.
            foreach (int fieldId in al)
            {
                foreach (CasGroup group in userGroups)
                {
                    if (!list.Exists(x => x.UserGUID == group.GroupID && x.FieldID == fieldId))
                    {
                        list.Add(new CasFieldSecurity(fieldId, userGUID)
                        {
                            Delete = true,
                            Edit = true,
                            Read = true
                        });
                    }
                }
            }

            // Select
            foreach (var items in groupedByID)
            {
                // Example: field 7 has a row with Read true and Edit false, plus one added full
                // entry. Then Edit, Read and Delete all come out true, because any true value in
                // the group wins.
                CasFieldSecurity security = new CasFieldSecurity(items.Key, userGUID);

                security.Edit = items.Any(x => x.Edit == true);
                security.Read = items.Any(x => x.Read == true);
                security.Delete = items.Any(x => x.Delete == true);

                complimentedList.Add(security);
            }

            return complimentedList;
        }
        #endregion

        #region Task [ICasProjectDatabase Members]

        /// <summary>
        /// Gets the tasks from database
        /// </summary>
        /// <returns>Returns the list of tasks; empty if the database contains no tasks</returns>
        public List<ObmenoProjectTask> TasksGetAll()
        {
            // Loads every task, one ObmenoProjectTask per row. Errors are not caught, so a failed
            // fill throws to the caller.
            SqlCommand comm = this.SetCommand("TasksGetAllTasks");
            SqlDataAdapter da = new SqlDataAdapter(comm);
            DataTable dataTableTasks = new DataTable();

            da.Fill(dataTableTasks);

            var list = new List<ObmenoProjectTask>(dataTableTasks.Rows.Count);

            for (int i = 0; i < dataTableTasks.Rows.Count; i++)
            {
                list.Add(ObmenoProjectTask.FromDataRow(dataTableTasks.Rows[i]));
            }

            this.disposeDataItems(comm, null, da);

            return list;
        }

        public List<ObmenoProjectTask> TasksGetExpired()
        {
            SqlCommand comm = this.SetCommand("TasksGetExpiredTasks");

            comm.Parameters.Add("@pDate", SqlDbType.DateTime);
            // Uses local server time as the cut-off. The procedure decides how due dates compare
            // with it.
            comm.Parameters["@pDate"].Value = DateTime.Now;

            SqlDataAdapter da = new SqlDataAdapter(comm);
            DataTable dataTableTasks = new DataTable();

            da.Fill(dataTableTasks);
            var list = new List<ObmenoProjectTask>(dataTableTasks.Rows.Count);

            for (int i = 0; i < dataTableTasks.Rows.Count; i++)
            {
                list.Add(ObmenoProjectTask.FromDataRow(dataTableTasks.Rows[i]));
            }

            this.disposeDataItems(comm, null, da);

            return list;
        }

        /// <summary>
        /// Same as TasksGetExpired, but it runs TasksGetCurrentTasks with the current local time.
        /// </summary>
        public List<ObmenoProjectTask> TasksGetCurrent()
        {
            SqlCommand comm = this.SetCommand("TasksGetCurrentTasks");
            comm.Parameters.Add("@pDate", SqlDbType.DateTime);
            comm.Parameters["@pDate"].Value = DateTime.Now;

            SqlDataAdapter da = new SqlDataAdapter(comm);
            DataTable dataTableTasks = new DataTable();

            da.Fill(dataTableTasks);
            var list = new List<ObmenoProjectTask>(dataTableTasks.Rows.Count);

            for (int i = 0; i < dataTableTasks.Rows.Count; i++)
            {
                list.Add(ObmenoProjectTask.FromDataRow(dataTableTasks.Rows[i]));
            }

            this.disposeDataItems(comm, null, da);

            return list;
        }

        /// <summary>
        /// Adds new task to database
        /// </summary>
        /// <param name="task">The task which will be added to database</param>
        /// <returns>True: if task is added successfully, False: if not</returns>
        public bool TasksAddNew(ObmenoProjectTask task)
        {
            // Inserts a task. The declared sizes cap the text fields: Creator at 40, Title at 100
            // and TaskContent at 1000 characters.
            SqlCommand comm = this.SetCommand("TasksAdd");

            comm.Parameters.Add("@pCreator", SqlDbType.VarChar, 40);
            comm.Parameters.Add("@pTitle", SqlDbType.NVarChar, 100);
            comm.Parameters.Add("@pTask", SqlDbType.NVarChar, 1000);
            comm.Parameters.Add("@pPriority", SqlDbType.TinyInt);
            comm.Parameters.Add("@pCreatedDate", SqlDbType.DateTime);
            comm.Parameters.Add("@pDueDate", SqlDbType.DateTime);

            comm.Parameters["@pCreator"].Value = task.CreatorID;
            comm.Parameters["@pTitle"].Value = task.Title;
            comm.Parameters["@pTask"].Value = task.TaskContent;
            // Priority is cast to byte to match the TinyInt parameter.
            comm.Parameters["@pPriority"].Value = (byte)task.Priority;
            comm.Parameters["@pCreatedDate"].Value = task.CreatedDate;
            comm.Parameters["@pDueDate"].Value = task.DueDate;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Assignes the given task to a user
        /// </summary>
        /// <param name="TaskID">ID of the task which will be assigned to user</param>
        /// <param name="UserID">ID of the user which task will be assigned</param>
        /// <param name="AssignerID">ID of the user who will assign the task</param>
        /// <returns>True if assignment is successfull, False if not</returns>
        public bool TasksAssignTask(int TaskID, string UserID, string AssignerID)
        {
            // The assignment date comes from this machine's clock at call time, not from the
            // caller.
            SqlCommand comm = this.SetCommand("TasksAssign");
            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            comm.Parameters.Add("@pAssignerID", SqlDbType.VarChar, 40);
            comm.Parameters.Add("@pAssignedDate", SqlDbType.DateTime);

            comm.Parameters["@pTaskID"].Value = TaskID;
            comm.Parameters["@pUserID"].Value = UserID;
            comm.Parameters["@pAssignerID"].Value = AssignerID;
            comm.Parameters["@pAssignedDate"].Value = DateTime.Now;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Removes the asssignment assosiates with given user and task 
        /// </summary>
        /// <param name="TaskID">ID of the task which will be unassigned from user</param>
        /// <param name="UserID">ID of the user which task will be unassigned from</param>
        /// <returns>True if unassignment is successfull, False if not</returns>
        public bool TasksUnAssignTask(int TaskID, string UserID)
        {
            // Removes the link between one user and one task. The task itself is kept.
            SqlCommand comm = this.SetCommand("TasksUnAssign");
            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);

            comm.Parameters["@pTaskID"].Value = TaskID;
            comm.Parameters["@pUserID"].Value = UserID;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Updates the specified task
        /// </summary>
        /// <param name="task">The updated task.</param>
        /// <returns>True if task is updated, False if not</returns>
        public bool TasksUpdateTask(ObmenoProjectTask task)
        {
            // Updates only the title, content, priority and due date. The creator and creation
            // date are not sent, so they keep their stored values.
            SqlCommand comm = this.SetCommand("TasksUpdateTask");

            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters.Add("@pTitle", SqlDbType.NVarChar, 100);
            comm.Parameters.Add("@pTask", SqlDbType.NVarChar, 1000);
            comm.Parameters.Add("@pPriority", SqlDbType.TinyInt);
            comm.Parameters.Add("@pDueDate", SqlDbType.DateTime);

            comm.Parameters["@pTaskID"].Value = task.TaskID;
            comm.Parameters["@pTitle"].Value = task.Title;
            comm.Parameters["@pTask"].Value = task.TaskContent;
            comm.Parameters["@pPriority"].Value = (byte)task.Priority;
            comm.Parameters["@pDueDate"].Value = task.DueDate;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Deletes the specified task.
        /// </summary>
        /// <param name="TaskID">The task ID.</param>
        /// <returns>True if task is deleted, False if not</returns>
        public bool TasksDeleteTask(int TaskID)
        {
            // Deletes a task by ID and returns the result of commandExecuteNonQuery.
            SqlCommand comm = this.SetCommand("TasksDelete");

            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters["@pTaskID"].Value = TaskID;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Gets the specified task.
        /// </summary>
        /// <param name="TaskID">Task ID</param>
        /// <returns>Returns the task if specified task is exists. If not returns null</returns>
        public ObmenoProjectTask TasksGetTask(int TaskID)
        {
            // The adapter holds a reference to this command, so parameters added after the adapter
            // was created are still sent when Fill runs.
            SqlCommand comm = this.SetCommand("TasksGetTask");
            SqlDataAdapter da = new SqlDataAdapter(comm);

            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters["@pTaskID"].Value = TaskID;

            DataTable dtTask = new DataTable();

            da.Fill(dtTask);

            this.disposeDataItems(comm, null, da);

            // An unknown TaskID gives null. If several rows come back, only the first is used.
            if (dtTask.Rows.Count == 0)
            {
                return null;
            }

            return ObmenoProjectTask.FromDataRow(dtTask.Rows[0]);

        }

        /// <summary>
        /// Gets the specified user's specific task informations from database
        /// </summary>
        /// <param name="TaskID">Task ID whose informations are wanted</param>
        /// <param name="UserID">User ID whose task informations are wanted</param>
        /// <returns>MtsUserTask object of specified user for given task</returns>
        public ObmenoUserTask TasksGetUserTask(int TaskID, string UserID)
        {
            SqlCommand comm = this.SetCommand("TasksGetUserTask");
            SqlDataAdapter da = new SqlDataAdapter(comm);

            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);

            comm.Parameters["@pTaskID"].Value = TaskID;
            comm.Parameters["@pUserID"].Value = UserID;

            DataTable dtTasks = new DataTable();

            da.Fill(dtTasks);

            this.disposeDataItems(comm, null, da);

            if (dtTasks.Rows.Count == 0)
            {
                return null;
            }

            // One joined row fills both the per-user task and its project task, so the procedure
            // must return both sets of columns.
            ObmenoUserTask task = ObmenoUserTask.FromDataRow(dtTasks.Rows[0]);
            task.Task = ObmenoProjectTask.FromDataRow(dtTasks.Rows[0]);

            return task;
        }

        /// <summary>
        /// Gets all tasks of specified user
        /// </summary>
        /// <param name="strUserID">ID of the specified user</param>
        public List<ObmenoUserTask> TasksGetAllUserTasks(string strUserID)
        {
            // Each row is turned into a user task, and its project task is built from the same
            // row.
            SqlCommand comm = this.SetCommand("TasksGetAllUserTasks");
            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            comm.Parameters["@pUserID"].Value = strUserID;

            SqlDataAdapter da = new SqlDataAdapter(comm);
            DataTable dataTableTasks = new DataTable();

            da.Fill(dataTableTasks);
            var list = new List<ObmenoUserTask>(dataTableTasks.Rows.Count);

            for (int i = 0; i < dataTableTasks.Rows.Count; i++)
            {
                ObmenoUserTask task = ObmenoUserTask.FromDataRow(dataTableTasks.Rows[i]);
                task.Task = ObmenoProjectTask.FromDataRow(dataTableTasks.Rows[i]);

                list.Add(task);
            }

            this.disposeDataItems(comm, null, da);

            return list;
        }

        /// <summary>
        /// Gets the all tasks of specified user with the task owner information
        /// </summary>
        /// <param name="strUserID">ID of specified user</param>
        /// <param name="taskStatus">Status of wanted task</param>
        public List<ObmenoUserTask> TasksGetUserTaskList(string strUserID, byte taskStatus)
        {
            SqlCommand comm = this.SetCommand("TasksGetGivenTasks");
            SqlDataAdapter da = new SqlDataAdapter(comm);

            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            comm.Parameters.Add("@pStatus", SqlDbType.TinyInt);

            comm.Parameters["@pUserID"].Value = strUserID;
            // The status arrives as a raw byte, so the caller must pass the stored numeric code.
            comm.Parameters["@pStatus"].Value = taskStatus;

            DataTable dataTableTasks = new DataTable();

            da.Fill(dataTableTasks);
            var list = new List<ObmenoUserTask>(dataTableTasks.Rows.Count);

            for (int i = 0; i < dataTableTasks.Rows.Count; i++)
            {
                ObmenoUserTask task = ObmenoUserTask.FromDataRow(dataTableTasks.Rows[i]);
                task.Task = ObmenoProjectTask.FromDataRow(dataTableTasks.Rows[i]);

                list.Add(task);
            }

            this.disposeDataItems(comm, null, da);

            return list;
        }

        /// <summary>
        /// Gets all users assigned to given task.
        /// </summary>
        /// <param name="TaskID">ID of the task</param>
        /// <returns>Returns all users assigned to the task; empty if there are none</returns>
        public ArrayList TasksGetAssignedUsers(int TaskID)
        {
            // Returns the first column of each row as a string, so the procedure's first column
            // must hold the user identifier.
            SqlCommand comm = this.SetCommand("TasksGetAssignedUsers");
            SqlDataAdapter da = new SqlDataAdapter(comm);

            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters["@pTaskID"].Value = TaskID;

            DataTable dataTableUsers = new DataTable();
            ArrayList arr = new ArrayList();

            da.Fill(dataTableUsers);

            for (int i = 0; i < dataTableUsers.Rows.Count; i++)
            {
                // A DBNull value in that column becomes an empty string through ToString.
                arr.Add(dataTableUsers.Rows[i][0].ToString());
            }

            this.disposeDataItems(comm, dataTableUsers, da);

            return arr;
        }

        /// <summary>
        /// Updates the user task.
        /// </summary>
        /// <param name="userID">User ID.</param>
        /// <param name="taskID">Task ID.</param>
        /// <param name="status">The task status.</param>
        /// <param name="percent">The task percent.</param>
        /// <returns>Returns true if the update is successful; otherwise false.</returns>
        public bool TasksUpdateUserTaskStatus(string userID, int taskID, CasTaskStatus status, byte percent)
        {
            // Stores a user's status and progress percent for one task.
            SqlCommand comm = this.SetCommand("TasksUpdateUserTaskStatus");

            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            comm.Parameters.Add("@pPercent", SqlDbType.TinyInt);

            comm.Parameters["@pUserID"].Value = userID;
            comm.Parameters["@pTaskID"].Value = taskID;
            // The enum is assigned directly to the TinyInt parameter, and SqlClient converts it
            // through its underlying number.
            comm.Parameters["@pStatus"].Value = status;
            comm.Parameters["@pPercent"].Value = percent;

            return this.commandExecuteNonQuery(comm);
        }

        /// <summary>
        /// Sets the task completed.
        /// </summary>
        /// <param name="userID">User ID.</param>
        /// <param name="taskID">Task ID.</param>
        /// <returns>Returns true if transaction is succesfull; otherwise false.</returns>
        public bool TasksSetTaskCompleted(string userID, int taskID)
        {
            // Marks a user's task as finished by fixing the status to Completed, the percent to
            // 100 and the completion time to now, whatever values were stored before.
            SqlCommand comm = this.SetCommand("TasksSetTaskCompleted");

            comm.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            comm.Parameters.Add("@pTaskID", SqlDbType.Int);
            comm.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            comm.Parameters.Add("@pPercent", SqlDbType.TinyInt);
            comm.Parameters.Add("@pCompletedDate", SqlDbType.DateTime);

            comm.Parameters["@pUserID"].Value = userID;
            comm.Parameters["@pTaskID"].Value = taskID;
            comm.Parameters["@pStatus"].Value = (byte)CasTaskStatus.Completed;
            comm.Parameters["@pPercent"].Value = 100;
            comm.Parameters["@pCompletedDate"].Value = DateTime.Now;

            return this.commandExecuteNonQuery(comm);
        }

        #endregion
    }
}
