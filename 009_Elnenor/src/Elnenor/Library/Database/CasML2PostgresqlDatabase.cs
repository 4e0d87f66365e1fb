/*
 * Reads a project's data from a PostgreSQL database through stored procedures and builds the
 * in-memory model from the rows: the field tree, users, groups with their members, the category
 * tree, and objects with their metadata, permissions, categories, thumbnails, storyboards and
 * properties. Each query gets a new command from SetCommand, which opens a fresh connection and
 * switches the command to stored-procedure mode. disposeDataItems later closes and disposes that
 * connection together with the command, table and adapter. Row mapping is shared by
 * ML2_SetFieldMembers, ML2_UserSetMembers, setCategoryMembers and ML2_setObjectMembers. Most
 * database errors are reported through an IApplicationInformer service when one is registered, so
 * the caller gets null, an empty collection or a partly filled object. OwnerProject must be set
 * before LoadProjectFieldsForML2 or LoadProjectCategories runs, because both write their results
 * into it.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Remoting.Messaging;
using System.Web;
using Elnenor.Library.Enums;
using Elnenor.MAM;
using Elnenor.MAM.Services;
using Npgsql;
using NpgsqlTypes;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// CAS Postgres database Class.
    /// </summary>
    public sealed class CasML2PostgresqlDatabase : ICasML2Database
    {
        /// <summary>
        /// Connection string used for every connection that SetCommand creates, and also for
        /// m_Connection when the instance is constructed.
        /// </summary>
        private string m_ConnectionString;
        /// <summary>
        /// Project that receives the loaded root fields and categories, and that loaded objects are
        /// attached to. It stays null until a caller sets OwnerProject.
        /// </summary>
        private MLProject m_OwnerProject;
        /// <summary>
        /// Long-lived connection that only Connect opens and only Dispose releases. The query
        /// methods never use it; each one works on its own connection from SetCommand.
        /// </summary>
        private NpgsqlConnection m_Connection;

        /// <summary>
        /// Builds m_Connection from the given string but does not open it. Opening is left to
        /// Connect.
        /// </summary>
        public CasML2PostgresqlDatabase(string conStr)
        {
            m_ConnectionString = conStr;
            m_Connection = new NpgsqlConnection(m_ConnectionString);
        }

        /// <summary>
        /// Gets or sets PostgreSql Connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString
        {
            get { return m_ConnectionString; }
            // A new value affects only connections that SetCommand creates afterwards.
            // m_Connection keeps the string it was built with in the constructor.
            set { m_ConnectionString = value; }
        }

        /// <summary>
        /// Gets or sets Owner Project.
        /// </summary>
        /// <value>The owner project.</value>
        public MLProject OwnerProject
        {
            get { return m_OwnerProject; }
            set { m_OwnerProject = value; }
        }

        /// <summary>
        /// Connects Current Database.
        /// </summary>
        public bool Connect()
        {
            // Every exception from Open is caught here, not only NpgsqlException, and reduced to
            // false, so the caller learns nothing about the cause.
            try {
                m_Connection.Open();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the postgres connection and command.
        /// </summary>
        /// <param name="strCmdText"> Task command text sent to database.</param>
        /// <returns>NpgsqlCommand command.</returns>
        private NpgsqlCommand SetCommand(string strCmdText)
        {
            // Each command gets its own connection. This lets disposeDataItems close and dispose
            // it together with the command without touching m_Connection.
            NpgsqlConnection con = new NpgsqlConnection(ConnectionString);
            NpgsqlCommand cmd = new NpgsqlCommand(strCmdText, con);
            // Every stored procedure call made through this helper gets a 60-second timeout.
            cmd.CommandTimeout = 60;
            // If opening fails, the error is only reported, and the command is still returned with
            // its connection not open. The caller's Fill, ExecuteReader or ExecuteScalar call then
            // runs against that connection.
            try {
                con.Open();
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                }
            }
            // The command text is treated as a procedure name, so callers pass names such as
            // "fieldget" rather than SQL. Callers add their parameters after this method returns.
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        #region FIELDS !!
        /// <summary>
        /// Sets CasField data members.
        /// </summary>
        /// <param name="field">CasField to be set.</param>
        /// <param name="dr">Data returned from database.</param>
        /// <param name="loadUnit">if RootField will be loaded, then loadUnit will useable for anotherway loadUnit always be true.</param>
        public void ML2_SetFieldMembers(CasField field, DataRow dr, bool loadUnit)
        {
            // ID, Type, ControlType, ParentID and the Boolean flags are converted with no DBNull
            // check, so a NULL in any of them throws InvalidCastException. Only Bold, ColumnCount,
            // DecimalDigits, Color and SelectedValue have NULL handling.
            field.ID = Convert.ToInt32(dr["ID"]);
            field.GUID = dr["GUID"].ToString();
            field.Name = dr["Name"].ToString();
            field.DisplayName = dr["DisplayName"].ToString();
            // The integer codes are cast to the enums without a range check, so a code with no
            // matching member still produces an enum value.
            field.Type = (CasFieldType)Convert.ToInt32(dr["Type"]);
            field.ControlType = (CasControlType)Convert.ToInt32(dr["ControlType"]);
            field.Version = dr["Version"].ToString();
            field.Description = dr["Description"].ToString();
            field.Visible = Convert.ToBoolean(dr["Visible"]);
            field.ReadOnly = Convert.ToBoolean(dr["ReadOnly"]);
            field.SystemField = Convert.ToBoolean(dr["IsDefault"]);
            // SelectedValue is assigned again further down with DBNull mapped to null, so this raw
            // value is overwritten.
            field.SelectedValue = dr["SelectedValue"];
            field.Hidden = Convert.ToBoolean(dr["Hidden"]);
            field.Copyable = Convert.ToBoolean(dr["Copyable"]);
            field.ForFile = Convert.ToBoolean(dr["ForFile"]);
            field.NotSaveable = Convert.ToBoolean(dr["NotSaveable"]);
            field.CopyToArchive = Convert.ToBoolean(dr["CopyToArchive"]);
            // A NULL Bold reads as false. The && short-circuit means DBNull is never passed to
            // Convert.ToBoolean.
            field.BoldFont = dr["Bold"] != DBNull.Value && Convert.ToBoolean(dr["Bold"]);
            // NULL falls back to one column and zero decimal digits. For example, a NULL
            // ColumnCount gives 1, while a stored 3 gives 3.
            field.ColumnCount = dr["ColumnCount"] == DBNull.Value ? 1 : Convert.ToInt32(dr["ColumnCount"]);
            field.DecimalDigits = dr["DecimalDigits"] == DBNull.Value ? 0 : Convert.ToInt32(dr["DecimalDigits"]);

            // To keep memory structure clean Does not load Unit of the Field because it causes:
            // 1. Unnecessary load.
            //	2. Loading Unit which contains the reference of the Field. seems last loaded object  is one of the Root Fields.
            object obj = dr["Color"];
            // The colour is kept as a signed 32-bit ARGB integer, and both NULL and the text "0"
            // leave the field's current Color unchanged. For example, a stored -16777216
            // (0xFF000000) becomes opaque black through Color.FromArgb.
            if (obj != DBNull.Value && obj.ToString() != "0")
            {
                field.Color = Color.FromArgb(Convert.ToInt32(obj));
            }
            // Both text columns are handed to FillMultiValueList together with the list to fill.
            // Splitting the text is done entirely by that method.
            field.FillMultiValueList(dr["DefaultValues"].ToString(), field.DefaultValues);
            field.FillMultiValueList(dr["ObjectsApplied"].ToString(), field.ObjectsApplied);
            field.SelectedValue = (dr["SelectedValue"] == DBNull.Value ? null : dr["SelectedValue"]);

            // A placeholder parent is created only when none exists, so a parent the caller
            // already set is kept. The actual link to the parent is carried by ParentFieldID.
            if (field.ParentField == null)
            {
                field.ParentField = new CasField();
            }

            field.ParentFieldID = Convert.ToInt32(dr["ParentID"]);
        }

        /// <summary>
        /// Returns the loaded CasField with the given GUID from database.
        /// </summary>
        /// <param name="GUID">GUID of the CasField to load.</param>
        /// <returns>loaded CasField.</returns>
        public CasField ML2_FieldGet(string GUID)
        {
            CasField field = null;
            // The GUID is sent as a varchar(40) parameter, and only the first returned row is
            // mapped. The method returns null when there is no row or an NpgsqlException occurs.
            // The finally block releases the connection on every path.
            NpgsqlCommand cmd = SetCommand("fieldgetwithguid");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_pguid"].Value = GUID;
            DataTable dt = new DataTable();
            try {
                dataAdapter.Fill(dt);
                if (dt == null) {
                    return null;
                }
                if (dt.Rows.Count == 0) {
                    return null;
                }

                DataRow dr = dt.Rows[0];
                field = new CasField();
                ML2_SetFieldMembers(field, dr, true);
                return field;
            }
            catch (System.Threading.ThreadAbortException) {
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", ex));
                }
            }
            finally {
                disposeDataItems(cmd, dt, dataAdapter);
            }
            return null;
        }

        /// <summary>
        /// Returns the loaded CasField with the given ID from database.
        /// </summary>
        /// <param name="ID">ID of the CasField to load.</param>
        /// <returns>loaded CasField.</returns>
        public CasField ML2_FieldGet(int ID)
        {
            CasField field = null;
            // Same flow as the GUID overload, but it calls "fieldget" with a 4-byte integer ID.
            NpgsqlCommand cmd = SetCommand("fieldget");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pid"].Value = ID;
            DataTable dt = new DataTable();
            try {
                dataAdapter.Fill(dt);
                if (dt == null) {
                    return null;
                }
                if (dt.Rows.Count == 0) {
                    return null;
                }

                DataRow dr = dt.Rows[0];
                field = new CasField();
                ML2_SetFieldMembers(field, dr, false);
                return field;
            }
            catch (System.Threading.ThreadAbortException) {
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", ex));
                }
            }
            finally {
                disposeDataItems(cmd, dt, dataAdapter);
            }
            return null;
        }

        /// <summary>
        /// Returns list of childreb of the specified field.
        /// </summary>
        /// <param name="field">The specified CasField.</param>
        public void ML2_FieldGetChilds(CasField field)
        {
            // A null field returns before any command or connection is created.
            if (field == null)
            {
                return;
            }
            NpgsqlCommand cmd = SetCommand("fieldgetchilds");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pid"].Value = field.ID;
            DataTable dt = new DataTable();
            try {
                dataAdapter.Fill(dt);
                // The command, adapter and connection are released right after Fill. The loop
                // below then maps rows from the table while holding no connection.
                disposeDataItems(cmd, null, dataAdapter);

                // An existing ChildFields collection is cleared and reused, so other holders of
                // that collection see the new children. A new collection is sized from the row
                // count.
                if (field.ChildFields == null)
                {
                    field.ChildFields = new CasFieldCollection(dt.Rows.Count);
                }
                else {
                    field.ChildFields.Clear();
                }

                if (dt == null) {
                    return;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    CasField fieldChild = new CasField();
                    // Each child goes through the same column mapping as a single field load, so
                    // the procedure must return the same column set.
                    ML2_SetFieldMembers(fieldChild, dr, true);

                    field.ChildFields.Add(fieldChild);

                    // Cleared after the child is filled and added, so a freshly loaded child is
                    // reported as unchanged.
                    fieldChild.IsDirty = false;
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsFieldGetChilds- GetChildFields of '" + field.DisplayName + "': ", ex));
                }
                disposeDataItems(cmd, dt, dataAdapter);
            }
        }

        /// <summary>
        /// Loads all Child fields of specified field recursively.
        /// </summary>
        /// <param name="rootField">The specified CasField</param>
        public void ML2_FieldsGetAll(CasField rootField)
        {
            // Walks the tree depth-first with one query per field. For example, a root with two
            // children that each have three leaves costs 1 + 2 + 6 = 9 queries.
            ML2_FieldGetChilds(rootField);
            foreach (CasField childField in rootField.ChildFields) {
                ML2_FieldsGetAll(childField);
            }
        }

        public void LoadProjectFieldsForML2()
        {
            CasField rootField = null;
            // The tree starts from the fixed field ID CasStatics.ROOT_FIELD_ID. If that field
            // cannot be loaded, OwnerProject is left untouched.
            rootField = ML2_FieldGet(CasStatics.ROOT_FIELD_ID);

            if (rootField == null) {
                return;
            }

            try
            {
                // Any exception during the recursive load is discarded. Whatever part of the tree
                // was loaded by then is still assigned to the project.
                ML2_FieldsGetAll(rootField);
            }
            catch (Exception)
            {

            }
            if (rootField != null)
            {
                // RootField must be assigned before FindField runs, because FindField looks up
                // CFields.ImportedFields in the project's tree.
                m_OwnerProject.RootField = rootField;
                m_OwnerProject.ImportedRootField = m_OwnerProject.FindField(CFields.ImportedFields);
            }
        }
        #endregion

        #region USERS !!
        /// <summary>
        /// Sets the user members.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="dr">The dr.</param>
        /// <param name="decrypPwd">Whether or not decrypt password.</param>
        public void ML2_UserSetMembers(CasUser user, DataRow dr, bool decrypPwd)
        {
            // The user ID is kept as text. The decrypPwd flag chooses between
            // CasEncryption.DecryptString and the stored password text as is.
            user.UserID = dr["ID"].ToString();
            user.Username = dr["Username"].ToString();
            if (decrypPwd)
            	user.Password = CasEncryption.DecryptString(dr["Password"].ToString());
            else
            	user.Password = dr["Password"].ToString();
            user.DomainName = dr["DomainName"].ToString();
            user.FullName = dr["FullName"].ToString();
            user.Description = dr["Description"].ToString();
            user.Department = dr["Department"].ToString();
            user.Notes = dr["Notes"].ToString();
            // CreationDate, IsActive and IsSystem have no DBNull handling, so a NULL in any of
            // them throws during conversion.
            user.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            user.Active = Convert.ToBoolean(dr["IsActive"]);
            user.SystemUser = Convert.ToBoolean(dr["IsSystem"]);
            // CreatedBy becomes a stub user that holds only the creator's ID. Its other members
            // stay at their defaults.
            user.CreatedBy = new CasUser();
            user.CreatedBy.UserID = dr["CreatedBy"].ToString();
        }

        /// <summary>
        /// Returns existed users in database.
        /// </summary>
        /// <param name="allUsers">The specified user collection to return existed users.</param>
        public void ML2_UsersGetAll(CasUserCollection allUsers)
        {
            // There is no try block here, so database errors propagate straight to the caller.
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(SetCommand("usergetall"));
            DataTable dT = new DataTable();
            adapter.Fill(dT);

            // The collection is cleared only after Fill succeeds. If Fill throws, the previous
            // contents remain.
            allUsers.Clear();
            foreach (DataRow dr in dT.Rows)
            {
                CasUser user = new CasUser();
                ML2_UserSetMembers(user, dr, true);
                allUsers.Add(user);
                // Cleared after Add, so users loaded from the database are not reported as newly
                // added.
                user.IsAdded = false;
            }
            // The shared static AnonymousUser is appended after the database users on every call.
            // With 4 user rows, the collection ends with 5 users.
            allUsers.Add(CasStatics.AnonymousUser);
            CasStatics.AnonymousUser.IsAdded = false;
            disposeDataItems(adapter.SelectCommand, dT, adapter);
        }

        /// <summary>
        /// Returns the user by the given ID.
        /// </summary>
        /// <param name="ID">The specified user ID.</param>
        /// <returns>user with the given ID.</returns>
        public CasUser ML2_UserGet(string ID)
        {
            // There is no catch, so database errors propagate, but the finally block still
            // releases the connection. The method returns null when no row matches the ID, and the
            // password is always decrypted.
            CasUser user = null;
            NpgsqlCommand cmd = SetCommand("userbyidget");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_pid"].Value = ID;
            DataTable dt = new DataTable();
            try
            {
                dataAdapter.Fill(dt);
                if (dt == null)
                {
                    return null;
                }
                if (dt.Rows.Count == 0)
                {
                    return null;
                }

                user = new CasUser();
                ML2_UserSetMembers(user, dt.Rows[0], true);
            }
            finally
            {
                disposeDataItems(cmd, dt, dataAdapter);
            }
            return (user);
        }
        #endregion

        #region GROUPS
        /// <summary>
        /// Sets the group members.
        /// </summary>
        /// <param name="_group">The group.</param>
        /// <param name="_data">The data.</param>
        public void GroupSetMembers(CasGroup _group, DataRow _data)
        {
            // Only ID, Name and Description are mapped. Members are loaded separately by
            // ML2_GroupGetUsers.
            _group.GroupID = _data["ID"].ToString();
            _group.GroupName = _data["Name"].ToString();
            _group.Description = _data["Description"].ToString();
        }

        /// <summary>
        /// Returns all users of the group.
        /// </summary>
        /// <param name="_group">The specified group to returns its users.</param>
        /// <returns>Users of the specified group.</returns>
        private bool ML2_GroupGetUsers(CasGroup _group)
        {
            // One query returns the member IDs, and each member then costs its own ML2_UserGet
            // call and connection. A group of 5 members therefore opens 6 connections.
            NpgsqlCommand cmd = SetCommand("groupgetuserlist");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pgroupid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_pgroupid"].Value = _group.GroupID;
            DataTable dt = new DataTable();
            // GroupUsers is cleared before the query runs, so a failed query leaves the group with
            // no users.
            _group.GroupUsers.Clear();
            try
            {
                dataAdapter.Fill(dt);
                // The membership connection is released before the loop, so only one connection at
                // a time is open for the per-user lookups.
                disposeDataItems(cmd, null, dataAdapter);
                foreach (DataRow dr in dt.Rows)
                {
                    // An ID with no user row makes ML2_UserGet return null, and that null is added
                    // to GroupUsers.
                    CasUser user = ML2_UserGet(dr["UserID"].ToString());
                    _group.GroupUsers.Add(user);
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GroupGetUsers ", ex));
                }
                // The method returns false only for an NpgsqlException.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads all groups with their users.
        /// </summary>
        /// <param name="allGroups">A cas groups collection variable to insert the groups into.</param>
        public void ML2_GroupsGetAll(CasGroupCollection allGroups)
        {
            // The total cost is one query for the groups, plus one per group, plus one per member.
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(SetCommand("groupgetall"));
            DataTable dT = new DataTable();
            allGroups.Clear();
            try
            {
                adapter.Fill(dT);
                // The groups connection is released before the per-group loads, which open their
                // own connections.
                disposeDataItems(adapter.SelectCommand, null, adapter);
                foreach (DataRow dr in dT.Rows)
                {
                    CasGroup _group = new CasGroup();
                    GroupSetMembers(_group, dr);
                    // The returned success flag is ignored, so a group whose member query failed
                    // is still added, with an empty user list.
                    ML2_GroupGetUsers(_group);
                    allGroups.Add(_group);
                    // Cleared so that groups loaded from the database are not reported as newly
                    // added.
                    _group.IsAdded = false;
                }
                dT.Dispose();
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GroupsGetAll: ", ex));
                }
            }
        }
        #endregion

        #region OBJECTS !!
        /// <summary>
        /// Insert loaded family tree information into the metadata of the specified object
        /// </summary>
        /// <param name="obj">Owner ostring object of the metadata</param>
        /// <param name="m_Command">The command to bring back metadata from database</param>
        private void metadataGetsParams(CasObject obj, NpgsqlCommand m_Command, bool forML2)
        {
            // The existing metadata is disposed and replaced by a new empty CasMetadata before the
            // query runs. A failed query therefore leaves the object with empty metadata rather
            // than the old items.
            if (obj.Metadata != null)
            {
                obj.Metadata.Dispose();
            }

            obj.Metadata = new CasMetadata(obj);
            DataTable dtMetaData = new DataTable();

            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);
            try {
                // With no rows, everything is released and the method returns, leaving
                // obj.Metadata empty. In that case PutToTimeCode and the archive path rewrite are
                // skipped.
                if (m_DataAdapter.Fill(dtMetaData) < 1) {
                    disposeDataItems(m_Command, dtMetaData, m_DataAdapter);
                    return;
                }
                // The command, adapter and connection are released here, but the table is kept for
                // the loop below.
                disposeDataItems(m_Command, null, m_DataAdapter);

                foreach (DataRow drMetaData in dtMetaData.Rows)
                {
                    CasField m_Field = new CasField();

                    // A row with a NULL ID carries no field definition. It gets a read-only String
                    // placeholder named CasStatics.MISSING_FIELD_NAME, built from FieldID alone.
                    // All other rows go through ML2_SetFieldMembers, which needs the full field
                    // column set.
                    if (drMetaData["ID"] == DBNull.Value) {
                        m_Field.ID = Convert.ToInt32(drMetaData["FieldID"]);
                        m_Field.Type = CasFieldType.String;
                        m_Field.ReadOnly = true;
                        m_Field.Name = CasStatics.MISSING_FIELD_NAME;
                    } else {
                        ML2_SetFieldMembers(m_Field, drMetaData, false);
                    }

                    // The raw VALUE is stored as is. Conversion to time codes and dates happens
                    // later, in PutToTimeCode.
                    object objMetaValue = drMetaData["VALUE"];
                    CasMetadataItem newItem = new CasMetadataItem(m_Field, objMetaValue);
                    newItem.ObjectID = obj.ObjectID;
                    obj.Metadata.Items.Add(newItem);
                    // Cleared after Add, so freshly loaded items count as unchanged.
                    newItem.IsDirty = false;
                }
                dtMetaData.Dispose();

                // This must run after every item has been added, because it reads field 1137 from
                // the full item set to get the time base.
                PutToTimeCode(obj.Metadata, true);
                // obj.OwnerProject must be non-null here. In archive projects, ReplacePathsWithIP
                // rewrites the object's paths after the metadata is loaded.
                if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE) {
                    obj.OwnerProject.ArchiveProject.ReplacePathsWithIP(obj);
                }
            }

            catch (System.Threading.ThreadAbortException) { }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("metadataGetsParams: ", ex));
                }
                disposeDataItems(m_Command, dtMetaData, m_DataAdapter);
            }
        }

        /// <summary>
        /// Fills Metadata member of the given CasObject.
        /// </summary>
        /// <param name="obj">The specified CasObject</param>
        public void ML2_MetadataGets(CasObject obj)
        {
            // Only builds the command. metadataGetsParams runs it and is responsible for disposing
            // it.
            NpgsqlCommand m_Command = SetCommand("metadatagets");
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            metadataGetsParams(obj, m_Command, true);
        }

        /// <summary>
        /// Converts the time and date values of the metadata into time codes and dates.
        /// </summary>
        /// <param name="metdata">The metadata to convert.</param>
        /// <param name="blnLoadFromDb">If true the converted items are marked as not dirty.</param>
        private void PutToTimeCode(CasMetadata metdata, bool blnLoadFromDb)
        {
            // A null metadata returns at once. Items whose value or field is null, or whose value
            // is DBNull, are left as they are.
            if (metdata == null)
            {
                return;
            }

            // The value of field 1137 in the same metadata, read through GetDouble, is the time
            // base for time items. When the item is absent or not numeric, the time base is 0.
            double timeBase = GetDouble(metdata.Items, 1137);
            bool useTimeBase = false;
            CasMetadataItemCollection items = metdata.Items;
            for (int i = 0; i < items.Count; i++)
            {
                CasMetadataItem item = items[i];
                if (item.Value == null || item.Value == DBNull.Value || item.Field == null)
                {
                    continue;
                }

                int fieldID = item.Field.ID;
                // Recomputed for each item from that item's field ID: only IDs 1077 to 1081 set
                // it. It matters only for time values that are neither double nor string.
                useTimeBase = fieldID == 1077 || fieldID == 1078 || fieldID == 1079 || fieldID == 1080 || fieldID == 1081;

                if (item.Field.Type == CasFieldType.Time)
                {
                    // Values already converted are skipped. The continue also skips the IsDirty
                    // reset at the end of the loop.
                    if (item.Value is CasTimeCode)
                    {
                        continue;
                    }

                    CasTimeCode timeCode;
                    if (item.Value is double)
                    {
                        timeCode = new CasTimeCode((double)item.Value, timeBase);
                    }
                    else if (item.Value is string)
                    {
                        timeCode = new CasTimeCode(Convert.ToDouble(item.Value), timeBase);
                    }
                    else if (useTimeBase)
                    {
                        timeCode = new CasTimeCode(Convert.ToInt64(item.Value), timeBase);
                    }
                    else
                    {
                        timeCode = new CasTimeCode(Convert.ToInt64(item.Value), 0d);
                    }
                    item.Value = timeCode;
                }
                else if (item.Field.Type == CasFieldType.Date)
                {
                    // DateTime values are skipped, which also skips the IsDirty reset for them.
                    if (item.Value is DateTime)
                    {
                        continue;
                    }

                    string text = item.Value.ToString();
                    // Text with a '.' or '/' after its first character is parsed as a date in the
                    // current culture, and a parse failure falls back to DateTime.Now. Any other
                    // value is taken as ticks. Non-numeric text without those characters makes
                    // Convert.ToInt64 throw, and nothing in this method catches it.
                    if (text.IndexOf(".") > 0 || text.IndexOf("/") > 0)
                    {
                        try
                        {
                            item.Value = Convert.ToDateTime(text);
                        }
                        catch (Exception)
                        {
                            item.Value = DateTime.Now;
                        }
                    }
                    else
                    {
                        item.Value = new DateTime(Convert.ToInt64(item.Value));
                    }
                }

                // The only call passes true, so every converted item is marked unchanged.
                if (blnLoadFromDb)
                {
                    item.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Returns the value of the given field as a double, or 0 when it is missing or not numeric.
        /// </summary>
        /// <param name="_items">The metadata items to search.</param>
        /// <param name="fieldID">ID of the field.</param>
        /// <returns>The value as a double.</returns>
        private double GetDouble(CasMetadataItemCollection _items, int fieldID)
        {
            CasMetadataItem item = _items.GetItem(fieldID);
            if (item == null || item.Value == null)
            {
                return 0d;
            }

            try
            {
                if (item.Value is CasTimeCode)
                {
                    return ((CasTimeCode)item.Value).TotalSeconds;
                }
                return Convert.ToDouble(item.Value);
            }
            catch
            {
                return 0d;
            }
        }

        /// <summary>
        /// Fills selected CasFields with informaitons returned from database.
        /// </summary>
        /// <param name="selectedFields">CasFieldCollection to be filled.</param>
        public void ML2_CriteriaFieldsGetAll(CasFieldCollection selectedFields) {
            // The procedure supplies only FieldIDs, and each field is then loaded by its own
            // ML2_FieldGet call. The outer connection stays open until the finally block, so two
            // connections are open during the loop.
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(SetCommand("criteriafieldsgetall"));
            DataTable dataTable = new DataTable();
            try {
                dataAdapter.Fill(dataTable);
                if (dataTable == null) {
                    return;
                }

                if (selectedFields == null) {
                	selectedFields = new CasFieldCollection();
                }
                selectedFields.Clear();

                foreach (DataRow dr in dataTable.Rows) {
                    // Unknown IDs return null from ML2_FieldGet and are left out of the
                    // collection.
                    CasField field = ML2_FieldGet(Convert.ToInt32(dr["FieldID"]));

                    if (field != null) {
                        selectedFields.Add(field);
                    }
                }
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CriteriaFieldsGetAll: ", ex));
                }
            }
            finally {
                disposeDataItems(dataAdapter.SelectCommand, dataTable, dataAdapter);
            }
        }

        /// <summary>
        /// Fills Permissions of the given CasObject.
        /// </summary>
        /// <param name="obj">The specified CasObject</param>
        public void GetPermissions(CasObject obj) {
            // Existing permissions are cleared and refilled from the rows. When Security is
            // missing, a new CasSecurity is built for the object and the rows are added to its
            // Permissions.
            NpgsqlCommand cmd = SetCommand("permissionsget");

            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            DataTable dt = new DataTable();
            try
            {
                dataAdapter.Fill(dt);
                if (obj.Security == null)
                {
                    obj.Security = new CasSecurity(obj);
                }
                else {
                    if (obj.Security.Permissions == null)
                    {
                        obj.Security.Permissions = new CasPermissionCollection(obj.Security);
                    }
                    else {
                        obj.Security.Permissions.Clear();
                    }
                }

                foreach (DataRow dr in dt.Rows)
                {
                    CasPermission _perm = new CasPermission();
                    _perm.ObjectID = obj.ObjectID;
                    // When IsGroup is true, the value stored in UserID identifies a group rather
                    // than a user.
                    _perm.UserID = dr["UserID"].ToString();
                    // The rights flags have no DBNull handling. A NULL makes Convert.ToBoolean
                    // throw InvalidCastException, which the NpgsqlException handler does not
                    // catch.
                    _perm.IsGroup = Convert.ToBoolean(dr["IsGroup"]);
                    _perm.Read = Convert.ToBoolean(dr["Read"]);
                    _perm.Add = Convert.ToBoolean(dr["Add"]);
                    _perm.Edit = Convert.ToBoolean(dr["Edit"]);
                    _perm.Delete = Convert.ToBoolean(dr["Delete"]);
                    _perm.Retrieve = Convert.ToBoolean(dr["Retrieve"]);
                    _perm.Request = Convert.ToBoolean(dr["Request"]);
                    _perm.Admin = Convert.ToBoolean(dr["Admin"]);
                    obj.Security.Permissions.Add(_perm);
                    _perm.IsAdded = false;
                }

                // The back-reference from Security to its owner is filled in only if it is
                // missing.
                if (obj.Security.OwnerObject == null)
                {
                    obj.Security.OwnerObject = obj;
                }
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetPermissions: ", ex));
                }
            }
            finally {
                disposeDataItems(cmd, dt, dataAdapter);
            }
        }

        /// <summary>
        /// Sets the unit members.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <returns>The unit set</returns>
        private CasUnit unitsSetMembers (DataRow dr)
        {
            // Category is read with Convert.ToByte, so a stored value above 255 throws
            // OverflowException.
            CasUnit unit = new CasUnit();
            unit.ID = Convert.ToInt32(dr["ID"]);
            unit.Name = dr["Name"].ToString();
            unit.Description = dr["Description"].ToString();
            unit.Category = Convert.ToByte(dr["Category"]);
            unit.IsPrimary = Convert.ToBoolean(dr["Primary"]);
            unit.IsSytemUnit = Convert.ToBoolean(dr["IsSystemUnit"]);
            unit.Factor = Convert.ToDouble(dr["Factor"]);
            return unit;
        }
        #endregion

        #region CATEGORIES !!
        /// <summary>
        /// Sets the category members.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="dr">The dr.</param>
        private void setCategoryMembers(CasCategory category, DataRow dr)
        {
            // The GUID, ID, name, description and the IsImported flag are copied straight from the
            // row.
            category.GUID = dr["GUID"].ToString();
            category.ID = Convert.ToInt32(dr["ID"]);
            category.Name = dr["Name"].ToString();
            category.Description = dr["Description"].ToString();
            category.IsImported = Convert.ToBoolean(dr["IsImported"]);
            // A colour of 0 or NULL is skipped.
            if (dr["Color"] != DBNull.Value && dr["Color"].ToString() != "0")
            {
                category.Color = Color.FromArgb(Convert.ToInt32(dr["Color"]));
            }

            // Do not fill CreatedBy, CreationDate, ChangedBy and ModifyDate properties because they seems unused

            if (category.ParentCategory == null)
            {
                category.ParentCategory = new CasCategory();
                category.ParentCategory.ID = Convert.ToInt32(dr["ParentID"]);
            }
        }

        /// <summary>
        /// Returns the loaded CasCategory with the given ID from database.
        /// </summary>
        /// <param name="categoryID">The category ID.</param>
        /// <returns>loaded CasCategory.</returns>
        public CasCategory CategoryGet(int categoryID)
        {
            // The method returns null when no row matches or when an NpgsqlException occurs.
            CasCategory category = null;
            NpgsqlCommand cmd = SetCommand("categoriesgetany");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pid"].Value = categoryID;
            DataTable dt = new DataTable();
            try
            {
                dataAdapter.Fill(dt);
                if (dt == null)
                {
                    return null;
                }
                if (dt.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    DataRow dr = dt.Rows[0];
                    category = new CasCategory();
                    setCategoryMembers(category, dr);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsCategoryGet: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, dt, dataAdapter);
            }
            return category;
        }

        /// <summary>
        /// Loads all of the child categories of the new specified category recursively.
        /// </summary>
        /// <param name="rootCategory">The specified CasCategory to start from.</param>
        public void CategoriesGetAll(CasCategory rootCategory)
        {
            // Walks the tree depth-first with one query per category. A null root is ignored.
            if (rootCategory == null)
            {
                return;
            }
            CategoriesGetChild(rootCategory);
            foreach (CasCategory childCategory in rootCategory.ChildCategories)
            {
                CategoriesGetAll(childCategory);
            }
        }

        /// <summary>
        /// Loads all of the child categories of the specified category.
        /// </summary>
        /// <param name="category">The specified CasCategory to load its child categories.</param>
        public void CategoriesGetChild(CasCategory category)
        {
            if (category == null)
            {
                return;
            }
            // The parent's ID and its IsImported flag are sent as the two procedure parameters.
            NpgsqlCommand cmd = SetCommand("categoriesgetchilds");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pisimported", NpgsqlDbType.Boolean);
            cmd.Parameters["p_pid"].Value = category.ID;
            cmd.Parameters["p_pisimported"].Value = category.IsImported;
            DataTable dt = new DataTable();

            // Existing children are cleared before the query runs, so a failed query leaves the
            // category with an empty child list.
            if (category.ChildCategories != null)
            {
                category.ChildCategories.Clear();
            }
            else
            {
                category.ChildCategories = new CasCategoryCollection();
            }

            try
            {
                dataAdapter.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    CasCategory childCategory;
                    DataRowCollection drc = dt.Rows;
                    for (int i = 0, m = drc.Count; i < m; i++)
                    {
                        childCategory = new CasCategory();
                        // The parent is set before mapping, so setCategoryMembers keeps it and
                        // does not create a stub.
                        childCategory.ParentCategory = category;

                        setCategoryMembers(childCategory, drc[i]);

                        category.ChildCategories.Add(childCategory);
                        // Cleared after Add, so freshly loaded children count as unchanged.
                        childCategory.IsDirty = false;
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsCategoriesGetChild: ", ex));
                }
            }
            disposeDataItems(cmd, dt, dataAdapter);
        }

        /// <summary>
        /// Loads RootCategory,ProjectCategories and ImportedCategories from database.
        /// </summary>
        public void LoadProjectCategories()
        {
            CasCategory rootCategory = null;
            CasCategory importedCategory = null;
            CasCategory projectCategory = null;
            // Three categories are loaded by fixed IDs, and only the root is checked for null. The
            // loaded names are replaced with localized text from CasLang.
            rootCategory = CategoryGet(CasStatics.ROOT_CAT_ID);

            if (rootCategory == null)
            {
                return;
            }
            projectCategory = CategoryGet(CasStatics.ROOT_PRJCAT_ID);
            importedCategory = CategoryGet(CasStatics.ROOT_IMPCAT_ID);
            rootCategory.Name = CasLang.GetStatement("CatImport", "RootCat");
            projectCategory.Name = CasLang.GetStatement("CatImport", "PrjCatsName");
            importedCategory.Name = CasLang.GetStatement("CatImport", "ImpCatsName");

            // Only the project and imported subtrees are queried recursively. The root's own
            // children are not loaded from the database; the two subroots are attached to it below
            // instead.
            CategoriesGetAll(projectCategory);
            CategoriesGetAll(importedCategory);


            //Adds project/imported categories as childs of root categories
            projectCategory.ParentCategory = rootCategory;
            // This replaces the stub parents that CategoryGet created from ParentID with the
            // actual root object.
            importedCategory.ParentCategory = rootCategory;
            
            if (rootCategory.ChildCategories == null)
            {
                rootCategory.ChildCategories = new CasCategoryCollection();
            }
            rootCategory.ChildCategories.Add(projectCategory);
            rootCategory.ChildCategories.Add(importedCategory);

            // All three roots are assigned together, and IsLoaded on the root marks the whole tree
            // as loaded.
            m_OwnerProject.RootCategory = rootCategory;
            m_OwnerProject.ProjectRootCategory = projectCategory;
            m_OwnerProject.ImportedRootCategory = importedCategory;
            m_OwnerProject.RootCategory.IsLoaded = true;
        }

        /// <summary>
        /// Loads the categories of the specified CasObject.
        /// </summary>        
        /// <param name="obj">The specified CasObject.</param>
        public void CategoriedObjectsGetCategories(CasObject obj)
        {
            // Only category IDs and each row's Selected flag are stored, as CasObjectCategory
            // entries, not full category objects.
            NpgsqlCommand cmd = SetCommand("categoriedobjectsgetcategories");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            DataTable dt = new DataTable();
            try
            {
                dataAdapter.Fill(dt);
                // The connection is released before the rows are mapped.
                disposeDataItems(cmd, null, dataAdapter);

                if (obj.Categories == null)
                {
                    obj.Categories = new ArrayList();
                }
                else
                {
                    obj.Categories.Clear();
                }

                foreach (DataRow dr in dt.Rows) {
                    CasObjectCategory category = new CasObjectCategory(Convert.ToInt32(dr["CategoryID"]), Convert.ToBoolean(dr["Selected"]));
                    obj.Categories.Add(category);
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CategoriedObjectsGetCategories: ", ex));
                }
                disposeDataItems(cmd, dt, dataAdapter);
            }
        }
        #endregion

        #region THUMBNAIL AND STORYBOARD !!
        /// <summary>
        /// Subroutine needed by ThumbRead.
        /// </summary>
        /// <param name="objectID"> ID of the CasObject.</param>
        /// <param name="blnIsThumb"> to get thumbnail prowside _Story=false.</param>
        /// <returns>The specified object's thumbnail.</returns>
        private CasThumbnail thumbRead(int objectID, bool blnIsThumb)
        {
            // The procedure name is filled in after SetCommand, chosen by the flag between the
            // thumbnail and storyboard thumbnail procedures. Only the first row is used. The
            // method returns null when there is no row or when an NpgsqlException occurs.
            CasThumbnail retThumb = null;
            NpgsqlDataReader dr = null;
            NpgsqlCommand cmd;
            cmd = SetCommand("");
            try {
                cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                cmd.Parameters["p_pobjectid"].Value = objectID;
                cmd.CommandText = blnIsThumb ? "thumbnailthumbget" : "storyboardthumbget";
                // SequentialAccess requires reading the columns in order, so the image bytes in
                // column 0 are read before the time code text in column 1.
                dr = cmd.ExecuteReader(CommandBehavior.SequentialAccess);

                if (dr.Read())
                {
                    retThumb = new CasThumbnail((Byte[])dr.GetValue(0));

                    // Convert field timecode to seconds.
                    retThumb.TimeCode = new CasTimeCode(dr.GetString(1));
                }
            }
            catch (
                System.Threading.ThreadAbortException)
            {
            }
            catch (
                NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ThumbRead: ", ex));
                }
            }
            finally
            {
                // The reader is closed before disposeDataItems closes and disposes the connection
                // underneath it.
                if (dr != null) {
                    dr.Close();
                }
                disposeDataItems(cmd, null, null);
            }
            return retThumb;
        }

        /// <summary>
        /// Returns the thumbnail of the specified object.
        /// </summary>
        /// <param name="objectID">The specified ID object to get its thumbnail.</param>
        public CasThumbnail ThumbRead(int objectID)
        {
            // Loads the thumbnail image by passing true to thumbRead.
            return thumbRead(objectID, true);
        }

        /// <summary>
        /// Insert CasStoryboard of the specified object into a storyboard variable.
        /// </summary>
        /// <param name="objectID">The specified ID object to get its Storyboard.</param>
        public CasStoryboard StoryRead(int objectID)
        {
            // Every row becomes one storyboard frame. Errors are ignored silently, and an empty
            // result is turned into null, so callers see null rather than an empty storyboard.
            CasStoryboard retValue = new CasStoryboard();

            NpgsqlDataReader dr = null;
            NpgsqlCommand cmd;
            cmd = SetCommand("");
            try {
                cmd.Parameters.Add(new NpgsqlParameter("p_pobjectid", NpgsqlDbType.Integer));
                cmd.Parameters["p_pobjectid"].Value = objectID;
                cmd.CommandText = "storyboardstoryget";

                // Default behaviour is needed because the columns are read out of order, first 1,
                // 2 and 3 and then 0. SequentialAccess would not allow that.
                dr = cmd.ExecuteReader(CommandBehavior.Default);

                while (dr.Read()) {
                    CasThumbnail th = new CasThumbnail((Byte[])dr.GetValue(1));
                    th.TimeCode = new CasTimeCode(dr.GetValue(2).ToString());
                    // Unboxing to the enum succeeds only when the column's boxed value has the
                    // same type as the enum's underlying type. Otherwise it throws
                    // InvalidCastException, which the catch below does not handle.
                    th.Type = (CasStoryboardType)dr.GetValue(3);
                    th.GUID = (string)dr.GetValue(0);
                    th.FromDB = true;
                    th.FromStoryboard = true;
                    retValue.Add(th);
                }
            }
            catch (NpgsqlException) {
            }
            finally {
                if (dr != null) {
                    dr.Close();
                }
                disposeDataItems(cmd, null, null);
            }

            if (retValue.Count == 0) {
                return null;
            }
            else {
                return retValue;
            }
        }
        #endregion

        #region EXPORT - PROPERTIES !!
        /// <summary>
        /// Returns the loaded database results with the specified stored procedure from database.
        /// </summary>
        /// <param name="procedureName">The specified store procedure from database to load the results.</param>
        /// <returns>loaded database results.</returns>
        public DataSet ExportTable(string procedureName)
        {
            // Runs any named procedure with no parameters. The DataSet receives one table per
            // result set. On error it is returned empty or partly filled, and never null.
            NpgsqlCommand cmd = SetCommand(procedureName);
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);

            DataSet data = new DataSet();
            try {
                dataAdapter.Fill(data);
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ExportTable: ", ex));
                }
            }
            finally {
                disposeDataItems(cmd, null, dataAdapter);
            }

            return data;
        }

        /// <summary>
        /// Get all properties of an Object from db.
        /// </summary>
        /// <param name="ID">ID of the Object</param>
        /// <returns>Hashtable</returns>
        public Hashtable ObjectPropertiesGetAll(string ID)
        {
            // The ID goes in through AddWithValue as a string. ML2_LoadObjectWithAtributes passes
            // the object's GUID here.
            Hashtable m_Table = null;
            NpgsqlCommand m_Command = SetCommand("objectpropertiesgetall");
            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);
            m_Command.Parameters.AddWithValue("p_pobjectid", ID);

            DataTable dtProperties = new DataTable();

            try
            {
                m_DataAdapter.Fill(dtProperties);
                // The connection is released before the rows are read.
                disposeDataItems(m_Command, null, m_DataAdapter);

                if (dtProperties == null)
                {
                    return null;
                }
                if (dtProperties.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    m_Table = new Hashtable();
                    foreach (DataRow drProperty in dtProperties.Rows)
                    {
                        // ValueImg takes precedence over ValueStr, and rows where both are NULL
                        // are skipped. A repeated Key makes Hashtable.Add throw ArgumentException,
                        // which is not caught.
                        if (drProperty["ValueImg"] != DBNull.Value)
                        {
                            m_Table.Add(drProperty["Key"].ToString(), drProperty["ValueImg"]);
                        }
                        else if (drProperty["ValueStr"] != DBNull.Value)
                        {
                            m_Table.Add(drProperty["Key"].ToString(), drProperty["ValueStr"]);
                        }
                    }
                    dtProperties.Dispose();
                }
                // Returns null when there are no rows or when an NpgsqlException occurs.
                return m_Table;
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetAll: ", ex));
                }
                disposeDataItems(m_Command, dtProperties, m_DataAdapter);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Loads the specified CasObject with its attributes.
        /// </summary>
        /// <param name="obj">The specified CasObject to fill.</param>
        /// <param name="blnReloadObject">If true reload the CasOject apart of its attributes.</param>
        /// <param name="blnMetadata">If true load metaddata of the CasOject.</param>
        /// <param name="blnCategories">If true load categories of the CasOject.</param>
        /// <param name="blnThumb">If true load thumbnail of the CasOject.</param>
        /// <param name="blnStoryboard">If true load Storyboard the CasOject.</param>
        public void ML2_LoadObjectWithAtributes(CasObject obj,
            bool blnReloadObject,
            bool blnMetadata,
            bool blnCategories,
            bool blnThumb,
            bool blnStoryboard)
        {
            // The order matters: a reload comes first so that ObjectID, GUID and ObjectType are
            // current before the other loads use them. If the object is not found, ObjectID
            // becomes -1, and the later loads then query with -1.
            if (blnReloadObject)
            {
                ML2_ObjectGet(obj);
            }

            if (blnMetadata)
            {
                ML2_MetadataGets(obj);
            }

            // Properties are loaded for container types whatever the flags say.
            if (CasObject.CheckIfContainerType(obj.ObjectType))
            {
                obj.Properties = ObjectPropertiesGetAll(obj.GUID);
            }

            if (blnCategories)
            {
                CategoriedObjectsGetCategories(obj);
            }

            if (blnThumb)
            {
                obj.Thumbnail = ThumbRead(obj.ObjectID);
            }

            if (blnStoryboard)
            {
                obj.Storyboard = StoryRead(obj.ObjectID);
            }
        }

        /// <summary>
        /// Disposes the data items.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        /// <param name="dt">The dt.</param>
        /// <param name="da">The da.</param>
        private void disposeDataItems(NpgsqlCommand cmd, DataTable dt, NpgsqlDataAdapter da)
        {
            // Passing the command is what releases the connection that SetCommand opened. Any
            // argument may be null and is then skipped.
            if (cmd != null) {
                if (cmd.Connection.State != ConnectionState.Closed) {
                    cmd.Connection.Close();
                }
                cmd.Connection.Dispose();
                cmd.Dispose();
            }
            cmd = null;

            if (dt != null) {
                dt.Dispose();
            }
            dt = null;

            if (da != null) {
                da.Dispose();
            }
            da = null;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the CasPostgreSQLDatabase object.
        /// </summary>
        public void Dispose() {
            // Releases only m_Connection. The per-query connections are released by
            // disposeDataItems after each call.
            if (m_Connection != null) {
                m_Connection.Dispose();
            }
            m_Connection = null;
        }
        #endregion

        /// <summary>
        /// Loads the specified CasObject from database using its different constructors.
        /// </summary>
        /// <param name="obj">The specified CasObject to fill.</param>
        public void ML2_ObjectGet(CasObject obj)
        {
            // The current ObjectID is read into the parameter before it is reset.
            NpgsqlCommand cmd = SetCommand("objectget");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            DataTable dt = new DataTable();
            try {
                dataAdapter.Fill(dt);
                // -1 marks the object as not found. If a row comes back, ML2_setObjectMembers sets
                // the ID again from the row. For example, ID 42 with a matching row stays 42, and
                // without a row it becomes -1. A failed Fill leaves the ID unchanged.
                obj.ObjectID = -1;
                if (dt.Rows.Count > 0) {
                    DataRow dr = dt.Rows[0];
                    ML2_setObjectMembers(obj, dr);
                }
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGet(obj): ", ex));
                }
            }
            finally {
                disposeDataItems(cmd, dt, dataAdapter);
            }
        }

        /// <summary>
        /// Returns the loaded CasObject with the given CasObject ID from database.
        /// </summary>
        /// <param name="objectID">ID of the CasObject to load.</param>
        /// <returns>loaded CasObject.</returns>
        public CasObject ML2_ObjectGet(int objectID)
        {
            // Returns a new object when a row exists, and null when there is no row or an
            // NpgsqlException occurs.
            NpgsqlCommand cmd = SetCommand("objectget");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pobjectid"].Value = objectID;
            DataTable dt = new DataTable();
            CasObject obj = null;
            try {
                dataAdapter.Fill(dt);

                if (dt.Rows.Count > 0) {
                    DataRow dr = dt.Rows[0];
                    obj = new CasObject();

                    ML2_setObjectMembers(obj, dr);
                }

                return obj;
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGet: ", ex));
                }
            }
            finally {
                disposeDataItems(cmd, dt, dataAdapter);
            }
            return null;
        }

        /// <summary>
        /// Loads ChildObjects of the specified CasObject.
        /// </summary>
        /// <param name="obj">The specified CasObject to load its child objects.</param>
        public void ML2_ObjectGetChildObjects(CasObject obj)
        {
            // Existing children are cleared first. obj.OwnerProject is then set to this instance's
            // OwnerProject even when that is null.
            NpgsqlCommand cmd = SetCommand("objectgetchilds");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            DataTable dt = new DataTable();

            if (obj.ChildObjects != null)
            {
                obj.ChildObjects.Clear();
            }
            else {
                obj.ChildObjects = new CasObjectCollection(obj);
            }
            obj.OwnerProject = this.OwnerProject;

            try {
                dataAdapter.Fill(dt);
                disposeDataItems(cmd, null, dataAdapter);

                foreach (DataRow dr in dt.Rows) {
                    CasObject newObject = new CasObject();
                    
                    ML2_setObjectMembers(newObject, dr);
                    // The parent is linked after mapping, so every child points back to obj.
                    newObject.ParentObject = obj;
                    obj.ChildObjects.Add(newObject);
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects: ", ex));
                }
                disposeDataItems(cmd, dt, dataAdapter);
            }
        }

        /// <summary>
        /// Loads ChildObjects of the specified CasObject.
        /// </summary>
        /// <param name="obj">The specified CasObject to load its child objects.</param>
        /// <param name="typeNo">The specific object type e.g. folder=1 and asset=2, etc.</param>
        public void ObjectGetChildObjects(CasObject obj, int typeNo)
        {
            // Unlike ML2_ObjectGetChildObjects, existing children are not cleared, so results are
            // appended. Calling it for type 1 and then type 2 leaves both sets in the same
            // collection.
            NpgsqlCommand cmd = SetCommand("objectgetchildsbytype");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_ptype", NpgsqlDbType.Smallint, 1);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            // The cast to byte is unchecked by default, so only values from 0 to 255 keep their
            // meaning. For example, 300 becomes 44.
            cmd.Parameters["p_ptype"].Value = (byte)typeNo;
            DataTable dt = new DataTable();

            if (obj.ChildObjects == null)
            {
                obj.ChildObjects = new CasObjectCollection(obj);
            }
            obj.OwnerProject = this.OwnerProject;

            try {
                dataAdapter.Fill(dt);
                disposeDataItems(cmd, null, dataAdapter);

                foreach (DataRow dr in dt.Rows) {
                    CasObject newObject = new CasObject();

                    ML2_setObjectMembers(newObject, dr);
                    newObject.ParentObject = obj;
                    obj.ChildObjects.Add(newObject);
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects(byType): ", ex));
                }
                disposeDataItems(cmd, dt, dataAdapter);
            }
        }

        /// <summary>
        /// Returns the loaded CasObject count of the specified CasObject. 
        /// </summary>
        /// <param name="objectID">CasObject ID to get its child objects count.</param>
        /// <returns>child objects count.</returns>
        public int ObjectGetChildCount(int objectID)
        {
            // The count is taken from the first column of the first row. Convert.ToInt32 maps a
            // null result to 0, and the method also returns 0 when an NpgsqlException occurs.
            NpgsqlCommand cmd = SetCommand("objectgetchildcount");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = objectID;
            int usedInCount = 0;
            try
            {
                usedInCount =  Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildCount: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return usedInCount;
        }

        /// <summary>
        /// Sets the CasObject members.
        /// </summary>
        /// <param name="obj">The specified CasObject to fill its data members.</param>
        /// <param name="dr">The data set returned from database.</param>
        private void ML2_setObjectMembers(CasObject obj, DataRow dr)
        {

            // The four type columns are read with Convert.ToByte, so a stored value above 255
            // throws OverflowException. SubType and AssetType share the CasObjectType enum with
            // ObjectType.
            obj.GUID = dr["GUID"].ToString();
            obj.ObjectID = Convert.ToInt32(dr["ObjectID"]);
            obj.ObjectName = dr["Name"].ToString();
            obj.ObjectType = (CasObjectType)Convert.ToByte(dr["ObjectType"]);
            obj.ObjectSubType = (CasObjectType)Convert.ToByte(dr["SubType"]);
            obj.AssetType = (CasObjectType)Convert.ToByte(dr["AssetType"]);
            obj.AssetFormat = (CasFormat)Convert.ToByte(dr["AssetFormat"]);
            obj.HasSecurity = Convert.ToBoolean(dr["HasSecurity"]);
            obj.SecurityTFU = Convert.ToBoolean(dr["SecurityTFU"]);
            // The status goes through StatusSet rather than a direct assignment.
            obj.StatusSet(Convert.ToInt32(dr["Status"]));

            // Do not load followings:
            // CreationDate, CreatedBy, ModifyDate, ChangedBy, IsExported, ExportInProgress
            if (OwnerProject != null)
            {
                // The owner project is assigned only when one is set, so an object keeps its
                // existing owner otherwise.
                obj.OwnerProject = OwnerProject;
            }
            // Marks the object as filled from a database row.
            obj.IsLoaded = true;
        }
    }
}
