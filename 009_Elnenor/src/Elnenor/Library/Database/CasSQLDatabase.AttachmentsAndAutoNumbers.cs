/*
 * Reads and writes attachment rows, auto-number counters, OCR template links, a speech-to-text
 * task queue and a few maintenance and lookup values in the project's SQL Server database. Each
 * method gets its command from SetCommand, binds parameters, runs it once and hands the command
 * and any adapter, table or reader to disposeDataItems or a using block. Most methods catch
 * SqlException, report it to the IApplicationInformer from ServiceLocator and return a fallback
 * such as null, false, -1, 0 or an empty list, so callers learn of a failure only through that
 * value. Attachments read while OwnerProject is an ARCHIVE project have their paths rewritten
 * through ReplacePathsWithIP before they are returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Library.OCR;
using PridaRex.Servers.MSTTS;
using Elnenor.MAM.Collections;

namespace Elnenor.Library.Database
{
    public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {

        #region Attachments
      
        /// <summary>
        /// Retrieves the value summary for the given field of the given parent object
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="fieldID"></param>
        /// <returns></returns>
        public DataTable GetFieldSummary(int objectID, int fieldID)
        {
            SqlCommand aCmd;
            aCmd = SetCommand("GetFieldSummary");

            DataTable dt = new DataTable();
            aCmd.Parameters.AddWithValue("@pParentObjectID", objectID);
            aCmd.Parameters.AddWithValue("@pFieldID", fieldID);

            SqlDataAdapter da = new SqlDataAdapter(aCmd);
            // Unlike most methods here, this catches every exception type from Fill, so the caller
            // always gets a table back, empty when the query fails.
            try
            {
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("GetFieldSummary" + " CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                // The table is left out of disposeDataItems because it is the return value; only
                // the command and adapter are handed over.
                disposeDataItems(aCmd, null, da);
            }
            return dt;

        }


        /// <summary>
        /// Runs the project maintenance check and returns the values of the first result column
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<int> ProjectMaintenanceCheck()
        {
            System.Collections.Generic.List<int> results = new System.Collections.Generic.List<int>();
            SqlCommand aCmd;
            aCmd = SetCommand("ProjectMaintenanceCheck");
            try
            {
                using (DataTable aTable = new DataTable())
                {
                    using (SqlDataAdapter da = new SqlDataAdapter(aCmd))
                    {
                        da.Fill(aTable);
                        // Only the first column of each row is kept, converted to int and in row
                        // order; a failed query leaves the list empty rather than null.
                        for (int i = 0; i < aTable.Rows.Count; i++)
                        {
                            results.Add(Convert.ToInt32(aTable.Rows[i][0]));
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("ProjectMaintenanceCheck", ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            return results;
        }

        /// <summary>
        /// Use when changing a package ContentType:String/Number. It will update the PACKAGE tables
        /// with correct information.
        /// </summary>
        /// <param name="definition"></param>
        /// <param name="oldValue"></param>
        public void MetadataUpdateDefinitionPackageValue(MtsFieldDefinition definition, object oldValue)
        {
            // Without an old value or an owning package there is nothing to bind, so the method
            // returns before any command is created.
            if (oldValue == null)
                return;
            if (definition.OwnerPackage == null)
                return;

            SqlCommand aUpdateCmd = SetCommand("MetadataUpdateDefinitionPackageValue");
            aUpdateCmd.Parameters.Add("@pDefinitionPackageID", SqlDbType.Int);
            aUpdateCmd.Parameters.Add("@pValue_StringOld", SqlDbType.NVarChar, 4000);
            aUpdateCmd.Parameters.Add("@pValue_StringNew", SqlDbType.NVarChar, 4000);
            aUpdateCmd.Parameters.Add("@pValue_NumberOld", SqlDbType.Float);
            aUpdateCmd.Parameters.Add("@pValue_NumberNew", SqlDbType.Float);
            aUpdateCmd.Parameters["@pDefinitionPackageID"].Value = definition.OwnerPackage.ID;
            try
            {
                // Only the pair matching the package content type carries values and the other
                // pair is sent as DBNull; for a Number package with old 3 and new 5, the float
                // parameters get 3 and 5 and both string parameters are NULL.
                if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.String)
                {
                    aUpdateCmd.Parameters["@pValue_StringOld"].Value = oldValue;
                    aUpdateCmd.Parameters["@pValue_StringNew"].Value = definition.Value;
                    aUpdateCmd.Parameters["@pValue_NumberOld"].Value = DBNull.Value;
                    aUpdateCmd.Parameters["@pValue_NumberNew"].Value = DBNull.Value;
                }
                else if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.Number)
                {
                    aUpdateCmd.Parameters["@pValue_StringOld"].Value = DBNull.Value;
                    aUpdateCmd.Parameters["@pValue_StringNew"].Value = DBNull.Value;
                    aUpdateCmd.Parameters["@pValue_NumberOld"].Value = oldValue;
                    aUpdateCmd.Parameters["@pValue_NumberNew"].Value = definition.Value;
                }
                aUpdateCmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("MetadataUpdateDefinitionPackageValue", ex));
            }
            finally
            {
                disposeDataItems(aUpdateCmd, null);
            }


        }

        /// <summary>
        /// Retrieves all attachments
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MtsAttachment> ObjectAttachmentGetAll(int objectID)
        {
            SqlCommand aCmd = SetCommand("ObjectAttachmentGetAll");
            aCmd.Parameters.AddWithValue("@pObjectID", objectID);
            var returnAtts = new List<MtsAttachment>();
            try
            {
                using (SqlDataAdapter da = new SqlDataAdapter(aCmd))
                using (DataTable aTable = new DataTable())
                {
                    da.Fill(aTable);
                    // Each row becomes one attachment through CreateFromRow, in the order the
                    // procedure returns them.
                    returnAtts.AddRange(
                        aTable.Rows.Cast<DataRow>().Select(row => MtsAttachment.CreateFromRow(row))
                            );
                    // For ARCHIVE projects every attachment's paths are rewritten against the
                    // ArchiveProject, the same step ObjectAttachmentGet applies to a single
                    // attachment.
                    if (OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                    {
                        var archiveProject = OwnerProject.ArchiveProject;
                        foreach (MtsAttachment asset in returnAtts)
                        {
                            MtsAttachment.ReplacePathsWithIP(asset, archiveProject);
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("ObjectAttachmentGetAll" + " CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            // A SqlException from Fill leaves the list empty; the method never returns null.
            return returnAtts;
        }
        /// <summary>
        /// Delete an attachment
        /// </summary>
        /// <param name="attachmentID"></param>
        public bool ObjectAttachmentDelete(int attachmentID)
        {
            try
            {
                using (var execCmd = SetCommand("ObjectAttachmentDelete"))
                {
                    execCmd.Parameters.AddWithValue("@pAttachmentID", attachmentID);
                    execCmd.ExecuteNonQuery();
                }
                // True means the command ran without a SqlException; the affected-row count is not
                // checked.
                return true;
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("ObjectAttachmentDelete", ex));
                return false;
            }
        }
        /// <summary>
        /// Sets the checksum for the given attachment
        /// </summary>
        /// <param name="attachmentID">the ID for the given attachment</param>
        /// <param name="value">the checksum value</param>
        public void ObjectAttachmentSetChecksum(int attachmentID,  string value)
        {
            // Failures are only reported, so the caller has no return value to check.
            try
            {
                using (var execCmd = SetCommand("ObjectAttachmentSetChecksum"))
                {
                    execCmd.Parameters.AddWithValue("@pAttachmentID", attachmentID);
                    execCmd.Parameters.AddWithValue("@pChecksum", value);
                    execCmd.ExecuteNonQuery();
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("ObjectAttachmentSetChecksum", ex));
            }
        }
        /// <summary>
        /// Retrieve a single attachment from database
        /// </summary>
        /// <param name="attachmentID"></param>
        /// <returns></returns>
        public MtsAttachment ObjectAttachmentGet(int attachmentID)
        {
            try
            {
                using (DataTable aTable = new DataTable())
                using (SqlCommand aCmd = SetCommand("ObjectAttachmentGet"))
                {
                    aCmd.Parameters.AddWithValue("@pAttachmentID", attachmentID);
                    // Load reads the whole result into the table, but only the first row is used.
                    aTable.Load(aCmd.ExecuteReader());
                    // An unknown ID yields null, the same value returned after a SqlException.
                    if (aTable.Rows.Count == 0)
                        return null;
                    DataRow row = aTable.Rows[0];
                    var feasibleAtt = MtsAttachment.CreateFromRow(row);
                    if (OwnerProject.ProjectType == CasProjectType.ARCHIVE )
                    {
                        var archiveProject = OwnerProject.ArchiveProject;
                        MtsAttachment.ReplacePathsWithIP(feasibleAtt, archiveProject);
                    }
                    return feasibleAtt;
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("ObjectAttachmentGetAll", ex));
            }
            return null;
        }
        /// <summary>
        /// Add or update the attachment with the given data
        /// </summary>
        /// <param name="attachment"></param>
        /// <returns>False if failed to update</returns>
        public bool ObjectAttachmentAddOrUpdate(MtsAttachment attachment)
        {
            // -1 marks an attachment not tied to an object; this check throws before any database
            // work and is outside the SqlException handler below.
            if (attachment.ObjectID == -1)
                throw new ArgumentException("attachment ObjectID should be set");
            try
            {
                using (var execCmd = SetCommand("ObjectAttachmentAddOrUpdate"))
                {
                    // Parameters get explicit types and sizes rather than AddWithValue, so the
                    // thumbnail binds as image and the tag as nvarchar(max) via size -1 instead of
                    // types inferred from the values.
                    execCmd.Parameters.Add("@pID", SqlDbType.Int);
                    execCmd.Parameters.Add("@pObjectID", SqlDbType.Int);
                    execCmd.Parameters.Add("@pGUID", SqlDbType.Char, 40);
                    execCmd.Parameters.Add("@pName", SqlDbType.NVarChar, 256);
                    execCmd.Parameters.Add("@pAssetFormat", SqlDbType.TinyInt);
                    execCmd.Parameters.Add("@pAssetType", SqlDbType.TinyInt);
                    execCmd.Parameters.Add("@pFileLocalPath", SqlDbType.NVarChar, 1024);
                    execCmd.Parameters.Add("@pFileUNCPath", SqlDbType.NVarChar, 1024);
                    execCmd.Parameters.Add("@pDiskSerialNumber", SqlDbType.BigInt);
                    execCmd.Parameters.Add("@pThumbnail", SqlDbType.Image);
                    execCmd.Parameters.Add("@pTag", SqlDbType.NVarChar, -1);
                    execCmd.Parameters.Add("@pFileSize", SqlDbType.BigInt);
                    execCmd.Parameters.Add("@pChecksum", SqlDbType.VarChar, 256);

                    execCmd.Parameters["@pID"].Value = attachment.ID;
                    execCmd.Parameters["@pObjectID"].Value = attachment.ObjectID;
                    execCmd.Parameters["@pGUID"].Value = attachment.GUID;
                    execCmd.Parameters["@pName"].Value = attachment.Name;
                    // Convert.ToByte needs Format and Type values from 0 to 255 to fit the tinyint
                    // parameters; a larger value throws OverflowException, which the SqlException
                    // handler does not catch.
                    execCmd.Parameters["@pAssetFormat"].Value = Convert.ToByte(attachment.Format);
                    execCmd.Parameters["@pAssetType"].Value = Convert.ToByte(attachment.Type);
                    execCmd.Parameters["@pFileLocalPath"].Value = attachment.FileLocalPath;
                    execCmd.Parameters["@pFileUNCPath"].Value = attachment.FileUNCPath;
                    execCmd.Parameters["@pDiskSerialNumber"].Value = attachment.DiskSerialNumber;
                    execCmd.Parameters["@pTag"].Value = DBNull.Value;
                    execCmd.Parameters["@pFileSize"].Value = attachment.FileSize;
                    // Checksum, tag and thumbnail start as DBNull and are replaced only when set,
                    // so an empty checksum string is stored as NULL, not as an empty string.
                    execCmd.Parameters["@pChecksum"].Value = DBNull.Value;
                    if( !string.IsNullOrEmpty(attachment.Checksum) ) {
                        execCmd.Parameters["@pChecksum"].Value = attachment.Checksum;
                    }
                    if (attachment.Tag != null)
                    {
                        execCmd.Parameters["@pTag"].Value = attachment.Tag;
                    }

                    execCmd.Parameters["@pThumbnail"].Value = DBNull.Value;
                    if (attachment.Thumbnail != null)
                    {
                        execCmd.Parameters["@pThumbnail"].Value = attachment.Thumbnail.Buffer;
                    }

                    // The scalar is the ID the procedure returns, and it is written back into the
                    // attachment so a newly added attachment carries its database ID afterwards.
                    int id = Convert.ToInt32(
                        execCmd.ExecuteScalar()
                            );
                    attachment.ID = id;
                    return true;
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("ObjectAttachmentAddOrUpdate", ex));
                return false;
            }
        }
        #endregion

        #region OCR
        /// <summary>
        /// Add or update a OCR template
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private int OCRTemplateAddMaster(OCRTemplate template)
        {
            SqlCommand aCmd;
            aCmd = SetCommand("OCRTemplateAdd");

            aCmd.Parameters.AddWithValue("@pTemplateName", template.TemplateName);
            aCmd.Parameters.AddWithValue("@pTemplateFilePath", template.TemplateFilePath);
            int templateID = -1;
            try
            {
                // The template with this TemplateID is deleted before the insert, so saving
                // replaces it rather than adding a second copy; if that delete lets a SqlException
                // escape, the insert is skipped and -1 is returned.
                OCRTemplatesDelete(template.TemplateID);

                object o = aCmd.ExecuteScalar();
                templateID = Convert.ToInt32(o);
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("OCRTemplateAdd" + " CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            // -1 is returned when the insert fails, otherwise the ID read from the scalar.
            return templateID;
        }

        /// <summary>
        /// Add match of template block and field ID
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="blockName"></param>
        /// <param name="fieldID"></param>
        private void OCRTemplateAddMatch(int templateID, string blockName, int fieldID)
        {            
            SqlCommand aCmd;
            aCmd = SetCommand("OCRTemplateAddMatch");

            // Links one named block of the template to one field ID; a failure is reported and not
            // rethrown, so a caller adding several matches carries on past a failed one.
            aCmd.Parameters.AddWithValue("@pTemplateID", templateID);
            aCmd.Parameters.AddWithValue("@pBlockName", blockName);
            aCmd.Parameters.AddWithValue("@pFieldID", fieldID);
            try
            {
                aCmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("OCRTemplateAddMatch" + " CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
        }

        private List<OCRFieldBlockMatch> OCRTemplateGetMatchesOf(int templateID)
        {
            SqlCommand aCmd;
            SqlDataAdapter daTable;
            DataTable table = new DataTable();
            List<OCRFieldBlockMatch> matches = new List<OCRFieldBlockMatch>();
            aCmd = SetCommand("OCRTemplatesGetMatches");            
            aCmd.Parameters.AddWithValue("@pTemplateID", templateID);            

            daTable = new System.Data.SqlClient.SqlDataAdapter(aCmd);
            try
            {
                daTable.Fill(table);
                foreach (DataRow  row in table.Rows)
                {
                    // FieldGet runs once per row to turn the stored field ID into a field object,
                    // so n matches cost n further lookups; the direct casts need BlockName and
                    // FieldID to be non-null.
                    matches.Add(new OCRFieldBlockMatch((string) row["BlockName"], FieldGet((int) row["FieldID"])));
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("OCRTemplatesGetMatches: CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                // The matches are already built from the table, so the table can be handed to
                // disposeDataItems along with the command and adapter.
                disposeDataItems(aCmd, table, daTable);
            }
            return matches;
        }
        #endregion

        /// <summary>
        /// Gets IsIndexed Object ids from Master DB
        /// </summary>
        /// <returns>cas object collection</returns>
        public CasObjectCollection MasterGetAllIsIndexed()
        {
            SqlCommand aCmd = SetCommand("ObjectGetIndexedMasters");
            SqlDataReader reader = null;
            try
            {
                var objs = new CasObjectCollection();
                reader = aCmd.ExecuteReader();
                while (reader.Read())
                {
                    // Each ID from the first column is loaded in full with ObjectGet while the
                    // reader is still open, one call per row.
                    objs.Add(ObjectGet(reader.GetInt32(0)));
                }
                return objs;
            }
            catch (SqlException ex)
            {
                // The informer is checked for null before reporting, so without a registered
                // informer the failure passes silently and only the null return shows it.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + aCmd.CommandText,
                            ex));
                }
            }
            finally
            {
                disposeDataItems(aCmd, null, null, reader);
            }
            // null, not an empty collection, signals a failed query.
            return null;
        }
        /// <summary>
        /// Gets IsIndexed Object ids from Master DB, do not perform GET in database object, greatly speeding the process
        /// </summary>
        /// <returns>Object GUID List</returns>
        public List<string> GetAllIndexes()
        {
            SqlCommand aCmd = SetCommand("GetAllIndexes");
            SqlDataReader reader = null;
            try
            {
                var objs = new List<string>();
                reader = aCmd.ExecuteReader();
                while (reader.Read())
                {
                    // Only the string in the first column is read and no ObjectGet call is made
                    // per row, unlike MasterGetAllIsIndexed.
                    objs.Add(reader.GetString(0));
                    
                }
                return objs;
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + aCmd.CommandText,
                            ex));
                }
            }
            finally
            {
                disposeDataItems(aCmd, null, null, reader);
            }
            // null, not an empty list, signals a failed query.
            return null;
        }

        /// <summary>
        /// Gets IsIndexed Object ids from Master DB alongside the object ids, do not perform GET in database object, greatly speeding the process
        /// </summary>
        /// <returns>Object GUID And ID List</returns>
        public List<KeyValuePair<int, string>> GetIndexesWithID()
        {
            SqlCommand aCmd = SetCommand("GetAssetAndAllIndexes");
            SqlDataReader reader = null;
            try
            {
                var objs = new List<KeyValuePair<int, string>>();
                reader = aCmd.ExecuteReader();
                while (reader.Read())
                {
                    // Column 0 is read as an int ID and column 1 as a string; a NULL in either
                    // throws from GetInt32 or GetString, which is not a SqlException.
                    KeyValuePair<int, string> current = 
                        new KeyValuePair<int, string>(reader.GetInt32(0),reader.GetString(1));
                    objs.Add(current);

                }
                // The reader is closed here and is still passed to disposeDataItems in finally,
                // which also covers the failure path.
                reader.Close();
                return objs;
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + aCmd.CommandText,
                            ex));
                }
            }
            finally
            {
                disposeDataItems(aCmd, null, null, reader);
            }
            return null;
        }

        /// <summary>
        /// Deletes archive jobs that were completed two days ago
        /// </summary>
        public void DeleteOldArchiveJobIDs()
        {
            SqlCommand aCmd = SetCommand("DeleteOldArchiveJobIDs");
            // The cut-off comes from the server clock through GetServerDateTime, not the local
            // clock, minus two days.
            DateTime now = GetServerDateTime();
            DateTime dateMinus2Days = now.Subtract(new TimeSpan(2, 0, 0, 0));
            // The parameter is the DateTime.Ticks count of that moment, so it is compared as a
            // tick number rather than a datetime; two days equal 1,728,000,000,000 ticks.
            aCmd.Parameters.AddWithValue("@pDate", dateMinus2Days.Ticks);
            try
            {
                // The affected-row count is read but not used.
                int rows = aCmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("DeleteOldArchiveJobIDs CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
        }

        /// <summary>
        /// Add speech to text task to queue
        /// </summary>
        /// <returns>True if successful</returns>
        public bool AddSpeechToTextTask(int assetId, string languageCode, string[] outputFormats)
        {
            // Only fixed SQL text is concatenated; caller values travel as parameters, while
            // AddedAt comes from GETDATE() on the server and Status is written as 0.
            string cmd = "INSERT INTO SPEECH_TO_TEXT_TASKS ";
            cmd += "(AssetId,LanguageCode,OutputFormats,AddedAt,AddedBy,[Status])";
            cmd += "VALUES(@pAssetId,@pLanguageCode,@pOutputFormats, GETDATE(),@pAddedBy,0)";
            // Formats are stored as one comma-joined string, so {"srt","vtt"} becomes "srt,vtt"; a
            // null array throws ArgumentNullException here, before the try.
            string outputFormatList = string.Join(",", outputFormats);
            SqlCommand aCmd = SetCommand(cmd);
            // The command string is a full statement, so CommandType is set to Text.
            aCmd.CommandType = System.Data.CommandType.Text;
            aCmd.Parameters.AddWithValue("@pAssetId", assetId);
            // A null language code, like a null user name below, is sent as an empty string
            // instead of NULL.
            aCmd.Parameters.AddWithValue("@pLanguageCode", (object)languageCode ?? string.Empty);
            aCmd.Parameters.AddWithValue("@pOutputFormats", outputFormatList);
            aCmd.Parameters.AddWithValue("@pAddedBy", (object)OwnerProject.CurrentUser.Username ?? string.Empty);
            try
            {
                int rows = aCmd.ExecuteNonQuery();
                // True only when the INSERT reported at least one affected row.
                return rows > 0;
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("Adding speech to text task failed. Asset Id:" + assetId.ToString(), ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            return false;
        }

        public PagedList<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem> GetSpeechToTextTasks(int pageNo, int pageSize)
        {
            // The total count is fetched first so the page number can be clamped; if the count
            // query fails it comes back as 0.
            int totalRows = getSpeectToTextTaskCount();
            // Ceiling division: 45 rows at pageSize 20 gives 2 full pages plus 1 for the
            // remainder, 3 pages; a pageSize of 0 throws DivideByZeroException here.
            int totalNumOfPages = totalRows / pageSize;
            if (totalRows % pageSize != 0)
                totalNumOfPages += 1;
            
            // pageNo 5 with 3 pages becomes 3; with 0 rows the page count is 0, so pageNo drops to
            // 0 and the next check raises it to 1.
            if (pageNo > totalNumOfPages)
                pageNo = totalNumOfPages;

            if (pageNo < 1)
                pageNo = 1;

            // Page 3 of size 20 starts at offset 40 and returns rows 41 to 45 of the 45 above.
            int offset = (pageNo - 1) * pageSize;

            // offset and pageSize are ints formatted into the text, so only numbers enter the SQL;
            // OFFSET/FETCH needs the ORDER BY, which puts the newest AddedAt first.
            string cmd = string.Format("SELECT * FROM View_SPEECH_TO_TEXT_TASKS ORDER BY AddedAt DESC OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", offset, pageSize);
            SqlCommand aCmd = SetCommand(cmd);
            aCmd.CommandType = System.Data.CommandType.Text;
            SqlDataAdapter daTable = new System.Data.SqlClient.SqlDataAdapter(aCmd);
            DataTable table = new DataTable();
            List<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem> tasks = new List<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem>();
            try
            {
                daTable.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    // Columns are read by position; only AssetName, AssignedServiceName,
                    // AssignedAt and CompletedAt allow NULL, Id is unboxed as long, and Status
                    // goes through int to the enum.
                    tasks.Add(
                        new PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem {                            
                            Id = (long)row[0],
                            AssetId = (int)row[1],
                            AssetName = row[2] != System.DBNull.Value ? (string)row[2] : "",
                            LanguageCode = (string)row[3],
                            OutputFormats = (string)row[4],
                            AddedAt = (DateTime)row[5],
                            AddedBy = (string)row[6],
                            AssignedServiceName = row[7] != System.DBNull.Value ? (string)row[7] : "",
                            AssignedAt = row[8] != System.DBNull.Value ? (DateTime?)row[8] : null,
                            CompletedAt = row[9] != System.DBNull.Value ? (DateTime?)row[9] : null,
                            Status = (SpeechToTextTaskStatus)(int)row[10]
                        }
                        );
                }
                return new PagedList<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem>(tasks, totalRows, pageNo, pageSize);
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("OCRTemplatesGetMatches: CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, table, daTable);
            }
            // After a failure an empty page with total 0 is returned, keeping the clamped pageNo.
            return new PagedList<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem>(new List<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem>(), 0, pageNo, pageSize);
        }

        private int getSpeectToTextTaskCount()
        {
            SqlCommand aCmd = SetCommand("SELECT Count(1) FROM View_SPEECH_TO_TEXT_TASKS");
            aCmd.CommandType = System.Data.CommandType.Text;
            try
            {                
                // COUNT(1) counts every row of the view; 0 is returned on failure, which
                // GetSpeechToTextTasks treats as an empty queue.
                return Convert.ToInt32(aCmd.ExecuteScalar());
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("OCRTemplatesGetMatches: CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            return 0;
        }

        public MtsAutoNumber AutoNumberCreate(int fieldID, long startValue, int increment)
        {
            SqlCommand aCmd = SetCommand("AutoNumberCreate");
            aCmd.Parameters.Add("pFieldID", SqlDbType.Int);
            aCmd.Parameters.Add("pStartValue", SqlDbType.BigInt);
            aCmd.Parameters.Add("pIncrement", SqlDbType.Int);

            aCmd.Parameters["pFieldID"].Value = fieldID;
            aCmd.Parameters["pStartValue"].Value = startValue;
            aCmd.Parameters["pIncrement"].Value = increment;

            try
            {
                // The scalar is the new counter's ID; NULL or no row means nothing was created and
                // null is returned.
                var result = aCmd.ExecuteScalar();
                if (result == null || result == DBNull.Value)
                {
                    return null;
                }
                else
                {
                    var autoNumber = new MtsAutoNumber();
                    autoNumber.ID = Convert.ToInt32(result);
                    autoNumber.FieldID = fieldID;
                    autoNumber.StartValue = startValue;
                    autoNumber.Increment = increment;
                    // The returned object is built locally without rereading the row, with Value
                    // equal to startValue: start 1000 and increment 5 give Value 1000.
                    autoNumber.Value = startValue;
                    return autoNumber;
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("AutoNumberCreate CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }

            // Also null after a SqlException.
            return null;
        }

        public long AutoNumberNext(int fieldId)
        {
            SqlCommand aCmd = SetCommand("AutoNumberNext");
            aCmd.Parameters.Add("pFieldID", SqlDbType.Int);

            aCmd.Parameters["pFieldID"].Value = fieldId;

            try
            {
                var result = aCmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    // Unboxing with (long) needs the procedure to return bigint; any other numeric
                    // type throws InvalidCastException, which is not caught.
                    return (long)result;
                }
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("AutoNumberNext CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }

            // -1 stands for both an empty result and a failed call.
            return -1;
        }
        public void AutoNumberReset(int fieldId)
        {
            SqlCommand aCmd = SetCommand("AutoNumberReset");
            aCmd.Parameters.Add("pFieldID", SqlDbType.Int);

            aCmd.Parameters["pFieldID"].Value = fieldId;

            try
            {
                // Only the field ID is sent; the value the counter is reset to is decided by the
                // procedure.
                aCmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("AutoNumberReset CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
        }

        public IEnumerable<MtsAutoNumber> AutoNumberGetAll()
        {
            SqlCommand aCmd = SetCommand("AutoNumberGetAll");
            try
            {
                var result = new List<MtsAutoNumber>();

                using (var reader = aCmd.ExecuteReader())
                    while (reader.Read())
                    {
                        // Columns are ID, FieldID, StartValue, Value, Increment
                        const int colID = 0;
                        const int colFieldID = 1;
                        const int colStartValue = 2;
                        const int colValue = 3;
                        const int colIncrement = 4;
                        var row = new MtsAutoNumber();
                        row.ID = reader.GetInt32(colID);
                        row.FieldID = reader.GetInt32(colFieldID);
                        // StartValue and Value are read as Int64 and the other three as Int32,
                        // matching the types AutoNumberCreate binds; a NULL in any column throws.
                        row.StartValue = reader.GetInt64(colStartValue);
                        row.Value = reader.GetInt64(colValue);
                        row.Increment = reader.GetInt32(colIncrement);
                        result.Add(row);
                    }

                return result;
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("AutoNumberGetAll CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            // null, not an empty list, signals a failed query.
            return null;
        }

        #region Stored Procedures

        public bool StoredProcedureExists(string spName)
        {
            // OBJECT_ID without a type argument finds any schema-scoped object by that name, so a
            // table or view with the same name also counts as existing.
            string StrCmd = "Select OBJECT_ID(@pName)";
            SqlCommand aCmd;
            aCmd = SetCommand(StrCmd);
            aCmd.CommandType = CommandType.Text;
            aCmd.Parameters.AddWithValue("@pName", (object)spName ?? string.Empty);
            // A SqlException here is not caught and reaches the caller.
            var objectID = aCmd.ExecuteScalar();
            disposeDataItems(aCmd, null);
            // OBJECT_ID gives NULL for an unknown name, which arrives as DBNull and yields false.
            return objectID != null && !Convert.IsDBNull(objectID);
        }

        public MtsAttachmentsProjectSummary AttachmentsGetSummary()
        {
            // -1 marks a count or size as unknown; it remains for a NULL column and for both
            // values after a SqlException.
            var summary = new MtsAttachmentsProjectSummary(-1, -1);
            SqlCommand aCmd = SetCommand("AttachmentsGetSummary");
            try
            {
                using( var reader = aCmd.ExecuteReader() ) {
                    // Only the first row is read: column 0 holds the attachment count as int and
                    // column 1 the total size as bigint.
                    reader.Read();
                    if( !reader.IsDBNull(0) ) {
                        summary.TotalCount = reader.GetInt32(0);
                    }
                    if( !reader.IsDBNull(1) ) {
                        summary.TotalSize = reader.GetInt64(1);
                    }
                }
                return summary;
            }
            catch (SqlException ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().
                    ExceptionMessage(this, new MtsExceptionArg("AttachmentsGetSummary CmdText=" + aCmd.CommandText, ex));
            }
            finally
            {
                disposeDataItems(aCmd, null);
            }
            return summary;
        }

        public int FileNameCount(string fileName)
        {
            SqlCommand aCmd = SetCommand("FileNameCount");

            aCmd.Parameters.Add("@pFileName", SqlDbType.NVarChar, 255);
            aCmd.Parameters["@pFileName"].Value = fileName;

            // Not wrapped in try/catch, so a SqlException reaches the caller.
            var result = aCmd.ExecuteScalar();
            // An empty result set makes ExecuteScalar return null, and the method then returns 1.
            if (result == null)
            {
                return 1;
            }
            disposeDataItems(aCmd, null);
            return Convert.ToInt32(result);
        }
        #endregion
    }
}
