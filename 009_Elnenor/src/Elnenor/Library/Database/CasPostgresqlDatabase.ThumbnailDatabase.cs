using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using Npgsql;
using Elnenor.Library;
using Elnenor.MAM.Services;
using Elnenor.Library.Database;
using Elnenor.MAM.Collections;
using Elnenor.Library.Enums;
using PridaRex.Servers.MSTTS;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace Elnenor.Library.Database
{
	public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
	{
		/// <summary>
		/// Returns null for null input. Any other object must be serializable by BinaryFormatter,
		/// or Serialize throws.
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

        public void ResetFieldIDSequence()
        {
            // Restarts the FIELDS_ID_seq sequence so the next generated ID is 1000000, whatever
            // IDs already exist.
            using (NpgsqlCommand adapCmd = SetCommand("ALTER SEQUENCE \"FIELDS_ID_seq\" RESTART WITH 1000000;"))
            {
                adapCmd.CommandType = CommandType.Text;

                try
                {
                    adapCmd.ExecuteNonQuery();
                }
                catch (NpgsqlException e)
                {
                    // The informer is null-checked here, so a missing service does not turn a
                    // logged failure into a NullReferenceException.
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AddGroup: ", e));
                }
            }
        }

		/// <summary>
		/// Inserts a task with Status 0 and the database server's NOW() as AddedAt. Returns true
		/// only if a row was inserted.
		/// </summary>
		public bool AddSpeechToTextTask(int assetId, string languageCode, string[] outputFormats)
		{			
			string sqlCmd = "INSERT INTO \"SPEECH_TO_TEXT_TASKS\" ";
			sqlCmd += "(\"AssetId\", \"LanguageCode\", \"OutputFormats\", \"AddedAt\", \"AddedBy\", \"Status\")";
			sqlCmd += "VALUES(@assetId, @languageCode, @outputFormats, NOW(), @addedBy, 0)";

			using (NpgsqlCommand adapCmd = SetCommand(sqlCmd))
			{
                adapCmd.CommandType = CommandType.Text;
                adapCmd.Parameters.AddWithValue("assetId", assetId);
                // A null language code is stored as an empty string, not as NULL.
                adapCmd.Parameters.AddWithValue("languageCode", languageCode ?? "");
                // Formats are stored as one comma-separated string, e.g. {"srt","vtt"} becomes
                // "srt,vtt". A null array throws before the query runs.
                adapCmd.Parameters.AddWithValue("outputFormats", string.Join(",", outputFormats));
                // A null username is stored as an empty string. OwnerProject and CurrentUser must
                // be set, or this line throws.
                adapCmd.Parameters.AddWithValue("addedBy", OwnerProject.CurrentUser.Username ?? "");
                
                try
                {
                    var result = adapCmd.ExecuteNonQuery();
					return result > 0;
                }
				catch (NpgsqlException e)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, 
                        new MtsExceptionArg("Adding speech to text task failed. Asset Id:" + assetId, e));
				}
				finally
				{
					disposeDataItems(adapCmd, null, null);
				}
			}
			return false;
		}

		public PagedList<SpeechToTextTasksViewItem> GetSpeechToTextTasks(int pageNo, int pageSize)
		{
			// The count comes from the same view as the page query, so totalItems and the page
			// bounds match the rows that can be fetched.
			int totalItems = getSpeectToTextTaskCount();
			// Integer division rounded up by the next step, e.g. 25 items at page size 10 gives 2,
			// then 3 pages. A pageSize of zero throws DivideByZeroException here.
			int totalPages = totalItems / pageSize;

			if (totalItems % pageSize != 0)
				totalPages++;

			// Clamping to the last page happens before the lower clamp, so with no rows totalPages
			// is 0, pageNo becomes 0 and is then raised to 1, giving offset 0.
			if (pageNo > totalPages)
				pageNo = totalPages;

			if (pageNo < 1)
				pageNo = 1;

			// Rows to skip: page 3 at size 10 gives offset 20, so rows 21 to 30 are fetched.
			var offset = (pageNo - 1) * pageSize;

			// Offset and size are ints formatted into the text, so no parameters are needed for
			// them. Ordering by AddedAt descending puts the newest tasks on page 1.
			string sqlCmd = string.Format("SELECT * FROM public.\"View_SPEECH_TO_TEXT_TASKS\" " +
                "ORDER BY \"AddedAt\" DESC OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", offset, pageSize);

			using (NpgsqlCommand adapCmd = SetCommand(sqlCmd))
			{
				DataTable table = new DataTable();
				adapCmd.CommandType = CommandType.Text;
				NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(adapCmd);

				List<SpeechToTextTasksViewItem> tasks = new List<SpeechToTextTasksViewItem>();

				try
				{
					dataAdapter.Fill(table);

					// Columns are read by position, so this mapping depends on the column order of
					// View_SPEECH_TO_TEXT_TASKS. Only AssetName, AssignedServiceName, AssignedAt
					// and CompletedAt allow NULL here; a NULL in any other column fails its cast.
					foreach (DataRow tblRow in table.Rows)
					{
					  tasks.Add(new SpeechToTextTasksViewItem() {
						  Id = (long)tblRow[0],
						  AssetId = (int)tblRow[1],
						  AssetName = tblRow[2] != DBNull.Value ? (string)tblRow[2] : "",
                          LanguageCode = (string)tblRow[3],
						  OutputFormats = (string)tblRow[4],
						  AddedAt = (DateTime)tblRow[5],
						  AddedBy = (string)tblRow[6],
						  AssignedServiceName = tblRow[7] != DBNull.Value ? (string)tblRow[7] : "",
						  AssignedAt = tblRow[8] == DBNull.Value ? (DateTime?)null : (DateTime?)tblRow[8],
						  CompletedAt = tblRow[9] == DBNull.Value ? (DateTime?)null : (DateTime?)tblRow[9],
						  Status = (SpeechToTextTaskStatus)(int)tblRow[10]
					  });

                    }

					return new PagedList<SpeechToTextTasksViewItem>(tasks, totalItems, pageNo, pageSize);
				}
				catch (NpgsqlException e)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, 
                        new MtsExceptionArg("OCRTemplatesGetMatches: CmdText=" + adapCmd.CommandText, e));
				}

				finally
				{
					disposeDataItems(adapCmd, table, dataAdapter);
				}
			}

			// Reached only after a caught exception; it reports zero items but keeps the clamped
			// page number.
			return new PagedList<SpeechToTextTasksViewItem>(new List<SpeechToTextTasksViewItem>(0), 0, pageNo, pageSize);
		}

		private int getSpeectToTextTaskCount()
		{
			string sqlCmd = "SELECT Count(1) FROM public.\"View_SPEECH_TO_TEXT_TASKS\"";

			using (NpgsqlCommand adapCmd = SetCommand(sqlCmd))
			{
				adapCmd.CommandType = CommandType.Text;
			
				try
				{
					// Convert.ToInt32 is used because COUNT returns a 64-bit value, which a direct
					// cast to int would not unbox.
					return Convert.ToInt32(adapCmd.ExecuteScalar());
				}
				catch (NpgsqlException e)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, 
                        new MtsExceptionArg("OCRTemplatesGetMatches: CmdText=" + adapCmd.CommandText, e));
				}

				finally
				{
					disposeDataItems(adapCmd, null, null);
				}
			}

			// Returned after a caught failure, which makes the caller treat the list as empty.
			return 0;
		}

        #region IThumbnailDatabase Members

        /// <summary>
        /// Postgresql storyboards database implementation.
        /// </summary>
        private class PostgresqlThumbnailDatabase : IThumbnailDatabase
        {
            /// <summary>
            ///     Owner CasPostgresqlDatabase Instance
            /// </summary>
            CasPostgresqlDatabase m_OwnerDatabase;


            public PostgresqlThumbnailDatabase(CasPostgresqlDatabase database)
            {
                m_OwnerDatabase = database;
            }


            #region IThumbnailDatabase Members


            /// <summary>
            /// This function does no work.
            /// </summary>
            /// <returns>always return true</returns>
            public bool Connect()
            {
                return true;
            }


            /// <summary>
            /// This method is used to clean up unmanaged resources.
            /// </summary>
            public void Dispose()
            {
            }


            /// <summary>
            /// Get StoryBoard for given object.
            /// </summary>
            /// <param name="objectID">
            ///     Object ID
            /// </param>
            /// <returns>
            ///     Story Board.
            /// </returns>
            public CasStoryboard StoryRead(int objectID)
            {
                return m_OwnerDatabase.storyRead(objectID);
            }


            /// <summary>
            /// This function writes StoryBoard for given object.
            /// </summary>
            /// <param name="objectID">
            ///     Object ID.
            /// </param>
            /// <param name="storyBoard">
            ///     Story Board instance.
            /// </param>
            /// <param name="bDelOld">
            ///     delete old?
            /// </param>
            /// <returns></returns>
            public bool StoryWrite(int objectID, CasStoryboard storyBoard, bool bDelOld, Elnenor.Library.Enums.CasStoryboardType type)
            {
                return m_OwnerDatabase.storyWrite(objectID, storyBoard, bDelOld, type);
            }


            /// <summary>
            /// This function deletes storyboards for specified object Id.
            /// </summary>
            /// <param name="objectID">
            ///     Object ID
            /// </param>
            /// <returns></returns>
            public int StoryDelete(int objectID)
            {
                // The false flag selects storyboard rows, while the Thumb* methods pass true for
                // the thumbnail table.
                return m_OwnerDatabase.thumbDelete(objectID, false);
            }


            /// <summary>
            /// This method deletes all storyboards for given object Id.
            /// </summary>
            /// <param name="objectID">
            ///     Object ID
            /// </param>
            /// <returns></returns>
            public int StoryDeleteAll(int objectID)
            {
                return m_OwnerDatabase.thumbDeleteAll(objectID, false);
            }


            /// <summary>
            /// This method returns an instance of IDbItemEnumerator inteface to enumerate through 
            /// storyboard thumbnails.
            /// </summary>
            /// <returns>
            ///     IDbItemEnumerator instance
            /// </returns>
            public IDbItemEnumerator<CasThumbnail> GetStoryboardThumbnailsEnumerator()
            {
                return m_OwnerDatabase.getStoryboardThumbnailsEnumerator();
            }


            /// <summary>
            /// This function reads thumbnail for given object Id.
            /// </summary>
            /// <param name="objectID"></param>
            /// <returns></returns>
            public CasThumbnail ThumbRead(int objectID)
            {
                return m_OwnerDatabase.thumbRead(objectID, true);
            }


            /// <summary>
            /// This function replaces thumbnail for given object Id.
            /// </summary>
            /// <param name="objectID"></param>
            /// <param name="thumb"></param>
            /// <returns></returns>
            public bool ThumbWrite(int objectID, CasThumbnail thumb)
            {
                // Write replaces: the existing thumbnail is deleted first and the result of the
                // delete is ignored, so a failed write can leave no thumbnail.
                m_OwnerDatabase.thumbDelete(objectID, true);
                return m_OwnerDatabase.thumbWriter(objectID, thumb, true);
            }


            /// <summary>
            /// This function deletes thumbnail for given object Id.
            /// </summary>
            /// <param name="objectID">
            ///     Object ID.
            /// </param>
            /// <returns></returns>
            public int ThumbDelete(int objectID)
            {
                return m_OwnerDatabase.thumbDelete(objectID, true);
            }


            /// <summary>
            /// This function deletes thumbnail for given object Id.
            /// </summary>
            /// <param name="objectID">
            ///     Object ID.
            /// </param>
            /// <returns></returns>
            public int ThumbDelete(int objectID, CasThumbnail thumb)
            {
                // Chooses the thumbnail or storyboard table from the item's FromStoryboard flag,
                // so thumb must not be null.
                return m_OwnerDatabase.thumbDelete(objectID, thumb, !thumb.FromStoryboard);
            }


            /// <summary>
            /// This function deletes all thumbnails for given object Id.
            /// </summary>
            /// <param name="objectID"></param>
            /// <returns></returns>
            public int ThumbDeleteAll(int objectID)
            {
                return m_OwnerDatabase.thumbDeleteAll(objectID, true);
            }


            /// <summary>
            /// This method returns an instance of IDbItemEnumerator<CasThumbnail> interface.
            /// </summary>
            /// <returns>
            ///     IDbItemEnumerator<CasThumbnail> interface.
            /// </returns>
            public IDbItemEnumerator<CasThumbnail> GetThumbnailsEnumerator()
            {
                return m_OwnerDatabase.getThumbnailsEnumerator();
            }

            #endregion
        }

        /// <summary>
        ///     This class implements IDbItemEnumerator`CasThumbnail for THUMBNAIL table.
        /// </summary>
        private class ThumbnailsEnumerator : IDbItemEnumerator<CasThumbnail>
        {
            /// <summary>
            ///     Number of current item.
            /// </summary>
            private long m_CurrentIndex = 0;

            /// <summary>
            ///     Count of total items.
            /// </summary>
            private long m_TotalCount = 0;

            /// <summary>
            ///     Owner CasPostgresqlDatabase instance
            /// </summary>
            private CasPostgresqlDatabase m_OwnerDatabase;

            /// <summary>
            ///     SQLCommand instance
            /// </summary>
            private NpgsqlCommand m_SqlCommand;

            /// <summary>
            ///     SQLDataReader instance.
            /// </summary>
            private NpgsqlDataReader m_SqlReader;


            /// <summary>
            /// This property returns current record.
            /// </summary>
            public long CurrentIndex
            {
                get { return m_CurrentIndex; }
            }


            /// <summary>
            ///     This property returns total record count.
            /// </summary>
            public long TotalCount
            {
                get { return m_TotalCount; }
            }






            /// <summary>
            /// constructor.
            /// </summary>
            public ThumbnailsEnumerator(CasPostgresqlDatabase owner)
            {
                m_OwnerDatabase = owner;
            }





            #region IDispose Members


            /// <summary>
            /// This function opens an instance of reader for enumeration
            /// and calculates total count of records.
            /// </summary>
            /// <returns>always false</returns>
            public bool Open()
            {
                // The count is taken with one statement and the rows are read with another, so
                // TotalCount can differ from the rows returned if the table changes in between.
                m_SqlCommand = m_OwnerDatabase.SetCommand("SELECT Count(*) FROM \"THUMBNAIL\"");
                m_SqlCommand.CommandType = CommandType.Text;

                m_TotalCount = Convert.ToInt64(m_SqlCommand.ExecuteScalar());

                m_SqlCommand.CommandText = "SELECT * FROM \"THUMBNAIL\"";
                // The reader keeps the command's connection busy until Close, so the enumerator
                // must be closed before that connection runs another command.
                m_SqlReader = m_SqlCommand.ExecuteReader(CommandBehavior.Default);
                return false;
            }


            /// <summary>
            /// closes the command and reader.
            /// </summary>
            public void Close()
            {
                // After Close the enumerator cannot be reopened, because the owner reference is
                // cleared.
                m_OwnerDatabase = null;
                if (m_SqlCommand != null)
                {
                    m_SqlCommand.Dispose();
                    m_SqlCommand = null;
                }
                if (m_SqlReader != null)
                {
                    m_SqlReader.Close();
                    m_SqlReader = null;
                }
            }


            /// <summary>
            ///     Closes the enumerator.
            /// </summary>
            public void Dispose()
            {
                Close();
            }

            /// <summary>
            ///     This procedure moves to next object
            /// </summary>
            /// <returns>
            ///     null if the item is not present otherwise returns current object.
            /// </returns>
            public CasThumbnail GetNext()
            {
                // Open must be called first, or m_SqlReader is null and this throws.
                if (m_SqlReader.Read())
                {
                    ++m_CurrentIndex;

                    CasThumbnail thumb = new CasThumbnail((byte[])m_SqlReader["Thumbnail"]);
                    object obj = m_SqlReader["GUID"];
                    // Rows without a GUID get a new random one on every read, so the value is not
                    // stable across enumerations.
                    thumb.GUID = obj != null && obj != DBNull.Value ? (string)obj : Guid.NewGuid().ToString(); 
                    thumb.ObjectID = Convert.ToInt32(m_SqlReader["ObjectID"]);
                    // A NULL Type is read as 0. Values are narrowed to a byte before the enum
                    // cast.
                    thumb.Type = (CasStoryboardType)(byte)Convert.ToInt32(m_SqlReader["Type"] != DBNull.Value ? m_SqlReader["Type"] : 0);
                    thumb.TimeCode = new CasTimeCode((string)m_SqlReader["TimeCode"]);

                    return thumb;
                }
                return null;
            }


            #endregion
        }


        /// <summary>
        ///     This class implements IDbItemEnumerator<CasThumbnail> for STORYBOARD table.
        /// </summary>
        private class StoryboardThumbnailsEnumerator : IDbItemEnumerator<CasThumbnail>
        {
            /// <summary>
            ///     Number of current item.
            /// </summary>
            private long m_CurrentIndex = 0;

            /// <summary>
            ///     Count of total items.
            /// </summary>
            private long m_TotalCount = 0;

            /// <summary>
            ///     Owner CasPostgresqlDatabase instance
            /// </summary>
            private CasPostgresqlDatabase m_OwnerDatabase;

            /// <summary>
            ///     SQLCommand instance
            /// </summary>
            private NpgsqlCommand m_SqlCommand;

            /// <summary>
            ///     SQLDataReader instance.
            /// </summary>
            private NpgsqlDataReader m_SqlReader;






            /// <summary>
            /// This property returns current record.
            /// </summary>
            public long CurrentIndex
            {
                get { return m_CurrentIndex; }
            }


            /// <summary>
            ///     This property returns total record count.
            /// </summary>
            public long TotalCount
            {
                get { return m_TotalCount; }
            }




            /// <summary>
            /// constructor.
            /// </summary>
            public StoryboardThumbnailsEnumerator(CasPostgresqlDatabase owner)
            {
                m_OwnerDatabase = owner;
            }



            #region IDbItemEnumerator<CasThumbnail> Members


            /// <summary>
            /// This function opens an instance of reader for enumeration
            /// and calculates total count of records.
            /// </summary>
            /// <returns>always false</returns>
            public bool Open()
            {
                // The count is taken with one statement and the rows are read with another, so
                // TotalCount can differ from the rows returned if the table changes in between.
                m_SqlCommand = m_OwnerDatabase.SetCommand("SELECT Count(*) FROM \"STORYBOARD\"");
                m_SqlCommand.CommandType = CommandType.Text;

                m_TotalCount = Convert.ToInt64(m_SqlCommand.ExecuteScalar());

                m_SqlCommand.CommandText = "SELECT * FROM \"STORYBOARD\"";
                m_SqlReader = m_SqlCommand.ExecuteReader(CommandBehavior.Default);
                return false;
            }


            /// <summary>
            /// closes the command and reader.
            /// </summary>
            public void Close()
            {
                m_OwnerDatabase = null;
                if (m_SqlCommand != null)
                {
                    m_SqlCommand.Dispose();
                    m_SqlCommand = null;
                }
                if (m_SqlReader != null)
                {
                    m_SqlReader.Close();
                    m_SqlReader = null;
                }
            }


            /// <summary>
            ///     Closes the enumerator.
            /// </summary>
            public void Dispose()
            {
                Close();
            }


            /// <summary>
            ///     This procedure moves to next object
            /// </summary>
            /// <returns>
            ///     null if the item is not present otherwise returns current object.
            /// </returns>
            public CasThumbnail GetNext()
            {
                // Open must be called first, or m_SqlReader is null and this throws.
                if (m_SqlReader.Read())
                {
                    ++m_CurrentIndex;

                    CasThumbnail thumb = new CasThumbnail((byte[])m_SqlReader["Thumbnail"]);
                    object obj = m_SqlReader["GUID"];
                    // Rows without a GUID get a new random one on every read, so the value is not
                    // stable across enumerations.
                    thumb.GUID = obj != null && obj != DBNull.Value ? (string)obj : Guid.NewGuid().ToString();
                    thumb.ObjectID = Convert.ToInt32(m_SqlReader["ObjectID"]);
                    // A NULL Type is read as 0. Values are narrowed to a byte before the enum
                    // cast.
                    thumb.Type = (CasStoryboardType)(byte)Convert.ToInt32(m_SqlReader["Type"] != DBNull.Value ? m_SqlReader["Type"] : 0);
                    thumb.TimeCode = new CasTimeCode((string)m_SqlReader["TimeCode"]);

                    return thumb;
                }
                return null;
            }


            #endregion
        }

        #endregion



		public long GetDBFileSize()
		{
			try
			{
				// Uses its own connection rather than the shared command connection, and closes it
				// on exit.
				using(var connection = new NpgsqlConnection(ConnectionString))
				{
                    connection.Open(); // Open connection

                    string dbName = ((Npgsql.NpgsqlConnection)connection).Database;

                    // The name is passed as a parameter and cast to the name type that
                    // pg_database_size expects. The size is in bytes.
                    string query = "SELECT pg_database_size(CAST(@dbName AS name)) AS db_size;";

                    using (NpgsqlCommand cmd = new NpgsqlCommand(query, connection))
                    {                     
                        cmd.Parameters.AddWithValue("dbName", dbName ?? "");
                        var size = cmd.ExecuteScalar().ToString();
                        return Convert.ToInt64(size);
                    }
                }
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetDBFileSize" + ":", ex));
			}
			// Returned when any error occurs, so 0 also means failure.
			return 0;
		}
	}
}
