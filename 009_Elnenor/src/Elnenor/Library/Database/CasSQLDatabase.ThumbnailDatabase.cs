/*
 * Supplies database upkeep and information queries for the SQL Server catalogue: resetting the
 * word index job, reading server version strings, counting indexed words, keeping restored-path
 * records, judging whether a backup is due and measuring the database files. Most methods catch
 * their own exceptions, report them through the IApplicationInformer obtained from ServiceLocator,
 * and return a default such as an empty string, 0, false or null. The exceptions are
 * RestoredPathGetAll and the enumerators' methods, which let errors reach the caller.
 * SQLThumbnailDatabase forwards every thumbnail and storyboard call to private methods of the
 * owning CasSQLDatabase. The two enumerators run the same reading loop over the THUMBNAIL and
 * STORYBOARD tables: Open first, then GetNext until null, then Close or Dispose.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Elnenor.MAM.Services;
using PridaRex.Classes.Cache_A;

#endregion

namespace Elnenor.Library.Database
{
    public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase
    {
        #region ICasProjectDatabase properties

        /// <summary>
        /// Runs the WordIndexReset stored procedure with a job name built from the catalogue name.
        /// Nothing is returned and failures are only reported, so a caller cannot tell whether the
        /// reset ran.
        /// </summary>
        public void WordIndexReset()
        {
            SqlCommand cmd = SetCommand("WordIndexReset");
            try
            {
                // The name is limited to 255 characters, which caps how long DbName can usefully
                // be.
                cmd.Parameters.Add("@pJobName", SqlDbType.NVarChar, 255);

                // The job name depends on the catalogue. For example, DbName "Assets" gives
                // "Elnenor Word Index on Assets". When DbName is empty, the connection's current
                // database name is used instead.
                if (!string.IsNullOrEmpty(DbName))
                    cmd.Parameters["@pJobName"].Value = "Elnenor Word Index on " + DbName;
                else
                    cmd.Parameters["@pJobName"].Value = "Elnenor Word Index on " + cmd.Connection.Database;

                // The procedure's result set and return value are not read; only its side effects
                // matter here.
                cmd.ExecuteNonQuery();

                disposeDataItems(cmd, null, null);
            }
            catch (Exception ex)
            {
                // The exception is passed to the application informer and not rethrown, so the
                // caller carries on as if the call had succeeded.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("WordIndexReset", ex));
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
        }
        /// <summary>
        /// The version of the database engine -- e.g. 9.00.1360.0
        /// "9" is 2005 and "10" is 2008
        /// </summary>
        public string GetDatabaseProductVersion()
        {
            const string sqlText = @"SELECT SERVERPROPERTY('productversion')";

            // A null result comes back as an empty string. A DBNull result also gives an empty
            // string, because DBNull.ToString returns the empty string.
            object o = this.ExecuteScalar(sqlText);

            if (o != null)
                return o.ToString();

            return "";
        }

        /// <summary>
        /// A gargantuan string with database engine info
        /// </summary>
        public string GetDatabaseVersion()
        {
            const string sqlText = @"SELECT @@VERSION";

            object o = this.ExecuteScalar(sqlText);

            if (o != null)
                return o.ToString();

            return "";
        }


        /// <summary>
        /// Count the number of words in the autocomplete index. 
        /// </summary>
        public long AutoCompleteIndexCount()
        {
            const string sqlText = @"SELECT COUNT (Word) FROM WORD_INDEX";

            // COUNT(Word) counts only rows whose Word is not NULL, so rows with a NULL word are
            // left out of the total.
            object o = this.ExecuteScalar(sqlText);

            if (o != null)
                return Convert.ToInt64(o);

            return 0L;
        }


        /// <summary>
        /// Add RestoredPath to database 
        /// </summary>
        /// <param name="objectID">The object id.</param>
        /// <param name="filePath">Full file path</param>
        public bool RestoredPathAdd(int objectID, string filePath)
        {
            SqlCommand cmd = SetCommand("RestoredPathsAdd");

            cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
            cmd.Parameters.Add("@pPath", SqlDbType.NVarChar, 400);

            cmd.Parameters["@pObjectID"].Value = objectID;
            cmd.Parameters["@pPath"].Value = filePath;

            // The success flag comes from the owner's commandExecuteNonQuery helper, which also
            // runs the command.
            return commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Delete RestoredPath from database 
        /// </summary>
        /// <param name="id">The id of the restored path entry.</param>
        public bool RestoredPathDelete(long id)
        {
            // Removes the row by its own ID, as held in RestoredPath.ID, and not by object id.
            SqlCommand cmd = SetCommand("RestoredPathsDelete");

            cmd.Parameters.Add("@pID", SqlDbType.BigInt);

            cmd.Parameters["@pID"].Value = id;


            return commandExecuteNonQuery(cmd);
        }

        // gets entire table
        public List<RestoredPath> RestoredPathGetAll()
        {
            // An empty list is returned when the table has no rows. Errors are not caught here, so
            // they reach the caller after the finally block has released the command and reader.
            List<RestoredPath> restoredPaths = new List<RestoredPath>();

            SqlCommand cmd = SetCommand("RestoredPathsGetAll");
            SqlDataReader rdr = null;
            try
            {
                rdr = cmd.ExecuteReader();

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        RestoredPath path = new RestoredPath();

                        path.ID = Convert.ToInt64(rdr["ID"]);
                        path.ObjectID = Convert.ToInt32(rdr["ObjectID"]);
                        path.FilePath = rdr["FilePath"].ToString();
                        // The database column is named Date, while the property is RestoredDate.
                        path.RestoredDate = Convert.ToDateTime(rdr["Date"]);
                        restoredPaths.Add(path);
                    }
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, rdr);
            }

            return restoredPaths;
        }

        /// <summary>
        /// Returns true when the newest full backup, or the database creation date if no full
        /// backup is recorded, is more than maxLastBackupAgeDays old. Example: with 7 days allowed,
        /// a backup 8.5 days old gives true, and one exactly 7.0 days old gives false, because the
        /// test is strictly greater. When no date can be found, or on any exception, the result is
        /// false.
        /// </summary>
        public bool NeedDbBackup(int maxLastBackupAgeDays)
        {
            try
            {
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(ConnectionString);
                // The catalogue name comes from the connection string, not from DbName, so both
                // helpers look up whatever InitialCatalog names.
                string dbName = sb.InitialCatalog;

                DateTime? lastBackup = getLastDataBackupDate(dbName);

                // Falling back to the creation date means a database that has never been backed up
                // still ages from the day it was created.
                if (lastBackup == null || !lastBackup.HasValue)
                    lastBackup = getDbCreationDate(dbName);

                if (lastBackup == null || !lastBackup.HasValue)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("Database backup date could not be checked, check previous errors for more info.");

                    return false;
                }

                // DateTime.Now is local time on this machine, while the compared date comes from
                // the server.
                TimeSpan span = DateTime.Now - (DateTime)lastBackup;

                if (span.TotalDays > maxLastBackupAgeDays)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("NeedDbBackup", ex));
            }

            return false;
        }

        // this will find the database creation date
        private DateTime? getDbCreationDate(string dbName)
        {
            // Reads from master.sys.databases, so the login needs to be able to see that catalogue
            // view.
            string query = "SELECT create_date FROM master.sys.databases WHERE [name]=@dbName";

            SqlCommand cmd = SetCommand(query);

            try
            {
                cmd.CommandType = CommandType.Text;
                // A null name is sent as DBNull. The comparison then matches no row, ExecuteScalar
                // returns null and the method returns null.
                cmd.Parameters.AddWithValue("@dbName", (object)dbName ?? DBNull.Value);

                // ExecuteScalar gives null when there is no row and DBNull when the column is
                // NULL. Both cases end at the null return below.
                object result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                    return Convert.ToDateTime(result);
            }
            catch (Exception ex)
            {
                // Errors are reported and turned into a null result, which NeedDbBackup treats as
                // an unknown date.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("getDbCreationDate", ex));
            }
            finally
            {
                cmd.Dispose();
            }

            return null;
        }


        // this will find the last date the database was backed up
        private DateTime? getLastDataBackupDate(string dbName)
        {
            // Type 'd' picks full database backups from msdb's history. MAX yields one row holding
            // NULL when no full backup exists, and that becomes a null return. The SmallDateTime
            // conversion rounds the time to the minute.
            string query = "SELECT" +
                                " CONVERT(SmallDateTime, MAX(backup_finish_date)) as Last_Backup" +
                            " FROM" +
                                " msdb.dbo.backupset" +
                            " WHERE" +
                                " database_name=@dbName AND [Type] = 'd'";

            SqlCommand cmd = SetCommand(query);
            try
            {
                cmd.CommandType = CommandType.Text;
                // As with the creation date, a null name becomes DBNull and matches no row.
                cmd.Parameters.AddWithValue("@dbName", (object)dbName ?? DBNull.Value);

                object result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                    return Convert.ToDateTime(result);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("getLastDataBackupDate", ex));
            }
            finally
            {
                cmd.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Returns the combined size in bytes of all files listed for the database in
        /// sys.master_files, or 0 when no row is found or a query fails.
        /// </summary>
        public long GetDBFileSize()
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(ConnectionString);

            string dbName = sb.InitialCatalog;

            // A separate connection to master is built from the same settings and opened here,
            // apart from the owner's usual command path, and the using blocks dispose it.
            sb.InitialCatalog = "master";

            string conn = sb.ConnectionString;

            // sys.master_files stores size in 8 KB pages, so pages × 8 × 1024 gives bytes. For
            // example, 1280 pages come to 10,485,760 bytes. The BIGINT cast keeps the sum of large
            // files from overflowing int arithmetic.
            string sql = @"
            SELECT
                DB_NAME(database_id) AS DatabaseName,
                SUM(CAST(size AS BIGINT)) * 8 *1024  AS SizeByte
            FROM sys.master_files
            WHERE DB_NAME(database_id) = @dbName
            GROUP BY database_id;";

            try
            {
                using (var connection = new SqlConnection(conn))
                using (var command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@dbName", dbName);
                    connection.Open();

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            string db = reader["DatabaseName"].ToString();
                            // The value read here is in bytes, because the query has already
                            // multiplied the page count.
                            long sizeMB = Convert.ToInt64(reader["SizeByte"]);

                            return sizeMB;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetDBFileSize", ex));
            }

            return 0;
        }

        #endregion

        #region Nested type: SQLThumbnailDatabase

        /// <summary>
        /// Presents thumbnail and storyboard storage through IThumbnailDatabase while keeping no
        /// state beyond the owner reference. The flag passed to the owner's methods is false for
        /// storyboard calls and true for thumbnail calls.
        /// </summary>
        private class SQLThumbnailDatabase : IThumbnailDatabase
        {
            // owner sql database object
            private readonly CasSQLDatabase m_OwnerDatabase;

            #region CTR
            /// <summary>
            /// CTR.
            /// </summary>
            public SQLThumbnailDatabase(CasSQLDatabase sqlDatabase)
            {
                m_OwnerDatabase = sqlDatabase;
            }
            #endregion // CTR

            #region IThumbnailDatabase Members
            #region Connections

            /// <summary>
            /// Connection to database.
            /// </summary>
            /// <returns>
            /// Always true.
            /// </returns>
            public bool Connect()
            {
                // No connection is opened here; every call runs through the owner database.
                return true;
            }

            /// <summary>
            /// Nothing is released, because the owner database holds the resources this wrapper
            /// uses.
            /// </summary>
            public void Dispose()
            {
            }
            #endregion //Connections

            #region KiWiStoryboard

            /// <summary>
            /// Read a Storyboard from the Database depending on the objectid.
            /// </summary>
            /// <returns>
            /// The Storyboard.
            /// </returns>
            public CasStoryboard StoryRead(int objectID)
            {
                return m_OwnerDatabase.storyRead(objectID);
            }

            /// <summary>
            /// Write a Storyboard to the database.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <param name="storyBoard">
            /// The Storyboard.
            /// </param>
            /// <param name="bDelOld">
            /// When true all the Storyboards with the object id is deleted before the Storyboard are written to the database.
            /// </param>
            /// <returns>
            /// True if success.
            /// </returns>
            public bool StoryWrite(int objectID, CasStoryboard storyBoard, bool bDelOld, Library.Enums.CasStoryboardType type)
            {
                return m_OwnerDatabase.storyWrite(objectID, storyBoard, bDelOld, type);
            }

            /// <summary>
            /// Delete all the Storyboards with the specified object id.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <returns>
            /// Number of deleted Storyboards.
            /// </returns>
            public int StoryDelete(int objectID)
            {
                // Uses the owner's thumbnail delete routine with the flag false, the same routine
                // ThumbDelete calls with true.
                return m_OwnerDatabase.thumbDelete(objectID, false);
            }

            /// <summary>
            /// Delete all the Storyboards with the specified object id.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <returns>
            /// Number of deleted Storyboards.
            /// </returns>
            public int StoryDeleteAll(int objectID)
            {
                return m_OwnerDatabase.thumbDeleteAll(objectID, false);
            }

            /// <summary>
            /// Returns an enumerator enumerating through the Storyboard Thumbnails
            /// </summary>
            public IDbItemEnumerator<CasThumbnail> GetStoryboardThumbnailsEnumerator()
            {
                return m_OwnerDatabase.getStoryboardThumbnailsEnumerator();
            }
            #endregion //KiWiStoryboard

            #region KiWiThumb
            /// <summary>
            /// Read a thumbnail from the Database depending on the objectid.
            /// </summary>
            /// <returns>
            /// The thumbnail.
            /// </returns>
            public CasThumbnail ThumbRead(int objectID)
            {
                return m_OwnerDatabase.thumbRead(objectID, true);
            }

            /// <summary>
            /// Write a thumbnail to the database.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <param name="thumb">
            /// The thumbnail.
            /// </param>
            /// <returns>
            /// True if success.
            /// </returns>
            public bool ThumbWrite(int objectID, CasThumbnail thumb)
            {
                // The delete's count is ignored, and the delete is not undone if the write below
                // fails, so a failed write can leave the object with no thumbnail.
                m_OwnerDatabase.thumbDelete(objectID, true); // one thumb per object

                return m_OwnerDatabase.thumbWriter(objectID, thumb, true);
            }

            /// <summary>
            /// Delete all the thumbnails with the specified object id.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <returns>
            /// Number of deleted thumbnails.
            /// </returns>
            public int ThumbDelete(int objectID)
            {
                return m_OwnerDatabase.thumbDelete(objectID, true);
            }

            /// <summary>
            /// Delete the specified thumbnail of the object id.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <returns>
            /// Number of deleted thumbnails.
            /// </returns>
            public int ThumbDelete(int objectID, CasThumbnail thumb)
            {
                // The flag is derived from the thumbnail itself: a thumbnail with FromStoryboard
                // set is deleted with false, the storyboard setting. A null thumb throws here.
                return m_OwnerDatabase.thumbDelete(objectID, thumb, !thumb.FromStoryboard);
            }

            /// <summary>
            /// Delete all the thumbnails with the specified object id.
            /// </summary>
            /// <param name="objectID">
            /// The object id.
            /// </param>
            /// <returns>
            /// Number of deleted thumbnails.
            /// </returns>
            public int ThumbDeleteAll(int objectID)
            {
                return m_OwnerDatabase.thumbDeleteAll(objectID, true);
            }

            /// <summary>
            /// Returns an enumerator enumerating through the Thumbnails
            /// </summary>
            public IDbItemEnumerator<CasThumbnail> GetThumbnailsEnumerator()
            {
                return m_OwnerDatabase.getThumbnailsEnumerator();
            }

            #endregion
            #endregion
        }

        #endregion

        /// <summary>
        /// Streams every THUMBNAIL row as a CasThumbnail over one reader kept open between calls.
        /// Open must run before GetNext, and Close releases the command and reader.
        /// </summary>
        private class ThumbnailsEnumerator : IDbItemEnumerator<CasThumbnail>
        {
            /// <summary>
            /// Counts the rows returned so far by GetNext. It starts at 0 and is not reset by Open
            /// or Close.
            /// </summary>
            private long m_CurrentIndex;
            /// <summary>
            /// Set by Open from a separate COUNT query run before the reader is opened.
            /// </summary>
            private long m_TotalCount;

            private CasSQLDatabase m_OwnerDatabase;

            private SqlCommand m_SqlCommand;
            private SqlDataReader m_SqlReader;

            public long CurrentIndex
            {
                get { return m_CurrentIndex; }
            }

            public long TotalCount
            {
                get { return m_TotalCount; }
            }

            public ThumbnailsEnumerator(CasSQLDatabase owner)
            {
                m_OwnerDatabase = owner;
            }

            #region IDbItemEnumerator<CasThumbnail> Members

            public bool Open()
            {
                // The same command object is used first for the count and then for the reader, and
                // Close disposes it.
                m_SqlCommand = m_OwnerDatabase.SetCommand("SELECT Count(*) FROM THUMBNAIL");
                m_SqlCommand.CommandType = CommandType.Text;
                m_TotalCount = Convert.ToInt64(m_SqlCommand.ExecuteScalar());

                m_SqlCommand.CommandText = "SELECT * FROM THUMBNAIL";
                m_SqlReader = m_SqlCommand.ExecuteReader();

                // The result is false once both queries have run. A failure in either query throws
                // to the caller instead.
                return false;
            }

            public void Close()
            {
                // Clearing the owner means this instance cannot be opened again after Close.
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

            public void Dispose()
            {
                Close();
            }

            public CasThumbnail GetNext()
            {
                // The reader must already exist, so GetNext needs a prior Open. Once the rows run
                // out it returns null on each call.
                if (m_SqlReader.Read())
                {
                    m_CurrentIndex++;

                    // Columns are mapped by name. A NULL GUID is replaced by a new random GUID on
                    // each read, so such a row gets a different GUID every time it is enumerated.
                    // A NULL Type becomes 0. The byte cast keeps only the low eight bits of Type;
                    // for example 258 becomes 2.
                    CasThumbnail result = new CasThumbnail((byte[])m_SqlReader["Thumbnail"])
                    {
                        GUID = !(m_SqlReader["GUID"] is DBNull) ? (string)m_SqlReader["GUID"] : Guid.NewGuid().ToString(),
                        ObjectID = Convert.ToInt32(m_SqlReader["ObjectID"]),
                        Type = (Library.Enums.CasStoryboardType)(byte)Convert.ToInt32(m_SqlReader["Type"] != DBNull.Value ? m_SqlReader["Type"] : 0),
                        TimeCode = new CasTimeCode((string)m_SqlReader["TimeCode"])
                    };

                    return result;
                }

                return null;
            }

            #endregion
        }

        /// <summary>
        /// Does the same as ThumbnailsEnumerator, but over the STORYBOARD table, with the same
        /// column mapping and the same Open, GetNext, Close order.
        /// </summary>
        private class StoryboardThumbnailsEnumerator : IDbItemEnumerator<CasThumbnail>
        {
            private long m_CurrentIndex;
            private long m_TotalCount;

            private CasSQLDatabase m_OwnerDatabase;

            private SqlCommand m_SqlCommand;
            private SqlDataReader m_SqlReader;

            public long CurrentIndex
            {
                get { return m_CurrentIndex; }
            }

            public long TotalCount
            {
                get { return m_TotalCount; }
            }

            public StoryboardThumbnailsEnumerator(CasSQLDatabase owner)
            {
                m_OwnerDatabase = owner;
            }

            #region IDbItemEnumerator<CasThumbnail> Members

            public bool Open()
            {
                m_SqlCommand = m_OwnerDatabase.SetCommand("SELECT Count(*) FROM STORYBOARD");
                m_SqlCommand.CommandType = CommandType.Text;
                // Set by Open from a separate COUNT query run before the reader is opened.
                m_TotalCount = Convert.ToInt64(m_SqlCommand.ExecuteScalar());

                m_SqlCommand.CommandText = "SELECT * FROM STORYBOARD";
                m_SqlReader = m_SqlCommand.ExecuteReader();

                // The result is false once both queries have run. A failure in either query throws
                // to the caller instead.
                return false;
            }

            public void Close()
            {
                // Clearing the owner means this instance cannot be opened again after Close.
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

            public void Dispose()
            {
                Close();
            }

            public CasThumbnail GetNext()
            {
                // The reader must already exist, so GetNext needs a prior Open. Once the rows run
                // out it returns null on each call.
                if (m_SqlReader.Read())
                {
                    m_CurrentIndex++;

                    // A NULL GUID is replaced by a new random GUID on each read, and a NULL Type
                    // becomes 0. The byte cast keeps only the low eight bits of the value.
                    CasThumbnail result = new CasThumbnail((byte[])m_SqlReader["Thumbnail"])
                    {
                        GUID = !(m_SqlReader["GUID"] is DBNull) ? (string)m_SqlReader["GUID"] : Guid.NewGuid().ToString(),
                        ObjectID = Convert.ToInt32(m_SqlReader["ObjectID"]),
                        Type = (Library.Enums.CasStoryboardType)(byte)Convert.ToInt32(m_SqlReader["Type"] != DBNull.Value ? m_SqlReader["Type"] : 0),
                        TimeCode = new CasTimeCode((string)m_SqlReader["TimeCode"])
                    };

                    return result;
                }

                return null;
            }

            #endregion
        }
    }


}
