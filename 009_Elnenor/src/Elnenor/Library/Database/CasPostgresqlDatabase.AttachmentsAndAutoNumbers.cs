/*
 * Wraps PostgreSQL stored-function calls for object attachments, OCR templates, auto-number
 * counters, restored paths, the word index, backup-age checks and the action-history table. Most
 * methods build a command through SetCommand with a function name, bind named parameters, execute
 * it, and pass the command (plus any reader, table or adapter) to disposeDataItems in a finally
 * block. Most methods catch NpgsqlException, report it through the IApplicationInformer service,
 * and then return a fallback such as null, false, -1 or a default summary. The action-history
 * methods assemble SQL text from filter fragments made by ActionTableGetFilter and getDateFilter,
 * and run it through ExecuteSelectQuery or ExecuteScalar.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using Npgsql;
using NpgsqlTypes;
using Elnenor.MAM.Services;
using Elnenor.Library.Enums;
using Elnenor.Library.OCR;
using PridaRex.Classes.Cache_A;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Loads one attachment by ID and returns null when no row matches or the query fails. For
        /// archive projects, ReplacePathsWithIP rewrites the stored paths using the owner project's
        /// archive project before the attachment is returned.
        /// </summary>
        public MtsAttachment ObjectAttachmentGet(int attachmentID)
		{
			try
			{
				using (DataTable dataTable = new DataTable())
				using (NpgsqlCommand npgsqlCommand = SetCommand("objectattachmentget"))
				{
					npgsqlCommand.Parameters.AddWithValue("p_pattachmentid", attachmentID);
					// Load reads the whole result set into the table, so the reader is fully
					// consumed before the first row is used.
					dataTable.Load(npgsqlCommand.ExecuteReader());
					if (dataTable.Rows.Count == 0)
					{
						return null;
					}
					DataRow dataRow = dataTable.Rows[0];
					MtsAttachment mtsAttachment = MtsAttachment.CreateFromRow(dataRow);
					if (OwnerProject.ProjectType == CasProjectType.ARCHIVE)
					{
						MtsAttachment.ReplacePathsWithIP(mtsAttachment, OwnerProject.ArchiveProject);
					}
					return mtsAttachment;
				}
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectAttachmentGetAll", exception));
			}
			return null;
		}

		/// <summary>
		/// Inserts or updates an attachment through one stored function and writes the returned ID
		/// into attachment.ID, so a caller can pass a new attachment and read its assigned ID
		/// afterwards. Returns false only on NpgsqlException; other exceptions reach the caller.
		/// </summary>
		public bool ObjectAttachmentAddOrUpdate(MtsAttachment attachment)
		{
			// -1 marks an attachment not tied to any object, and it is rejected before any
			// database work.
			if (attachment.ObjectID == -1)
			{
				throw new ArgumentException("attachment ObjectID should be set");
			}
			try
			{
				using (NpgsqlCommand npgsqlCommand = SetCommand("objectattachmentaddorupdate"))
				{
					// All parameters are declared with explicit types and sizes first and given
					// values afterwards; the char(40) guid and the varchar lengths bound what the
					// server receives.
					npgsqlCommand.Parameters.Add("p_pid", NpgsqlDbType.Integer);
					npgsqlCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
					npgsqlCommand.Parameters.Add("p_pguid", NpgsqlDbType.Char, 40);
					npgsqlCommand.Parameters.Add("p_pname", NpgsqlDbType.Varchar, 256);
					npgsqlCommand.Parameters.Add("p_passetformat", NpgsqlDbType.Smallint);
					npgsqlCommand.Parameters.Add("p_passettype", NpgsqlDbType.Smallint);
					npgsqlCommand.Parameters.Add("p_pfilelocalpath", NpgsqlDbType.Varchar, 1024);
					npgsqlCommand.Parameters.Add("p_pfileuncpath", NpgsqlDbType.Varchar, 1024);
                    npgsqlCommand.Parameters.Add("p_pdiskserialnumber", NpgsqlDbType.Bigint);
                    npgsqlCommand.Parameters.Add("p_pthumbnail", NpgsqlDbType.Bytea);
                    // Size -1 leaves the tag length unbounded.
                    npgsqlCommand.Parameters.Add("p_ptag", NpgsqlDbType.Varchar, -1);
					npgsqlCommand.Parameters.Add("p_pfilesize", NpgsqlDbType.Bigint);
					npgsqlCommand.Parameters.Add("p_pchecksum", NpgsqlDbType.Varchar, 256);
					npgsqlCommand.Parameters["p_pid"].Value = attachment.ID;
					npgsqlCommand.Parameters["p_pobjectid"].Value = attachment.ObjectID;
					npgsqlCommand.Parameters["p_pguid"].Value = attachment.GUID;
					npgsqlCommand.Parameters["p_pname"].Value = attachment.Name;
					// Convert.ToByte throws OverflowException for an enum value above 255, and the
					// NpgsqlException catch does not handle it.
					npgsqlCommand.Parameters["p_passetformat"].Value = Convert.ToByte(attachment.Format);
					npgsqlCommand.Parameters["p_passettype"].Value = Convert.ToByte(attachment.Type);
					npgsqlCommand.Parameters["p_pfilelocalpath"].Value = attachment.FileLocalPath;
					npgsqlCommand.Parameters["p_pfileuncpath"].Value = attachment.FileUNCPath;
					npgsqlCommand.Parameters["p_pdiskserialnumber"].Value = attachment.DiskSerialNumber;
					// Tag, checksum and thumbnail start as DBNull and are replaced only when a
					// value exists, so an empty checksum string is stored as NULL rather than ''.
					npgsqlCommand.Parameters["p_ptag"].Value = DBNull.Value;
					npgsqlCommand.Parameters["p_pfilesize"].Value = attachment.FileSize;
					npgsqlCommand.Parameters["p_pchecksum"].Value = DBNull.Value;
					if (!string.IsNullOrEmpty(attachment.Checksum))
					{
						npgsqlCommand.Parameters["p_pchecksum"].Value = attachment.Checksum;
					}
					if (attachment.Tag != null)
					{
						npgsqlCommand.Parameters["p_ptag"].Value = attachment.Tag;
					}
					npgsqlCommand.Parameters["p_pthumbnail"].Value = DBNull.Value;
					if (attachment.Thumbnail != null)
					{
						npgsqlCommand.Parameters["p_pthumbnail"].Value = attachment.Thumbnail.Buffer;
					}
					nullsToDBNull(npgsqlCommand);
					// The function's scalar result becomes the row's ID; a NULL result makes
					// Convert.ToInt32 throw InvalidCastException.
					int num = Convert.ToInt32(npgsqlCommand.ExecuteScalar());
					attachment.ID = num;
					return true;
				}
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectAttachmentAddOrUpdate", exception));
				return false;
			}
		}

		/// <summary>
		/// Replaces an OCR template's master record: it deletes the template by its current
		/// TemplateID, then inserts the name and file path and returns the new ID, or -1 if either
		/// step throws NpgsqlException. The command is created before the delete and disposed in
		/// finally in every case.
		/// </summary>
		private int OCRTemplateAddMaster(OCRTemplate template)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("ocrtemplateadd");
			npgsqlCommand.Parameters.AddWithValue("p_ptemplatename", template.TemplateName);
			npgsqlCommand.Parameters.AddWithValue("p_ptemplatefilepath", template.TemplateFilePath);
			int result = -1;
			try
			{
				// The delete runs inside the same try as the insert, so an NpgsqlException here
				// skips the insert and leaves the result at -1.
				OCRTemplatesDelete(template.TemplateID);
				nullsToDBNull(npgsqlCommand);
				object value = npgsqlCommand.ExecuteScalar();
				// Assigns and returns in one step; result stays -1 only when execution throws.
				return result = Convert.ToInt32(value);
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplateAdd CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return result;
		}

		/// <summary>
		/// Stores one link from a block name to a field for a template. Failures are reported and
		/// swallowed, so the caller gets no signal.
		/// </summary>
		private void OCRTemplateAddMatch(int templateID, string blockName, int fieldID)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("ocrtemplateaddmatch");
			npgsqlCommand.Parameters.AddWithValue("p_ptemplateid", templateID);
			npgsqlCommand.Parameters.AddWithValue("p_pblockname", blockName);
			npgsqlCommand.Parameters.AddWithValue("p_pfieldid", fieldID);
			try
			{
				nullsToDBNull(npgsqlCommand);
				npgsqlCommand.ExecuteNonQuery();
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplateAddMatch CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
		}

		/// <summary>
		/// Reads every block/field link of a template and resolves each row's FieldID through
		/// FieldGet, which adds one extra lookup per row. On failure the list keeps whatever rows
		/// were added before the error.
		/// </summary>
		private List<OCRFieldBlockMatch> OCRTemplateGetMatchesOf(int templateID)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("ocrtemplatesgetmatches");
			npgsqlCommand.Parameters.AddWithValue("p_ptemplateid", templateID);
			NpgsqlDataAdapter npgsqlDataAdapter = new NpgsqlDataAdapter(npgsqlCommand);
			DataTable dataTable = new DataTable();
			List<OCRFieldBlockMatch> list = new List<OCRFieldBlockMatch>();
			try
			{
				npgsqlDataAdapter.Fill(dataTable);
				foreach (DataRow row in dataTable.Rows)
				{
					// The direct casts need BlockName to be non-null text and FieldID to be an
					// int4; a NULL cell throws InvalidCastException, which is not caught here.
					list.Add(new OCRFieldBlockMatch((string)row["BlockName"], FieldGet((int)row["FieldID"])));
				}
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplatesGetMatches: CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, dataTable, npgsqlDataAdapter);
			}
			return list;
		}

		/// <summary>
		/// Collects the objects whose IDs the function returns, calling ObjectGet once per ID while
		/// the reader is still open. Returns an empty collection when there are no rows and null on
		/// NpgsqlException.
		/// </summary>
		public CasObjectCollection MasterGetAllIsIndexed()
		{
			NpgsqlCommand npgsqlCommand = SetCommand("objectgetindexedmasters");
			NpgsqlDataReader npgsqlDataReader = null;
			try
			{
				CasObjectCollection casObjectCollection = new CasObjectCollection();
				npgsqlDataReader = npgsqlCommand.ExecuteReader();
				while (npgsqlDataReader.Read())
				{
					casObjectCollection.Add(ObjectGet(npgsqlDataReader.GetInt32(0)));
				}
				return casObjectCollection;
			}
			catch (NpgsqlException exception)
			{
				// The informer service is null-checked here, so if no service is registered the
				// error is dropped.
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + npgsqlCommand.CommandText, exception));
				}
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null, npgsqlDataReader);
			}
			return null;
		}

		/// <summary>
		/// Returns the first column of every row as a string, or null on failure.
		/// </summary>
		public List<string> GetAllIndexes()
		{
			NpgsqlCommand npgsqlCommand = SetCommand("getallindexes");
			NpgsqlDataReader npgsqlDataReader = null;
			try
			{
				List<string> list = new List<string>();
				npgsqlDataReader = npgsqlCommand.ExecuteReader();
				while (npgsqlDataReader.Read())
				{
					list.Add(npgsqlDataReader.GetString(0));
				}
				return list;
			}
			catch (NpgsqlException exception)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + npgsqlCommand.CommandText, exception));
				}
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null, npgsqlDataReader);
			}
			return null;
		}

		/// <summary>
		/// Pairs column 0 (an int) with column 1 (a string) for each row, keeping the server's row
		/// order.
		/// </summary>
		public List<KeyValuePair<int, string>> GetIndexesWithID()
		{
			NpgsqlCommand npgsqlCommand = SetCommand("getassetandallindexes");
			NpgsqlDataReader npgsqlDataReader = null;
			try
			{
				List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
				npgsqlDataReader = npgsqlCommand.ExecuteReader();
				while (npgsqlDataReader.Read())
				{
					KeyValuePair<int, string> item = new KeyValuePair<int, string>(npgsqlDataReader.GetInt32(0), npgsqlDataReader.GetString(1));
					list.Add(item);
				}
				// The reader is closed here and is still passed to disposeDataItems in finally.
				npgsqlDataReader.Close();
				return list;
			}
			catch (NpgsqlException exception)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + npgsqlCommand.CommandText, exception));
				}
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null, npgsqlDataReader);
			}
			return null;
		}

		/// <summary>
		/// Calls the cleanup function with a cutoff two days before the server's clock, passed as
		/// DateTime ticks (100 ns units). For example, server time at noon on day N gives a cutoff
		/// of noon on day N-2. Because the time comes from GetServerDateTime, the client's clock
		/// does not affect the cutoff.
		/// </summary>
		public void DeleteOldArchiveJobIDs()
		{
			NpgsqlCommand npgsqlCommand = SetCommand("deleteoldarchivejobids");
			DateTime serverDateTime = GetServerDateTime();
			DateTime dateTime = serverDateTime.Subtract(new TimeSpan(2, 0, 0, 0));
			npgsqlCommand.Parameters.AddWithValue("p_pdate", dateTime.Ticks);
			try
			{
				// The returned count is not used.
				int num = commandExecuteIntScalar(npgsqlCommand);
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("DeleteOldArchiveJobIDs CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
		}

		/// <summary>
		/// Creates a counter for a field and returns an object that mirrors the arguments, with
		/// Value set to startValue and ID taken from the function result. Returns null if the
		/// function returns no value or fails.
		/// </summary>
		public MtsAutoNumber AutoNumberCreate(int fieldID, long startValue, int increment)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("autonumbercreate");
			npgsqlCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			npgsqlCommand.Parameters.Add("p_pstartvalue", NpgsqlDbType.Bigint);
			npgsqlCommand.Parameters.Add("p_pincrement", NpgsqlDbType.Integer);
			npgsqlCommand.Parameters["p_pfieldid"].Value = fieldID;
			npgsqlCommand.Parameters["p_pstartvalue"].Value = startValue;
			npgsqlCommand.Parameters["p_pincrement"].Value = increment;
			try
			{
				object value = npgsqlCommand.ExecuteScalar();
				if (value == null || value == DBNull.Value)
				{
					return null;
				}
				return new MtsAutoNumber
				{
					ID = Convert.ToInt32(value),
					FieldID = fieldID,
					StartValue = startValue,
					Increment = increment,
					Value = startValue
				};
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AutoNumberCreate CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return null;
		}

		/// <summary>
		/// Returns the next counter value from the function, or -1 when it returns nothing or
		/// throws NpgsqlException. The cast requires a bigint result; any other type throws
		/// InvalidCastException.
		/// </summary>
		public long AutoNumberNext(int fieldId)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("autonumbernext");
			npgsqlCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			npgsqlCommand.Parameters["p_pfieldid"].Value = fieldId;
			try
			{
				object value = npgsqlCommand.ExecuteScalar();
				if (value != null && value != DBNull.Value)
				{
					return (long)value;
				}
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AutoNumberNext CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return -1L;
		}

		/// <summary>
		/// Resets the field's counter on the server; no result is read.
		/// </summary>
		public void AutoNumberReset(int fieldId)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("autonumberreset");
			npgsqlCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			npgsqlCommand.Parameters["p_pfieldid"].Value = fieldId;
			try
			{
				npgsqlCommand.ExecuteNonQuery();
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AutoNumberReset CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
		}

		/// <summary>
		/// Maps columns by position: 0 ID, 1 FieldID, 2 StartValue, 3 current Value, 4 Increment,
		/// so the function's column order must match. Returns null on failure.
		/// </summary>
		public IEnumerable<MtsAutoNumber> AutoNumberGetAll()
		{
			NpgsqlCommand npgsqlCommand = SetCommand("autonumbergetall");
			try
			{
				List<MtsAutoNumber> list = new List<MtsAutoNumber>();
				using (NpgsqlDataReader npgsqlDataReader = npgsqlCommand.ExecuteReader())
				{
					while (npgsqlDataReader.Read())
					{
						MtsAutoNumber item = new MtsAutoNumber
						{
							ID = npgsqlDataReader.GetInt32(0),
							FieldID = npgsqlDataReader.GetInt32(1),
							StartValue = npgsqlDataReader.GetInt64(2),
							Value = npgsqlDataReader.GetInt64(3),
							Increment = npgsqlDataReader.GetInt32(4)
						};
						list.Add(item);
					}
				}
				return list;
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AutoNumberGetAll CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return null;
		}

		/// <summary>
		/// Both totals default to -1 and are returned unchanged when the query fails or the
		/// matching column is NULL.
		/// </summary>
		public MtsAttachmentsProjectSummary AttachmentsGetSummary()
		{
			MtsAttachmentsProjectSummary result = new MtsAttachmentsProjectSummary(-1, -1L);
			NpgsqlCommand npgsqlCommand = SetCommand("attachmentsgetsummary");
			try
			{
				using (NpgsqlDataReader npgsqlDataReader = npgsqlCommand.ExecuteReader())
				{
					// Only the first row of the result is read.
					npgsqlDataReader.Read();
					if (!npgsqlDataReader.IsDBNull(0))
					{
						result.TotalCount = npgsqlDataReader.GetInt32(0);
					}
					if (!npgsqlDataReader.IsDBNull(1))
					{
						result.TotalSize = npgsqlDataReader.GetInt64(1);
					}
				}
				return result;
			}
			catch (NpgsqlException exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AttachmentsGetSummary CmdText=" + npgsqlCommand.CommandText, exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return result;
		}
		/// <summary>
		/// Returns the count the function reports for fileName, or 1 when the scalar is null. There
		/// is no catch, so database errors reach the caller.
		/// </summary>
		public int FileNameCount(string fileName)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("filenamecount");
			npgsqlCommand.Parameters.Add("p_pfilename", NpgsqlDbType.Varchar, 255);
			npgsqlCommand.Parameters["p_pfilename"].Value = fileName;
			object obj = npgsqlCommand.ExecuteScalar();
			if (obj == null)
			{
				return 1;
			}
			disposeDataItems(npgsqlCommand, null, null);
			return Convert.ToInt32(obj);
		}

		/// <summary>
		/// Passes a job name of "Elnenor Word Index on " plus DbName, or plus the connection's
		/// database name when DbName is null or empty. Every exception, not only NpgsqlException,
		/// is reported and swallowed.
		/// </summary>
		public void WordIndexReset()
		{
			NpgsqlCommand npgsqlCommand = SetCommand("wordindexreset");
			try
			{
				npgsqlCommand.Parameters.Add("p_pjobname", NpgsqlDbType.Varchar, 255);
				if (!string.IsNullOrEmpty(DbName))
				{
					npgsqlCommand.Parameters["p_pjobname"].Value = "Elnenor Word Index on " + DbName;
				}
				else
				{
					npgsqlCommand.Parameters["p_pjobname"].Value = "Elnenor Word Index on " + npgsqlCommand.Connection.Database;
				}
				npgsqlCommand.ExecuteNonQuery();
				disposeDataItems(npgsqlCommand, null, null);
			}
			catch (Exception exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("WordIndexReset", exception));
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
		}

		/// <summary>
		/// Returns PostgreSQL's server_version setting as text, or "" when ExecuteScalar returns
		/// null.
		/// </summary>
		public string GetDatabaseProductVersion()
		{
			string requestText = "SELECT current_setting('server_version')";
			object obj = ExecuteScalar(requestText);
			if (obj != null)
			{
				return obj.ToString();
			}
			return "";
		}

		/// <summary>
		/// version() returns the full server build description, unlike the bare number from
		/// server_version above.
		/// </summary>
		public string GetDatabaseVersion()
		{
			string requestText = "SELECT version()";
			object obj = ExecuteScalar(requestText);
			if (obj != null)
			{
				return obj.ToString();
			}
			return "";
		}

		/// <summary>
		/// COUNT on a column counts only its non-NULL Word values; the method returns 0 when the
		/// scalar is null.
		/// </summary>
		public long AutoCompleteIndexCount()
		{
			string requestText = "SELECT COUNT (\"Word\") FROM \"WORD_INDEX\"";
			object obj = ExecuteScalar(requestText);
			if (obj != null)
			{
				return Convert.ToInt64(obj);
			}
			return 0L;
		}

		/// <summary>
		/// Returns true when the function's integer result is positive.
		/// </summary>
		public bool RestoredPathAdd(int objectID, string filePath)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("restoredpathsadd");
			npgsqlCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			npgsqlCommand.Parameters.Add("p_ppath", NpgsqlDbType.Varchar, 400);
			npgsqlCommand.Parameters["p_pobjectid"].Value = objectID;
			npgsqlCommand.Parameters["p_ppath"].Value = filePath;
			return commandExecuteIntScalar(npgsqlCommand) > 0;
		}

		public bool RestoredPathDelete(long id)
		{
			NpgsqlCommand npgsqlCommand = SetCommand("restoredpathsdelete");
			npgsqlCommand.Parameters.Add("p_pid", NpgsqlDbType.Bigint);
			npgsqlCommand.Parameters["p_pid"].Value = id;
			return commandExecuteIntScalar(npgsqlCommand) > 0;
		}

		/// <summary>
		/// There is no catch, so database errors propagate after the command and reader are
		/// disposed in finally.
		/// </summary>
		public List<RestoredPath> RestoredPathGetAll()
		{
			List<RestoredPath> list = new List<RestoredPath>();
			NpgsqlCommand npgsqlCommand = SetCommand("restoredpathsgetall");
			NpgsqlDataReader npgsqlDataReader = null;
			try
			{
				npgsqlDataReader = npgsqlCommand.ExecuteReader();
				if (npgsqlDataReader != null)
				{
					while (npgsqlDataReader.Read())
					{
						RestoredPath restoredPath = new RestoredPath();
						// Columns are read by name; a DBNull in ID, ObjectID or Date makes Convert
						// throw, while a DBNull FilePath becomes an empty string.
						restoredPath.ID = Convert.ToInt64(npgsqlDataReader["ID"]);
						restoredPath.ObjectID = Convert.ToInt32(npgsqlDataReader["ObjectID"]);
						restoredPath.FilePath = npgsqlDataReader["FilePath"].ToString();
						restoredPath.RestoredDate = Convert.ToDateTime(npgsqlDataReader["Date"]);
						list.Add(restoredPath);
					}
				}
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null, npgsqlDataReader);
			}
			return list;
		}

		/// <summary>
		/// Decides whether a backup is due. It takes the last full backup date, falls back to the
		/// database creation date, and returns true when that date is more than
		/// maxLastBackupAgeDays old. If neither date is found, or anything throws, it logs and
		/// returns false. For example, a last backup 8.5 days ago with a limit of 7 returns true,
		/// and exactly 7.0 days returns false.
		/// </summary>
		public bool NeedDbBackup(int maxLastBackupAgeDays)
		{
			try
			{
				NpgsqlConnectionStringBuilder npgsqlConnectionStringBuilder = new NpgsqlConnectionStringBuilder(ConnectionString);
				// The database name comes from the connection string, not from DbName.
				string dbName = npgsqlConnectionStringBuilder.Database;
				DateTime? lastDataBackupDate = getLastDataBackupDate(dbName);
				if (lastDataBackupDate == null || !lastDataBackupDate.HasValue)
				{
					lastDataBackupDate = getDbCreationDate(dbName);
				}
				if (lastDataBackupDate == null || !lastDataBackupDate.HasValue)
				{
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("Database backup date could not be checked, check previous errors for more info.");
					return false;
				}
				// Age is measured against the local DateTime.Now.
				TimeSpan timeSpan = DateTime.Now - lastDataBackupDate.Value;
				if (timeSpan.TotalDays > (double)maxLastBackupAgeDays)
				{
					return true;
				}
				return false;
			}
			catch (Exception exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("NeedDbBackup", exception));
				return false;
			}
		}

		private DateTime? getDbCreationDate(string dbName)
		{
			// Runs as plain text with the name bound to the dbname parameter, sending DBNull when
			// the name is null. Any exception is reported and null is returned.
			NpgsqlCommand npgsqlCommand = SetCommand("SELECT \"create_date\" FROM \"master.sys.databases\" WHERE [name]=@dbname");
			try
			{
				npgsqlCommand.CommandType = CommandType.Text;
				npgsqlCommand.Parameters.AddWithValue("dbname", (object)dbName ?? DBNull.Value);
				object value = npgsqlCommand.ExecuteScalar();
				if (value != null && value != DBNull.Value)
				{
					return Convert.ToDateTime(value);
				}
			}
			catch (Exception exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("getDbCreationDate", exception));
				return null;
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return null;
		}

		private DateTime? getLastDataBackupDate(string dbName)
		{
			// Fetches the latest finish time among backups of type 'd' for the named database,
			// using the same binding and error handling as getDbCreationDate.
			NpgsqlCommand npgsqlCommand = SetCommand("SELECT CONVERT(SmallDateTime, MAX(backup_finish_date)) as Last_Backup FROM msdb.dbo.backupset WHERE database_name=@dbname AND [Type] = 'd'");
			try
			{
				npgsqlCommand.CommandType = CommandType.Text;
				npgsqlCommand.Parameters.AddWithValue("dbname", (object)dbName ?? DBNull.Value);
				object value = npgsqlCommand.ExecuteScalar();
				if (value != null && value != DBNull.Value)
				{
					return Convert.ToDateTime(value);
				}
			}
			catch (Exception exception)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("getLastDataBackupDate", exception));
				return null;
			}
			finally
			{
				disposeDataItems(npgsqlCommand, null, null);
			}
			return null;
		}

		/// <summary>
		/// Pages the action history. Rows are numbered by ActionDate, newest first, after the
		/// filter is applied, and rows lastID+1 through lastID+maxItems are kept. For example,
		/// lastID 50 and maxItems 25 give rows 51 to 75. lastID is therefore a row position, not a
		/// table ID. The filter is inserted as raw SQL text.
		/// </summary>
		public DataTable ActionTableGet(string filter, int lastID, int maxItems)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("WITH \"ActionHistory\" AS (");
			// WHERE 1=1 lets the optional filter be appended with a leading AND.
			stringBuilder.AppendLine("SELECT ROW_NUMBER() OVER (ORDER BY \"ActionDate\" DESC) as rowno, * FROM \"ACTION_HISTORY\" WHERE 1=1 ");
			if (!string.IsNullOrEmpty(filter))
			{
				stringBuilder.AppendLine(" AND " + filter);
			}
			stringBuilder.AppendFormat(") SELECT * FROM \"ActionHistory\" WHERE rowno between {0} and {1} ", lastID + 1, lastID + maxItems);
			stringBuilder.AppendLine("ORDER BY rowno");
			return ExecuteSelectQuery(stringBuilder.ToString());
		}

		/// <summary>
		/// Counts rows using the same filter text as ActionTableGet, so paging totals line up with
		/// the pages.
		/// </summary>
		public int ActionTableTotalResultItemCount(string filter)
		{
			string text = "SELECT Count(*) FROM \"ACTION_HISTORY\"";
			if (!string.IsNullOrEmpty(filter))
			{
				text = text + " WHERE " + filter;
			}
			object obj = ExecuteScalar(text);
			if (obj == null)
			{
				return 0;
			}
			return Convert.ToInt32(obj);
		}

		/// <summary>
		/// Builds the WHERE fragment for one search mode chosen by index: 0 none, 1 user, 2 group,
		/// 3 object name, 4 action, 5 description, 6 date, 7 system info, 8 object ID. Unknown
		/// indexes, and case 1 with an empty userID, return null, which ActionTableGet and
		/// ActionTableTotalResultItemCount treat as no filter. The ILIKE cases match
		/// case-insensitively anywhere in the column.
		/// </summary>
		public string ActionTableGetFilter(int index, string userID, string groupValue, string inputText, string action, DateTime _datevalue, string dateCriteriaSign)
		{
			string result = null;
			switch (index)
			{
			case 0:
				result = null;
				break;
			case 1:
				if (!string.IsNullOrEmpty(userID))
				{
					result = "\"UserID\" = '" + escapeSqlLiteral(userID) + "'";
				}
				break;
			case 2:
				result = "\"Group\" = '" + escapeSqlLiteral(groupValue) + "'";
				break;
			case 3:
				result = "\"ObjectName\" ILIKE '%" + escapeSqlLiteral(inputText) + "%'";
				break;
			case 4:
				result = "\"Action\" = '" + escapeSqlLiteral(action) + "'";
				break;
			case 5:
				result = "\"Description\" ILIKE '%" + escapeSqlLiteral(inputText) + "%'";
				break;
			case 6:
				result = getDateFilter(_datevalue, dateCriteriaSign);
				break;
			case 7:
				result = "\"SystemInfo\" ILIKE '%" + escapeSqlLiteral(inputText) + "%'";
				break;
			case 8:
				// Only text that passes CasRegEx.IsNumeric is placed in the literal; any other
				// text produces the fixed '-10' comparison.
				if (CasRegEx.IsNumeric(inputText))
				{
					result = "\"ObjectID\" =  '" + inputText + "'";
				}
				else
				{
					result = "\"ObjectID\" = '-10'";
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a '...' literal; for example, O'Neil
		/// becomes O''Neil. A null stays null, and string concatenation then renders it as empty.
		/// </summary>
		private static string escapeSqlLiteral(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("'", "''");
		}

		/// <summary>
		/// "=" gives the whole-day range from the start of day D up to the start of day D+1. "&gt;"
		/// gives times from the start of the next day onward. Any other criterion gives times
		/// before the start of day D.
		/// </summary>
		private string getDateFilter(DateTime _value, string _criteria)
		{
			DateTime dateTime = _value;
			DateTime dateTime2 = _value;

			string text;
			if (_criteria == "=")
			{
				dateTime = _value.Date;
				dateTime2 = _value.Date.AddDays(1.0);
				// Dates are formatted as dd.MM.yyyy and parsed back with the matching DD.MM.YYYY
				// pattern, so the time of day is dropped.
				text = "\"ActionDate\" >= to_timestamp('" + dateTime.ToString("dd.MM.yyyy") + "', 'DD.MM.YYYY')";
				text = text + " AND \"ActionDate\" < to_timestamp('" + dateTime2.ToString("dd.MM.yyyy") + "', 'DD.MM.YYYY')";
				return text;
			}
			if (_criteria == ">")
			{
				return "\"ActionDate\" > to_timestamp('" + _value.Date.AddDays(1.0).ToString("dd.MM.yyyy") + "', 'DD.MM.YYYY')";
			}
			dateTime2 = _value.Date;
			// Only the date part of _value is formatted, so this matches times before midnight at
			// the start of that day.
			return "\"ActionDate\" < to_timestamp('" + _value.ToString("dd.MM.yyyy") + "', 'DD.MM.YYYY')";
		}
	}
}
