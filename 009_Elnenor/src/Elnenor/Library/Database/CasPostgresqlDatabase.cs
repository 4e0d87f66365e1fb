/*
 * Wraps a PostgreSQL project database behind stored-procedure calls made with Npgsql. It covers
 * templates, search queries, criteria fields, units, bound fields and groups. Almost every public
 * method gets a fresh command from SetCommand, which opens a new connection per call, applies the
 * shared timeout and marks the command as a stored procedure. The method then binds parameters,
 * runs the command through a data adapter, a reader or one of the commandExecute helpers, and
 * releases command and connection through a disposeDataItems overload. Database errors are mostly
 * reported to the IApplicationInformer service, when one is registered, and turned into false, -1,
 * null or an empty table. State kept across calls is limited to the connection settings, the last
 * server seen, the command timeout and the search command currently running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static Elnenor.Library.CasLang;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Npgsql;
using NpgsqlTypes;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, System.IDisposable
    {
        #region Private Members

        // Variables
        private MLProject m_OwnerProject;
        /// <summary>
        /// Connection string that SetCommand and Connect use for every new connection; it stays
        /// empty until the constructor or the ConnectionString property sets it.
        /// </summary>
        private string m_strConnStr = "";
        private string m_strDbLocation = "";
        private string m_strDbUsername = "";
        private string m_strDbServiceName = "";
        private string m_strDbPassword = "";
        private string m_strDatabaseName;
        private AuthenticationMode m_AuthenticationMode = AuthenticationMode.SQLServer;
        /// <summary>
        /// Timeout in seconds applied to each command built by SetCommand; 600 is ten minutes, and
        /// the constructor replaces it when options are loaded.
        /// </summary>
        private int m_CommandTimeOut = 600;
        private bool m_EnableFullTextUpdate = true;
        /// <summary>
        /// Row count from the last commandExecuteNonQuery call; only its sign is read, to decide
        /// success or failure.
        /// </summary>
        private int intResult;
        /// <summary>
        /// DataSource of the last connection SetCommand opened successfully, compared on the next
        /// open to detect a server change; it is empty before the first successful open.
        /// </summary>
        private string m_LastServer = string.Empty;
        // the search command handed out by ExecuteSelectQuery, for CancelExecutingCommand
        private NpgsqlCommand m_ExecutingCommand;

        // thumbnail database
        private IThumbnailDatabase m_ThumbnailDatabase = null;

        private Dictionary<int, CasField> m_AllFields = new Dictionary<int, CasField>(3000);
        #endregion

        /// <summary>
        /// Reads the timeout option only when settings exist, otherwise the 600-second default
        /// stays. It also creates the thumbnail database over this instance, so that database
        /// exists before Connect is called.
        /// </summary>
        public CasPostgresqlDatabase()
        {
            if (MLSettings.Options != null)
            {
                // The option is in minutes, so a value of 5 becomes 5 * 60 = 300 seconds for
                // CommandTimeout.
                m_CommandTimeOut = MLSettings.Options.GetIntValue("Other_DatabaseQueryTimeout") * 60;
            }

            // init thumbnail database
            m_ThumbnailDatabase = new PostgresqlThumbnailDatabase(this);
        }

        /// <summary>Create new instance of CAS database, initializes member variables.</summary>
        /// <param name="strConnectionString">Database connection string.</param>
        /// <returns>void</returns>
        public CasPostgresqlDatabase(string strConnectionString)
            : this()
        {
            // Runs after the parameterless constructor through this(), so the timeout and
            // thumbnail database are already set up when the connection string is stored.
            m_strConnStr = strConnectionString;
        }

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
            get
            {
                return m_AuthenticationMode;
            }
            set
            {
                m_AuthenticationMode = value;
            }
        }

        public string DbLocation
        {
            get
            {
                return m_strDbLocation;
            }
            set
            {
                m_strDbLocation = value;
            }
        }

        public string DbUsername
        {
            get
            {
                return m_strDbUsername;
            }
            set
            {
                m_strDbUsername = value;
            }
        }

        public string DbPassword
        {
            get
            {
                return m_strDbPassword;
            }
            set
            {
                m_strDbPassword = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return m_strConnStr;
            }
            set
            {
                m_strConnStr = value;
            }
        }

        public string DbName
        {
            get
            {
                return m_strDatabaseName;
            }
            set
            {
                m_strDatabaseName = value;
            }
        }

        public string DbServiceName
        {
            get
            {
                return m_strDbServiceName;
            }
            set
            {
                m_strDbServiceName = value;
            }
        }

        public IThumbnailDatabase ThumbnailDatabase
        {
            get
            {
                return m_ThumbnailDatabase;
            }
            set
            {
                m_ThumbnailDatabase = value;
            }
        }

        /// <summary>
        /// Runs cmd as a scalar and converts the returned value to int. A null result and any
        /// NpgsqlException both give -1, so callers that test "&gt; 0" treat -1 and 0 alike as
        /// failure. The finally block closes and disposes the command and its connection on every
        /// path, so a command can't be executed again after passing through here. Exceptions other
        /// than NpgsqlException, such as a failed Convert, propagate to the caller after that
        /// cleanup.
        /// </summary>
        private int commandExecuteIntScalar(NpgsqlCommand cmd)
        {
            try
            {
                // Parameters still holding null must become DBNull before execution, or Npgsql
                // refuses them.
                nullsToDBNull(cmd);
                Object result = cmd.ExecuteScalar();
                if (result != null)
                {
                    return Convert.ToInt32(result);
                }
                return -1;
            }
            catch (NpgsqlException e)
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
        /// Npgsql refuses a parameter whose Value is null ("must be set"); this code means NULL by
        /// it, as the provider it was written for did, so null values are sent as DBNull.
        /// </summary>
        private static void nullsToDBNull(NpgsqlCommand cmd)
        {
            foreach (NpgsqlParameter parameter in cmd.Parameters)
            {
                if (parameter.Value == null)
                {
                    parameter.Value = DBNull.Value;
                }
            }
        }

        /// <summary>
        /// Runs cmd without reading a result set and returns true when the reported row count is
        /// zero or more. A negative count or any exception gives false, and an exception is
        /// reported together with the command text. Like commandExecuteIntScalar, it disposes the
        /// command and connection in every case.
        /// </summary>
        private bool commandExecuteNonQuery(NpgsqlCommand cmd)
        {
            try
            {
                nullsToDBNull(cmd);
                intResult = cmd.ExecuteNonQuery();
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
        private void disposeDataItems(NpgsqlCommand cmd, DataTable dt, System.Data.Common.DataAdapter da)
        {
            // The connection is closed and disposed only when it is not already closed; the
            // command itself is disposed either way.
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
        /// Does the same cleanup as the three-argument overload and also disposes a reader; here
        /// the connection is disposed whether or not it was still open. Methods that read through a
        /// reader use this overload so the reader is released together with its command.
        /// </summary>
        private void disposeDataItems(NpgsqlCommand cmd, DataTable dt, NpgsqlDataAdapter da, System.Data.Common.DbDataReader reader)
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
        /// Shorthand overloads that pass null for the missing arguments and forward to the
        /// three-argument version.
        /// </summary>
        private void disposeDataItems(NpgsqlCommand cmd)
        {
            disposeDataItems(cmd, null, null);
        }

        private void disposeDataItems(NpgsqlCommand cmd, DataTable dt)
        {
            disposeDataItems(cmd, dt, null);
        }

        /// <summary>
        /// Builds a command on its own new connection and opens that connection, so each caller
        /// owns one connection per command and must release both through disposeDataItems or a
        /// commandExecute helper. If Open throws an NpgsqlException, the error is reported and the
        /// command is still returned with its connection closed. CommandType is set to
        /// StoredProcedure last, so strCmdText is taken as a function name unless the caller
        /// changes the type afterwards, as ExecuteSelectQuery does.
        /// </summary>
        private NpgsqlCommand SetCommand(string strCmdText)
        {
            // Placed at top to avoid InvalidOperationException being thrown when try to get DataSource in the catch block
            NpgsqlConnection conn = new NpgsqlConnection(ConnectionString);

            NpgsqlCommand result = new NpgsqlCommand(strCmdText, conn);
            result.CommandTimeout = m_CommandTimeOut;

            try
            {
                conn.Open();

                // A change is logged only once a previous server is known. On the first open
                // m_LastServer is empty and nothing is written; if it held "db1" and this
                // connection reports "db2", one line naming both servers is logged.
                if (!string.IsNullOrEmpty(m_LastServer) && m_LastServer != conn.DataSource
                    && ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog(
                        "SQL Server failover. Former server is " + m_LastServer + ". Current server is " +
                        conn.DataSource);
                }

                // Updated only after a successful open, since a failed Open jumps straight to the
                // catch.
                m_LastServer = conn.DataSource;
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
                }
            }

            result.CommandType = System.Data.CommandType.StoredProcedure;
            return result;
        }

        /// <summary>
        /// Checks that a connection can be opened, loads languages and units while it is open, then
        /// connects the thumbnail database. It returns false if the open or the loading throws an
        /// NpgsqlException, or if the thumbnail connect throws anything. Other exceptions from the
        /// first block propagate after the finally has closed and disposed the connection.
        /// </summary>
        public bool Connect()
        {
            NpgsqlConnection connPostgres = new NpgsqlConnection(ConnectionString);

            try
            {
                connPostgres.Open();

                LanguagesLoad();

                // load units
                AllUnits.LoadUnits(OwnerProject);
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
                }
                return false;
            }
            finally
            {
                // Runs on success and failure alike, so the probe connection never outlives this
                // method.
                if (connPostgres.State == ConnectionState.Open)
                {
                    connPostgres.Close();
                }
                connPostgres.Dispose();
            }

            try
            {
                // Reached only after the main connection succeeded; a null thumbnail database is
                // skipped and counts as success.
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
        /// Calls the getserverdatetime function and returns its value, or DateTime.MinValue when
        /// the scalar is null. There is no catch here, so a failure in ExecuteScalar reaches the
        /// caller and the cleanup call below is skipped.
        /// </summary>
        public DateTime GetServerDateTime()
        {
            NpgsqlCommand cmd = SetCommand("getserverdatetime");

            object dt = cmd.ExecuteScalar();

            disposeDataItems(cmd, null, null);

            if (dt != null)
            {
                return Convert.ToDateTime(dt);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Runs selectQueryString as plain SQL and returns the filled table. On an NpgsqlException
        /// the error is reported and the table comes back holding whatever rows were loaded, which
        /// may be none. Command, connection and adapter are released in every case, while the table
        /// itself is handed to the caller.
        /// </summary>
        public DataTable ExecuteSelectQuery(string selectQueryString)
        {
            NpgsqlCommand cmd = SetCommand(selectQueryString);
            // Replaces the StoredProcedure type set by SetCommand, since the query here is SQL
            // text.
            cmd.CommandType = CommandType.Text;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);

            }
            catch (NpgsqlException e)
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
        /// Works like the single-argument overload, but exposes the running command through
        /// commandToCancel and m_ExecutingCommand so the search can be cancelled while Fill blocks.
        /// An NpgsqlException is stored in refexception as well as reported; when no error occurs,
        /// refexception is left as the caller passed it.
        /// </summary>
        public DataTable ExecuteSelectQuery(string selectQueryString, ref System.Data.Common.DbCommand commandToCancel, ref System.Data.Common.DbException refexception)
        {
            NpgsqlCommand cmd = SetCommand(selectQueryString);
            cmd.CommandType = CommandType.Text;
            commandToCancel = cmd;
            // Set before Fill so CancelExecutingCommand can reach the command for the whole time
            // the query runs.
            m_ExecutingCommand = cmd;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);

            }
            catch (NpgsqlException e)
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
                // Cleared before disposal, so a CancelExecutingCommand call after this point finds
                // nothing to cancel.
                m_ExecutingCommand = null;
                disposeDataItems(cmd, null, da);
            }

            return dt;
        }

        /// <summary>
        /// Cancels the search that ExecuteSelectQuery (the overload that hands out its command) is
        /// running, if any.
        /// </summary>
        public void CancelExecutingCommand()
        {
            // The field is read once into a local, so a concurrent reset to null between the check
            // and Cancel can't lead to a null dereference.
            NpgsqlCommand cmd = m_ExecutingCommand;
            if (cmd != null)
            {
                cmd.Cancel();
            }
        }

        /// <summary> Gets templates of given type. </summary>
        /// <param name="templateType">Requested template type</param>
        /// <returns> CasObject: CasTemplate instance
        /// Null value - no such template found </returns>
        public CasObject TemplateGet(CasObjectType templateType)
        {
            NpgsqlCommand cmd = SetCommand("templateget");

            // The enum value is narrowed to short to match the Smallint parameter.
            cmd.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlDbType.Smallint)).Value = (short)templateType;

            CasObject template = null;
            NpgsqlDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                // Only the first row is used: CreateObject turns it into a CasObject and
                // MetadataGets is then called on it. The method returns null when no row matches
                // or when an NpgsqlException occurs. The finally block disposes the reader,
                // command and connection, and it also runs after the return inside the try.
                if (reader.Read())
                {
                    template = CasObject.CreateObject(reader, OwnerProject);
                    MetadataGets(template);
                }

                return template;
            }

            catch (NpgsqlException e)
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
            // Runs two stored procedures in sequence. For any subtype other than GenericTemplate,
            // templatechangetypeall runs first with the old type, and a result of exactly 0 ends
            // the method with false. Then templatechangetype sets the new type on the object. A
            // result above 0 counts as success, after which the object's name is saved as a
            // metadata item and an edit action is logged.
            bool success = false;

            NpgsqlCommand cmd = SetCommand("templatechangetypeall");
            try
            {
                // take away linking of all assets of given type
                if (obj.ObjectSubType != CasObjectType.GenericTemplate)
                {
                    cmd.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlDbType.Smallint)).Value = (short)151;
                    cmd.Parameters.Add(new NpgsqlParameter("p_poldtype", NpgsqlDbType.Smallint)).Value =
                        (short)(int)(obj.ObjectSubType);
                    cmd.Parameters.Add(new NpgsqlParameter("p_pobjecttype", NpgsqlDbType.Smallint)).Value = (short)15;

                    // Only 0 stops here; -1, from a null result or a database error, lets the
                    // method continue to the second call.
                    if (commandExecuteIntScalar(cmd) == 0)
                    {
                        return false;
                    }

                    cmd.Parameters.Clear();
                }

                disposeDataItems(cmd, null, null);
                // commandExecuteIntScalar has already disposed cmd and its connection, so the
                // second procedure needs a new command from SetCommand.
                cmd = SetCommand("templatechangetype");

                cmd.Parameters.Add(new NpgsqlParameter("p_pobjectid", NpgsqlDbType.Integer)).Value = obj.ObjectID;
                cmd.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlDbType.Smallint)).Value = (short)(int)obj.ObjectSubType;

                success = commandExecuteIntScalar(cmd) > 0;

                if (success == true)
                {
                    CasMetadataItem mdi;
                    // add to meta data [Template type]
                    mdi = obj.Metadata.AddItem(CFields.Elnenor_Name, obj.ObjectName);
                    // The metadata item is saved only when AddItem returned one.
                    if (mdi != null)
                    {
                        obj.Metadata.Save(mdi);
                    }

                    AddAction(CasActionGroup.Object,
                                        obj.ObjectName,
                                        CasActionType.Edit,
                                        PredefinedLang.strLangLogTemplateTypeChanged,
                                        obj.ObjectID,
                                        null);
                }
            }
            catch (NpgsqlException e)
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
        /// Removes the stored criteria field list; CriteriaFieldsAdd calls it before writing the
        /// new list.
        /// </summary>
        private void CriteriaFieldsDelete()
        {
            NpgsqlCommand cmd = SetCommand("criteriaFieldsDelete");

            try
            {
                commandExecuteNonQuery(cmd);

            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("CriteriaFieldsDelete: ", e));
                }
            }
        }

        /// <summary>
        /// Replaces the criteria field list. It deletes all entries, then calls criteriaFieldsAdd
        /// once per field on a single command, changing only the p_pfieldid value between
        /// executions. No transaction is opened, so a failure partway leaves the fields already
        /// written, and exceptions from ExecuteNonQuery are not caught here.
        /// </summary>
        public void CriteriaFieldsAdd(CasFieldCollection selectedFields)
        {
            CriteriaFieldsDelete();

            NpgsqlCommand cmd = SetCommand("criteriaFieldsAdd");
            // Added with a null value as a placeholder; each loop pass sets the real field id
            // before executing.
            cmd.Parameters.AddWithValue("p_pfieldid", null);

            foreach (CasField fld in selectedFields)
            {
                cmd.Parameters["p_pfieldid"].Value = fld.ID;
                cmd.ExecuteNonQuery();
            }

            disposeDataItems(cmd, null, null);
        }

        /// <summary>
        /// Reads the saved criteria field ids and refills selectedFields with the matching CasField
        /// objects from FieldGet. The collection is cleared first, so it ends up holding only the
        /// resolved fields and not earlier content. Ids for which FieldGet returns null are
        /// skipped, and an empty result leaves the collection empty.
        /// </summary>
        public void CriteriaFieldsGetAll(CasFieldCollection selectedFields)
        {
            NpgsqlCommand cmd = SetCommand("criteriafieldsgetall");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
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
                    CasField cf = this.FieldGet(Convert.ToInt32(dr["FieldID"]));
                    if (cf != null)
                    {
                        selectedFields.Add(cf);
                    }
                }
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("CriteriaFieldsGetAll: ", e));
                }
            }
            finally
            {
                disposeDataItems(cmd, dt, da);
            }
        }

        /// <summary>
        /// Inserts each row of dtUnitCat through unitcategoryadd on one reused command, binding the
        /// ID and Name values as they are. There is no catch: an exception from any row propagates
        /// after the finally releases the command, and rows inserted before it stay. The method
        /// returns true whenever the loop completes, including for an empty table.
        /// </summary>
        public bool UnitCategoryAdd(DataTable dtUnitCat)
        {
            NpgsqlCommand cmd = SetCommand("unitcategoryadd");
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Smallint, 1);
            cmd.Parameters.Add("p_pname", NpgsqlDbType.Varchar, 50);

            try
            {
                foreach (DataRow ucDr in dtUnitCat.Rows)
                {
                    cmd.Parameters["p_pid"].Value = ucDr["ID"];
                    cmd.Parameters["p_pname"].Value = ucDr["Name"];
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
        /// Follows the same pattern as UnitCategoryAdd for units, but first converts each column to
        /// the parameter's CLR type. A value Convert can't handle, such as DBNull in Factor,
        /// therefore throws and stops the loop with earlier rows already inserted.
        /// </summary>
        public bool UnitAdd(DataTable dtUnits)
        {
            NpgsqlCommand cmd = SetCommand("unitadd");
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_pname", NpgsqlDbType.Varchar, 25);
            cmd.Parameters.Add("p_pdescription", NpgsqlDbType.Varchar, 100);
            cmd.Parameters.Add("p_pcategory", NpgsqlDbType.Smallint, 1);
            cmd.Parameters.Add("p_pprimary", NpgsqlDbType.Boolean, 1);
            cmd.Parameters.Add("p_pissystemunit", NpgsqlDbType.Boolean, 1);
            cmd.Parameters.Add("p_pfactor", NpgsqlDbType.Double, 8);

            try
            {
                foreach (DataRow unitDr in dtUnits.Rows)
                {
                    cmd.Parameters["p_pid"].Value = Convert.ToInt32(unitDr["ID"]);
                    cmd.Parameters["p_pname"].Value = unitDr["Name"];
                    cmd.Parameters["p_pdescription"].Value = unitDr["Description"];
                    cmd.Parameters["p_pcategory"].Value = Convert.ToInt32(unitDr["Category"]);
                    cmd.Parameters["p_pprimary"].Value = Convert.ToBoolean(unitDr["Primary"]);
                    cmd.Parameters["p_pissystemunit"].Value = Convert.ToBoolean(unitDr["IsSystemUnit"]);
                    cmd.Parameters["p_pfactor"].Value = Convert.ToDouble(unitDr["Factor"]);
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
            // Loads all units into a table and turns each row into a CasUnit with createUnit; an
            // empty result gives an empty list. There is no exception handling, so a failed Fill
            // reaches the caller.
            NpgsqlCommand cmd = SetCommand("unitgetall");
            DataTable dt = new DataTable();
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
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
            NpgsqlCommand cmd = SetCommand("unitcategoryget");

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable dt = new DataTable();

            try
            {
                // On an NpgsqlException the error is reported and the table is returned empty or
                // partly filled.
                da.Fill(dt);
            }
            catch (NpgsqlException e)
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

        public bool UnitUpdate(CasUnit unit)
        {
            // Updates only the ID, name and description of the unit. It returns true when
            // commandExecuteNonQuery reports a non-negative row count; that helper also disposes
            // the command.
            NpgsqlCommand cmd = SetCommand("unitupdate");
            cmd.Parameters.Add("p_pid", NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_pname", NpgsqlDbType.Varchar, 25);
            cmd.Parameters.Add("p_pdescription", NpgsqlDbType.Varchar, 100);

            cmd.Parameters["p_pid"].Value = unit.ID;
            cmd.Parameters["p_pname"].Value = unit.Name;
            cmd.Parameters["p_pdescription"].Value = unit.Description;
            return commandExecuteNonQuery(cmd);
        }

        /// <summary> Get units by category. </summary>
        /// <param name="categoryID">Category ID.</param>
        /// <returns> List<CasUnit>: CasUnit units collection. </returns>
        public List<CasUnit> UnitsGetByCategory(int categoryID)
        {
            // Category 0 returns an empty list without a query, and so does a query that finds no
            // rows. If Fill throws an NpgsqlException, result is still null when returned, so
            // callers can get null as well as an empty list.
            List<CasUnit> result = null;
            if (categoryID == 0)
            {
                return new List<CasUnit>(0);
            }

            NpgsqlCommand cmd = SetCommand("unitgetbycategory");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);

            // The int category id is bound to a Smallint parameter.
            cmd.Parameters.Add(new NpgsqlParameter("p_pcategoryid", NpgsqlDbType.Smallint)).Value = categoryID;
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

            catch (NpgsqlException e)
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

            return result;
        }

        /// <summary> Get unit by ID. </summary>
        /// <param name="ID">Unit ID.</param>
        /// <returns> CasUnit - the requested unit</returns>
        public CasUnit UnitGet(int ID)
        {
            // ID 0 returns default(CasUnit) without touching the database.
            if (ID == 0)
            {
                return default(CasUnit);
            }

            NpgsqlCommand cmd = SetCommand("unitget");

            cmd.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Integer)).Value = ID;
            // The reader is opened with SingleRow outside the try, so an error from ExecuteReader
            // reaches the caller. Errors while reading are reported and also give
            // default(CasUnit). The finally block disposes the reader and connection even after
            // the return inside the try.
            NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
            try
            {
                if (reader.Read())
                {
                    return createUnit(reader);
                }
            }
            catch (NpgsqlException e)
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
                // A delete result of 0 or -1 ends the method here without writing any bound
                // fields.
                return;
            }

            // fields with given id should have no bound fields
            NpgsqlCommand cmd = SetCommand("boundfieldsadd");
            // One command is reused for every bound field: p_pfieldid is set once and
            // p_pboundfieldid on each pass. Exceptions from ExecuteNonQuery are not caught, and
            // rows already added stay.
            cmd.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pboundfieldid", NpgsqlDbType.Integer);

            cmd.Parameters["p_pfieldid"].Value = boundField.ID;

            foreach (CasField fld in boundField.BoundFields)
            {
                cmd.Parameters["p_pboundfieldid"].Value = fld.ID;
                cmd.ExecuteNonQuery();
            }

            disposeDataItems(cmd, null, null);
        }

        /// <summary> Deletes bound fields of specified operation field. </summary>
        /// <param name="boundField">CasField instance.</param>
        /// <returns> bool - true of false </returns>
        public bool BoundFieldsDelete(CasField boundField)
        {
            // Returns true only when boundfieldsdelete returns a value above 0; a null result or a
            // database error gives -1 and therefore false.
            NpgsqlCommand cmd = SetCommand("boundfieldsdelete");

            cmd.Parameters.Add(new NpgsqlParameter("p_pfieldid", NpgsqlDbType.Integer)).Value = boundField.ID;

            return commandExecuteIntScalar(cmd) > 0;
        }

        /// <summary> Get the bound fields. </summary>
        /// <param name="boundField">Field of the type bound</param>
        /// <returns> void</returns>
        public void BoundFieldsGet(CasField boundField)
        {
            // Replaces boundField.BoundFields with the rows from boundfieldsget. The list is
            // cleared only after a successful Fill, so on a database error the old entries remain.
            // Each row becomes a CasField, and fields with a UnitID above 0 get their unit loaded
            // through UnitGet, which opens its own connection for each field.
            NpgsqlCommand cmd = SetCommand("boundfieldsget");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            cmd.Parameters.Add(new NpgsqlParameter("p_pfieldid", NpgsqlDbType.Integer)).Value = boundField.ID;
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
                        cf.Unit = UnitGet(cf.UnitID);
                    }
                    boundField.BoundFields.Add(cf);
                    // Reset after the field has been added to the list, so each loaded field
                    // starts out not dirty.
                    cf.IsDirty = false;
                }
            }

            catch (NpgsqlException e)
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

        /// <summary> Adds new group and assigns its users to it</summary>
        /// <param name="newGroup">Group to add</param>
        /// <returns>bool - true - succeeded. false - failed </returns>
        public bool GroupAddWithUsers(CasGroup newGroup)
        {
            // Adds the group first and returns false if that fails. It then links each user with
            // GroupAddUser, whose results are not checked, so true means only that the group
            // itself was added.
            if (AddGroup(newGroup) == false)
            {
                return false;
            }

            foreach (CasUser us in newGroup.GroupUsers)
            {
                GroupAddUser(us.UserID, newGroup.GroupID);
            }
            return true;
        }

        public bool AddGroup(CasGroup newGroup)
        {
            if (newGroup.GroupID == null)
            {
                // A missing GroupID is filled with a new GUID string and written back to newGroup,
                // so the caller and GroupAddWithUsers use the same id.
                newGroup.GroupID = Guid.NewGuid().ToString();
            }

            NpgsqlCommand cmd = SetCommand("groupadd");
            cmd.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40)).Value = newGroup.GroupID;
            cmd.Parameters.Add(new NpgsqlParameter("p_pname", NpgsqlDbType.Varchar, 100)).Value = newGroup.GroupName;
            cmd.Parameters.Add(new NpgsqlParameter("p_pdescription", NpgsqlDbType.Varchar, 255)).Value = newGroup.Description;
            cmd.Parameters.Add(new NpgsqlParameter("p_pisfromactivedirectory", NpgsqlDbType.Boolean)).Value = newGroup.IsFromActiveDirectory;
            // When DomainName is null, the p_pdomainname parameter is left out of the call
            // entirely rather than sent as NULL.
            if (newGroup.DomainName != null)
            {
                cmd.Parameters.Add(new NpgsqlParameter("p_pdomainname", NpgsqlDbType.Varchar, 100)).Value = newGroup.DomainName;
            }

            // Success means the groupadd scalar is above 0; -1 from a null result or an error
            // gives false.
            return (commandExecuteIntScalar(cmd) > 0);
        }

        /// <summary>
        /// Adds a group from a DataRow, binding ID, Name and Description as they are.
        /// IsFromActiveDirectory and DomainName default to false and an empty string, and are taken
        /// from the row only when its table has those columns.
        /// </summary>
        public bool AddGroup(DataRow dr)
        {
            NpgsqlCommand cmd = SetCommand("groupadd");

            cmd.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40)).Value = dr["ID"];
            cmd.Parameters.Add(new NpgsqlParameter("p_pname", NpgsqlDbType.Varchar, 100)).Value = dr["Name"];
            cmd.Parameters.Add(new NpgsqlParameter("p_pdescription", NpgsqlDbType.Varchar, 255)).Value = dr["Description"];
            cmd.Parameters.Add(new NpgsqlParameter("p_pisfromactivedirectory", NpgsqlDbType.Boolean)).Value = false;
            cmd.Parameters.Add(new NpgsqlParameter("p_pdomainname", NpgsqlDbType.Varchar, 100)).Value = "";
            // Any exception while reading the optional columns is caught and ignored, so the
            // defaults set above stay in place for the call.
            try
            {
                if (dr.Table.Columns.Contains("IsFromActiveDirectory"))
                {
                    cmd.Parameters["p_pisfromactivedirectory"].Value = Convert.ToBoolean(dr["IsFromActiveDirectory"]);
                }
                if (dr.Table.Columns.Contains("DomainName"))
                {
                    cmd.Parameters["p_pdomainname"].Value = dr["DomainName"];
                }
            }
            catch
            { }

            return (commandExecuteIntScalar(cmd) > 0);
        }

        public bool GroupDeleteAll()
        {
            // Success is a groupdeleteall result above 0; a result of 0 counts as failure just as
            // -1 does.
            NpgsqlCommand cmd = SetCommand("groupdeleteall");
            return (commandExecuteIntScalar(cmd) > 0);
        }
    }
}
