/*
 * Reads and writes a SQL Server project database for units, templates, search criteria, bound
 * fields and free-text queries, with thumbnails handed to a separate thumbnail database object.
 * Almost every call takes a command from SetCommand, which opens a new connection from the stored
 * connection string, sets the timeout and marks the text as a stored procedure name. The call runs
 * the command and then closes and disposes it through disposeDataItems, most often in a finally
 * block. Most SqlExceptions are passed to the IApplicationInformer service when one is registered,
 * and the method then returns a fallback such as -1, false, null or an empty table. The instance
 * shares the connection string, the command timeout, the last server name seen (used to log
 * failovers) and the running search command that CancelExecutingCommand can cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM.Services;
using static Elnenor.Library.CasLang;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// The core of the SQL Server project database: state, connection, command helpers and the
    /// raw query calls. Every command gets its own connection (see SetCommand) and calls a stored
    /// procedure of the project database by name.
    /// </summary>
    public sealed partial class CasSQLDatabase : ICasFullTextCatalog
    {
        #region Private Members

        /// <summary>
        /// Project handed to CasObject.CreateObject when a template is read and to
        /// AllUnits.LoadUnits during Connect.
        /// </summary>
        private MLProject m_OwnerProject;
        /// <summary>
        /// Source of every new SqlConnection, in SetCommand, Connect and RunInTranscation. It stays
        /// empty until a constructor argument or the ConnectionString property sets it.
        /// </summary>
        private string m_strConnStr = "";
        private string m_strDbLocation = "";
        private string m_strDbUsername = "";
        private string m_strDbServiceName = "";
        private string m_strDbPassword = "";
        private string m_strDatabaseName;
        private AuthenticationMode m_AuthenticationMode = AuthenticationMode.SQLServer;
        /// <summary>
        /// Timeout in seconds for each command SetCommand builds. The default of 600 is ten
        /// minutes, and the parameterless constructor replaces it when settings exist.
        /// RunInTranscation uses its own timeout instead.
        /// </summary>
        private int m_CommandTimeOut = 600;
        private bool m_EnableFullTextUpdate = true;
        /// <summary>
        /// Rows-affected count from the last commandExecuteNonQuery call, shared by every caller of
        /// that helper.
        /// </summary>
        private int intResult;
        /// <summary>
        /// DataSource of the last connection SetCommand opened successfully. It starts empty, so
        /// the first open never logs a failover.
        /// </summary>
        private string m_LastServer = string.Empty;
        // the search command handed out by ExecuteSelectQuery, for CancelExecutingCommand
        private SqlCommand m_ExecutingCommand;

        // thumbnail database
        private IThumbnailDatabase m_ThumbnailDatabase = null;

        private Dictionary<int, CasField> m_AllFields = new Dictionary<int, CasField>(3000);
        #endregion

        /// <summary>
        /// Reads the query timeout option only when MLSettings.Options is set, and otherwise keeps
        /// the 600-second default. The thumbnail store is built on this instance, so it reaches the
        /// same database through this object.
        /// </summary>
        public CasSQLDatabase()
        {
            if (MLSettings.Options != null)
            {
                // The option is read in minutes. For example, 15 becomes 900 seconds and 0 becomes
                // 0, which SqlCommand treats as no time limit.
                m_CommandTimeOut = MLSettings.Options.GetIntValue("Other_DatabaseQueryTimeout") * 60;
            }

            // thumbnails are kept in the project database itself
            m_ThumbnailDatabase = new SQLThumbnailDatabase(this);
        }

        /// <summary>Create new instance of CAS database, initializes member variables.</summary>
        /// <param name="strConnectionString">SQL Server connection string.</param>
        public CasSQLDatabase(string strConnectionString)
            : this()
        {
            // The chained this() call runs first, so the timeout and the thumbnail database are
            // already set when the connection string is stored.
            m_strConnStr = strConnectionString;
        }

        /// <summary>
        /// While false, FullTextCatalogAction does not touch the full-text catalog.
        /// </summary>
        public bool EnableFullTextUpdate
        {
            get { return m_EnableFullTextUpdate; }
            set { m_EnableFullTextUpdate = value; }
        }

        public MLProject OwnerProject
        {
            get { return m_OwnerProject; }
            set { m_OwnerProject = value; }
        }

        public AuthenticationMode DbAuthenticationMode
        {
            get { return m_AuthenticationMode; }
            set { m_AuthenticationMode = value; }
        }

        public string DbLocation
        {
            get { return m_strDbLocation; }
            set { m_strDbLocation = value; }
        }

        public string DbUsername
        {
            get { return m_strDbUsername; }
            set { m_strDbUsername = value; }
        }

        public string DbPassword
        {
            get { return m_strDbPassword; }
            set { m_strDbPassword = value; }
        }

        public string ConnectionString
        {
            get { return m_strConnStr; }
            set { m_strConnStr = value; }
        }

        public string DbName
        {
            get { return m_strDatabaseName; }
            set { m_strDatabaseName = value; }
        }

        public string DbServiceName
        {
            get { return m_strDbServiceName; }
            set { m_strDbServiceName = value; }
        }

        /// <summary>
        /// Connect skips the thumbnail step when this is null. ThumbWrite forwards its calls here.
        /// </summary>
        public IThumbnailDatabase ThumbnailDatabase
        {
            get { return m_ThumbnailDatabase; }
            set { m_ThumbnailDatabase = value; }
        }

        /// <summary>
        /// Returns the first column of the first row as an int. Returns -1 when there is no result
        /// or when an SqlException is thrown. Other exceptions propagate. In every case the
        /// command and its connection are disposed on the way out.
        /// </summary>
        private int commandExecuteIntScalar(SqlCommand cmd)
        {
            try
            {
                Object result = cmd.ExecuteScalar();
                // A null result means the command returned no rows, and it maps to -1 just like a
                // reported SqlException.
                if (result != null)
                {
                    return Convert.ToInt32(result);
                }
                return -1;
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("TsCommandExecuteScalar: ", e));
                }
                return -1;
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
        }

        /// <summary>
        /// Returns true only when ExecuteNonQuery finishes with a count of zero or more. Any
        /// exception type is caught and reported along with the command text, and then false is
        /// returned. The command and its connection are disposed in every case.
        /// </summary>
        private bool commandExecuteNonQuery(SqlCommand cmd)
        {
            try
            {
                intResult = cmd.ExecuteNonQuery();
                // A negative count gives false. An example is the -1 that SqlCommand returns when
                // the statement reports no rows-affected count.
                if (intResult >= 0)
                {
                    return true;
                }
            }

            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("TsExecuteCommandNonQuery: CmdText=" + cmd.CommandText, e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return false;
        }

        /// <summary>Release resources of the Command, Connection, and DataAdapter objects</summary>
        /// <param name="cmd">Command object</param>
        /// <param name="dt">DataTable object</param>
        /// <returns>void</returns>
        private void disposeDataItems(SqlCommand cmd, DataTable dt, System.Data.Common.DataAdapter da)
        {
            if (cmd != null)
            {
                if (cmd.Connection != null && cmd.Connection.State != System.Data.ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                    cmd.Connection.Dispose();
                }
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

        /// <summary>
        /// Used by the reader-based calls. Unlike the three-argument overload, it reads
        /// cmd.Connection without a null check and disposes the connection even when it is already
        /// closed. The reader is disposed last, after its connection has been closed. A null reader
        /// is skipped, as happens in TemplateGet when ExecuteReader throws.
        /// </summary>
        private void disposeDataItems(SqlCommand cmd, DataTable dt, SqlDataAdapter da, System.Data.Common.DbDataReader reader)
        {
            if (cmd != null)
            {
                if (cmd.Connection.State != System.Data.ConnectionState.Closed)
                {
                    cmd.Connection.Close();
                }

                cmd.Connection.Dispose();
                cmd.Dispose();
            }
            cmd = null;
            if (dt != null)
            {
                dt.Dispose();
            }
            dt = null;
            if (da != null)
            {
                da.Dispose();
            }
            da = null;

            if (reader != null)
            {
                reader.Dispose();
            }
            reader = null;
        }

        /// <summary>
        /// Builds a command on its own new connection, so commands never share a connection or a
        /// transaction. The returned command owns that connection, and the caller must release both
        /// through disposeDataItems.
        /// </summary>
        private SqlCommand SetCommand(string strCmdText)
        {
            // Placed at top to avoid InvalidOperationException being thrown when try to get DataSource in the catch block
            SqlConnection conn = new SqlConnection(ConnectionString);

            SqlCommand result = new SqlCommand(strCmdText, conn);
            result.CommandTimeout = m_CommandTimeOut;

            try
            {
                // If Open throws an SqlException, it is reported and the command is still
                // returned with an unopened connection. The caller's execute call then fails.
                conn.Open();

                // A failover is logged only when an earlier server name is known and differs from
                // the current one. For example, a last server of "srvA" and a current one of
                // "srvB" writes one log line, and m_LastServer then becomes "srvB".
                if (!string.IsNullOrEmpty(m_LastServer) && m_LastServer != conn.DataSource
                    && ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog(
                        "SQL Server failover. Former server is " + m_LastServer + ". Current server is " +
                        conn.DataSource);
                }

                m_LastServer = conn.DataSource;
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
                }
            }

            // The text is therefore taken as a procedure name. Callers that run free SQL set
            // CommandType.Text again after this returns.
            result.CommandType = System.Data.CommandType.StoredProcedure;
            return result;
        }

        /// <summary>
        /// Opens a connection only to prove the server is reachable, then loads languages and units
        /// while it is open. An SqlException returns false before the thumbnail database is
        /// tried. A thumbnail failure also returns false, with any exception type caught.
        /// </summary>
        public bool Connect()
        {
            SqlConnection connection = new SqlConnection(ConnectionString);

            try
            {
                connection.Open();

                // Languages and units load through their own calls while the probe connection is
                // still open. A non-SQL exception from either one propagates after the finally
                // block runs.
                LanguagesLoad();

                // load units
                AllUnits.LoadUnits(OwnerProject);
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
                }
                return false;
            }
            finally
            {
                // The probe connection is closed only if it reached the Open state, and it is
                // disposed in every case.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                connection.Dispose();
            }

            try
            {
                // This runs only after the probe and loads succeeded, so a thumbnail failure can
                // make Connect return false even though the main database answered.
                if (m_ThumbnailDatabase != null)
                {
                    m_ThumbnailDatabase.Connect();
                }
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("Connecting to thumbnail dtabase failed.", e));
                }
                return false;
            }


            return true;
        }

        /// <summary>
        /// Runs the GetServerDateTime procedure with no exception handling, so database errors
        /// reach the caller. A null scalar gives DateTime.MinValue.
        /// </summary>
        public DateTime GetServerDateTime()
        {
            SqlCommand cmd = SetCommand("GetServerDateTime");

            object dt = cmd.ExecuteScalar();

            disposeDataItems(cmd, null, null);

            if (dt != null)
            {
                return Convert.ToDateTime(dt);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Runs free SQL text and fills a new DataTable. After an SqlException is reported, the
        /// table is still returned rather than null, so the caller receives a table in both cases.
        /// </summary>
        public DataTable ExecuteSelectQuery(string selectQueryString)
        {
            SqlCommand cmd = SetCommand(selectQueryString);
            // This overrides the StoredProcedure type set by SetCommand, so the string runs as a
            // statement.
            cmd.CommandType = CommandType.Text;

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
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("Search: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, da);
            }

            return dt;
        }

        /// <summary>
        /// Runs like the overload above, but also exposes the running command twice: through
        /// commandToCancel for the caller, and through m_ExecutingCommand for
        /// CancelExecutingCommand. The refexception argument receives the SqlException on failure
        /// and is left as it was otherwise.
        /// </summary>
        public DataTable ExecuteSelectQuery(string selectQueryString, ref System.Data.Common.DbCommand commandToCancel, ref System.Data.Common.DbException refexception)
        {
            SqlCommand cmd = SetCommand(selectQueryString);
            cmd.CommandType = CommandType.Text;
            commandToCancel = cmd;
            m_ExecutingCommand = cmd;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);

            }
            catch (SqlException e)
            {
                refexception = e;
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("Search: ", refexception));
                }
            }
            finally
            {
                // The field is cleared before the command is disposed, so CancelExecutingCommand
                // finds nothing once this search has ended.
                m_ExecutingCommand = null;
                disposeDataItems(cmd, null, da);
            }

            return dt;
        }

        /// <summary> Gets templates of given type. </summary>
        /// <param name="templateType">Requested template type</param>
        /// <returns> CasObject: CasTemplate instance
        /// Null value - no such template found </returns>
        public CasObject TemplateGet(CasObjectType templateType)
        {
            // Reads only the first row that the TemplateGet procedure returns for the given type.
            // The result is null when there is no row or when an SqlException is reported.
            SqlCommand cmd = SetCommand("TemplateGet");

            cmd.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt)).Value = templateType;

            CasObject template = null;
            SqlDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // The object is built from the reader row and then gets its metadata loaded
                    // through MetadataGets before it is returned.
                    template = CasObject.CreateObject(reader, OwnerProject);
                    MetadataGets(template);
                }

                return template;
            }

            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("TsTemplateGet: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, reader);
            }

            return template;
        }

        /// <summary> Changes template type. </summary>
        /// <param name="obj">CasObject: CasTemplate instance, the type of which should be updated to.</param>
        /// <returns> 0 - failed </returns>
        public bool TemplateChangeType(CasObject obj)
        {
            // Works in two steps for a non-generic template: TemplateChangeTypeAll runs first with
            // the old subtype, and then TemplateChangeType writes the new type for the object. A
            // generic template goes straight to the second step.
            bool success = false;

            SqlCommand cmd = SetCommand("TemplateChangeTypeAll");
            try
            {
                // take away linking of all assets of given type
                if (obj.ObjectSubType != CasObjectType.GenericTemplate)
                {
                    cmd.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt)).Value = (short)151;
                    cmd.Parameters.Add(new SqlParameter("@pOldType", SqlDbType.SmallInt)).Value =
                        (short)(int)(obj.ObjectSubType);
                    cmd.Parameters.Add(new SqlParameter("@pObjectType", SqlDbType.Int)).Value = (short)15;

                    // Only a scalar of exactly 0 stops here with false. A -1 caused by an empty
                    // result or a reported SqlException lets the second step run.
                    if (commandExecuteIntScalar(cmd) == 0)
                    {
                        return false;
                    }

                    cmd.Parameters.Clear();
                }

                disposeDataItems(cmd, null, null);
                // The second call gets its own command, because each command from SetCommand owns
                // its own connection.
                cmd = SetCommand("TemplateChangeType");

                cmd.Parameters.Add(new SqlParameter("@pObjectID", SqlDbType.Int)).Value = obj.ObjectID;
                // The subtype is converted to short before it fills the TinyInt parameter.
                cmd.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt)).Value = (short)(int)obj.ObjectSubType;

                // The metadata entry and the log action are written only when the type change
                // runs without an error.
                success = commandExecuteNonQuery(cmd);

                if (success == true)
                {
                    CasMetadataItem mdi;
                    // add to meta data [Template type]
                    mdi = obj.Metadata.AddItem(CFields.Elnenor_Name, obj.ObjectName);
                    if (mdi != null)
                    {
                        obj.Metadata.Save(mdi);
                    }

                    // Records an Edit action on the object in the log, using the
                    // template-type-changed text.
                    AddAction(CasActionGroup.Object,
                                        obj.ObjectName,
                                        CasActionType.Edit,
                                        PredefinedLang.strLangLogTemplateTypeChanged,
                                        obj.ObjectID,
                                        null);
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("TemplateChangeType: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }

            return success;
        }

        /// <summary>
        /// Clears the stored criteria field list. The boolean result of commandExecuteNonQuery is
        /// ignored, so CriteriaFieldsAdd goes on to add fields even when this fails.
        /// </summary>
        private void CriteriaFieldsDelete()
        {
            SqlCommand cmd = SetCommand("CriteriaFieldsDelete");

            try
            {
                commandExecuteNonQuery(cmd);

            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("CriteriaFieldsDelete: ", e));
                }
            }
        }

        /// <summary>
        /// Replaces the stored criteria list. It deletes every entry and then runs
        /// CriteriaFieldsAdd once per field on the same command and connection. An empty collection
        /// leaves the list empty. There is no try block, so an exception partway through leaves
        /// only the fields added before it.
        /// </summary>
        public void CriteriaFieldsAdd(CasFieldCollection selectedFields)
        {
            CriteriaFieldsDelete();

            SqlCommand cmd = SetCommand("CriteriaFieldsAdd");
            // Created once with no value. The loop overwrites the value with each field ID before
            // every call.
            cmd.Parameters.AddWithValue("@pFieldID", null);

            foreach (CasField fld in selectedFields)
            {
                cmd.Parameters["@pFieldID"].Value = fld.ID;
                cmd.ExecuteNonQuery();
            }

            disposeDataItems(cmd, null, null);
        }

        /// <summary>
        /// Replaces the contents of the caller's collection with the fields whose IDs the
        /// CriteriaFieldsGetAll procedure returns, in row order.
        /// </summary>
        public void CriteriaFieldsGetAll(CasFieldCollection selectedFields)
        {
            SqlCommand cmd = SetCommand("CriteriaFieldsGetAll");
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);

                if (selectedFields == null)
                {
                    selectedFields = new CasFieldCollection();
                }
                selectedFields.Clear();

                foreach (DataRow dr in dt.Rows)
                {
                    // A row whose ID FieldGet cannot resolve, and so returns null for, is skipped
                    // rather than added.
                    CasField cf = this.FieldGet(Convert.ToInt32(dr["FieldID"]));
                    if (cf != null)
                    {
                        selectedFields.Add(cf);
                    }
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("CriteriaFieldsGetAll: ", e));
                }
            }
            finally
            {
                // Disposing the table is done here because the collection keeps CasField objects,
                // not the rows themselves.
                disposeDataItems(cmd, dt, da);
            }
        }

        /// <summary>
        /// Inserts each category row through one reused command. It returns true whenever it
        /// returns at all. There is no catch, so an error on any row propagates after the finally
        /// block disposes the command, and the rows before it stay inserted.
        /// </summary>
        public bool UnitCategoryAdd(DataTable dtUnitCat)
        {
            SqlCommand cmd = SetCommand("UnitCategoryAdd");
            cmd.Parameters.Add("@pID", SqlDbType.Int, 1);
            cmd.Parameters.Add("@pName", SqlDbType.NVarChar, 50);

            try
            {
                foreach (DataRow ucDr in dtUnitCat.Rows)
                {
                    cmd.Parameters["@pID"].Value = ucDr["ID"];
                    cmd.Parameters["@pName"].Value = ucDr["Name"];
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return true;
        }

        /// <summary>
        /// Inserts one unit per row through one reused command with fixed parameter types. The
        /// Convert calls throw on a DBNull ID, Category, Primary, IsSystemUnit or Factor, and that
        /// ends the loop with the exception propagating. Otherwise the method returns true.
        /// </summary>
        public bool UnitAdd(DataTable dtUnits)
        {
            SqlCommand cmd = SetCommand("UnitAdd");
            cmd.Parameters.Add("@pID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pName", SqlDbType.NVarChar, 25);
            cmd.Parameters.Add("@pDescription", SqlDbType.NVarChar, 100);
            cmd.Parameters.Add("@pCategory", SqlDbType.SmallInt, 1);
            cmd.Parameters.Add("@pPrimary", SqlDbType.Bit, 1);
            cmd.Parameters.Add("@pIsSystemUnit", SqlDbType.Bit, 1);
            cmd.Parameters.Add("@pFactor", SqlDbType.Float, 8);

            try
            {
                foreach (DataRow unitDr in dtUnits.Rows)
                {
                    cmd.Parameters["@pID"].Value = Convert.ToInt32(unitDr["ID"]);
                    cmd.Parameters["@pName"].Value = unitDr["Name"];
                    cmd.Parameters["@pDescription"].Value = unitDr["Description"];
                    cmd.Parameters["@pCategory"].Value = Convert.ToInt32(unitDr["Category"]);
                    cmd.Parameters["@pPrimary"].Value = Convert.ToBoolean(unitDr["Primary"]);
                    cmd.Parameters["@pIsSystemUnit"].Value = Convert.ToBoolean(unitDr["IsSystemUnit"]);
                    cmd.Parameters["@pFactor"].Value = Convert.ToDouble(unitDr["Factor"]);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return true;
        }

        /// <summary> Get all units in the database.</summary>
        /// <returns>List<CasUnit> - collection of units.</returns>
        public List<CasUnit> UnitGetAll()
        {
            // Has no exception handling, so an error from Fill propagates. Each row is turned into
            // a CasUnit through createUnit, and an empty table gives an empty list.
            SqlCommand cmd = SetCommand("UnitGetAll");
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            da.Fill(dt);

            disposeDataItems(cmd, dt, da);
            List<CasUnit> result = new List<CasUnit>(dt.Rows.Count);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(createUnit(dr));
                }
            }
            return result;
        }

        /// <summary>
        /// Select from Cas.UnitCategory all categories
        /// </summary>
        /// <returns>List of UnitCategory</returns>
        public DataTable UnitCategoryGetAll()
        {
            // Returns the table filled by the UnitCategoryGet procedure. After a reported
            // SqlException, the table is still returned.
            SqlCommand cmd = SetCommand("UnitCategoryGet");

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
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("UnitCategoryGetAll: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, dt, da);
            }

            return dt;
        }

        /// <summary>
        /// Sends only the ID, name and description of the unit. The outcome and the disposal come
        /// from commandExecuteNonQuery.
        /// </summary>
        public bool UnitUpdate(CasUnit unit)
        {
            SqlCommand cmd = SetCommand("UnitUpdate");
            cmd.Parameters.Add("@pID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pName", SqlDbType.NVarChar, 25);
            cmd.Parameters.Add("@pDescription", SqlDbType.NVarChar, 100);

            cmd.Parameters["@pID"].Value = unit.ID;
            cmd.Parameters["@pName"].Value = unit.Name;
            cmd.Parameters["@pDescription"].Value = unit.Description;
            return commandExecuteNonQuery(cmd);
        }

        /// <summary> Get units by category. </summary>
        /// <param name="categoryID">Category ID.</param>
        /// <returns> List<CasUnit>: CasUnit units collection. </returns>
        public List<CasUnit> UnitsGetByCategory(int categoryID)
        {
            List<CasUnit> result = null;
            // A category ID of 0 returns an empty list without querying the database.
            if (categoryID == 0)
            {
                return new List<CasUnit>(0);
            }

            SqlCommand cmd = SetCommand("UnitGetByCategory");
            SqlDataAdapter da = new SqlDataAdapter(cmd);

            cmd.Parameters.Add(new SqlParameter("@pCategoryID", SqlDbType.SmallInt)).Value = categoryID;
            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);

                if (dt.Rows.Count == 0)
                {
                    return new List<CasUnit>(0);
                }

                result = new List<CasUnit>(dt.Rows.Count);

                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(createUnit(dr));
                }
            }

            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("UnitsGetByCategory: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, dt, da);
            }

            // This is null only when an SqlException was reported. Zero rows already returned an
            // empty list above, so a caller can get null, an empty list or a filled list.
            return result;
        }

        /// <summary> Get unit by ID. </summary>
        /// <param name="ID">Unit ID.</param>
        /// <returns> CasUnit - the requested unit</returns>
        public CasUnit UnitGet(int ID)
        {
            // An ID of 0 returns default(CasUnit) without querying the database.
            if (ID == 0)
            {
                return default(CasUnit);
            }

            SqlCommand cmd = SetCommand("UnitGet");

            cmd.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int)).Value = ID;
            // ExecuteReader sits outside the try block, so an exception here propagates and this
            // method does not dispose the command.
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
            try
            {
                if (reader.Read())
                {
                    return createUnit(reader);
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("UnitGet ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, reader);
            }
            return default(CasUnit);
        }

        /// <summary> Adds bound fields to boundField. </summary>
        /// <param name="boundField">Field of the type BOUND.</param>
        /// <returns> void </returns>
        public void BoundFieldsAdd(CasField boundField)
        {
            // fields with given id may have some bound fields already. 
            // In this case (update) we need to delete all those bound fields
            if (!BoundFieldsDelete(boundField))
            {
                return;
            }

            // fields with given id should have no bound fields
            SqlCommand cmd = SetCommand("BoundFieldsAdd");
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int);
            cmd.Parameters.Add("@pBoundFieldID", SqlDbType.Int);

            cmd.Parameters["@pFieldID"].Value = boundField.ID;

            // Inserts one pair per bound field, with the same field ID each time. An empty
            // BoundFields collection only deletes.
            foreach (CasField fld in boundField.BoundFields)
            {
                cmd.Parameters["@pBoundFieldID"].Value = fld.ID;
                cmd.ExecuteNonQuery();
            }

            disposeDataItems(cmd, null, null);
        }

        /// <summary> Deletes bound fields of specified operation field. </summary>
        /// <param name="boundField">CasField instance.</param>
        /// <returns> bool - true of false </returns>
        public bool BoundFieldsDelete(CasField boundField)
        {
            SqlCommand cmd = SetCommand("BoundFieldsDelete");

            cmd.Parameters.Add(new SqlParameter("@pFieldID", SqlDbType.Int)).Value = boundField.ID;

            return commandExecuteNonQuery(cmd);
        }

        /// <summary> Get the bound fields. </summary>
        /// <param name="boundField">Field of the type bound</param>
        /// <returns> void</returns>
        public void BoundFieldsGet(CasField boundField)
        {
            // Replaces the contents of the field's BoundFields collection with the rows that
            // BoundFieldsGet returns. The early return on zero rows still passes through finally,
            // so the collection ends up empty and the command is disposed.
            SqlCommand cmd = SetCommand("BoundFieldsGet");
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            cmd.Parameters.Add(new SqlParameter("@pFieldID", SqlDbType.Int)).Value = boundField.ID;
            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);

                boundField.BoundFields.Clear();

                if (dt.Rows.Count == 0)
                {
                    return;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    CasField cf = new CasField(dr);
                    if (cf.UnitID > 0)
                    {
                        // Each bound field that has a positive UnitID loads its unit through
                        // UnitGet, which uses a separate command and connection for each field.
                        cf.Unit = UnitGet(cf.UnitID);
                    }
                    boundField.BoundFields.Add(cf);
                    // Marked clean after it is added, so a field that was just loaded does not
                    // count as changed.
                    cf.IsDirty = false;
                }
            }

            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("BoundFieldsGet :", e));
                }
            }
            finally
            {
                disposeDataItems (cmd, dt, da);
            }

        }


        /// <summary>
        /// Returns a bare SqlCommand with no connection, text or timeout. The caller must set all
        /// three.
        /// </summary>
        public DbCommand CreateDbCommand()
        {
            SqlCommand retVal = new SqlCommand();
            return retVal;
        }

        /// <summary>
        /// Runs every statement as text on one connection inside one transaction, and reports
        /// progress once for each entry in the list. It returns true only when the commit succeeds.
        /// Any exception is logged along with the last statement tried, and the method returns
        /// false.
        /// </summary>
        public bool RunInTranscation(List<string> commands, MtsProgressArg progress)
        {
            SqlConnection connection = new SqlConnection(ConnectionString);
            string cmdText = null;
            try
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                progress.MaxValue = commands.Count;
                progress.Current = 0;
                for (int i = 0; i < commands.Count; i++)
                {
                    cmdText = commands[i];
                    progress.ObjectName = cmdText;
                    // Progress advances before the blank check, so skipped entries still count
                    // toward MaxValue.
                    progress.Progress(1);
                    // Only null, empty or exactly "\r\n" entries are skipped. Text made of spaces
                    // followed by "\r\n" is still run.
                    if (string.IsNullOrEmpty(cmdText) || cmdText == "\r\n") continue;
                    SqlCommand cmd = new SqlCommand(cmdText, connection, transaction);
                    // The timeout is 24 hours, which is 86400 seconds, for each statement.
                    cmd.CommandTimeout = 60 * 60 * 24;
                    cmd.CommandType = CommandType.Text;

                    // Statements run one after another in one transaction. On the first failure,
                    // the loop stops and false is returned, and closing the connection rolls back
                    // the statements already run. The failing text is logged.
                    int res = cmd.ExecuteNonQuery();
                    // Pauses 100 ms after each statement. For example, 50 statements add at least
                    // 5 seconds.
                    System.Threading.Thread.Sleep(100);
                }
                transaction.Commit();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("RunInTranscation:" + ex + "\r\n" + cmdText);
                return false;
            }
            finally
            {
                connection.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Runs free SQL text and returns the rows-affected count. It returns -1 when an
        /// SqlException is logged, or when the statement reports no count.
        /// </summary>
        public int ExecuteNonQuery(string queryString)
        {
            SqlCommand cmd = SetCommand(queryString);
            cmd.CommandType = CommandType.Text;
            int retValue = -1;
            try
            {
                retValue = cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("ExecuteNonQuery:\r" + e);
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return retValue;
        }

        /// <summary>
        /// Runs free SQL text and returns the first column of the first row. It returns null both
        /// for an empty result and for an SqlException, which is swallowed without being logged.
        /// </summary>
        public object ExecuteScalar(string queryString)
        {
            SqlCommand cmd = SetCommand(queryString);
            cmd.CommandType = CommandType.Text;
            object retValue = null;
            try
            {
                retValue = cmd.ExecuteScalar();
            }
            catch (SqlException)
            {
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return retValue;
        }

        public string CreateConnectionString(string serverName, string databaseName, string userName, string password, AuthenticationMode mode)
        {
            // Passes all five arguments through unchanged.
            return CreateConnectionStringEx(serverName, databaseName, userName, password, mode);
        }

        /// <summary>
        /// Get a DataTable returned by the given Command. 
        /// </summary>
        /// <param name="command">The Command to run.</param>
        /// <returns>A DataTable returned by the given Command.</returns>
        private System.Data.DataTable GetDataTableByCommand(SqlCommand command)
        {
            // Fills a new table from the command. The command, its connection and the adapter are
            // not disposed here.
            System.Data.DataTable result = new System.Data.DataTable();
            SqlDataAdapter da = new SqlDataAdapter(command);
            da.Fill(result);
            return result;
        }

		/// <summary>
		/// Serializes the object graph with BinaryFormatter and returns the bytes. A null object
		/// gives null, and a type that is not serializable makes Serialize throw.
		/// </summary>
		private byte[] ObjectToByteArray(object obj)
		{
			if (obj == null)
			{
				return null;
			}

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

			using (MemoryStream ms = new MemoryStream())
			{
				bf.Serialize(ms, obj);
				return ms.ToArray();
			}
		}

        /// <summary>
        ///   Saves a thumbnail to be database.</summary>
        /// <param name="thumb">Thumbnail to save to database</param>
        /// <returns>A boolean which indicates success status</returns>
        public Boolean ThumbWrite(int objectID, CasThumbnail thumb)
        {
            // Forwards to the thumbnail database, which this constructor set to an
            // SQLThumbnailDatabase.
            return m_ThumbnailDatabase.ThumbWrite(objectID, thumb);
        }

        /// <summary>
        /// Shorthand for disposing only the command and its connection.
        /// </summary>
        private void disposeDataItems(SqlCommand cmd)
        {
            disposeDataItems(cmd, null, null);
        }

        private void disposeDataItems(SqlCommand cmd, DataTable dt)
        {
            disposeDataItems(cmd, dt, null);
        }

        /// <summary>
        /// Cancels the search that ExecuteSelectQuery (the overload that hands out its command) is
        /// running, if any.
        /// </summary>
        public void CancelExecutingCommand()
        {
            // The field is copied to a local first, so a search that ends and clears it between
            // the null check and Cancel cannot cause a null dereference.
            SqlCommand cmd = m_ExecutingCommand;
            if (cmd != null)
            {
                cmd.Cancel();
            }
        }

        /// <summary>
        /// Runs one action on the project's full-text catalog through the FullTextCatalogAction
        /// procedure; the action goes as its name (for example "start_incremental"). Nothing is
        /// done while EnableFullTextUpdate is false.
        /// </summary>
        public void FullTextCatalogAction(FullTextCatalogActionType action)
        {
            if (!m_EnableFullTextUpdate)
            {
                return;
            }

            SqlCommand cmd = SetCommand("FullTextCatalogAction");
            cmd.Parameters.Add("@pAction", SqlDbType.VarChar, 20).Value = action.ToString();
            // Failures are reported by commandExecuteNonQuery, and the boolean result is not
            // passed back to the caller.
            commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// The fixed metadata fields this class writes by name.
        /// </summary>
        private enum DC
        {
            Protected = CFields.Elnenor_Asset_IsProtected
        }

        /// <summary>
        /// One list field of a metadata read, with the row IDs that its cells came in.
        /// </summary>
        private class FieldAndRows
        {
            public CasField ListField;
            public ArrayList RowIDs = new ArrayList();
        }
    }
}
