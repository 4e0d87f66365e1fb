/*
 * Runs named PostgreSQL routines for master assets, summaries, OCR templates and attachments, and
 * maps their results into CasObject collections, DataTables, reference records or scalar values.
 * Most methods follow one pattern: get a command from SetCommand, bind typed parameters, execute
 * inside try, report NpgsqlException through the IApplicationInformer found with ServiceLocator,
 * and hand the command, table, adapter or reader to disposeDataItems in finally. On a caught error
 * the caller gets null, zero, false or an empty or partly filled result, depending on the method.
 * The year-and-month queries turn a calendar month into a half-open range of DateTime ticks. OCR
 * template saving chains a delete, a master insert and one insert per match, and the bin summary
 * runs three routines in a fixed order and packs their tables into one DataSet.
 */
using System;
using System.Data;
using Elnenor.MAM.Services;
using Elnenor.Library.OCR;
using Elnenor.Library.Enums;
using System.Collections.Generic;
using Npgsql;
using NpgsqlTypes;
using System.Linq;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        #region Misc Methods
        /// <summary>
        /// Looks up a single Master object by its file signature and returns the first row only. It
        /// returns null both when no row matches and when a database error was caught, so callers
        /// cannot tell the two apart.
        /// </summary>
        public CasObject MasterAssetExists(string fileSignature)
        {
            var cmd = SetCommand("masterassetexists");
            // The varchar size of 64 is part of the parameter definition, so a signature longer
            // than this is constrained by the parameter rather than checked here.
            cmd.Parameters.Add("p_pfilesignature", NpgsqlTypes.NpgsqlDbType.Varchar, 64);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);

            cmd.Parameters["p_pfilesignature"].Value = fileSignature;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.Master;

            CasObject result = null;
            NpgsqlDataReader objReader = null;

            try
            {
                objReader = cmd.ExecuteReader();

                // Only one Read is done; any further rows are left unread and are released with
                // the reader in finally.
                if (objReader.Read())
                {
                    result = new CasObject();
                    // The owner project is set before Assign copies the reader's columns into the
                    // new object.
                    result.OwnerProject = this.OwnerProject;
                    CasObject.Assign(result, objReader);
                }
            }
            catch (NpgsqlException ex)
            {
                // The error is reported only when GetService returns an informer; otherwise the
                // exception is swallowed and the method still returns null.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MasterAssetExists: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                // The reader is passed as the fourth argument so it is released together with the
                // command, whether or not the query threw.
                disposeDataItems(cmd, null, null, objReader);
            }
            return result;
        }

        /// <summary>
        /// Returns the objects of type VirtualSource that share the given file signature. A null or
        /// empty signature short-circuits to null without touching the database, a query with no
        /// rows gives an empty collection, and a caught NpgsqlException gives null.
        /// </summary>
        public CasObjectCollection ObjectGetRelatedAssets(string fileSignature)
        {
            if (string.IsNullOrEmpty(fileSignature))
                return null;

            var cmd = SetCommand("objectgetrelatedassets");
            cmd.Parameters.Add("p_pfilesignature", NpgsqlTypes.NpgsqlDbType.Varchar, 64);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);

            cmd.Parameters["p_pfilesignature"].Value = fileSignature;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.VirtualSource;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable objTable = new DataTable();

            try
            {
                // Fill loads every row into the DataTable first, so the loop below works on an
                // in-memory copy and no reader stays open while CasObjects are built.
                da.Fill(objTable);

                CasObjectCollection results = new CasObjectCollection();
                foreach (DataRow row in objTable.Rows)
                {
                    CasObject obj = new CasObject();
                    CasObject.Assign(obj, row);
                    // Here the owner project is assigned after Assign, unlike in
                    // MasterAssetExists, where it is assigned before.
                    obj.OwnerProject = this.OwnerProject;

                    results.Add(obj);
                }
                return results;
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MasterAssetExists: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, objTable, da);
            }
            // Reached only after a caught NpgsqlException, since the try block returns the
            // collection on success.
            return null;
        }

        /// <summary>
        /// This overload selects Master objects by size through the routine masterassetgetbysize,
        /// passing the bounds unchanged together with the fixed field id 1032. Whether the bounds
        /// are inclusive is decided inside the routine.
        /// </summary>
        public CasObjectCollection MasterAssetsGetByCategory(long minSize, long maxSize)
        {
            var cmd = SetCommand("masterassetgetbysize");

            cmd.Parameters.Add("p_pminsize", NpgsqlTypes.NpgsqlDbType.Bigint);
            cmd.Parameters.Add("p_pmaxsize", NpgsqlTypes.NpgsqlDbType.Bigint);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer);

            cmd.Parameters["p_pminsize"].Value = minSize;
            cmd.Parameters["p_pmaxsize"].Value = maxSize;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.Master;
            cmd.Parameters["p_pfieldid"].Value = 1032;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable objTable = new DataTable();
            try
            {
                da.Fill(objTable);

                CasObjectCollection results = new CasObjectCollection();
                foreach (DataRow row in objTable.Rows)
                {
                    CasObject obj = new CasObject();
                    CasObject.Assign(obj, row);
                    obj.OwnerProject = this.OwnerProject;
                    results.Add(obj);
                }
                return results;
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MasterAssetsGetBySize: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, objTable, da);
            }
            return null;
        }

        /// <summary>
        /// Selects Master objects whose asset type equals the given CasObjectType. Two type values
        /// are sent: the requested asset type, and the fixed Master object type that restricts the
        /// search to master records.
        /// </summary>
        public CasObjectCollection MasterAssetsGetByCategory(CasObjectType type)
        {
            var cmd = SetCommand("masterassetgetbytype");

            cmd.Parameters.Add("p_passettype", NpgsqlTypes.NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);

            cmd.Parameters["p_passettype"].Value = (int)type;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.Master;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable objTable = new DataTable();
            try
            {
                da.Fill(objTable);

                CasObjectCollection results = new CasObjectCollection();
                foreach (DataRow row in objTable.Rows)
                {
                    CasObject obj = new CasObject();
                    CasObject.Assign(obj, row);
                    obj.OwnerProject = this.OwnerProject;
                    results.Add(obj);
                }
                return results;
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MasterAssetGetByType: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, objTable, da);
            }
            return null;
        }

        /// <summary>
        /// Selects Master objects for one calendar month by sending a tick range to
        /// masterassetgetbydate with the fixed field id 1010.
        /// </summary>
        public CasObjectCollection MasterAssetsGetByCategory(int year, int month)
        {
            var cmd = SetCommand("masterassetgetbydate");

            cmd.Parameters.Add("p_pmin", NpgsqlTypes.NpgsqlDbType.Bigint);
            cmd.Parameters.Add("p_pmax", NpgsqlTypes.NpgsqlDbType.Bigint);
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);

            // An invalid year or month makes the DateTime constructor throw
            // ArgumentOutOfRangeException here, before the try block, so it reaches the caller
            // unreported.
            DateTime dt_min = new DateTime(year, month, 1);
            // AddMonths rolls over the year correctly: for month 12 the range runs from the first
            // of December to the first of January of the next year. The upper bound is the start
            // of the following month, so the range is meant as half-open.
            DateTime dt_max = dt_min.AddMonths(1);
            // Ticks are 100-nanosecond intervals counted from the start of year 1, so both bounds
            // go to the database as 64-bit integers rather than as date values.
            cmd.Parameters["p_pmin"].Value = dt_min.Ticks;
            cmd.Parameters["p_pmax"].Value = dt_max.Ticks;

            cmd.Parameters["p_pfieldid"].Value = 1010;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.Master;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable objTable = new DataTable();
            try
            {
                da.Fill(objTable);

                CasObjectCollection results = new CasObjectCollection();
                foreach (DataRow row in objTable.Rows)
                {
                    CasObject obj = new CasObject();
                    CasObject.Assign(obj, row);
                    obj.OwnerProject = this.OwnerProject;
                    results.Add(obj);
                }
                return results;
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MasterAssetGetByDate: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, objTable, da);
            }
            return null;
        }

        /// <summary>
        /// Counts what the matching month query would return, using the same tick range and the
        /// same parameters against masterassetgetbydatecount.
        /// </summary>
        public long MasterAssetsGetByCategoryCount(int year, int month)
        {
            var cmd = SetCommand("masterassetgetbydatecount");

            cmd.Parameters.Add("p_pmin", NpgsqlTypes.NpgsqlDbType.Bigint);
            cmd.Parameters.Add("p_pmax", NpgsqlTypes.NpgsqlDbType.Bigint);
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);

            DateTime dt_min = new DateTime(year, month, 1);
            DateTime dt_max = dt_min.AddMonths(1);
            cmd.Parameters["p_pmin"].Value = dt_min.Ticks;
            cmd.Parameters["p_pmax"].Value = dt_max.Ticks;

            cmd.Parameters["p_pfieldid"].Value = 1010;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.Master;

            try
            {
                Object res = cmd.ExecuteScalar();
                // ExecuteScalar yields null when there are no rows and DBNull when the value is
                // SQL NULL. Both fall through to the return of 0, the same result as a caught
                // error.
                if (res != null && res != DBNull.Value)
                {
                    // Convert.ToInt64 accepts whatever numeric type the routine returns, for
                    // example an int or a bigint count.
                    return Convert.ToInt64(res);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MasterAssetGetByDateCount: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return 0;
        }

        public DateTime GetOldestDate()
        {
            return GetOldestOrNewestDate(false);
        }

        public DateTime GetNewestDate()
        {
            return GetOldestOrNewestDate(true);
        }

        /// <summary>
        /// Picks the routine by the flag: true runs getnewestdate and false runs getoldestdate.
        /// Both use the same field id and Master type, and the scalar is read as ticks.
        /// </summary>
        private DateTime GetOldestOrNewestDate(bool newest)
        {
            var cmd = SetCommand(newest ? "getnewestdate" : "getoldestdate");

            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pobjecttype", NpgsqlTypes.NpgsqlDbType.Integer);

            cmd.Parameters["p_pfieldid"].Value = 1010;
            cmd.Parameters["p_pobjecttype"].Value = (int)CasObjectType.Master;

            // There is no try block here, so an exception from ExecuteScalar goes straight to the
            // caller of GetOldestDate or GetNewestDate.
            Object res = cmd.ExecuteScalar();
            disposeDataItems(cmd, null, null);

            if (res != null && res != DBNull.Value)
            {
                // The stored value is taken as a tick count. For example, 0 gives
                // DateTime.MinValue, and a negative value or one above DateTime.MaxValue.Ticks
                // makes the constructor throw.
                return new DateTime(Convert.ToInt64(res));
            }
            // DateTime.MinValue stands for "no value" when the routine returns no row or NULL, so
            // callers should compare against it before using the date.
            return DateTime.MinValue;
        }
        #endregion

        #region Time Filter Methods
        /// <summary>
        /// Reads the single-row popularity reference into a new MtsPopularityReference. If no row
        /// comes back or an error is caught, the returned object keeps its constructor defaults and
        /// UpdatedTime is not set.
        /// </summary>
        public MtsPopularityReference PopularityGetReference()
        {
            var cmd = SetCommand("popularitygetreference");
            MtsPopularityReference results = new MtsPopularityReference();
            NpgsqlDataReader objReader = null;
            try
            {
                // CommandBehavior.SingleRow tells the provider that only the first row is needed,
                // which matches the single Read below.
                objReader = cmd.ExecuteReader(CommandBehavior.SingleRow);

                if (objReader.Read())
                {
                    // Both counts default to 1 before the columns are read, so a NULL column
                    // leaves 1 in place instead of 0. A caller that divides by these counts
                    // therefore never sees a zero from a NULL column.
                    results.ViewCount = 1;
                    results.RetrieveCount = 1;

                    if (!Convert.IsDBNull(objReader["ViewCount"]))
                        results.ViewCount = Convert.ToInt32(objReader["ViewCount"]);

                    if (!Convert.IsDBNull(objReader["RetrieveCount"]))
                        results.RetrieveCount = Convert.ToInt32(objReader["RetrieveCount"]);

                    // UpdatedTime records local time when the reference was read, not a time
                    // stored in the database.
                    results.UpdatedTime = DateTime.Now;
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("PopularityGetReference", ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null, objReader);
            }
            return results;
        }
        #endregion

        #region ReplaceIP
        /// <summary>
        /// Runs the replaceip routine with the old address, the new address and the computer name.
        /// Errors are reported and then swallowed, so the caller gets no sign that the call failed.
        /// </summary>
        public void ReplaceIP(string oldIP, string newIP, string computerName)
        {
            var cmd = SetCommand("replaceip");

            cmd.Parameters.Add("p_poldip", NpgsqlTypes.NpgsqlDbType.Varchar, 25);

            cmd.Parameters.Add("p_pnewip", NpgsqlTypes.NpgsqlDbType.Varchar, 25);

            cmd.Parameters.Add("p_pcomputername", NpgsqlTypes.NpgsqlDbType.Varchar, 255);

            cmd.Parameters["p_poldip"].Value = oldIP;
            cmd.Parameters["p_pnewip"].Value = newIP;
            cmd.Parameters["p_pcomputername"].Value = computerName;

            try
            {
                // nullsToDBNull runs after every parameter value is assigned, so it sees each
                // argument, including any that were passed as null.
                nullsToDBNull(cmd);
                cmd.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ReplaceIP: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
        }
        #endregion

        /// <summary>
        /// Reads the maximum lengths for each media kind from one row. A NULL column becomes 0, and
        /// when no row is returned or an error is caught, the fields keep their defaults and
        /// UpdatedTime stays unset.
        /// </summary>
        public MtsLengthReference AssetLengthGetReference()
        {
            var cmd = SetCommand("assetlengthgetreference");
            var results = new MtsLengthReference();
            NpgsqlDataReader objReader = null;
            try
            {
                objReader = cmd.ExecuteReader(CommandBehavior.SingleRow);

                if (objReader.Read())
                {
                    results.MaxVideoLength = objReader["MaxVideoLength"] == DBNull.Value ? 0 : Convert.ToInt64(objReader["MaxVideoLength"]);
                    results.MaxAudioLength = objReader["MaxAudioLength"] == DBNull.Value ? 0 : Convert.ToInt64(objReader["MaxAudioLength"]);
                    // MaxImgResolution is filled from the column named MaxImageLength; the column
                    // name and the property name differ.
                    results.MaxImgResolution = objReader["MaxImageLength"] == DBNull.Value ? 0 : Convert.ToInt64(objReader["MaxImageLength"]);
                    results.MaxDocLength = objReader["MaxDocLength"] == DBNull.Value ? 0 : Convert.ToInt64(objReader["MaxDocLength"]);
                    results.UpdatedTime = DateTime.Now;
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AssetLengthGetReference", ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null, objReader);
            }
            return results;
        }

        /// <summary>
        /// Sends the status as an integer to the routine objectgetarchivefailedobjects and builds
        /// the result from the ids it returns.
        /// </summary>
        public CasObjectCollection ObjectsGetByStatus(CasObjectStatus status)
        {
            var cmd = SetCommand("objectgetarchivefailedobjects");

            cmd.Parameters.AddWithValue("p_pstatus", (int)status);

            NpgsqlDataReader objReader = null;
            try
            {
                CasObjectCollection results = new CasObjectCollection();
                objReader = cmd.ExecuteReader();
                while (objReader.Read())
                {
                    // The first column of each row is read as an int id, and the full object is
                    // then loaded with ObjectGet. The collection therefore holds one entry per
                    // returned row, in the order the reader returns them.
                    results.Add(this.ObjectGet(objReader.GetInt32(0)));
                }
                return results;
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null, objReader);
            }
            return null;
        }

        #region OCR and Folio
        /// <summary>
        /// Loads every OCR template, then loads the field-block matches for each one with a
        /// separate OCRTemplateGetMatchesOf call.
        /// </summary>
        public List<OCRTemplate> OCRTemplatesGet()
        {
            var cmd = SetCommand("ocrtemplatesget");
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataTable objTable = new DataTable();

            List<OCRTemplate> results = new List<OCRTemplate>();

            try
            {
                da.Fill(objTable);
                foreach (DataRow row in objTable.Rows)
                {
                    OCRTemplate temp = new OCRTemplate();
                    // These direct casts require ID to be an int and the two path and name columns
                    // to be non-null strings. A NULL makes the cast throw InvalidCastException,
                    // which the NpgsqlException catch below does not handle.
                    temp.TemplateID = (int)row["ID"];
                    temp.TemplateFilePath = (string)row["TemplateFilePath"];
                    temp.TemplateName = (string)row["TemplateName"];

                    var matches = OCRTemplateGetMatchesOf(temp.TemplateID);
                    // Clearing before AddRange ensures the template holds only the matches loaded
                    // from the database, whatever its constructor placed in the list.
                    temp.Matches.Clear();
                    temp.Matches.AddRange(matches);

                    results.Add(temp);
                }
            }
            catch (NpgsqlException)
            {
                // On a caught database error, the templates read so far stay in the returned list,
                // so the caller may receive a partial list.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplatesGet: CmdText=" + cmd.CommandText));
            }
            finally
            {
                disposeDataItems(cmd, objTable, da);
            }
            return results;
        }

        /// <summary>
        /// Saves a template as new rows. A TemplateID of -1 marks a template that is not yet
        /// stored; any other id has its old rows deleted first, and the template then receives the
        /// id of the newly inserted master row.
        /// </summary>
        public void OCRTemplatesAdd(OCRTemplate template)
        {
            try
            {
                if (template.TemplateID != -1)
                {
                    // OCRTemplatesDelete reports and swallows its own NpgsqlException, so a failed
                    // delete does not stop the insert that follows.
                    OCRTemplatesDelete(template.TemplateID);
                }

                var newTemplate = OCRTemplateAddMaster(template);
                // The new id is written back to the caller's object before the matches are
                // inserted, because each match row is keyed by this id.
                template.TemplateID = newTemplate;

                // Matches are added one call at a time with no transaction. If one fails, the
                // earlier ones stay in place, and the error is passed on to the caller.
                foreach (OCRFieldBlockMatch match in template.Matches)
                {
                    OCRTemplateAddMatch(template.TemplateID, match.BlockName, match.Field.ID);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplateAdd", ex));
                // The bare throw rethrows the original exception with its stack trace after it has
                // been reported.
                throw;
            }
        }

        /// <summary>
        /// Deletes the template with the given id. A database error is reported but not rethrown,
        /// so the caller continues as if the delete had worked.
        /// </summary>
        public void OCRTemplatesDelete(int templateID)
        {
            var cmd = SetCommand("ocrtemplatedelete");
            cmd.Parameters.AddWithValue("p_ptemplateid", templateID);

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplateDelete CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
        }

        #endregion

        #region FinderTree
        /// <summary>
        /// Get a DataTable returned by the given Command. 
        /// </summary>
        /// <param name="command">The Command to run.</param>
        /// <returns>A DataTable returned by the given Command.</returns>
        private System.Data.DataTable GetDataTableByCommand(NpgsqlCommand command)
        {
            // The caller keeps ownership of the command and must dispose it. Only the adapter and
            // the table are created here.
            System.Data.DataTable result = new System.Data.DataTable();
            // nullsToDBNull runs on the command before the adapter is built, so it acts on the
            // parameters the caller has already added.
            nullsToDBNull(command);
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(command);
            da.Fill(result);
            return result;
        }
        
        /// <summary>
        /// Gets bin summary of the given objectID parameter.
        /// </summary>
        /// <param name="id">ID of the object.</param>
        /// <returns>A 3 tabled DataSet containing the bin counts and non-bin counts of the child objects of the given objectID object.</returns>
        public System.Data.DataSet GetBinSummary(int id)
        {
            // Return value.
            System.Data.DataSet results = new System.Data.DataSet();

            // first, non-bin items.
            var cmdGetItemCount = this.SetCommand("getchildobjectcountbytype");
            cmdGetItemCount.Parameters.AddWithValue("p_pobjectid", id);

            System.Data.DataTable bintable;
            try
            {
                // There is no catch around these three queries, so a failure in any one of them
                // reaches the caller, and no DataSet is returned for the tables already loaded.
                bintable = GetDataTableByCommand(cmdGetItemCount);
                // Consumers can find the three tables either by these fixed names or by their
                // position in the DataSet, which follows the order in which they are added below.
                bintable.TableName = "table 1";
            }
            finally
            {
                // Each command is released in its own finally as soon as its table is loaded, so
                // only one command is live at a time.
                disposeDataItems(cmdGetItemCount);
            }

            // Next, bin counts.
            var cmdBinCount = this.SetCommand("getchildbincountbytype");
            cmdBinCount.Parameters.AddWithValue("p_pobjectid", id);

            System.Data.DataTable afterBinTable;
            try
            {
                afterBinTable = GetDataTableByCommand(cmdBinCount);
                afterBinTable.TableName = "table 2";
            }
            finally
            {
                disposeDataItems(cmdBinCount);
            }

            // Finally, non-bin objects and their values.
            var cmdNotBin = this.SetCommand("getchildnonbincountbytype");
            cmdNotBin.Parameters.AddWithValue("p_pobjectid", id);

            System.Data.DataTable aftertable;
            try
            {
                aftertable = GetDataTableByCommand(cmdNotBin);
                aftertable.TableName = "table 3";
            }
            finally
            {
                disposeDataItems(cmdNotBin);
            }

            // The tables are added only after all three queries have succeeded, so a returned
            // DataSet always holds exactly three tables.
            results.Tables.Add(bintable);
            results.Tables.Add(afterBinTable);
            results.Tables.Add(aftertable);

            return results;
        }
        /// <summary>
        /// Returns the rows of the getfieldsummary routine for one parent object and one field. Any
        /// exception is reported and yields the empty or partly filled table instead of an error.
        /// </summary>
        public System.Data.DataTable GetFieldSummary(int objectID, int fieldID)
        {
            var cmd = this.SetCommand("getfieldsummary");
            System.Data.DataTable result = new System.Data.DataTable();

            cmd.Parameters.AddWithValue("p_pparentobjectid", objectID);
            cmd.Parameters.AddWithValue("p_pfieldid", fieldID);

            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd);
            try
            {
                adapter.Fill(result);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetFieldSummary CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                // The table is not passed to disposeDataItems, because it is the return value and
                // must stay usable for the caller.
                disposeDataItems(cmd, null, adapter);
            }

            return result;

        }
        /// <summary>
        /// Checks if a StoredProcedure named spName exists in the database.
        /// </summary>
        /// <param name="spName">Name of the desired Stored Procedure.</param>
        /// <returns>True if the StoredProcedure exists, false otherwise.</returns>
        public bool StoredProcedureExists(string spName)
        {
            // This is plain SQL against the PostgreSQL system catalog pg_proc. The spname
            // placeholder is bound as a parameter, so the name is never pasted into the query
            // text.
            string commandText = "select count(*) from pg_proc where proname = @spname";
            var cmd = this.SetCommand(commandText);
            // Setting CommandType.Text makes the command run this SQL as a query instead of as a
            // routine name.
            cmd.CommandType = System.Data.CommandType.Text;
            // A null name is sent as DBNull. Because proname = NULL is never true in SQL, the
            // count is 0 and the method returns false.
            cmd.Parameters.AddWithValue("spname", (object)spName ?? DBNull.Value);

            // Overloaded functions share one proname, so the count can be greater than 1; any
            // value above 0 counts as the routine existing. There is no try block, so database
            // errors reach the caller.
            int returned = Convert.ToInt32(cmd.ExecuteScalar());

            disposeDataItems(cmd, null, null);

            return (returned > 0);
        }
        #endregion

        /// <summary>
        /// Returns the integers in the first column of every row from projectmaintenancecheck. The
        /// list is empty when no rows come back, and partly filled if an error is caught partway
        /// through.
        /// </summary>
        public List<int> ProjectMaintenanceCheck()
        {
            var cmd = this.SetCommand("projectmaintenancecheck");
            List<int> result = new List<int>();
            try
            {
                // The using blocks dispose the table and the adapter here, so only the command is
                // handed to disposeDataItems in finally.
                using (DataTable temptable = new DataTable())
                {
                    using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd))
                    {
                        adapter.Fill(temptable);

                        for (int i = 0; i < temptable.Rows.Count; i++)
                        {
                            result.Add(Convert.ToInt32(temptable.Rows[i][0]));
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ProjectMaintenanceCheck", ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }

            return result;
        }

        /// <summary>
        /// Update a definition package value.
        /// </summary>
        /// <param name="definition">The definition whose value needs to be updated.</param>
        /// <param name="oldValue">The old value that is being updated.</param>
        public void MetadataUpdateDefinitionPackageValue(MtsFieldDefinition definition, object oldValue)
        {
            // Nothing is written when there is no old value or the definition has no owner
            // package. In both cases the method returns before any command is created.
            if (oldValue == null) return;
            if (definition.OwnerPackage == null) return;

            var cmd = SetCommand("metadataupdatedefinitionpackagevalue");

            cmd.Parameters.Add("p_pdefinitionpackageid", NpgsqlTypes.NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pvalue_stringold", NpgsqlTypes.NpgsqlDbType.Varchar, 4000);
            cmd.Parameters.Add("p_pvalue_stringnew", NpgsqlTypes.NpgsqlDbType.Varchar, 4000);
            cmd.Parameters.Add("p_pvalue_numberold", NpgsqlTypes.NpgsqlDbType.Double);
            cmd.Parameters.Add("p_pvalue_numbernew", NpgsqlTypes.NpgsqlDbType.Double);

            cmd.Parameters["p_pdefinitionpackageid"].Value = definition.OwnerPackage.ID;
            try
            {
                // The content type decides which pair of value columns gets the old and new
                // values, and the other pair is set to DBNull. For any other content type both
                // branches are skipped and only the package id is assigned before nullsToDBNull
                // runs.
                if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.String)
                {
                    // The old and new values are assigned as objects, so their runtime types must
                    // fit the Varchar or Double parameter types when the command executes.
                    cmd.Parameters["p_pvalue_stringold"].Value = oldValue;
                    cmd.Parameters["p_pvalue_stringnew"].Value = definition.Value;
                    cmd.Parameters["p_pvalue_numberold"].Value = DBNull.Value;
                    cmd.Parameters["p_pvalue_numbernew"].Value = DBNull.Value;
                }
                else if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.Number)
                {
                    cmd.Parameters["p_pvalue_stringold"].Value = DBNull.Value;
                    cmd.Parameters["p_pvalue_stringnew"].Value = DBNull.Value;
                    cmd.Parameters["p_pvalue_numberold"].Value = oldValue;
                    cmd.Parameters["p_pvalue_numbernew"].Value = definition.Value;
                }

                nullsToDBNull(cmd);
                cmd.ExecuteNonQuery();
            }
            catch (NpgsqlException nex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MetadataUpdateDefinitionPackageValue", nex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
        }

        #region Editorial
        /// <summary>
        /// Loads every attachment of one object. For archive projects it also rewrites each
        /// attachment's paths using the archive project.
        /// </summary>
        public IEnumerable<MtsAttachment> ObjectAttachmentGetAll(int objectID)
        {
            var cmd = SetCommand("objectattachmentgetall");

            cmd.Parameters.AddWithValue("p_pobjectid", objectID);

            List<MtsAttachment> results = new List<MtsAttachment>();
            try
            {
                using (var da = new NpgsqlDataAdapter(cmd))
                {
                    using (DataTable objTable = new DataTable())
                    {
                        da.Fill(objTable);

                        // AddRange enumerates the Select right away, so every row is turned into
                        // an MtsAttachment before the using block disposes the table.
                        results.AddRange(objTable.Rows.Cast<DataRow>().Select((row) => MtsAttachment.CreateFromRow(row)));

                        // The path rewrite uses OwnerProject.ArchiveProject and runs only when the
                        // owning project's type is ARCHIVE.
                        if (this.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                        {
                            foreach (MtsAttachment result in results)
                            {
                                MtsAttachment.ReplacePathsWithIP(result, this.OwnerProject.ArchiveProject);
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // On a caught database error the method returns the list as it stands, which is
                // empty if the fill failed.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectAttachmentGetAll CmdText=" + cmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return results;
        }

        /// <summary>
        /// Returns true once the routine has run without a database error. The row count from
        /// ExecuteNonQuery is ignored, so true does not prove that an attachment with this id
        /// existed.
        /// </summary>
        public bool ObjectAttachmentDelete(int attachmentID)
        {
            try
            {
                // The using block disposes the command itself, so this method does not call
                // disposeDataItems.
                using (var cmd = SetCommand("objectattachmentdelete"))
                {
                    cmd.Parameters.AddWithValue("p_pattachmentid", attachmentID);
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (NpgsqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectAttachmentDelete", ex));
                return false;
            }
        }

        /// <summary>
        /// Updates the checksum value of an attachment
        /// </summary>
        /// <param name="attachmentID">The ID of attachment</param>
        /// <param name="value">The checksum to set</param>
        public void ObjectAttachmentSetChecksum(int attachmentID, string value)
        {
            try
            {
                // The checksum may be null; nullsToDBNull runs after both parameters are added and
                // before execution. A database error is reported and not rethrown, so the caller
                // is not told that the update failed.
                using (var cmd = SetCommand("objectattachmentsetchecksum"))
                {
                    cmd.Parameters.AddWithValue("p_pattachmentid", attachmentID);
                    cmd.Parameters.AddWithValue("p_pchecksum", value);
                    nullsToDBNull(cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (NpgsqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectAttachmentSetChecksum", ex));
            }
        }
        #endregion
    }
}
