/*
 * Stores and reads per-object key/value properties, exports tables, reads and updates task track
 * flags, and records, deletes and pages the action history for the database class. Each method
 * builds a SqlCommand with SetCommand, binds its parameters, runs it and passes the command and
 * any adapter, table or reader to disposeDataItems. Stored procedures are given by name alone;
 * inline SQL also sets CommandType.Text. Several readers report a SqlException through the
 * IApplicationInformer service, if one is registered, and then return null, an empty value or a
 * partly filled one. History filtering keeps state: ActionTableGetFilter writes its parameter
 * values into m_ActionFilterValues, and ActionTableGet and ActionTableTotalResultItemCount bind
 * them, so the filter must be built before either is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM.Services;
using static Elnenor.Library.CasLang;
using Elnenor.StorageManagement;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Object properties, export, task flags and the action history.
    /// </summary>
    public sealed partial class CasSQLDatabase
    {
        /// <summary>
        ///   Executes a query on the purge database
        /// </summary>
        /// <param name="procedureName">The name of procedure to be executed</param>
        /// <returns>A DataSet that contains the produced result table</returns>
        public DataSet ExportTable(string procedureName)
        {
            // This name is handled here rather than run as a procedure, because its result is put
            // together from three separate queries. procedureName must not be null, since Equals
            // is called on it.
            if (procedureName.Equals("UserAndGroupGetAll"))
                return UserAndGroupGetAll();

            // Any other name is run as a procedure, and the adapter fills the DataSet with as many
            // tables as the procedure returns.
            SqlCommand command = SetCommand(procedureName);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataSet set = new DataSet();

            try
            {
                // If Fill throws a SqlException, the set is still returned, either empty or
                // holding whatever Fill had loaded before the error.
                adapter.Fill(set);
            }
            catch (SqlException e)
            {
                // The informer is optional, so a missing service means the error is only
                // swallowed, not reported.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ExportTable: ", e));
            }
            finally
            {
                disposeDataItems(command, null, adapter);
            }

            return set;
        }

        /// <summary>
        /// Get All Users and Groups
        /// </summary>
        /// <returns></returns>
        public DataSet UserAndGroupGetAll()
        {
            // Three tables are loaded one by one and named after their source tables, so callers
            // can find them in ds.Tables by name and not only by position.
            DataSet ds = new DataSet();

            // Only users not marked deleted are exported. The GROUPS and GROUP_USERS queries below
            // have no such filter.
            SqlCommand commandUsers = SetCommand("SELECT * FROM [USERS] WHERE [IsDeleted] = 0");
            commandUsers.CommandType = CommandType.Text;
            DataTable dtUsers;
            // There is no catch, so a failing query propagates to the caller once the finally
            // block has released the command.
            try
            {
                dtUsers = GetDataTableByCommand(commandUsers);
                dtUsers.TableName = "USERS";
            }
            finally
            {
                disposeDataItems(commandUsers, null, null, null);
            }

            SqlCommand commandGroups = SetCommand("SELECT * FROM [GROUPS]");
            commandGroups.CommandType = CommandType.Text;

            DataTable dtGroups;
            try
            {
                dtGroups = GetDataTableByCommand(commandGroups);
                dtGroups.TableName = "GROUPS";
            }
            finally
            {
                disposeDataItems(commandGroups, null, null, null);
            }

            SqlCommand commandGroupsUsers = SetCommand("SELECT * FROM [GROUP_USERS]");
            commandGroupsUsers.CommandType = CommandType.Text;

            DataTable dtGroupsUsers;
            try
            {
                dtGroupsUsers = GetDataTableByCommand(commandGroupsUsers);
                dtGroupsUsers.TableName = "GROUP_USERS";
            }
            finally
            {
                disposeDataItems(commandGroupsUsers, null, null, null);
            }

            // The tables are added only after all three loads succeed, so the caller never gets a
            // set holding some of them.
            ds.Tables.Add(dtUsers);
            ds.Tables.Add(dtGroups);
            ds.Tables.Add(dtGroupsUsers);

            return ds;
        }

        /// <summary>
        ///   Updates the ID of an object in the database</summary>
        /// <param name="oldID">The old ID of the object.</param>
        /// <param name="newID">The new ID of the object.</param>
        public void ObjectPropertiesUpdate(string oldID, string newID)
        {
            // The procedure takes both IDs and changes the object ID stored with the properties
            // from old to new.
            SqlCommand command = SetCommand("UpdateObjectPropertiesID");
            command.Parameters.AddWithValue("@pOldID", oldID);
            command.Parameters.AddWithValue("@pNewID", newID);            
            commandExecuteNonQuery(command);
        }

        /// <summary>
        ///    Deletes the properties of an object from the database. </summary>
        /// <param name="ID">ID of the object</param>
        public void ObjectPropertiesDelete(string ID)
        {
            // Removes every property of the object, while the overload below removes a single key.
            SqlCommand command = SetCommand("ObjectPropertiesDeleteAll");
            command.Parameters.AddWithValue("@pObjectID", ID);            
            commandExecuteNonQuery(command);
        }

        /// <summary>
        ///   Deletes the properties of an object from the database</summary>
        /// <param name="ID">ID of the object</param>
        /// <param name="key">Key of the property that will be deleted</param>
        public void ObjectPropertiesDelete(string ID, string key)
        {
            SqlCommand command = SetCommand("ObjectPropertiesDelete");
            command.Parameters.AddWithValue("@pObjectID", ID);
            command.Parameters.AddWithValue("@pKey", key);           
            commandExecuteNonQuery(command);
        }

        /// <summary>
        ///    Returns the keys of an object.</summary>
        /// <param name="objectID">string type ID of the object</param>
        /// <returns>Array of strings that contain object keys</returns>
        public String[] ObjectPropertiesGetKeys(string objectID)
        {
            // The adapter is built before the parameter is added. That works because the adapter
            // holds the same command object, which is only run at Fill.
            SqlCommand command = SetCommand("ObjectPropertiesGetKeys");
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            command.Parameters.AddWithValue("@pObjectID", objectID);
            
            DataTable table = new DataTable();

            try
            {
                adapter.Fill(table);
                // No keys gives null, not an empty array, so callers must check for null.
                // ObjectPropertiesGetObjectsWithKey returns an empty list in the same case.
                if (table.Rows.Count == 0)
                    return null;

                String[] names = new String[table.Rows.Count];
                for (int i = 0; i < table.Rows.Count; i++)
                    names[i] = table.Rows[i][0].ToString();

                return names;
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetKeys: ", e));
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }

            // Reached only after a caught exception, so an error and an object with no keys both
            // return null.
            return null;
        }

        /// <summary>
        /// Returns all the objectIDs for given key.
        /// </summary>
        /// <param name="key">Property key of objectID</param>
        /// <returns>All the objectIDs for given key.</returns>
        public List<String> ObjectPropertiesGetObjectsWithKey(string key)
        {
            // Inline SQL on OBJECT_PROPERTIES, so CommandType is switched to Text. The key is
            // bound as a parameter, not pasted into the text.
            SqlCommand command = SetCommand("SELECT [ObjectID] FROM [OBJECT_PROPERTIES] WHERE [Key] = @pKey");
            command.CommandType = CommandType.Text;
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            command.Parameters.AddWithValue("@pKey", key);
            DataTable table = new DataTable();

            try
            {
                adapter.Fill(table);
                // Unlike ObjectPropertiesGetKeys, a key with no objects gives an empty list.
                if (table.Rows.Count == 0)
                    return new List<String>();

                List<String> objectIDs = new List<String>(table.Rows.Count);

                for (int i = 0; i < table.Rows.Count; i++)
                    objectIDs.Add(table.Rows[i][0].ToString());

                return objectIDs;
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetKeys: ", e));
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }

            // A failed query also returns an empty list, so callers can't tell an error from no
            // matches.
            return new List<String>();
        }

        /// <summary>
        ///   Sets a new value for a specific key of a object.</summary>
        /// <param name="ID">ID of the object</param>
        /// <param name="key">The key of the property</param>
        /// <param name="value">The value of the property</param>
        /// <remarks>If value is either a null reference or an instance of String type that is empty, then function
        /// deletes the property with the specified key.</remarks>
        /// <returns><c>true</c> if operation performed succesfully, otherwise returns <c>false</c></returns>
        public bool ObjectPropertiesSet(string ID, string key, object value)
        {
            // A null value or an empty string removes the key instead of storing it, and the
            // method reports true without checking the delete.
            if (value == null || ((value is string) && ((string)value == "")))
            {
                ObjectPropertiesDelete(ID, key);
                return true;
            }

            SqlCommand command = SetCommand("ObjectPropertiesSet");
            
            command.Parameters.AddWithValue("@pObjectID", ID);

            command.Parameters.AddWithValue("@pKey", key);
            // Both value columns are always sent. Exactly one gets the value and the other stays
            // DBNull, so a key switched from text to bytes doesn't keep its old text.
            command.Parameters.Add("@pValueStr", SqlDbType.NText);
            command.Parameters.Add("@pValueImg", SqlDbType.Image);
            command.Parameters["@pValueImg"].Value = DBNull.Value;
            command.Parameters["@pValueStr"].Value = DBNull.Value;
            // Only a byte array goes to the image column. Any other object is stored as text
            // through ToString, so an int 5 is stored as "5" and ObjectPropertiesGet returns it as
            // a string.
            if (value is Byte[])
                command.Parameters["@pValueImg"].Value = value;
            else
                command.Parameters["@pValueStr"].Value = value.ToString();

            // The result of commandExecuteNonQuery is passed straight back as this method's
            // result.
            return (commandExecuteNonQuery(command));
        }

        /// <summary>
        ///   Returns the value of a specific property of an object.</summary>
        /// <param name="ID">ID of the object</param>
        /// <param name="key">Key of the property</param>
        /// <returns>An object value that contains the value of the property</returns>
        public object ObjectPropertiesGet(string ID, string key)
        {
            SqlCommand command = SetCommand("ObjectPropertiesGet");
            
            command.Parameters.AddWithValue("@pObjectID", ID);
            
            command.Parameters.AddWithValue("@pKey", key);          

            DbDataReader reader = null;

            try
            {
                // SingleRow reads at most one row, so if the procedure returns several, only the
                // first counts.
                reader = command.ExecuteReader(CommandBehavior.SingleRow);
                if (reader.Read())
                {
                    // Columns 2 and 3 of the row hold the text and image values. The text one is
                    // checked first, so it wins if both are set.
                    object value = reader.GetValue(2);
                    object valueImg = reader.GetValue(3);
                    if (value != DBNull.Value)
                        return value;
                    if (valueImg != DBNull.Value)
                        return valueImg;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGet: ", e));
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            // Null is returned when no row matches, when both columns are DBNull, or after a
            // caught exception.
            return null;
        }

        /// <summary>
        ///   Returns all of the properties of a object.</summary>
        /// <param name="ID">ID of the object</param>
        /// <returns>A hashtable that contains all of the properties of the object, where 
        /// key is the property name and values are values of properties.</returns>
        public Hashtable ObjectPropertiesGetAll(string ID)
        {
            // A null or empty ID returns null without touching the database, the same result as a
            // failed query.
            if (String.IsNullOrEmpty(ID))
                return null;

            Hashtable hash = null;
            string val = ID;
            SqlCommand command = SetCommand("ObjectPropertiesGetAll");
            
            command.Parameters.AddWithValue("@pObjectID", val);


            // The reader is opened before the try, so an exception from ExecuteReader itself isn't
            // handled by the catch blocks below.
            DbDataReader reader = command.ExecuteReader();

            try
            {
                // An object with no properties gives an empty Hashtable, not null.
                hash = new Hashtable();
                while (reader.Read())
                {
                    String key = reader["Key"].ToString();
                    // If a key comes back twice, the first row wins. Later rows for that key are
                    // logged and skipped, so Add never throws on a duplicate.
                    if (hash.ContainsKey(key))
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                            ServiceLocator.GetService<IApplicationInformer>().WriteLog("ID: " + ID + "Already Exists Key: " + key);
                        continue;
                    }
                    // As in ObjectPropertiesGet, text is preferred over image. A row where both
                    // are DBNull is left out of the table entirely.
                    object value = reader["ValueStr"];
                    if (value != DBNull.Value)
                        hash.Add(key, value);
                    else if (reader["ValueImg"] != DBNull.Value)
                        hash.Add(key, reader["ValueImg"]);
                }
                // The hashtable is returned from inside the try, and the finally block still
                // closes the reader and command.
                return hash;
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetAll: ", e));
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetAll: ", e));
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            // Reached only after an exception has been caught and reported, so null means the read
            // failed.
            return null;
        }

        /// <summary>
        /// Gets the user's GIVEN_TASKS rows whose TrackFlags equals flg exactly and turns each row
        /// into an ObmenoUserTask.
        /// </summary>
        public List<ObmenoUserTask> TasksGetUserTasksByFlag(string userID, MtsTaskTrackFlags flg)
        {
            SqlCommand cmd = SetCommand("SELECT * FROM [GIVEN_TASKS] WHERE [UserID] = @userID AND [TrackFlags] = @flags");
            cmd.CommandType = System.Data.CommandType.Text;
            // A null userID is sent as DBNull. Under standard SQL null comparison, [UserID] = NULL
            // matches no row, so the list comes back empty.
            cmd.Parameters.Add("@userID", SqlDbType.VarChar, 40).Value = (object)userID ?? DBNull.Value;
            // The flags are compared with =, not as a bit mask, so a row holding flg combined with
            // another flag doesn't match.
            cmd.Parameters.Add("@flags", SqlDbType.Int).Value = (int)flg;
            System.Data.DataTable dt = new System.Data.DataTable();
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            // There is no try here. A SqlException from Fill goes to the caller, and the dispose
            // call below is skipped.
            da.Fill(dt);
            List<ObmenoUserTask> tasks = new List<ObmenoUserTask>(dt.Rows.Count);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                tasks.Add(ObmenoUserTask.FromDataRow(dt.Rows[i]));
            }
            disposeDataItems(cmd, dt, da);
            return tasks;
        }

        /// <summary>
        /// Sets TrackFlags on one task of one user and returns true only if at least one row was
        /// updated, so a wrong user or task ID gives false.
        /// </summary>
        public bool TasksUpdateTaskFlag(string userID, int taskId, MtsTaskTrackFlags flg)
        {
            SqlCommand cmd = SetCommand("UPDATE [GIVEN_TASKS] SET [TrackFlags] = @flags WHERE [UserID] = @userID AND [TaskID] = @taskID");
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.Parameters.Add("@flags", SqlDbType.Int).Value = (int)flg;
            cmd.Parameters.Add("@userID", SqlDbType.VarChar, 40).Value = (object)userID ?? DBNull.Value;
            cmd.Parameters.Add("@taskID", SqlDbType.Int).Value = taskId;
            try
            {
                // ExecuteNonQuery returns the number of affected rows.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (SqlException e)
            {
                // Errors are written to the log, and the method returns false instead of throwing.
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("TasksUpdateTaskFlag:\r" + e);
                return false;
            }
            finally
            {
                disposeDataItems(cmd);
            }
        }

        /// <summary>
        /// Deletes one history row through the ActionDeleteByID procedure.
        /// </summary>
        private void deleteHistoryItemByID(string strID)
        {
            SqlCommand m_Command = SetCommand("ActionDeleteByID");
            m_Command.Parameters.Add("@pID", SqlDbType.BigInt);
            // The ID arrives as text and is converted to the BigInt parameter. A non-numeric
            // string throws FormatException before anything is sent.
            m_Command.Parameters["@pID"].Value = Convert.ToInt64(strID);
            commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Binds every parameter of the ActionAdd procedure. A null user is replaced by the
        /// anonymous user, so the user ID and security level are always filled.
        /// </summary>
        private void setAddActionParams(SqlCommand m_Command, CasActionGroup Group, string ObjectName, CasActionType type, string Description, int objectID, CasUser user, string userIp = null)
        {
            if (user == null)
                user = CasStatics.AnonymousUser;
            m_Command.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pUserLevel", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pGroup", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pObjectName", SqlDbType.NVarChar);
            m_Command.Parameters.Add("@pAction", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pDescription", SqlDbType.NVarChar);
            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pSystemInfo", SqlDbType.NVarChar, 100);
            m_Command.Parameters["@pUserID"].Value = user.UserID;
            m_Command.Parameters["@pUserLevel"].Value = ((int)user.SecurityLevel);
            m_Command.Parameters["@pGroup"].Value = ((int)Group);
            m_Command.Parameters["@pObjectName"].Value = ObjectName;
            // A null or empty object name is stored as an empty string.
            if (String.IsNullOrEmpty(ObjectName))
                m_Command.Parameters["@pObjectName"].Value = "";
            m_Command.Parameters["@pAction"].Value = ((int)type);
            m_Command.Parameters["@pDescription"].Value = Description;
            m_Command.Parameters["@pObjectID"].Value = objectID;
            // With no client IP, SystemInfo records this machine, its domain and user, plus the
            // product name and version. With an IP, that address replaces the machine and domain
            // part, still followed by the local user name and product details.
            if (userIp == null)
                m_Command.Parameters["@pSystemInfo"].Value = string.Format("{0}-{1}\\{2}: {3}, {4}", Environment.MachineName, Environment.UserDomainName, Environment.UserName, System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion);
            else
                m_Command.Parameters["@pSystemInfo"].Value = string.Format("{0}\\{1}: {2}, {3}", userIp, Environment.UserName, System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion);
        }

        /// <summary>
        /// Deletes the IDs one at a time in array order. If an ID fails to convert, the loop stops
        /// there, and the IDs before it are already deleted.
        /// </summary>
        public void DeleteHistoryItemsByID(string[] itemID)
        {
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
            // Uses no client IP, so the local machine details go into SystemInfo.
            AddAction(group, objectName, type, description, null);
        }

        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, string userIp)
        {
            SqlCommand cmd = SetCommand("ActionAdd");
            // The action is credited to the project's current user, or to the anonymous user if
            // none is set. The object ID is always 0.
            CasUser u = OwnerProject.CurrentUser ?? CasStatics.AnonymousUser;
            setAddActionParams(cmd, group, objectName, type, description, 0, u, userIp);
            commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Same as the next overload, with no client IP.
        /// </summary>
        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, int objectID, string userGUID)
        {
            AddAction(group, objectName, type, description, objectID, userGUID, null);
        }

        public void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, int objectID, string userGUID, string userIp)
        {
            SqlCommand cmd = SetCommand("ActionAdd");
            // The default is anonymous. If UserGet returns null for the GUID, setAddActionParams
            // substitutes the anonymous user again.
            CasUser u = CasStatics.AnonymousUser;
            if (!String.IsNullOrEmpty(userGUID))
                u = UserGet(userGUID);
            setAddActionParams(cmd, group, objectName, type, description, objectID, u, userIp);
            commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Paging and sorting are left to the ActionGetByUserIDAndDateTime procedure, which
        /// receives the page number, page size and sort expression as parameters.
        /// </summary>
        public System.Data.DataTable ActionGetByUserIDAndDateTime(string userID, System.DateTime date1, System.DateTime date2, int pageNo, int pageSize, string sortExpression)
        {
            SqlCommand cmd = SetCommand("ActionGetByUserIDAndDateTime");
            cmd.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            cmd.Parameters.Add("@pDate1", SqlDbType.DateTime);
            cmd.Parameters.Add("@pDate2", SqlDbType.DateTime);
            cmd.Parameters.Add("@pPageNo", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pPageSize", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pSortExpression", SqlDbType.NVarChar, 50);
            cmd.Parameters["@pUserID"].Value = userID;
            cmd.Parameters["@pDate1"].Value = date1;
            cmd.Parameters["@pDate2"].Value = date2;
            cmd.Parameters["@pPageNo"].Value = pageNo;
            cmd.Parameters["@pPageSize"].Value = pageSize;
            cmd.Parameters["@pSortExpression"].Value = sortExpression;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            System.Data.DataTable dt = new System.Data.DataTable();
            // There is no error handling, so a SqlException goes to the caller, and the command
            // and adapter aren't disposed on that path.
            da.Fill(dt);
            disposeDataItems(cmd, null, da);
            return dt;
        }


        // the values that the condition ActionTableGetFilter built last names (@pFilter ...), which
        // ActionTableGet and ActionTableTotalResultItemCount bind
        internal readonly Dictionary<string, object> m_ActionFilterValues = new Dictionary<string, object>();

        /// <summary>
        /// Reads one page of ACTION_HISTORY, newest first: rows lastID + 1 to lastID + maxItems of
        /// those that match filter (a condition from ActionTableGetFilter, or null for all).
        /// </summary>
        public DataTable ActionTableGet(string filter, int lastID, int maxItems)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("WITH [ActionHistory] AS (");
            // Rows are numbered by ActionDate, newest first, after the filter is applied, so the
            // numbers count only matching rows. WHERE 1=1 lets the filter be appended with AND
            // whether or not it is present.
            stringBuilder.AppendLine("SELECT ROW_NUMBER() OVER (ORDER BY [ActionDate] DESC) AS rowno, * FROM [ACTION_HISTORY] WHERE 1=1 ");
            if (!string.IsNullOrEmpty(filter))
            {
                stringBuilder.AppendLine(" AND " + filter);
            }
            // For example, lastID 20 and maxItems 10 bind @pFirst 21 and @pLast 30, which gives
            // the third page of ten. A maxItems of 0 gives an empty page.
            stringBuilder.AppendLine(") SELECT * FROM [ActionHistory] WHERE rowno BETWEEN @pFirst AND @pLast ");
            stringBuilder.AppendLine("ORDER BY rowno");

            // The filter's @pFilter parameters are bound from m_ActionFilterValues here, and the
            // paging bounds are added after that.
            SqlCommand cmd = setActionFilterCommand(stringBuilder.ToString(), filter);
            cmd.Parameters.Add("@pFirst", SqlDbType.Int).Value = lastID + 1;
            cmd.Parameters.Add("@pLast", SqlDbType.Int).Value = lastID + maxItems;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            try
            {
                da.Fill(dt);
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ActionTableGet: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, da);
            }
            // After a SqlException, the empty table is returned, so an error looks like a page
            // with no rows.
            return dt;
        }

        public int ActionTableTotalResultItemCount(string filter)
        {
            // Unlike ActionTableGet, there is no WHERE 1=1, so WHERE is added only when a filter
            // exists. The filter must be the same string used for the page query, or the count
            // won't match the pages.
            string text = "SELECT COUNT(*) FROM [ACTION_HISTORY]";
            if (!string.IsNullOrEmpty(filter))
            {
                text = text + " WHERE " + filter;
            }
            SqlCommand cmd = setActionFilterCommand(text, filter);
            object obj = null;
            try
            {
                obj = cmd.ExecuteScalar();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ActionTableTotalResultItemCount: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            // obj stays null only after a caught exception, so a failure counts as 0. A COUNT(*)
            // query otherwise always returns a value.
            if (obj == null)
            {
                return 0;
            }
            return Convert.ToInt32(obj);
        }

        /// <summary>
        /// A text command of the action history, with the values of the filter's condition bound.
        /// </summary>
        private SqlCommand setActionFilterCommand(string text, string filter)
        {
            SqlCommand cmd = SetCommand(text);
            cmd.CommandType = CommandType.Text;
            // With no filter, no parameters are added, so values left in m_ActionFilterValues from
            // an earlier call are not bound.
            if (!string.IsNullOrEmpty(filter))
            {
                foreach (KeyValuePair<string, object> value in m_ActionFilterValues)
                    cmd.Parameters.AddWithValue(value.Key, value.Value ?? "");
            }
            return cmd;
        }

        /// <summary>
        /// Builds the condition for one column of the action history (index 1 user, 2 group, 3
        /// object name, 4 action, 5 description, 6 date, 7 system info, 8 object ID) that
        /// ActionTableGet and ActionTableTotalResultItemCount take. The condition names its
        /// values as parameters (@pFilter, @pFilterFrom, @pFilterTo), kept in m_ActionFilterValues
        /// for those two to bind; index 0 gives null (no filter).
        /// </summary>
        public string ActionTableGetFilter(int index, string userID, string groupValue, string inputText, string action, DateTime _datevalue, string dateCriteriaSign)
        {
            // Values from the previous filter are cleared first, so only the parameters of the
            // condition returned now are left for the queries to bind.
            m_ActionFilterValues.Clear();
            string result = null;
            object value = null;
            switch (index)
            {
            case 0:
                result = null;
                break;
            case 1:
                // An empty userID gives no condition, so the user filter then matches all rows.
                if (!string.IsNullOrEmpty(userID))
                {
                    result = "[UserID] = @pFilter";
                    value = userID;
                }
                break;
            case 2:
                result = "[Group] = @pFilter";
                value = groupValue;
                break;
            case 3:
                result = "[ObjectName] LIKE @pFilter";
                // The search text is wrapped in % on both sides, so the LIKE matches it anywhere
                // in the column. Any % or _ in the text still act as wildcards.
                value = "%" + inputText + "%";
                break;
            case 4:
                result = "[Action] = @pFilter";
                value = action;
                break;
            case 5:
                result = "[Description] LIKE @pFilter";
                value = "%" + inputText + "%";
                break;
            case 6:
                // The date case returns directly, because getDateFilter stores its own
                // @pFilterFrom and @pFilterTo values rather than @pFilter.
                return getDateFilter(_datevalue, dateCriteriaSign);
            case 7:
                result = "[SystemInfo] LIKE @pFilter";
                value = "%" + inputText + "%";
                break;
            case 8:
                result = "[ObjectID] = @pFilter";
                // Text that isn't numeric is replaced by "-10" instead of being sent to an int
                // comparison.
                value = CasRegEx.IsNumeric(inputText) ? inputText : "-10";
                break;
            }
            // The value is stored only when a condition was built, so index 0, an empty user, or
            // an index outside 0 to 8 leaves the dictionary empty and returns null.
            if (result != null)
            {
                m_ActionFilterValues["@pFilter"] = value;
            }
            return result;
        }

        /// <summary>
        /// "=" takes the whole day of _value, ">" the days after it and any other sign the time
        /// before its day.
        /// </summary>
        private string getDateFilter(DateTime _value, string _criteria)
        {
            // Only the date part of _value is used. For a value at 15:30 on day D, "=" matches
            // from D 00:00 inclusive up to D+1 00:00 exclusive.
            if (_criteria == "=")
            {
                m_ActionFilterValues["@pFilterFrom"] = _value.Date;
                m_ActionFilterValues["@pFilterTo"] = _value.Date.AddDays(1.0);
                return "[ActionDate] >= @pFilterFrom AND [ActionDate] < @pFilterTo";
            }
            if (_criteria == ">")
            {
                // ">" is strict and starts at D+1 00:00, so rows from day D are excluded, and so
                // is a row stamped exactly at the next midnight.
                m_ActionFilterValues["@pFilterFrom"] = _value.Date.AddDays(1.0);
                return "[ActionDate] > @pFilterFrom";
            }
            // Any other sign, including null, matches everything before D 00:00, so rows from day
            // D itself are excluded.
            m_ActionFilterValues["@pFilterTo"] = _value.Date;
            return "[ActionDate] < @pFilterTo";
        }
    }
}
