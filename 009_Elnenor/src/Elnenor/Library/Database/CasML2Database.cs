/*
 * Loads a project's fields, users, groups, categories, objects, metadata, permissions, thumbnails
 * and storyboards from SQL Server through named stored procedures, and copies each result row into
 * the matching Cas domain object. Nearly every query method gets a fresh command on its own new
 * connection from SetCommand, fills a DataTable or reads a SqlDataReader, maps rows with a
 * *SetMembers helper, and then passes the command, table and adapter to disposeDataItems, which
 * closes and disposes that connection. Most SQL errors are reported to an IApplicationInformer
 * found through ServiceLocator rather than rethrown, so callers get null, an empty collection or a
 * partly filled object. Tree loaders such as ML2_FieldsGetAll and CategoriesGetAll issue one query
 * per node, and LoadProjectFieldsForML2 and LoadProjectCategories write their results into
 * OwnerProject, which must be set first.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;

using System.Drawing;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Threading;
using System.Collections;

using System.Data.SqlTypes;

using Elnenor.Library.Enums;

using Elnenor.MAM.Services;
#endregion

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Implements ICasML2Database. It holds a long-lived connection that only Connect opens and
    /// only Dispose releases. All query methods instead build short-lived connections from
    /// ConnectionString through SetCommand.
    /// </summary>
    public sealed class CasML2Database : ICasML2Database
    {
        #region Class Variables
		
        /// <summary>
        /// Read by SetCommand on every query, so a new value set through ConnectionString applies
        /// to later queries. m_Connection keeps the value given to the constructor.
        /// </summary>
        private string              m_ConnectionString;
        /// <summary>
        /// Target of LoadProjectFieldsForML2 and LoadProjectCategories. ML2_setObjectMembers copies
        /// it onto each loaded object when it is not null.
        /// </summary>
        private MLProject m_OwnerProject;
        /// <summary>
        /// Opened only by Connect and released by Dispose; none of the query methods read it.
        /// </summary>
        private SqlConnection m_Connection;


        #endregion

        #region Constructor

        /// <summary>
        /// Builds the shared connection without opening it; Connect does that.
        /// </summary>
        public CasML2Database(string conStr) 
        {
            m_ConnectionString = conStr;
            m_Connection = new SqlConnection(m_ConnectionString);
        }


        #endregion

        #region Properties

        /// <summary>
        /// Setting this does not rebuild m_Connection. It only changes what later SetCommand calls
        /// connect with.
        /// </summary>
        public string ConnectionString 
        {
            get  { return m_ConnectionString; }
            set  { m_ConnectionString = value; }
        }

        /// <summary>
        /// Must be assigned before LoadProjectFieldsForML2 or LoadProjectCategories, because both
        /// dereference m_OwnerProject after loading.
        /// </summary>
        public MLProject OwnerProject 
        {
            get { return m_OwnerProject; }
            set { m_OwnerProject = value; }
              
        }

        #endregion

        #region methods

        /// <summary>
        /// Any exception from Open is swallowed and reported as false, for example a failed login
        /// or a connection that is already open.
        /// </summary>
        public bool Connect()
        {
            try
            {
                this.m_Connection.Open();
                return (true);
            }
            catch
            {
                return (false);
            }
        }

        /// <summary>
        /// Each call creates its own SqlConnection, so every caller owns that connection and must
        /// release it through disposeDataItems. If opening fails with a SqlException, the error is
        /// reported and the command is still returned, with its connection closed.
        /// </summary>
        private SqlCommand SetCommand(string strCmdText)
        {
            // prepare connection
            var v_Conn = new SqlConnection(this.ConnectionString);
            // prepare command
            var v_Cmd = new SqlCommand(strCmdText, v_Conn);
            // Each command may run for up to 60 seconds before ADO.NET raises a timeout
            // SqlException.
            v_Cmd.CommandTimeout = 60;
            // open connection
            try
            {
                v_Conn.Open();
            }
            catch (SqlException Ex)
            {
                // The informer service may not be registered, so every reporting site in this
                // class checks for null and then simply carries on.
                IApplicationInformer service = ServiceLocator.GetService<IApplicationInformer>();
                
                if (service != null)
                {
                    service.ExceptionMessage(this, new MtsExceptionArg(Ex));
                }
            }
            // set command type
            v_Cmd.CommandType = CommandType.StoredProcedure;
            
            // The command type is fixed to stored procedure. thumbRead and StoryRead pass an empty
            // name here and set CommandText afterwards.
            return (v_Cmd);
        }

        /// <summary>
        /// Copies one row of a field query onto a CasField. Columns converted without a DBNull
        /// check (ID, Type, ControlType, Visible, ReadOnly, IsDefault, Hidden, Copyable, ForFile,
        /// NotSaveable, CopyToArchive, ParentID) must be non-NULL, or the conversion throws
        /// InvalidCastException. Bold, ColumnCount, DecimalDigits, Color and SelectedValue tolerate
        /// NULL.
        /// </summary>
        public void ML2_SetFieldMembers(CasField field, DataRow dr, bool loadUnit)
        {
            field.ID = Convert.ToInt32(dr["ID"]);
            field.GUID = dr["GUID"].ToString();
            field.Name = dr["Name"].ToString();
            field.DisplayName = dr["DisplayName"].ToString();
            // The stored integer is narrowed to a byte before the enum cast, and ControlType below
            // is handled the same way.
            field.Type = (CasFieldType)(byte)Convert.ToInt32(dr["Type"]);
            field.ControlType = (CasControlType)(byte)Convert.ToInt32(dr["ControlType"]);
            field.Version = dr["Version"].ToString();
            field.Description = dr["Description"].ToString();
            field.Visible = Convert.ToBoolean(dr["Visible"]);
            field.ReadOnly = Convert.ToBoolean(dr["ReadOnly"]);
            // The SystemField flag comes from the IsDefault column.
            field.SystemField = Convert.ToBoolean(dr["IsDefault"]);
            field.SelectedValue = dr["SelectedValue"];
            field.Hidden = Convert.ToBoolean(dr["Hidden"]);
            field.Copyable = Convert.ToBoolean(dr["Copyable"]);
            field.ForFile = Convert.ToBoolean(dr["ForFile"]);
            field.NotSaveable = Convert.ToBoolean(dr["NotSaveable"]);
            field.CopyToArchive = Convert.ToBoolean(dr["CopyToArchive"]);
            // A NULL Bold column means not bold.
            field.BoldFont = (dr["Bold"] != DBNull.Value) && Convert.ToBoolean(dr["Bold"]);
            // A NULL ColumnCount gives 1 column, and a NULL DecimalDigits gives 0 digits.
            field.ColumnCount = (dr["ColumnCount"] == DBNull.Value) ? 1 : Convert.ToInt32(dr["ColumnCount"]);
            field.DecimalDigits = (dr["DecimalDigits"] == DBNull.Value) ? 0 : Convert.ToInt32(dr["DecimalDigits"]);

            object colorValue = dr["Color"];

            // NULL and "0" both leave field.Color as it was. Any other value is read as a packed
            // ARGB integer. For example, -16777216 (0xFF000000) gives opaque black, whereas a
            // stored 0 would mean fully transparent, which is why "0" is skipped.
            if (colorValue != DBNull.Value && colorValue.ToString() != "0")
            {
                field.Color = Color.FromArgb(Convert.ToInt32(colorValue));
            }
            
            // NULL columns become empty strings through DBNull.ToString. Each string is parsed by
            // the field's own FillMultiValueList into the matching list.
            field.FillMultiValueList(dr["DefaultValues"].ToString(), field.DefaultValues);
            field.FillMultiValueList(dr["ObjectsApplied"].ToString(), field.ObjectsApplied);

            // Overwrites the raw assignment made earlier so that a NULL column yields null rather
            // than DBNull.Value.
            field.SelectedValue = (dr ["SelectedValue"] == DBNull.Value) ? null : dr ["SelectedValue"];
            // Creates an empty placeholder parent only when none is attached. The real parent is
            // identified only by ParentFieldID.
            if (field.ParentField == null)
            {
                field.ParentField = new CasField ();
            }
            field.ParentFieldID = Convert.ToInt32(dr["ParentID"]);            
        }

        /// <summary>
        /// Looks up one field by GUID and returns a new CasField built from the first row. It
        /// returns null when no row matches, after a reported SqlException, or after a
        /// ThreadAbortException.
        /// </summary>
        public CasField ML2_FieldGet(string GUID)
        {
            CasField  p_Field = null;
            var       p_Command = this.SetCommand("FieldGetWithGUID");
            var       p_Adapter = new SqlDataAdapter(p_Command);

            // The GUID is sent as a VarChar of at most 40 characters.
            p_Command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            p_Command.Parameters["@pGUID"].Value = GUID;
            var p_DataTable = new DataTable ();
            try
            {
                p_Adapter.Fill(p_DataTable);
                if (p_DataTable == null)
                {
                    return (null);
                }
                if (p_DataTable.Rows.Count == 0)
                {
                    return (null);
                }
                var v_Row = p_DataTable.Rows[0];
                p_Field = new CasField ();
                this.ML2_SetFieldMembers (p_Field, v_Row, true);
                return (p_Field);
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", Ex));
                }
            }
            finally
            {
                // Runs on every exit, including the early null returns, so the per-call connection
                // is always closed here.
                this.disposeDataItems(p_Command, p_DataTable, p_Adapter);
            }
            return (null);
        }

        /// <summary>
        /// Same lookup as the GUID overload, keyed by numeric ID through the FieldGet procedure.
        /// ML2_CriteriaFieldsGetAll and LoadProjectFieldsForML2 use it.
        /// </summary>
        public CasField ML2_FieldGet(int ID)
        {
            CasField field = null;
            var v_Command = this.SetCommand("FieldGet");
            var v_Adapter = new SqlDataAdapter(v_Command);

            v_Command.Parameters.Add("@pID", SqlDbType.Int, 4);
            v_Command.Parameters["@pID"].Value = ID;

            DataTable v_Table = new DataTable();

            try
            {
                v_Adapter.Fill(v_Table);
                if (v_Table == null)
                {
                    return (null);
                }
                if (v_Table.Rows.Count == 0)
                {
                    return (null);
                }
                DataRow v_Row = v_Table.Rows[0];
                field = new CasField();
                this.ML2_SetFieldMembers(field, v_Row, false);
                return (field);
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", Ex));
                }
            }
            finally
            {
                this.disposeDataItems(v_Command, v_Table, v_Adapter);
            }
            return (null);
        }

        /// <summary>
        /// Replaces field.ChildFields with one new CasField per row of FieldGetChilds. Fill runs
        /// before the collection is touched, so a SqlException leaves the existing children in
        /// place. Other exceptions, such as a bad cast inside ML2_SetFieldMembers, propagate to the
        /// caller.
        /// </summary>
        public void ML2_FieldGetChilds(CasField field)
        {
            if (field == null)
            {
                return;
            }
            var v_Command = SetCommand("FieldGetChilds");
            var v_Adapter = new SqlDataAdapter(v_Command);
            
            v_Command.Parameters.Add("@pID", SqlDbType.Int);
            v_Command.Parameters["@pID"].Value = field.ID;
                
            var v_Table = new DataTable();
            
            try
            {
                v_Adapter.Fill(v_Table);
                // The command and adapter are released as soon as Fill returns, because the filled
                // table no longer needs the connection.
                this.disposeDataItems(v_Command, null, v_Adapter);
                
                if (field.ChildFields == null)
                {
                    // Capacity is preset to the row count only when the collection is first
                    // created.
                    field.ChildFields = new CasFieldCollection(v_Table.Rows.Count);
                }                
                field.ChildFields.Clear();
                if (v_Table == null)
                {
                    return;
                }
                
                foreach(DataRow v_Row in v_Table.Rows)
                {
                    CasField v_Child;
                    
                    v_Child = new CasField();
                    this.ML2_SetFieldMembers(v_Child, v_Row, true);
                    field.ChildFields.Add(v_Child);
                    // Cleared after Add so each freshly loaded child starts out not dirty.
                    v_Child.IsDirty = false;
                }
                v_Table.Dispose();
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("TsFieldGetChilds- GetChildFields of '" + 
                                                        field.DisplayName + "': ", Ex));
                }
                this.disposeDataItems(v_Command, v_Table, v_Adapter);
                return;
            }
        }

        /// <summary>
        /// Depth-first load with one FieldGetChilds query per node. For example, a root with 3
        /// children that each have 2 children issues 1 + 3 + 6 = 10 queries. Recursion depth equals
        /// tree depth.
        /// </summary>
        public void ML2_FieldsGetAll(CasField rootField)
        {
            this.ML2_FieldGetChilds(rootField);
            
            foreach (CasField v_Child in rootField.ChildFields)
            {
                this.ML2_FieldsGetAll(v_Child);
            }
           
        }

        /// <summary>
        /// Fetches the root field by CasStatics.ROOT_FIELD_ID and loads its whole subtree. Any
        /// exception during the subtree load is swallowed, so a partly loaded tree is still
        /// installed as the project's RootField. ImportedRootField is then looked up inside the
        /// project with FindField.
        /// </summary>
        public void LoadProjectFieldsForML2()
        {
            CasField projRootField = null;
            
            projRootField = ML2_FieldGet(CasStatics.ROOT_FIELD_ID);
            
            if (projRootField == null)
            {
                return;
            }

            try
            {
                ML2_FieldsGetAll(projRootField);
            }
            catch (Exception)
            {
            }

            if (projRootField != null)
            {
                // set the new root field for the whole project
                m_OwnerProject.RootField = projRootField;
                m_OwnerProject.ImportedRootField = m_OwnerProject.FindField(CFields.ImportedFields);
            }
        }

        /// <summary>
        /// transfer user data from DataRow to CasUser 
        /// </summary>
        /// <param name="user"></param>
        /// <param name="dr"></param>
        public void ML2_UserSetMembers(CasUser user, DataRow dr, bool decrypPwd)
        {
            // When decrypPwd is true, the stored password is passed through
            // CasEncryption.DecryptString; otherwise it is kept exactly as stored. CreationDate,
            // IsActive and IsSystem must be non-NULL for their conversions to succeed.
            user.UserID = dr ["ID"].ToString ();
            user.Username = dr ["Username"].ToString ();
            if (decrypPwd)
            {
                user.Password = CasEncryption.DecryptString (dr ["Password"].ToString ());
            }
            else
            {
                user.Password = dr ["Password"].ToString ();
            }
            user.DomainName = dr ["DomainName"].ToString ();
            user.FullName = dr ["FullName"].ToString ();
            user.Description = dr ["Description"].ToString ();
            user.Department = dr ["Department"].ToString ();
            user.Notes = dr ["Notes"].ToString ();
            user.CreationDate = Convert.ToDateTime (dr ["CreationDate"]);
            user.Active = Convert.ToBoolean (dr ["IsActive"]);
            user.SystemUser = Convert.ToBoolean (dr ["IsSystem"]);
            // CreatedBy is a placeholder user that carries only the creator's ID, not a loaded
            // user record.
            user.CreatedBy = new CasUser ();
            user.CreatedBy.UserID = dr ["CreatedBy"].ToString ();
        }

        /// <summary>
        /// Fills allUsers from UserGetAll with decrypted passwords. There is no catch here, so a
        /// SqlException reaches the caller. Because Fill runs before Clear, a failed query leaves
        /// allUsers as it was.
        /// </summary>
        public void ML2_UsersGetAll(CasUserCollection allUsers)
        {
            var v_Command = this.SetCommand ("UserGetAll");
            var v_Adapter = new SqlDataAdapter (v_Command);
            var v_Table = new DataTable ();
            v_Adapter.Fill (v_Table);
            allUsers.Clear ();
            foreach (DataRow v_Row in v_Table.Rows)
            {
                var v_User = new CasUser ();
                this.ML2_UserSetMembers (v_User, v_Row, true);
                allUsers.Add (v_User);
                v_User.IsAdded = false;
            }
            // The shared anonymous user is appended after all database users, so the collection
            // always ends with it.
            allUsers.Add ((CasUser)CasStatics.AnonymousUser);
            CasStatics.AnonymousUser.IsAdded = false;
            // SelectCommand is the same command SetCommand returned, so its connection is closed
            // here.
            this.disposeDataItems (v_Adapter.SelectCommand, v_Table, v_Adapter);
        }

        /// <summary>
        /// Returns the user for one ID with a decrypted password, or null when no row matches.
        /// SqlException is not caught and reaches the caller, but the finally block still closes
        /// the connection.
        /// </summary>
        public CasUser ML2_UserGet(string ID)
        {
            CasUser v_User = null;
            var v_Command = this.SetCommand("UserByIDGet");
            var v_Adapter = new SqlDataAdapter(v_Command);
            
            v_Command.Parameters.Add ("@pID", SqlDbType.VarChar, 40);
            v_Command.Parameters ["@pID"].Value = ID;
            var v_Table = new DataTable ();
            
            try
            {
                v_Adapter.Fill (v_Table);
                if (v_Table == null)
                {
                    return null;
                }
                if (v_Table.Rows.Count == 0)
                {
                    return null;
                }
                v_User = new CasUser ();
                DataRow v_Row = v_Table.Rows [0];
                ML2_UserSetMembers (v_User, v_Row, true);
            }
            finally
            {
                this.disposeDataItems (v_Command, v_Table, v_Adapter);
            }
            return v_User;
        }

        /// <summary>
        /// transfer groupdata from DataRow to CasGroup
        /// </summary>
        /// <param name="_group"></param>
        /// <param name="_data"></param>
        ///
        public void GroupSetMembers (CasGroup _group, DataRow _data)
        {
            // Only ID, Name and Description are mapped; the member list is filled separately by
            // ML2_GroupGetUsers.
            _group.GroupID = _data ["ID"].ToString ();
            _group.GroupName = _data ["Name"].ToString ();
            _group.Description = _data ["Description"].ToString ();
        }

        /// <summary>
        /// GroupUsers is cleared before the query, so on a SqlException the group ends up with no
        /// users and false is returned. Each member is fetched by its own ML2_UserGet call, with
        /// its own connection. If a user row is missing, ML2_UserGet returns null and that null is
        /// added.
        /// </summary>
        private bool ML2_GroupGetUsers (CasGroup _group)
        {
            var v_Command = SetCommand ("GroupGetUserList");
            var v_Adapter = new SqlDataAdapter (v_Command);
            
            v_Command.Parameters.Add ("@pGroupID", SqlDbType.VarChar, 40);
            v_Command.Parameters ["@pGroupID"].Value = _group.GroupID;
            var v_Table = new DataTable ();
            _group.GroupUsers.Clear ();
            
            try
            {
                v_Adapter.Fill (v_Table);
                this.disposeDataItems (v_Command, null, v_Adapter);
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    CasUser v_User = ML2_UserGet (v_Row ["UserID"].ToString ());
                    _group.GroupUsers.Add (v_User);
                }
                v_Table.Dispose ();
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("GroupGetUsers ", Ex));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// get all groups for project
        /// </summary>
        /// <param name="allGroups"></param>
        public void ML2_GroupsGetAll(CasGroupCollection allGroups)
        {
            // allGroups is cleared before the query. Each group then costs one more query plus one
            // per member. For example, 2 groups with 3 and 4 members take 1 + 2 + 7 = 10 queries
            // in total.
            var v_Adapter = new SqlDataAdapter(SetCommand("GroupGetAll"));
            var v_Table = new DataTable();

            allGroups.Clear();
            
            try
            {
                v_Adapter.Fill (v_Table);
                this.disposeDataItems (v_Adapter.SelectCommand, null, v_Adapter);
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    var v_Group = new CasGroup();
                    this.GroupSetMembers(v_Group, v_Row);
                    this.ML2_GroupGetUsers(v_Group);
                    allGroups.Add (v_Group);
                    v_Group.IsAdded = false;
                }
                v_Table.Dispose();
            }
            catch (SqlException Ex)
            {
                IApplicationInformer service = ServiceLocator.GetService<IApplicationInformer>();
                
                if (service != null)
                {
                    service.ExceptionMessage(this, new MtsExceptionArg("GroupsGetAll: ", Ex));
                }
            }
        }

        /// <summary>
        /// Runs an already prepared metadata command and rebuilds obj.Metadata from it, after
        /// disposing any previous metadata. When Fill returns no rows, the object keeps a new,
        /// empty CasMetadata. Otherwise each row becomes a CasMetadataItem, Time and Date values
        /// are converted by PutToTimeCode, and archive projects get a path rewrite.
        /// obj.OwnerProject must be set.
        /// </summary>
        private void metadataGetsParams(CasObject obj, SqlCommand m_Command, bool forML2 )
        {
            if (obj.Metadata != null)
            {
                obj.Metadata.Dispose();
            }
            obj.Metadata = new CasMetadata(obj);
            var v_Table = new DataTable();

            var v_Adapter = new SqlDataAdapter(m_Command);
            
            try
            {
                // Fill returns the number of rows added, so fewer than 1 means there is nothing to
                // map.
                if (v_Adapter.Fill(v_Table) < 1)
                {
                    this.disposeDataItems (m_Command, v_Table, v_Adapter);
                    return;
                }
                this.disposeDataItems (m_Command, null, v_Adapter);
               
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    var p_Field = new CasField ();
                    
                    // A NULL ID means the row's value has no field definition. A read-only String
                    // placeholder keeps the FieldID and the CasStatics.MISSING_FIELD_NAME name, so
                    // the value is not dropped.
                    if (v_Row ["ID"] == DBNull.Value)
                    {
                        p_Field.ID = Convert.ToInt32 (v_Row ["FieldID"]);
                        p_Field.Type = CasFieldType.String;
                        p_Field.ReadOnly = true;
                        p_Field.Name = CasStatics.MISSING_FIELD_NAME;
                    }
                    else
                    {
                        ML2_SetFieldMembers (p_Field, v_Row, false);
                    }

                    var v_Value = v_Row ["VALUE"];
                    var v_Item = new CasMetadataItem(p_Field, v_Value);
                    v_Item.ObjectID = obj.ObjectID;
                    obj.Metadata.Items.Add (v_Item);
                    // Reset after Add so that loaded items count as unchanged.
                    v_Item.IsDirty = false;
                }
                v_Table.Dispose ();
                // Passing true makes PutToTimeCode clear the dirty flag of every item it
                // processes.
                PutToTimeCode (obj.Metadata, true);
                
                // The path replacement runs only for ARCHIVE projects and only after the timecode
                // and date conversion.
                if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                {
                    obj.OwnerProject.ArchiveProject.ReplacePathsWithIP(obj);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("metadataGetsParams: ", Ex));
                }
                this.disposeDataItems (m_Command, v_Table, v_Adapter);
            }
        }

        /// <summary>
        /// metadataGetsParams takes over the command and disposes it, so nothing is released here.
        /// </summary>
        public void ML2_MetadataGets(CasObject obj)
        {
            var v_Command = SetCommand("MetadataGets");
            
            v_Command.Parameters.Add ("@pObjectID", SqlDbType.Int, 4);
            v_Command.Parameters ["@pObjectID"].Value = obj.ObjectID;
            metadataGetsParams (obj, v_Command, true);
        }

        /// <summary>
        /// Turns raw database values of Time fields into CasTimeCode and of Date fields into
        /// DateTime, in place. Items whose value is null or DBNull, or that have no field, are
        /// skipped and keep their dirty flag. The double read from field ID 1137 is passed as the
        /// second constructor argument for doubles, for strings, and for integer values of fields
        /// 1077–1081. Other integer time values get 0.0.
        /// </summary>
        private void PutToTimeCode(CasMetadata metdata, bool blnLoadFromDb )
        {
            if (metdata == null)
            {
                return;
            }
            // Read before the loop, so it uses field 1137's value as stored, before any conversion
            // here.
            var v_DoubleValue = this.GetDouble(metdata.Items, 1137);
            var v_IsCurrentTimecode = false;
            var v_ItemCount = metdata.Items.Count;
            for (int v_Iterator = 0; v_Iterator < v_ItemCount; v_Iterator++)
            {
                var v_Item = metdata.Items [v_Iterator];
                if (v_Item.Value != null && v_Item.Value != DBNull.Value && v_Item.Field != null)
                {
                    var v_ID = v_Item.Field.ID;
                    // Recomputed for each item, so the flag never carries over from the previous
                    // item.
                    if (v_ID == 1077 || v_ID == 1078 || v_ID == 1079 || v_ID == 1080 || v_ID == 1081)
                    {
                        v_IsCurrentTimecode = true;
                    }
                    else
                    {
                        v_IsCurrentTimecode = false;
                    }
                    if (v_Item.Field.Type == CasFieldType.Time)
                    {
                        // Values that are already converted are skipped. The continue also skips
                        // the IsDirty reset at the end of the loop body.
                        if (v_Item.Value is CasTimeCode)
                        {
                            continue;
                        }
                        CasTimeCode v_CasTimeCode = null;
                        if (v_Item.Value is double)
                        {
                            v_CasTimeCode = new CasTimeCode((double)v_Item.Value, v_DoubleValue);
                        }
                        else if (v_Item.Value is string)
                        {
                            // A string is parsed with the current culture and then handled like a
                            // double. Non-numeric text throws FormatException, which
                            // metadataGetsParams does not catch.
                            v_CasTimeCode = new CasTimeCode(Convert.ToDouble(v_Item.Value), v_DoubleValue);
                        }
                        else
                        {
                            // Any other type, such as an int or long, is taken through
                            // Convert.ToInt64.
                            if (v_IsCurrentTimecode)
                            {
                                v_CasTimeCode = new CasTimeCode(Convert.ToInt64(v_Item.Value), v_DoubleValue);
                            }
                            else
                            {
                                v_CasTimeCode = new CasTimeCode(Convert.ToInt64(v_Item.Value), 0.0);
                            }
                        }
                        v_Item.Value = v_CasTimeCode;
                    }
                    else if (v_Item.Field.Type == CasFieldType.Date)
                    {
                        if (v_Item.Value is DateTime)
                        {
                            continue;
                        }
                        // A "." or "/" after the first character marks date text, which is parsed
                        // with Convert.ToDateTime. If parsing fails, the current time is stored
                        // instead.
                        if (v_Item.Value.ToString().IndexOf(".") > 0 || v_Item.Value.ToString().IndexOf("/") > 0)
                        {
                            try
                            {
                                v_Item.Value = Convert.ToDateTime(v_Item.Value.ToString());
                            }
                            catch (Exception)
                            {
                                v_Item.Value = DateTime.Now;
                            }
                        }
                        else
                        {
                            // Anything else is taken as a tick count. For example, a stored 0 has
                            // no separator and becomes DateTime.MinValue.
                            var v_Date = new DateTime(Convert.ToInt64(v_Item.Value));
                            v_Item.Value = v_Date;
                        }
                    }
                    if (blnLoadFromDb)
                    {
                        v_Item.IsDirty = false;
                    }
                }
            }
        }

        private double GetDouble(CasMetadataItemCollection _items, int fieldID)
        {
            var v_Item = _items.GetItem(fieldID);
            if (v_Item == null || v_Item.Value == null)
            {
                return 0.0;
            }
            double result;
            try
            {
                if (v_Item.Value is CasTimeCode)
                {
                    result = ((CasTimeCode)v_Item.Value).TotalSeconds;
                }
                else
                {
                    result = Convert.ToDouble(v_Item.Value);
                }
            }
            catch
            {
                result = 0.0;
            }
            return result;
        }

        /// <summary>
        /// transfer objectData from DataRow to CasObject
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dr"></param>
        private void ML2_setObjectMembers(CasObject obj, DataRow dr)
        {
            // The type, subtype, asset type and format columns go through Convert.ToByte, which
            // throws OverflowException for stored values above 255 and InvalidCastException for
            // NULL.
            obj.GUID = dr ["GUID"].ToString ();
            obj.ObjectID = Convert.ToInt32 (dr ["ObjectID"]);
            obj.ObjectName = dr ["Name"].ToString ();
            obj.ObjectType = (CasObjectType)Convert.ToByte (dr ["ObjectType"]);
            obj.ObjectSubType = (CasObjectType)Convert.ToByte (dr ["SubType"]);
            obj.AssetType = (CasObjectType)Convert.ToByte (dr ["AssetType"]);
            obj.AssetFormat = (CasFormat)Convert.ToByte (dr ["AssetFormat"]);
            obj.HasSecurity = Convert.ToBoolean (dr ["HasSecurity"]);
            obj.SecurityTFU = Convert.ToBoolean (dr ["SecurityTFU"]);
            obj.StatusSet(Convert.ToInt32(dr["Status"]));
            
            // The object's existing owner is kept when this instance has no OwnerProject.
            if (OwnerProject != null)
            {
                obj.OwnerProject = OwnerProject;
            }
            obj.IsLoaded = true;
        }
      

        /// <summary>
        /// Reloads obj in place, keyed by its current ObjectID. The ID is set to -1 before mapping,
        /// so when no row matches, obj is left with ObjectID -1 and its other members unchanged. A
        /// SqlException from Fill happens before that step, so the ID stays untouched.
        /// </summary>
        public void ML2_ObjectGet(CasObject obj)
        {
            var v_Command = SetCommand ("ObjectGet");
            var v_Adapter = new SqlDataAdapter (v_Command);
            
            v_Command.Parameters.Add ("@pObjectID", SqlDbType.Int, 4);
            v_Command.Parameters ["@pObjectID"].Value = obj.ObjectID;
            var v_Table = new DataTable ();

            try
            {
                v_Adapter.Fill (v_Table);
                obj.ObjectID = -1;
                if (v_Table.Rows.Count > 0)
                {
                    DataRow v_Row = v_Table.Rows [0];
                    ML2_setObjectMembers (obj, v_Row);
                }
                return;
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage (this, new MtsExceptionArg ("ObjectGet(obj): ", Ex));
                }
                return;
            }
            finally
            {
                this.disposeDataItems (v_Command, v_Table, v_Adapter);
            }
        }

        /// <summary>
        /// Returns a new CasObject for the ID, or null when no row matches or after a reported
        /// SqlException.
        /// </summary>
        public CasObject ML2_ObjectGet(int objectID)
        {
            var v_Command = SetCommand("ObjectGet");
            var v_Adapter = new SqlDataAdapter(v_Command);
            
            v_Command.Parameters.Add ("@pObjectID", SqlDbType.Int);
            v_Command.Parameters ["@pObjectID"].Value = objectID;
            var v_Table = new DataTable ();
            CasObject obj = null;

            try
            {
                v_Adapter.Fill (v_Table);
                if (v_Table.Rows.Count > 0)
                {
                    DataRow v_Row = v_Table.Rows [0];
                    obj = new CasObject ();
                    this.ML2_setObjectMembers (obj, v_Row);
                }
                return (obj);
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ObjectGet: ", Ex));
                }
            }
            finally
            {
                this.disposeDataItems (v_Command, v_Table, v_Adapter);
            }
            return (null);
        }

        /// <summary>
        /// Replaces obj.ChildObjects with one CasObject per row, each pointing back to obj as its
        /// parent. The list is cleared before the query, so a failure leaves it empty.
        /// obj.OwnerProject is overwritten with this instance's OwnerProject even when that is
        /// null.
        /// </summary>
        public void ML2_ObjectGetChildObjects(CasObject obj)
        {
            var v_Command = SetCommand("ObjectGetChilds");
            var v_Adapter = new SqlDataAdapter(v_Command);
            v_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            v_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            var v_Table = new DataTable ();
            if (obj.ChildObjects != null)
            {
                obj.ChildObjects.Clear();
            }
            else
            {
                obj.ChildObjects = new CasObjectCollection (obj);
            }
            obj.OwnerProject = OwnerProject;
            try
            {
                v_Adapter.Fill (v_Table);
                this.disposeDataItems (v_Command, null, v_Adapter);
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    CasObject v_MLObject = new CasObject ();
                    this.ML2_setObjectMembers (v_MLObject, v_Row);
                    v_MLObject.ParentObject = obj;
                    
                    obj.ChildObjects.Add(v_MLObject);
                }
                v_Table.Dispose();
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects: ", Ex));
                }
                this.disposeDataItems(v_Command, v_Table, v_Adapter);
            }
        }

        /// <summary>
        /// Unlike ML2_ObjectGetChildObjects, this does not clear existing children, so the matches
        /// are appended to whatever obj.ChildObjects already holds. typeNo is sent as a TinyInt and
        /// must lie in 0–255.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj, int typeNo)
        {
            var v_Command = SetCommand("ObjectGetChildsByType");
            var v_Adapter = new SqlDataAdapter(v_Command);
            v_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            v_Command.Parameters.Add("@pType", SqlDbType.TinyInt, 1);
            v_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            v_Command.Parameters["@pType"].Value = (byte)typeNo;
            var v_Table = new DataTable ();
            if (obj.ChildObjects == null)
            {
                obj.ChildObjects = new CasObjectCollection (obj);
            }
            obj.OwnerProject = OwnerProject;
            try
            {
                v_Adapter.Fill (v_Table);
                this.disposeDataItems (v_Command, null, v_Adapter);
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    CasObject v_MLObject = new CasObject ();
                    this.ML2_setObjectMembers (v_MLObject, v_Row);
                    v_MLObject.ParentObject = obj;
                    
                    obj.ChildObjects.Add(v_MLObject);
                }
                v_Table.Dispose();
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects(byType): ", Ex));
                }
                this.disposeDataItems(v_Command, v_Table, v_Adapter);
            }
        }

        /// <summary>
        /// Returns the scalar count, or 0 when the query reports a SqlException. Convert.ToInt32 of
        /// a null scalar (no result row) also gives 0. ExecuteScalar uses the connection that
        /// SetCommand has already opened.
        /// </summary>
        public int ObjectGetChildCount(int objectID)
        {
            SqlCommand v_Command = SetCommand("ObjectGetChildCount");
           
            v_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            v_Command.Parameters["@pObjectID"].Value = objectID;
          
            int v_Count = 0;
            try
            {
                v_Count = Convert.ToInt32(v_Command.ExecuteScalar());
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildCount: ", Ex));
                }
            }
            finally
            {
                this.disposeDataItems(v_Command, null, null);
            }
            return (v_Count);
        }
        /// <summary>
        /// Lädt die, für Transferkriterien verwendeten Felder
        /// </summary>
        /// <param name="selectedFields"></param>

        public void ML2_CriteriaFieldsGetAll(CasFieldCollection selectedFields)
        {
            // Reads the list of criteria field IDs and then loads each field with
            // ML2_FieldGet(int), which uses its own query and connection. IDs with no matching
            // field are skipped. Clear runs only after a successful Fill, so a failed query leaves
            // selectedFields as it was.
            var v_Adapter = new SqlDataAdapter(SetCommand("CriteriaFieldsGetAll"));
            var v_Table = new DataTable();

            try
            {
                v_Adapter.Fill (v_Table);
                if (v_Table == null)
                {
                    return;
                }
                if (selectedFields == null)
                {
                    selectedFields = new CasFieldCollection ();
                }
                selectedFields.Clear ();
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    var v_Field = this.ML2_FieldGet(Convert.ToInt32(v_Row["FieldID"]));
                    if (v_Field != null)
                    {
                        selectedFields.Add(v_Field);
                    }
                }
                return;
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("CriteriaFieldsGetAll: ", Ex));
                }
                return;
            }
            finally
            {
                this.disposeDataItems (v_Adapter.SelectCommand, v_Table, v_Adapter);
            }
        }

        /// <summary>
        /// Rebuilds obj.Security.Permissions from PermissionsGet, one CasPermission per user or
        /// group row. Every flag column must be non-NULL. A new CasSecurity is created when the
        /// object has none; otherwise the permission list is created or cleared. Fill runs first,
        /// so a SqlException leaves the existing permissions untouched.
        /// </summary>
        public void GetPermissions(CasObject obj)
        {
            var v_Command = this.SetCommand("PermissionsGet");
            var v_Adapter = new SqlDataAdapter(v_Command);
	
            v_Command.Parameters.Add("@pObjectID", SqlDbType.Int);
            v_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            var v_Table = new DataTable();

            try
            {
                v_Adapter.Fill (v_Table);
                if (obj.Security == null)
                {
                    obj.Security = new CasSecurity (obj);
                }
                else
                {
					if (obj.Security.Permissions == null)
					{
						obj.Security.Permissions = new CasPermissionCollection (obj.Security);
					}
					else
					{
						obj.Security.Permissions.Clear ();
					}
                }
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    var v_Permission = new CasPermission ();
                    
                    v_Permission.ObjectID = obj.ObjectID;
                    v_Permission.UserID = v_Row ["UserID"].ToString ();
                    v_Permission.IsGroup = Convert.ToBoolean (v_Row ["IsGroup"]);
                    v_Permission.Read = Convert.ToBoolean (v_Row ["Read"]);
                    v_Permission.Add = Convert.ToBoolean (v_Row ["Add"]);
                    v_Permission.Edit = Convert.ToBoolean (v_Row ["Edit"]);
                    v_Permission.Delete = Convert.ToBoolean (v_Row ["Delete"]);
                    v_Permission.Retrieve = Convert.ToBoolean (v_Row ["Retrieve"]);
                    v_Permission.Request = Convert.ToBoolean (v_Row ["Request"]);
                    v_Permission.Admin = Convert.ToBoolean (v_Row ["Admin"]);
                    obj.Security.Permissions.Add (v_Permission);
                    // Reset after Add so loaded permissions are not treated as new.
                    v_Permission.IsAdded = false;
                }
                // Links the security block back to its object only when no owner is set yet.
                if (obj.Security.OwnerObject == null)
                {
                    obj.Security.OwnerObject = obj;
                }
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("GetPermissions: ", Ex));
                }
            }
            finally
            {
                this.disposeDataItems (v_Command, v_Table, v_Adapter);
            }
        }

        /// <summary>
        /// Builds a CasUnit from one row. The Primary column maps to IsPrimary, and Category goes
        /// through Convert.ToByte, which throws OverflowException above 255.
        /// </summary>
        private CasUnit unitsSetMembers(DataRow dr)
        {
            return new CasUnit()
            {
                ID = Convert.ToInt32(dr["ID"]),
                Name = dr["Name"].ToString(),
                Description = dr["Description"].ToString(),
                Category = Convert.ToByte(dr["Category"]),
                IsPrimary = Convert.ToBoolean(dr["Primary"]),
                IsSytemUnit = Convert.ToBoolean(dr["IsSystemUnit"]),
                Factor = Convert.ToDouble(dr["Factor"])
            };
        }

        private void setCategoryMembers(CasCategory category, DataRow dr)
        {
            category.GUID = dr ["GUID"].ToString ();
            category.ID = Convert.ToInt32 (dr ["ID"]);
            category.Name = dr ["Name"].ToString ();
            category.Description = dr ["Description"].ToString ();
            category.IsImported = Convert.ToBoolean(dr["IsImported"]);
            
            // As for the field colour, NULL and "0" keep the current colour.
            if (dr ["Color"] != DBNull.Value && dr ["Color"].ToString () != "0")
            {
                category.Color = Color.FromArgb (Convert.ToInt32 (dr ["Color"]));
            }
           
            // CategoriesGetChild sets the real parent before calling this, so only CategoryGet
            // ends up with a placeholder parent that carries just the ParentID.
            if (category.ParentCategory == null)
            {
                category.ParentCategory = new CasCategory ();
                category.ParentCategory.ID = Convert.ToInt32 (dr ["ParentID"]);
            }
        }

        /// <summary>
        /// Returns the first matching category, or null when none matches or after a reported
        /// SqlException. The result's children are not loaded; CategoriesGetAll does that.
        /// </summary>
        public CasCategory CategoryGet(int categoryID)
        {
            CasCategory v_Category = null;
            var v_Command = SetCommand("CategoriesGetAny");
            var v_Adapter = new SqlDataAdapter(v_Command);
            
            v_Command.Parameters.Add("@pID", SqlDbType.Int);
            v_Command.Parameters ["@pID"].Value = categoryID;
            var v_Table = new DataTable ();

            try
            {
                v_Adapter.Fill (v_Table);
                if (v_Table == null)
                {
                    return (null);
                }
                if (v_Table.Rows.Count == 0)
                {
                    return (null);
                }
                var v_Row = v_Table.Rows [0];
                v_Category = new CasCategory ();
                this.setCategoryMembers (v_Category, v_Row);
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage (this, new MtsExceptionArg ("TsCategoryGet: ", Ex));
                }
            }
            finally
            {
                this.disposeDataItems (v_Command, v_Table, v_Adapter);
            }
            return (v_Category);
        }

        /// <summary>
        /// Depth-first: loads a node's children and then recurses into each, with one query per
        /// node. A null root does nothing.
        /// </summary>
        public void CategoriesGetAll(CasCategory rootCategory)
        {
            if (rootCategory == null)
            {
                return;
            }
            this.CategoriesGetChild(rootCategory);
            
            foreach (CasCategory v_Child in rootCategory.ChildCategories)
            {
                this.CategoriesGetAll(v_Child);
            }
        }

        /// <summary>
        /// Replaces category.ChildCategories with the rows matching both the category ID and its
        /// IsImported flag. The list is cleared before the query, so a failure leaves it empty.
        /// Each child gets its real parent before mapping, so setCategoryMembers does not attach a
        /// placeholder.
        /// </summary>
        public void CategoriesGetChild(CasCategory category)
        {
            if (category == null)
            {
                return;
            }
            var v_Command = SetCommand("CategoriesGetChilds");
            var v_Adapter = new SqlDataAdapter(v_Command);
            v_Command.Parameters.Add("@pID", SqlDbType.Int);
            v_Command.Parameters.Add("@pIsImported", SqlDbType.Bit);
            v_Command.Parameters["@pID"].Value = category.ID;
            v_Command.Parameters["@pIsImported"].Value = category.IsImported;
           
            var v_Table = new DataTable ();
           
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
                v_Adapter.Fill(v_Table);
                if (v_Table.Rows.Count > 0)
                {
                    var v_Rows = v_Table.Rows;
                    var v_Count = v_Rows.Count;
                    for (var v_Iterator = 0; v_Iterator < v_Count; v_Iterator++)
                    {
                        var v_CasCategory = new CasCategory {
                                ParentCategory = category
                            };
                        
                        this.setCategoryMembers(v_CasCategory, v_Rows [v_Iterator]);
                        category.ChildCategories.Add(v_CasCategory);
                        v_CasCategory.IsDirty = false;
                    }
                }
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("TsCategoriesGetChild: ", Ex));
                }
            }
            // Called after the try rather than in a finally, and reached both after success and
            // after a reported SqlException.
            this.disposeDataItems(v_Command, v_Table, v_Adapter);
        }

        /// <summary>
        /// Builds a three-root category tree. The global root from ROOT_CAT_ID gets two children:
        /// the project root and the imported root, each loaded with its full subtree. All three are
        /// renamed with localized text from CasLang and installed on the owner project. Only the
        /// global root is checked for null; the other two must exist. The global root's own
        /// children are not queried, so only the two roots are added to it.
        /// </summary>
        public void LoadProjectCategories()
        {
            CasCategory projRootCategory = null;
            CasCategory projPrivRootCategory = null;
            CasCategory impRootCategory = null;
            
            projRootCategory = CategoryGet(CasStatics.ROOT_CAT_ID);
            if (projRootCategory == null)
            {
                return;
            }
            projPrivRootCategory = CategoryGet(CasStatics.ROOT_PRJCAT_ID);
            impRootCategory = CategoryGet(CasStatics.ROOT_IMPCAT_ID);
            projRootCategory.Name = CasLang.GetStatement("CatImport", "RootCat");
            projPrivRootCategory.Name = CasLang.GetStatement("CatImport", "PrjCatsName");
            impRootCategory.Name = CasLang.GetStatement("CatImport", "ImpCatsName");
            CategoriesGetAll(projPrivRootCategory);
            CategoriesGetAll(impRootCategory);
            projPrivRootCategory.ParentCategory = projRootCategory;
            impRootCategory.ParentCategory = projRootCategory;
            if (projRootCategory.ChildCategories == null)
            {
                projRootCategory.ChildCategories = new CasCategoryCollection();
            }
            projRootCategory.ChildCategories.Add(projPrivRootCategory);
            projRootCategory.ChildCategories.Add(impRootCategory);
            m_OwnerProject.RootCategory = projRootCategory;
            m_OwnerProject.ProjectRootCategory = projPrivRootCategory;
            m_OwnerProject.ImportedRootCategory = impRootCategory;
            m_OwnerProject.RootCategory.IsLoaded = true;
        }

        /// <summary>
        /// Replaces obj.Categories with one CasObjectCategory per row, built from CategoryID and
        /// the Selected flag. CategoryID and Selected must be non-NULL.
        /// </summary>
        public void CategoriedObjectsGetCategories(CasObject obj)
        {
            var v_Command = SetCommand("CategoriedObjectsGetCategories");
            var v_Adapter = new SqlDataAdapter(v_Command);
            v_Command.Parameters.Add("@pObjectID", SqlDbType.Int);
            v_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            var v_Table = new DataTable ();
           
            try
            {
                v_Adapter.Fill(v_Table);
                this.disposeDataItems(v_Command, null, v_Adapter);
                if (obj.Categories == null)
                {
                    obj.Categories = new ArrayList();
                }
                else
                {
                    obj.Categories.Clear();
                }
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    var v_Category = new CasObjectCategory(Convert.ToInt32(v_Row["CategoryID"]), Convert.ToBoolean(v_Row["Selected"]));
                    obj.Categories.Add(v_Category);
                }
                v_Table.Dispose();
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("CategoriedObjectsGetCategories: ", Ex));
                }
                this.disposeDataItems(v_Command, v_Table, v_Adapter);
            }
        }

        #region Established SQLDatareader

        /// <summary>
        /// Reads one thumbnail image and its timecode for an object. blnIsThumb chooses between the
        /// ThumbnailThumbGet and StoryboardThumbGet procedures, and only the first row is used. It
        /// returns null when no row exists or after a reported SqlException.
        /// </summary>
        private CasThumbnail thumbRead(int objectID, bool blnIsThumb)
        {
            CasThumbnail v_CasThumbnail = null;
            SqlDataReader v_DataReader = null;
            SqlCommand m_Command = SetCommand("");
            try
            {
                m_Command.Parameters.Add("@pObjectID", SqlDbType.Int);
                m_Command.Parameters["@pObjectID"].Value = objectID;
                m_Command.CommandText = (blnIsThumb ? "ThumbnailThumbGet" : "StoryboardThumbGet");
                // With SequentialAccess, columns must be read in ascending order. That is why the
                // image in column 0 is read before the timecode string in column 1, and reordering
                // these reads would fail.
                v_DataReader = m_Command.ExecuteReader(CommandBehavior.SequentialAccess);
                if (v_DataReader.Read())
                {
                    v_CasThumbnail = new CasThumbnail ((byte[])v_DataReader.GetSqlBinary (0));
                    v_CasThumbnail.TimeCode = new CasTimeCode (v_DataReader.GetString (1));
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ThumbRead: ", Ex));
                }
            }
            finally
            {
                if (v_DataReader != null)
                {
                    v_DataReader.Close();
                }
                this.disposeDataItems(m_Command, null, null);
            }
            return (v_CasThumbnail);
        }

        public CasThumbnail ThumbRead(int objectID)
        {
            return (this.thumbRead(objectID, true));
        }

        /// <summary>
        /// Reads every storyboard frame of an object. Column 0 holds the GUID, 1 the image, 2 the
        /// timecode text and 3 the frame type. The reader uses default access, so columns may be
        /// read in any order. SqlExceptions are swallowed without reporting. When no frame was
        /// read, null is returned instead of an empty storyboard.
        /// </summary>
        public CasStoryboard StoryRead(int objectID)
        {
            var v_Result = new CasStoryboard();
            SqlDataReader v_DataReader = null;
            SqlCommand v_SqlCommand = SetCommand("");
            try
            {
                v_SqlCommand.Parameters.Add(new SqlParameter("@pObjectID", SqlDbType.Int));
                v_SqlCommand.Parameters["@pObjectID"].Value = objectID;
                v_SqlCommand.CommandText = "StoryboardStoryGet";
                v_DataReader = v_SqlCommand.ExecuteReader();
                while (v_DataReader.Read())
                {
                    var v_Thumb = new CasThumbnail((byte[])v_DataReader.GetValue(1));
                    v_Thumb.TimeCode = new CasTimeCode(v_DataReader.GetValue(2).ToString());
                    v_Thumb.Type = (CasStoryboardType)v_DataReader.GetValue(3);
                    v_Thumb.GUID = (string)v_DataReader.GetValue(0);
                    v_Thumb.FromDB = true;
                    v_Thumb.FromStoryboard = true;
                    v_Result.Add(v_Thumb);
                }
            }
            catch (SqlException)
            {
            }
            finally
            {
                if (v_DataReader != null)
                {
                    v_DataReader.Close();
                }
                this.disposeDataItems(v_SqlCommand, null, null);
            }
            if (v_Result.Count == 0)
            {
                return null;
            }
            return v_Result;
        }

        #endregion Established SQLDatareader

        /// <summary>
        /// Runs the named procedure with no parameters and returns every result set it produces,
        /// one DataTable per result set. After a reported SqlException the DataSet is returned
        /// empty or partly filled. The caller owns and disposes it.
        /// </summary>
        public DataSet ExportTable(string procedureName)
        {
            var v_Command = SetCommand(procedureName);
            var v_Adapter = new SqlDataAdapter(v_Command);
            var v_Result = new DataSet();

            try
            {
                v_Adapter.Fill(v_Result);
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();

                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ExportTable: ", Ex));
                }
            }
            finally
            {
                this.disposeDataItems(v_Command, null, v_Adapter);
            }
            return (v_Result);
        }

        /// <summary>
        /// Builds a key-to-value table from ObjectPropertiesGetAll. AddWithValue infers NVarChar
        /// from the string ID. Returns null when no rows come back or after a reported
        /// SqlException.
        /// </summary>
        public Hashtable ObjectPropertiesGetAll(string ID)
        {
            Hashtable v_Result = null;
            var v_Command = this.SetCommand("ObjectPropertiesGetAll");
            var v_Adapter = new SqlDataAdapter(v_Command);

            v_Command.Parameters.AddWithValue ("@pObjectID", ID);
            var v_Table = new DataTable ();

            try
            {
                v_Adapter.Fill(v_Table);
                this.disposeDataItems (v_Command, null, v_Adapter);

                if (v_Table == null)
                {
                    return (null);
                }
                if (v_Table.Rows.Count == 0)
                {
                    return (null);
                }
                v_Result = new Hashtable ();
                foreach (DataRow v_Row in v_Table.Rows)
                {
                    // ValueImg wins over ValueStr when both are present, and rows with both
                    // columns NULL are skipped. A duplicate key makes Hashtable.Add throw
                    // ArgumentException, which is not caught here.
                    if (v_Row ["ValueImg"] != DBNull.Value)
                    {
                        v_Result.Add(v_Row["Key"].ToString(), v_Row["ValueImg"]);
                    }
                    else if (v_Row ["ValueStr"] != DBNull.Value)
                    {
                        v_Result.Add(v_Row["Key"].ToString(), v_Row["ValueStr"]);
                    }
                }
                v_Table.Dispose();
                return (v_Result);
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException Ex)
            {
                var v_ApplicationInformer = ServiceLocator.GetService<IApplicationInformer>();
                if (v_ApplicationInformer != null)
                {
                    v_ApplicationInformer.ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetAll: ", Ex));
                }
                this.disposeDataItems(v_Command, v_Table, v_Adapter);
            }
            return (null);
        }
        
        /// <summary>
        /// Runs the selected loaders in a fixed order. The reload comes first because every later
        /// step reads obj.ObjectID, obj.GUID or obj.ObjectType. If the reload finds no row,
        /// ObjectID is -1 and the later queries run with that value. Properties are loaded for
        /// container types whatever the flags say.
        /// </summary>
        public void ML2_LoadObjectWithAtributes(CasObject obj, bool blnReloadObject, bool blnMetadata, bool blnCategories, bool blnThumb, bool blnStoryboard)
        {
            if (blnReloadObject)
            {
                ML2_ObjectGet(obj);
            }
            if (blnMetadata)
            {
                ML2_MetadataGets (obj);
            }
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
        /// Releases per-query resources: it closes and disposes the command's own connection, then
        /// disposes the command, table and adapter. Null arguments are skipped, so callers can pass
        /// null for a table they still need to read.
        /// </summary>
        private void disposeDataItems(SqlCommand cmd, DataTable dt, SqlDataAdapter da)
        {
            if (cmd != null)
            {
                if (cmd.Connection.State != ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }
                cmd.Connection.Dispose();
                cmd.Dispose();
            }
            if (dt != null)
            {
                dt.Dispose();
            }
            if (da != null)
            {
                da.Dispose();
            }
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Releases only the shared connection; the per-query connections are released by
        /// disposeDataItems. Setting the field to null makes a second Dispose call do nothing.
        /// </summary>
        public void Dispose ()
        {
            if (m_Connection != null)
            {
                m_Connection.Dispose();
            }
            m_Connection = null;
        }

        #endregion Implementation of IDisposable

        #endregion methods
    }
}
