/*
 * Wraps stored procedures and a few inline SQL queries for the object store. They count objects by
 * type, sum a field or durations, find objects by file path or file signature, check whether a
 * file name or path is archived, and delete, move or reorder objects. Most query methods follow
 * one pattern: build a command with SetCommand, add typed parameters, run it as a scalar, reader
 * or adapter fill, map the result, then hand the command and any table, adapter or reader to
 * disposeDataItems. Most of them catch SqlException (some catch any Exception), report it through
 * the IApplicationInformer service and return a fallback such as 0, -1, null, false or an empty
 * collection. The five IsObject...FileArchived wrappers all funnel into IsObjectFileArchived,
 * choosing a field ID by whether the name holds a backslash.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using static Elnenor.Library.CasLang;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Database
{
    public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Counts the children of one object, filtered by type. Returns 0 when the procedure throws
        /// a SqlException, and Convert.ToInt32 also turns a null scalar (no row returned) into 0.
        /// </summary>
        public int ObjectGetChildCount(int objectID, CasObjectType type)
        {
            SqlCommand SpCommand = SetCommand("ObjectGetChildsCountByType");
            SpCommand.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            SpCommand.Parameters.Add("@pType", SqlDbType.Int);
            SpCommand.Parameters["@pObjectID"].Value = objectID;
            SpCommand.Parameters["@pType"].Value = (int)type;
            int count = 0;

            try
            {
                count = Convert.ToInt32(SpCommand.ExecuteScalar());
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildCount: ", e));
            }
            finally
            {
                // The finally block disposes the command whether the scalar call succeeded or
                // threw.
                disposeDataItems(SpCommand, null, null);
            }

            return count;
        }

        /// <summary>
        /// Runs the SQL text held in the informer service's StrQ property as a plain text command
        /// rather than a stored procedure. Returns the scalar as an int, or -1 after a
        /// SqlException.
        /// </summary>
        public int ObjectGetCountWithoutSP(CasObjectType type)
        {
            string cmdString = ServiceLocator.GetService<IApplicationInformer>().StrQ;
            SqlCommand SpCommand = SetCommand(cmdString);
            SpCommand.CommandType = CommandType.Text;


            int count = -1;
            try
            {
                count = Convert.ToInt32(SpCommand.ExecuteScalar());
                // Returning inside try still runs the finally block, so the command is disposed on
                // both the success and the error path.
                return count;
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCount: ", e));
                }
            }
            finally
            {
                disposeDataItems(SpCommand, null, null);
            }

            return count;
        }

        /// <summary>
        /// Counts objects matching both an object type and a type through ObjectGetCountByType. A
        /// result of -1 marks a SqlException, so a failure is distinguishable from a real count of
        /// 0.
        /// </summary>
        public int ObjectGetCount(CasObjectType objectType, CasObjectType type)
        {

            SqlCommand SpCommand = SetCommand("ObjectGetCountByType");
            
            SpCommand.Parameters.Add("@pObjectType", SqlDbType.Int);
            SpCommand.Parameters.Add("@pType", SqlDbType.Int);

            SpCommand.Parameters["@pObjectType"].Value = (int)objectType;
            SpCommand.Parameters["@pType"].Value = (int)type;
               
            int count = -1;
            try
            {
                count = Convert.ToInt32(SpCommand.ExecuteScalar());
                return count;
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCount: ", e));
                }    
            }
            finally
            {
                disposeDataItems(SpCommand, null, null);
            }

            return count;
        }

        /// <summary>
        /// Reads the count and the sum of field fieldID for one asset type from the first two
        /// columns of the first row. The ref arguments are only written when a row comes back, so
        /// with no rows or after a SqlException they keep whatever the caller passed in.
        /// </summary>
        public void ObjectGetCountAndSum(CasObjectType type, int fieldID, ref int count, ref Int64 sum)
        {
            SqlCommand SpCommand = SetCommand("ObjectGetCountAndSum");
            SqlDataAdapter da = new SqlDataAdapter(SpCommand);
            SpCommand.Parameters.Add("@pAssetType", SqlDbType.Int);
            SpCommand.Parameters.Add("@pFieldID", SqlDbType.Int);
            SpCommand.Parameters["@pAssetType"].Value = (int)type;
            SpCommand.Parameters["@pFieldID"].Value = fieldID;

            DataTable SourceTable = new DataTable();

            try
            {
                da.Fill(SourceTable);
                if (SourceTable.Rows.Count > 0)
                {
                    DataRow drow = SourceTable.Rows[0];
                    count = Convert.ToInt32(drow[0]);
                    // A NULL sum is mapped to 0 before conversion. For example, a row of (12,
                    // DBNull) gives count 12 and sum 0 instead of Convert throwing on DBNull.
                    sum = Convert.ToInt64(drow[1] != DBNull.Value ? drow[1] : 0);
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCountAndSum: ", e));
                }   
            }
            finally
            {
                disposeDataItems(SpCommand, SourceTable, da);
            }
        }

        /// <summary>
        /// Same shape as ObjectGetCountAndSum but without a field ID; the second column is read as
        /// a double duration, and NULL becomes 0.
        /// </summary>
        public void ObjectGetCountAndDuration(CasObjectType type, ref int count, ref double duration)
        {
            SqlCommand SpCommand = SetCommand("ObjectGetCountAndDuration");
            SqlDataAdapter da = new SqlDataAdapter(SpCommand);
            SpCommand.Parameters.Add("@pAssetType", SqlDbType.Int);
            SpCommand.Parameters["@pAssetType"].Value = (int)type;       

            DataTable SourceTable = new DataTable();

            try
            {
                da.Fill(SourceTable);
                if (SourceTable.Rows.Count > 0)
                {
                    DataRow drow = SourceTable.Rows[0];
                    count = Convert.ToInt32(drow[0]);
                    duration = Convert.ToDouble(drow[1] != DBNull.Value ? drow[1] : 0);
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCountAndDuration: ", e));
                }    
            }
            finally
            {
                disposeDataItems(SpCommand, SourceTable, da);
            }
        }

        /// <summary>
        /// Asks the IsFileUsed procedure whether any object references fullPath in either of two
        /// path fields. A null path short-circuits to false without touching the database.
        /// </summary>
        public bool IsFileUsed(string fullPath)
        {
            if (fullPath == null)
            {
                return false;
            }

            bool fileUsed = false;

            SqlCommand SpCommand = SetCommand("IsFileUsed");
            
            // The path parameter allows 800 characters, longer than the 255 used by
            // GetObjectIDListByFilePath.
            SpCommand.Parameters.Add("@pPath", SqlDbType.NVarChar, 800);
            SpCommand.Parameters.Add("@pFilePathFieldID", SqlDbType.Int);
            SpCommand.Parameters.Add("@pLocalFilePathFieldID", SqlDbType.Int);

            SpCommand.Parameters["@pPath"].Value = fullPath;
            SpCommand.Parameters["@pFilePathFieldID"].Value = 1033; // Server Filepath
            SpCommand.Parameters["@pLocalFilePathFieldID"].Value = 1034; // Local Filepath

            object obj = null;

            try
            {
                obj = SpCommand.ExecuteScalar();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("IsFileUsed: ", e));
                }
            }

            // Any non-null, non-DBNull scalar counts as a match. A SqlException leaves obj null,
            // so an error also reports the file as unused.
            fileUsed = obj != null && obj != DBNull.Value;

            // Disposal sits after the try rather than in a finally; it runs on both the success
            // and the SqlException path.
            disposeDataItems(SpCommand, null, null);
            return fileUsed;
        }

        /// <summary>
        /// Returns the IDs of objects whose field pathID holds filePath, or an empty list when
        /// nothing matches.
        /// </summary>
        public List<int> GetObjectIDListByFilePath(string filePath, int pathID)
        {
            SqlCommand SpCommand = SetCommand("ObjectGetIDListByFilePath");
            SpCommand.Parameters.Add("@pFieldID", SqlDbType.Int);
            SpCommand.Parameters.Add("@pFilePath", SqlDbType.NVarChar, 255);
            SpCommand.Parameters["@pFieldID"].Value = pathID;
            SpCommand.Parameters["@pFilePath"].Value = filePath;

            List<int> objectIDs = new List<int>();
            DbDataReader reader = null;
            try
            {
                reader = SpCommand.ExecuteReader();

                while (reader.Read())
                {
                    // The first column is unboxed straight to int, so the procedure must return an
                    // int column. If a SqlException interrupts reading, the IDs already read are
                    // still returned.
                    objectIDs.Add((int)reader[0]);
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetIDListByFilePath: ", e));
                }
            }
            finally
            {
                disposeDataItems(SpCommand, null, null, reader);
            }
            return objectIDs;
        }

        /// <summary>
        /// Looks up an archived file by name and returns a three-element array filled from the
        /// first three columns of the first result row, in order. When no row matches, all three
        /// entries stay null. The three field IDs are fixed values, and there is no try/catch, so
        /// SQL errors reach the caller.
        /// </summary>
        public string[] GetLocalPathFromArchivedFileName(string name)
        {
            var archivedFile = new string[3];
            SqlCommand spCommand = SetCommand("GetArchiveLocalPathFromFileName");
            spCommand.Parameters.Add("@pFieldIDOfFileName", SqlDbType.Int);
            spCommand.Parameters.Add("@pFieldIDOfLocalPath", SqlDbType.Int);
            spCommand.Parameters.Add("@pFieldIDOfDiskSerialNumber", SqlDbType.Int);
            spCommand.Parameters.Add("@pFileName", SqlDbType.NVarChar, 255);
            spCommand.Parameters["@pFieldIDOfFileName"].Value = 2029;
            spCommand.Parameters["@pFieldIDOfLocalPath"].Value = 1034;
            spCommand.Parameters["@pFieldIDOfDiskSerialNumber"].Value = 2009;
            spCommand.Parameters["@pFileName"].Value = name;
            var dt = new DataTable();
            SqlDataAdapter dAd = new SqlDataAdapter(spCommand);
            dAd.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                // ToString turns a DBNull cell into an empty string, so a found row never yields
                // null entries.
                archivedFile[0] = dt.Rows[0][0].ToString();
                archivedFile[1] = dt.Rows[0][1].ToString();
                archivedFile[2] = dt.Rows[0][2].ToString();
            }
            disposeDataItems(spCommand, dt, dAd);
            return archivedFile;
        }

        /// <summary>
        /// Reports whether any stored metadata value equals length. SingleRow caps the reader at
        /// one row, since only existence matters, and HasRows answers without calling Read.
        /// </summary>
        public bool MetadataFileLengthExits(long length)
        {
            bool fileLengthUsed = false;

            SqlCommand command = SetCommand("MetadataFileLengthExits");

            command.Parameters.Add("@pFieldID", SqlDbType.Int);
            command.Parameters.Add("@pLength", SqlDbType.BigInt);
            command.Parameters["@pFieldID"].Value = 1032; // FileSize
            command.Parameters["@pLength"].Value = length;

            // There is no try/catch here, so execution errors propagate to the caller.
            DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);

            fileLengthUsed = reader.HasRows;

            disposeDataItems(command, null, null, reader);

            return fileLengthUsed;
        }


        /// <summary>
        /// Finds one object under parentID carrying the given file signature and builds a CasObject
        /// from the row. Returns null when nothing matches or when any exception occurs; this catch
        /// takes every exception type, not just SqlException.
        /// </summary>
        public CasObject ObjectFileSignatureExistsWithoutMetadata(int parentID, string fileSignature)
        {
            CasObject obj = null;
            DbDataReader reader = null;
            SqlCommand command = null;

            try
            {
                command = SetCommand("ObjectFileSignatureExitsWithoutMetadataInParent");
                command.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);
                command.Parameters.Add("@pParentObjectID", SqlDbType.Int);
                command.Parameters["@pFileSignature"].Value = fileSignature;
                command.Parameters["@pParentObjectID"].Value = parentID;

                reader = command.ExecuteReader(CommandBehavior.SingleRow);

                if (reader.HasRows == false)
                {
                    // Returning from inside try still runs the finally block, so the reader and
                    // command are disposed on this early exit.
                    return null;
                }

                // With CommandBehavior.SingleRow the loop runs at most once; if more rows did
                // arrive, the last one read would win.
                while (reader.Read())
                {
                    obj = CasObject.CreateObject(reader, OwnerProject);
                }
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("ObjectFileSignatureExistsWithoutMetadata: ", e));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            return obj;
        }

        /// <summary>
        /// Same lookup as the overload above but across all parents, using a procedure that takes
        /// only the signature.
        /// </summary>
        public CasObject ObjectFileSignatureExistsWithoutMetadata(string fileSignature)
        {
            CasObject obj = null;
            SqlCommand command = null;
            DbDataReader reader = null;

            try
            {
                command = SetCommand("ObjectFileSignatureExitsWithoutMetadata");
                command.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);
                command.Parameters["@pFileSignature"].Value = fileSignature;

                reader = command.ExecuteReader(CommandBehavior.SingleRow);

                if (reader.HasRows == false)
                {
                    return null;
                }

                while (reader.Read())
                {
                    obj = CasObject.CreateObject(reader, OwnerProject);
                }
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("ObjectFileSignatureExistsWithoutMetadata: ", e));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            return obj;
        }
/// <summary>
/// Inline parameterised SQL that takes the first OBJECTS row whose OriginalFileSignature matches;
/// TOP 1 and SingleRow both cap the result at one row. The \t in the text is only whitespace
/// between FROM and the table name. Returns null on no match or on any exception.
/// </summary>
public CasObject ObjectOriginalFileSignatureExistsWithoutMetadata(string originalFileSignature)
        {
            CasObject obj = null;
            SqlCommand command = null;
            DbDataReader reader = null;

            try
            {
            command = SetCommand("SELECT  TOP 1 * FROM\tOBJECTS WHERE OriginalFileSignature=@pOriginalFileSignature");
                // Marks the command as SQL text so the string above is executed as a query rather
                // than as a procedure name.
                command.CommandType = CommandType.Text;
                command.Parameters.Add("@pOriginalFileSignature", SqlDbType.VarChar, 64);
                command.Parameters["@pOriginalFileSignature"].Value = originalFileSignature;

                reader = command.ExecuteReader(CommandBehavior.SingleRow);

                if (reader.HasRows == false)
                {
                    return null;
                }

                while (reader.Read())
                {
                    obj = CasObject.CreateObject(reader, OwnerProject);
                }
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("ObjectOriginalFileSignatureExistsWithoutMetadata: ", e));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            return obj;
        }
        /// <summary>
        /// Returns every asset whose file signature matches, each item built from an int, a string
        /// and a long taken from the first three columns. The empty outcomes differ: no matching
        /// rows returns null, while an exception returns the list as built so far. Callers
        /// therefore need to handle both null and an empty list.
        /// </summary>
        public List<FileSignatureSearchResultItem> ObjectFileSignatureExists(string fileSignature)
        {
            // The capacity of 8 is only the starting size; the list grows as rows are added.
            var searchResultItems = new List<FileSignatureSearchResultItem>(8);

            SqlCommand command = null;
            DbDataReader reader = null;

            try
            {
                command = SetCommand("ObjectFileSignatureExits");
                command.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);
                command.Parameters.Add("@pFieldIDOfLocalPath", SqlDbType.Int);
                command.Parameters.Add("@pFieldIDOfDiskSerialNumber", SqlDbType.Int);
                command.Parameters.Add("@pObjectType", SqlDbType.Int);
                command.Parameters["@pFileSignature"].Value = fileSignature;
                command.Parameters["@pFieldIDOfLocalPath"].Value = 1034; // Local Path
                command.Parameters["@pFieldIDOfDiskSerialNumber"].Value = 2009; //DiskSerialNumber
                command.Parameters["@pObjectType"].Value = CasObjectType.Asset;

                reader = command.ExecuteReader();


                if (reader.HasRows == false)
                {
                    return null;
                }

                while (reader.Read())
                {
                    searchResultItems.Add(new FileSignatureSearchResultItem(
                       Convert.ToInt32(reader[0]), (string)reader[1], Convert.ToInt64(reader[2])));
                }
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("ObjectFileSignatureExists: ", e));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            return searchResultItems;
        }

        /// <summary>
        /// Chooses the field to search from the shape of name: anything containing a backslash is
        /// treated as a full path and matched against the path field, otherwise against the name
        /// field. For example "D:\clips\a.mxf" goes to 2012 and "a.mxf" to 1029. A null name
        /// returns null without a query.
        /// </summary>
        public string IsObjectDoubleCopyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains("\\"))
            {
                return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2012);//Doublecopy File Path
            }
            return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1029);//Title
        }


        /// <summary>
        /// Same backslash rule as IsObjectDoubleCopyFileArchived, with the proxy path field used
        /// for full paths.
        /// </summary>
        public string IsObjectDoubleCopyProxyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
        {
           
            if (name == null)
            {
                return null;
            }

            if (name.Contains("\\"))
            {
                return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2014);//Doublecopy TM5Proxy Path
            }
            return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1029);//Title
        }

        /// <summary>
        /// Same backslash rule; full paths are matched against 1033, the same field IsFileUsed
        /// passes as its server path field.
        /// </summary>
        public string IsObjectSourceFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
        {
            if (name == null)
            {
                return null;
            }

            if (name.Contains("\\"))
            {
                return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1033);//Server File Path
            }
            return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1029);//Title
        }

        /// <summary>
        /// Unlike the double-copy and source wrappers, a bare name is matched against 4000 rather
        /// than 1029.
        /// </summary>
        public string IsObjectProxyFileArchived
            (string name, ref string oldDiskSerialNumber, ref int count)
        {
            if (name == null)
            {
                return null;
            }

            if (name.Contains("\\"))
            {
                return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1092);//Proxy File Path
            }
            return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 4000);//ProxyName
        }

        /// <summary>
        /// Both field IDs here differ from the other wrappers: 2304 for paths and 2306 for bare
        /// names.
        /// </summary>
        public string IsObjectWebProxyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
        {
            if (name == null)
            {
                return null;
            }

            if (name.Contains("\\"))
            {
                return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2304);//WebProxyPath
            }
            return IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2306);//WebProxyName
        }

        /// <summary>
        /// Shared worker for the wrappers above. It runs IsObjectFileArchived for name in field
        /// fieldID, sets count to the number of matching rows and returns the first column of the
        /// first row as a serial number. Returns null when no row matches or when name is null.
        /// </summary>
        public string IsObjectFileArchived(string name, ref string oldSerialNumber, ref int count, Int32 fieldID)
        {
            if (name == null)
            {
                return null;
            }

            SqlCommand SpCommand = SetCommand("IsObjectFileArchived");
            SqlDataAdapter da = new SqlDataAdapter(SpCommand);
            // The name parameter is limited to 250 characters.
            SpCommand.Parameters.Add("@pName", SqlDbType.NVarChar, 250);
            SpCommand.Parameters.Add("@pFieldID", SqlDbType.Int);
            SpCommand.Parameters["@pName"].Value = name;
            SpCommand.Parameters["@pFieldID"].Value = fieldID;

            string serialNumber = null;

            DataTable SourceTable = new DataTable();

            try
            {
                da.Fill(SourceTable);
                // The command and adapter are released straight after the fill. The table is kept
                // because its rows are read below, and it is disposed at the end.
                disposeDataItems(SpCommand, null, da);
                count = SourceTable.Rows.Count;
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsIsObjectFileArchieved: ", e));
                }
                disposeDataItems(SpCommand, SourceTable, da);
            }

            if (count > 0)
            {
                DataRow drow = SourceTable.Rows[0];
                // A DBNull first cell becomes an empty string through ToString.
                serialNumber = drow[0] != null ? drow[0].ToString() : null;
            }
            SourceTable.Dispose();
            return serialNumber;
        }

        /// <summary>
        /// Deletes obj in one of two modes chosen by obj.IsDeleted: an object already flagged
        /// deleted is removed for good, otherwise it is moved to the recycle bin. An ObjectID of -1
        /// returns false at once. Follow-up steps run only after ObjectDelete succeeds, and any
        /// exception is written to the log and reported as false.
        /// </summary>
        private bool deleteCurrentObject(CasObject obj)
        {
            try
            {
                if (obj.ObjectID == -1)
                {
                    return false;
                }
                // For a permanent delete, the asset length is read before ObjectDelete runs and is
                // handed to assetLengthUpdateOnDelete afterwards.
                long length = 0;
                if (obj.IsDeleted)
                {
                    length = assetLengthGetLength(obj);
                }
                // Need to create a constant variable to hold the name before the object is deleted
                string objName = obj.ObjectName;
                SqlCommand SpCommand = SetCommand("ObjectDelete");
                SpCommand.Parameters.Add("@pObjectID", SqlDbType.Int);
                SpCommand.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
                SpCommand.Parameters.Add("@pIsDeleted", SqlDbType.Bit);
                SpCommand.Parameters["@pObjectID"].Value = obj.ObjectID;
                SpCommand.Parameters["@pGUID"].Value = obj.GUID;
                // The procedure receives the mode flag, so this one call covers both the
                // recycle-bin move and the permanent delete.
                SpCommand.Parameters["@pIsDeleted"].Value = obj.IsDeleted;
                
                bool success = commandExecuteNonQuery(SpCommand);
                if (success)
                {
                    if (obj.IsDeleted)
                    {
                        assetLengthUpdateOnDelete(obj, length);
                    }
                    // Only a recycle-bin move stamps the deleted date through
                    // addDeletedDateMetadata; a permanent delete does not.
                    if (!obj.IsDeleted)
                    {
                        addDeletedDateMetadata(obj);
                    }

                    // The log entry uses the name captured earlier, falling back to "No Name". The
                    // user stays null when there is no owner project or no current user.
                    string actionDesc = objName ?? "No Name";
                    string user = null;
                    if (obj.OwnerProject != null && obj.OwnerProject.CurrentUser != null)
                    {
                        user = obj.OwnerProject.CurrentUser.UserID;
                    }

                    if (obj.IsDeleted)
                    {
                        AddAction(CasActionGroup.AGData, actionDesc, CasActionType.Delete, PredefinedLang.strLangLogObjectDeleted, obj.ObjectID, user);
                    }
                    else
                    {
                        AddAction(CasActionGroup.AGData, actionDesc, CasActionType.MoveToRecycleBin, PredefinedLang.strLangLogObjectDeleted, obj.ObjectID, user);
                    }
                    // Thumbnails and stories are removed only for permanent deletes and only when
                    // a thumbnail database is attached; recycle-bin items keep them.
                    if (obj.IsDeleted && m_ThumbnailDatabase != null)
                    {
                        m_ThumbnailDatabase.ThumbDeleteAll(obj.ObjectID);
                        m_ThumbnailDatabase.StoryDeleteAll(obj.ObjectID);
                    }
                }

                return success;
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("deleteCurrentObject" + e);
                }
                return false;
            }
        }

        /// <summary>
        /// Stamps the deleted-date field with the server's clock rather than the local one, so the deleted date
        /// does not depend on the client machine's time.
        /// </summary>
        private void addDeletedDateMetadata(CasObject obj)
        {
            CasMetadataItem item = new CasMetadataItem(FieldGet(CFields.Elnenor_DeletedDate), GetServerDateTime());
            // Setting ObjectID ties the new item to this object before MetadataAdd stores it.
            item.ObjectID = obj.ObjectID;
            MetadataAdd(item);
        }

        /// <summary>
        /// Adds the object first and saves its metadata only if ObjectAdd returns true; on failure
        /// nothing is saved and false is returned. Obj.OwnerProject must be set, since its
        /// CurrentUser is read, and a missing user passes null as the user ID.
        /// </summary>
        public bool AddObjectWithMetadata(CasObject Obj)
        {
            var userid = Obj.OwnerProject.CurrentUser != null? Obj.OwnerProject.CurrentUser.UserID : null;
            if (!ObjectAdd(Obj, userid))
            {
                return false;
            }
            Obj.Metadata.Save(false);
            return true;
        }

        /// <summary>
        /// Re-parents obj under parent and resets its order to 0.0. Moving an object under itself
        /// is refused before any SQL runs, and the refusal is logged with the current stack trace.
        /// </summary>
        public bool ObjectMove(CasObject obj, CasObject parent)
        {
            if (obj.ObjectID == parent.ObjectID)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("ObjectMove: Object can not be moved to itself. Object ID:" + obj.ObjectID + ", Call Stack:" + Environment.StackTrace);
                }
                return false;
            }

            SqlCommand SpCommand = SetCommand("ObjectMove");
            SpCommand.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            SpCommand.Parameters.Add("@pParentObjectID", SqlDbType.Int, 4);
            SpCommand.Parameters.Add("@pOrder", SqlDbType.Float);
            SpCommand.Parameters["@pObjectID"].Value = obj.ObjectID;
            SpCommand.Parameters["@pParentObjectID"].Value = parent.ObjectID;
            SpCommand.Parameters["@pOrder"].Value = (double)0.0;

            bool success = commandExecuteNonQuery(SpCommand);
            if (success)
            {
                // Falls back to the anonymous user so the action log always gets a user ID.
                CasUser user = OwnerProject.CurrentUser != null ? OwnerProject.CurrentUser : CasStatics.AnonymousUser;
                int parentID = -1;
                // The logged parent ID comes from obj.ParentObject, not from parent, and is -1
                // when obj has no parent object.
                if (obj.ParentObject != null)
                {
                    parentID = obj.ParentObject.ObjectID;
                }
                AddAction(CasActionGroup.AGData, obj.ObjectName, CasActionType.Move, parentID.ToString(), obj.ObjectID, user.UserID);
            }

            return success;
        }

        /// <summary>
        /// Persists the parent already set in obj.ParentObject, so the caller must assign the new
        /// parent before calling this.
        /// </summary>
        public bool ObjectMove(CasObject obj)
        {
            return ObjectMove(obj, obj.ParentObject);
        }

        /// <summary>
        /// Writes the new order, and updates obj.Order only when the command succeeds, so the
        /// object stays in step with the database.
        /// </summary>
        public bool ObjectChangeOrder(CasObject obj, double newOrder)
        {
            SqlCommand SpCommand = SetCommand("ObjectChangeOrder");
            SpCommand.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            SpCommand.Parameters.Add("@pOrder", SqlDbType.Float);
            SpCommand.Parameters["@pObjectID"].Value = obj.ObjectID;
            SpCommand.Parameters["@pOrder"].Value = newOrder;

            bool success = commandExecuteNonQuery(SpCommand);
            if (success)
            {
                obj.Order = newOrder;
            }
            return success;
        }

        /// <summary>
        /// Returns the stored order, or 0.0 when the value is NULL, no row comes back or the query
        /// throws. Since ObjectMove also assigns 0.0, a result of 0.0 may mean any of these.
        /// </summary>
        public double ObjectGetOrder(int objectID)
        {
            SqlCommand SpCommand = SetCommand("ObjectGetOrder");
            SpCommand.Parameters.Add("@pObjectID", SqlDbType.Int);
            SpCommand.Parameters["@pObjectID"].Value = objectID;

            try
            {
                object value = SpCommand.ExecuteScalar();
                if(value != null && value != DBNull.Value)
                    return Convert.ToDouble(value);
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetOrder: ", e));
                }
                disposeDataItems(SpCommand, null, null);
            }

            return 0.0;
        }
       

        /// <summary>
        /// Loads up to maxCount deleted objects through an adapter fill and builds one CasObject
        /// per row. A SqlException during the fill yields an empty collection.
        /// </summary>
        public CasObjectCollection ObjectGetDeletedObjects(int maxCount)
        {
            CasObject obj = new CasObject();
            SqlCommand SpCommand = SetCommand("ObjectGetDeletedObjectsWithMaxCount");
            SpCommand.Parameters.Add("@pMaxCount", SqlDbType.Int);
            SpCommand.Parameters["@pMaxCount"].Value = maxCount;

            SqlDataAdapter cmd = new SqlDataAdapter(SpCommand);
            CasObjectCollection objects = new CasObjectCollection();
            DataTable table = new DataTable();
            try
            {
                cmd.Fill(table);
                // The command and adapter are released before the rows are mapped, since the
                // filled table no longer needs them.
                disposeDataItems(SpCommand, null, cmd);
                foreach (DataRow row in table.Rows)
                {
                    obj = CasObject.CreateObject(row , OwnerProject);
                   
                    objects.Add(obj);
                }
                table.Dispose();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetParent: ", e));
                }
                disposeDataItems(SpCommand, table, cmd);
            }
            return objects;
        }

        /// <summary>
        /// Reads the ObjectID column by name from each row, so the procedure's result must include
        /// that column. After a SqlException, the IDs read so far are returned.
        /// </summary>
        public List<int> ObjectGetDeletedObjectIDs()
        {
            CasObject obj = new CasObject();
            SqlCommand SpCommand = SetCommand("ObjectGetDeletedObjectIDs");

            DbDataReader reader = null;
            List<int> objectIDs = new List<int>();
            try
            {
                reader = SpCommand.ExecuteReader();

                while (reader.Read())
                {
                    objectIDs.Add(Convert.ToInt32(reader["ObjectID"]));
                }
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetDeletedObjectIDs: ", e));
                }
            }
            finally
            {
                disposeDataItems(SpCommand, null, null, reader);
            }

            return objectIDs;
        }

        /// <summary>
        /// Same as the overload above but with no row limit.
        /// </summary>
        public CasObjectCollection ObjectGetDeletedObjects()
        {
            CasObject obj = new CasObject();
            SqlCommand SpCommand = SetCommand("ObjectGetDeletedObjects");
            
            SqlDataAdapter cmd = new SqlDataAdapter(SpCommand);
            CasObjectCollection objects = new CasObjectCollection();
            DataTable table = new DataTable();
            try
            {
                cmd.Fill(table);
                disposeDataItems(SpCommand, null, cmd);
                foreach (DataRow row in table.Rows)
                {
                    obj = CasObject.CreateObject(row, OwnerProject);
                    
                    objects.Add(obj);
                }
                table.Dispose();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetParent: ", e));
                }
                disposeDataItems(SpCommand, table, cmd);
            }
            return objects;
        }

        /// <summary>
        /// Returns the number of deleted objects as a 64-bit value. It returns 0 when the query
        /// fails with a SqlException, and a null scalar also converts to 0.
        /// </summary>
        public Int64 ObjectGetDeletedObjectsCount()
        {
            CasObject obj = new CasObject();
            SqlCommand SpCommand = SetCommand("ObjectGetDeletedObjectsCount");

            Int64 count = 0;
            try
            {
                count = Convert.ToInt64(SpCommand.ExecuteScalar());
                disposeDataItems(SpCommand, null, null);
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetDeletedObjectsCount: ", e));
                }
                disposeDataItems(SpCommand, null, null);
            }
            return count;
        }

    }
}
