using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.StorageManagement;
using Npgsql;
using NpgsqlTypes;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Database
{
    /// <summary>
    ///   Provides the implementation of <see cref="ICasProjectDatabase">ICasProjectDatabase</see>
    ///   and <see cref="IThumbnailDatabase">IThumbnailDatabase</see>
    ///   for Castor DAL based on Postgresql database
    /// </summary>
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase
    {
        #region Interface Functions

        /// <summary>
        ///   Executes a query on the purge database
        /// </summary>
        /// <param name="procedureName">The name of procedure to be executed</param>
        /// <returns>A DataSet that contains the produced result table</returns>
        public DataSet ExportTable(string procedureName)
        {
            // This name is handled in code with three text queries instead of being run as a
            // procedure.
            if (procedureName.Equals("UserAndGroupGetAll"))
                return UserAndGroupGetAll();

            NpgsqlCommand command = SetCommand(procedureName);
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);
            DataSet set = new DataSet();

            try
            {
                // On a database error the error is reported and the DataSet is still returned,
                // empty or partly filled.
                adapter.Fill(set);
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ExportTable: ", e));
            }
            finally
            {
                disposeDataItems(command, null, adapter);
            }

            return set;
        }


        /// <summary>
        /// Get All Users and Groups
        /// </summary>
        /// <returns></returns>
        public DataSet UserAndGroupGetAll()
        {
            DataSet ds = new DataSet();

            // Users flagged as deleted are left out; groups and memberships are read in full.
            NpgsqlCommand commandUsers = SetCommand(@"SELECT * FROM ""USERS"" WHERE ""IsDeleted"" = false;");
            commandUsers.CommandType = CommandType.Text;
            DataTable dtUsers;
            try
            {
                dtUsers = GetDataTableByCommand(commandUsers);
                dtUsers.TableName = "USERS";
            }
            finally
            {
                disposeDataItems(commandUsers, null, null, null);
            }

            NpgsqlCommand commandGroups = SetCommand(@"SELECT * FROM ""GROUPS"";");
            commandGroups.CommandType = CommandType.Text;

            DataTable dtGroups;
            try
            {
                dtGroups = GetDataTableByCommand(commandGroups);
                dtGroups.TableName = "GROUPS";
            }
            finally
            {
                disposeDataItems(commandGroups, null, null, null);
            }

            NpgsqlCommand commandGroupsUsers = SetCommand(@"SELECT * FROM ""GROUP_USERS"";");
            commandGroupsUsers.CommandType = CommandType.Text;

            DataTable dtGroupsUsers;
            try
            {
                dtGroupsUsers = GetDataTableByCommand(commandGroupsUsers);
                dtGroupsUsers.TableName = "GROUP_USERS";
            }
            finally
            {
                disposeDataItems(commandGroupsUsers, null, null, null);
            }

            // The tables are added only after all three queries succeed, in the order USERS,
            // GROUPS, GROUP_USERS.
            ds.Tables.Add(dtUsers);
            ds.Tables.Add(dtGroups);
            ds.Tables.Add(dtGroupsUsers);

            return ds;
        }

        /// <summary>
        ///   Updates the ID of an object in the database</summary>
        /// <param name="oldID">The old ID of the object.</param>
        /// <param name="newID">The new ID of the object.</param>
        public void ObjectPropertiesUpdate(string oldID, string newID)
        {
            NpgsqlCommand command = SetCommand("updateobjectpropertiesid");
            command.Parameters.AddWithValue("p_poldid", oldID);
            command.Parameters.AddWithValue("p_pnewid", newID);            
            commandExecuteNonQuery(command);
        }

        /// <summary>
        ///    Deletes the properties of an object from the database. </summary>
        /// <param name="ID">ID of the object</param>
        public void ObjectPropertiesDelete(string ID)
        {
            NpgsqlCommand command = SetCommand("objectpropertiesdeleteall");
            command.Parameters.AddWithValue("p_pobjectid", ID);            
            commandExecuteNonQuery(command);
        }

        /// <summary>
        ///   Deletes the properties of an object from the database</summary>
        /// <param name="ID">ID of the object</param>
        /// <param name="key">Key of the property that will be deleted</param>
        public void ObjectPropertiesDelete(string ID, string key)
        {
            NpgsqlCommand command = SetCommand("objectpropertiesdelete");
            command.Parameters.AddWithValue("p_pobjectid", ID);
            command.Parameters.AddWithValue("p_pkey", key);           
            commandExecuteNonQuery(command);
        }

        /// <summary>
        ///    Returns the keys of an object.</summary>
        /// <param name="objectID">string type ID of the object</param>
        /// <returns>Array of strings that contain object keys</returns>
        public String[] ObjectPropertiesGetKeys(string objectID)
        {
            NpgsqlCommand command = SetCommand("objectpropertiesgetkeys");
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);
            command.Parameters.AddWithValue("p_pobjectid", objectID);
            
            DataTable table = new DataTable();

            try
            {
                nullsToDBNull(command);
                adapter.Fill(table);
                // No keys gives null rather than an empty array, so callers must check for null.
                if (table.Rows.Count == 0)
                    return null;

                String[] names = new String[table.Rows.Count];
                for (int i = 0; i < table.Rows.Count; i++)
                    names[i] = table.Rows[i][0].ToString();

                return names;
            }
            catch (ThreadAbortException)
            {
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetKeys: ", e));
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }

            return null;
        }

        /// <summary>
        /// Returns all the objectIDs for given key.
        /// </summary>
        /// <param name="key">Property key of objectID</param>
        /// <returns>All the objectIDs for given key.</returns>
        public List<String> ObjectPropertiesGetObjectsWithKey(string key)
        {
            // The key is passed as a parameter, not joined into the SQL text.
            NpgsqlCommand command = SetCommand(@"SELECT ""ObjectID"" FROM ""OBJECT_PROPERTIES"" WHERE ""Key""=(@p_pkey)");
            command.CommandType = CommandType.Text;
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);
            command.Parameters.AddWithValue("p_pkey", key);
            DataTable table = new DataTable();

            try
            {
                nullsToDBNull(command);
                adapter.Fill(table);
                // Unlike ObjectPropertiesGetKeys, both the empty result and the error path return
                // an empty list, never null.
                if (table.Rows.Count == 0)
                    return new List<String>();

                List<String> objectIDs = new List<String>(table.Rows.Count);

                for (int i = 0; i < table.Rows.Count; i++)
                    objectIDs.Add(table.Rows[i][0].ToString());

                return objectIDs;
            }
            catch (ThreadAbortException)
            {
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetKeys: ", e));
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }

            return new List<String>();
        }

        /// <summary>
        ///   Sets a new value for a specific key of a object.</summary>
        /// <param name="ID">ID of the object</param>
        /// <param name="key">The key of the property</param>
        /// <param name="value">The value of the property</param>
        /// <remarks>If value is either a null reference or an instance of String type that is empty, then function
        /// deletes the property with the specified key.</remarks>
        /// <returns><c>true</c> if operation performed succesfully, otherwise returns <c>false</c></returns>
        public bool ObjectPropertiesSet(string ID, string key, object value)
        {
            // A null value or an empty string deletes the property instead of storing it, and the
            // call then reports success without checking the delete.
            if (value == null || ((value is string) && ((string)value == "")))
            {
                ObjectPropertiesDelete(ID, key);
                return true;
            }

            NpgsqlCommand command = SetCommand("objectpropertiesset");
            
            command.Parameters.AddWithValue("p_pobjectid", ID);

            command.Parameters.AddWithValue("p_pkey", key);
            // Both value parameters are always sent, one of them as DBNull, so the procedure gets
            // the same signature whether the value is binary or text.
            command.Parameters.Add("p_pvaluestr", NpgsqlDbType.Text);
            command.Parameters.Add("p_pvalueimg", NpgsqlDbType.Bytea);
            command.Parameters["p_pvalueimg"].Value = DBNull.Value;
            command.Parameters["p_pvaluestr"].Value = DBNull.Value;
            // Only a byte array goes to the binary column; any other value is stored as the text
            // from its ToString.
            if (value is Byte[])
                command.Parameters["p_pvalueimg"].Value = value;
            else
                command.Parameters["p_pvaluestr"].Value = value.ToString();

            // Success means the procedure returned a positive integer.
            return (commandExecuteIntScalar(command) > 0);
        }

        /// <summary>
        ///   Returns the value of a specific property of an object.</summary>
        /// <param name="ID">ID of the object</param>
        /// <param name="key">Key of the property</param>
        /// <returns>An object value that contains the value of the property</returns>
        public object ObjectPropertiesGet(string ID, string key)
        {
            NpgsqlCommand command = SetCommand("objectpropertiesget");
            
            command.Parameters.AddWithValue("p_pobjectid", ID);
            
            command.Parameters.AddWithValue("p_pkey", key);          

            DbDataReader reader = null;

            try
            {
                nullsToDBNull(command);
                reader = command.ExecuteReader(CommandBehavior.SingleRow);
                if (reader.Read())
                {
                    // Columns 2 and 3 are read as the text and binary value; a text value wins
                    // when both are set, and null is returned when neither is set or no row
                    // exists.
                    object value = reader.GetValue(2);
                    object valueImg = reader.GetValue(3);
                    if (value != DBNull.Value)
                        return value;
                    if (valueImg != DBNull.Value)
                        return valueImg;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGet: ", e));
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            return null;
        }

        /// <summary>
        ///   Returns all of the properties of a object.</summary>
        /// <param name="ID">ID of the object</param>
        /// <returns>A hashtable that contains all of the properties of the object, where 
        /// key is the property name and values are values of properties.</returns>
        public Hashtable ObjectPropertiesGetAll(string ID)
        {
            // A null or empty ID returns null without a database call; an error while reading also
            // returns null, while an object with no properties returns an empty table.
            if (String.IsNullOrEmpty(ID))
                return null;

            Hashtable hash = null;
            string val = ID;
            NpgsqlCommand command = SetCommand("objectpropertiesgetall");
            
            command.Parameters.AddWithValue("p_pobjectid", val);


            // The reader is opened before the try block, so a failure here reaches the caller
            // instead of the logging handlers below.
            nullsToDBNull(command);
            DbDataReader reader = command.ExecuteReader();

            try
            {
                hash = new Hashtable();
                while (reader.Read())
                {
                    String key = reader["Key"].ToString();
                    // When the same key comes back twice, the first value is kept and the
                    // duplicate is only logged.
                    if (hash.ContainsKey(key))
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                            ServiceLocator.GetService<IApplicationInformer>().WriteLog("ID: " + ID + "Already Exists Key: " + key);
                        continue;
                    }
                    object value = reader["ValueStr"];
                    // A row whose text and binary values are both null adds no entry for its key.
                    if (value != DBNull.Value)
                        hash.Add(key, value);
                    else if (reader["ValueImg"] != DBNull.Value)
                        hash.Add(key, reader["ValueImg"]);
                }
                return hash;
            }
            catch (ThreadAbortException)
            {
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetAll: ", e));
            }
            catch (Exception e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectPropertiesGetAll: ", e));
            }
            finally
            {
                disposeDataItems(command, null, null, reader);
            }

            return null;
        }

        /// <summary>
        ///   Saves a thumbnail to be database.</summary>
        /// <param name="thumb">Thumbnail to save to database</param>
        /// <returns>A boolean which indicates success status</returns>
        public Boolean ThumbWrite(int objectID, CasThumbnail thumb)
        {
            return m_ThumbnailDatabase.ThumbWrite(objectID, thumb);
        }

        /// <summary>
        ///   Saves a thumbnail.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <param name="thumb">Thumbnail to save to database</param>
        /// <param name="blnIsThumb">Indicates whether the general purpose thumbnail is written instead of a storyboard thumbnail</param>
        /// <returns>A boolean which indicates success status</returns>
        private Boolean thumbWriter(Int32 objectID, CasThumbnail thumb, Boolean blnIsThumb)
        {
            Boolean result = false;
            if (thumb == null) return false;

            // The procedure name is chosen below, once it is known whether this is a storyboard or
            // a general thumbnail.
            NpgsqlCommand command = SetCommand("");

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            command.Parameters.Add("p_pimage", NpgsqlDbType.Bytea);
            command.Parameters.Add("p_ptimecode", NpgsqlDbType.Varchar, 11);
            command.Parameters["p_pobjectid"].Value = objectID;
            command.Parameters["p_pimage"].Value = thumb.Buffer;
            // A missing time code is sent as zero, in the same text form the column holds, at most
            // 11 characters.
            command.Parameters["p_ptimecode"].Value = thumb.TimeCode != null ? thumb.TimeCode.ToString() : "00:00:00.00";
            
            if (!blnIsThumb)
            {
                command.CommandText = "storyboardthumbadd";
                // Only storyboard thumbnails carry a GUID and a type; the general thumbnail is
                // keyed by the object ID alone.
                command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
                command.Parameters.Add("p_ptype", NpgsqlDbType.Smallint);
                command.Parameters["p_ptype"].Value = (short)thumb.Type;
                command.Parameters["p_pguid"].Value = thumb.GUID;
            }
            else
                command.CommandText = "thumbnailthumbadd";

            try
            {
                nullsToDBNull(command);
                command.ExecuteNonQuery();
                // The thumbnail is marked as stored, so storyWrite skips it on later saves.
                thumb.FromDB = true;
                result = true;
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ThumbWrite: ", e));
            }
            finally
            {
                disposeDataItems(command, null, null);
            }
                
            return result;
        }

        /// <summary>
        ///   Deletes a thumbnail from database.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>Number of affected rows</returns>
        public int ThumbDelete(int objectID)
        {
            return m_ThumbnailDatabase.ThumbDelete(objectID);
        }

        /// <summary>
        ///   Deletes all of the thumbnails of an object from database.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>Number of affected rows</returns>
        public int ThumbDeleteAll(int objectID)
        {
            return m_ThumbnailDatabase.ThumbDeleteAll(objectID);
        }

        /// <summary>
        ///   Deletes a thumbnail from database.</summary> 
        /// <remarks>
        ///   This method uses <b>TimeCode</b> and <b>Type</b>
        ///   properties of <see cref="CasThumbnail">CasThumbnail</see>
        ///   object to delete.</remarks>
        /// <param name="objectID">ID of the object</param>
        /// <param name="thumb"><see cref="CasThumbnail">CasThumbnail</see> object that will be deleted</param>
        /// <returns>Number of affected rows</returns>
        public int ThumbDelete(int objectID, CasThumbnail thumb)
        {
            return m_ThumbnailDatabase.ThumbDelete(objectID, thumb);
        }

        /// <summary>
        ///   Deletes a thumbnail.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <param name="blnIsThumb">Indicates whether the general purpose thumbnail is deleted instead of storyboard thumbnails</param>
        /// <returns>Number of affected rows</returns>
        private int thumbDelete(int objectID, bool blnIsThumb)
        {
            NpgsqlCommand command = SetCommand("");
            
            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            if (!blnIsThumb)
            {
                
                // Only manual and marker storyboard thumbnails are passed for deletion; other
                // types are not passed to the procedure.
                command.Parameters.Add("p_ptypemanual", NpgsqlDbType.Smallint);
                command.Parameters.Add("p_ptypemarker", NpgsqlDbType.Smallint);
                command.Parameters["p_ptypemanual"].Value = (int)CasStoryboardType.Manual;
                command.Parameters["p_ptypemarker"].Value = (int)CasStoryboardType.Marker;

                command.CommandText = "storyboardthumbdelete";
            }
            else
                command.CommandText = "thumbnailthumbdelete";

            command.Parameters["p_pobjectid"].Value = objectID;

            int result = commandExecuteIntScalar(command);
            disposeDataItems(command, null, null);
            return result;
        }

        /// <summary>
        ///   Deletes thumbnails.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <param name="blnIsThumb">Indicates whether the general purpose thumbnail is deleted instead of storyboard thumbnails</param>
        /// <returns>Number of affected rows</returns>
        private int thumbDeleteAll(int objectID, bool blnIsThumb)
        {
           
            NpgsqlCommand command = SetCommand("");

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            
            // For the general thumbnail a "delete all" is the same procedure as a single delete,
            // since an object has one such thumbnail.
            command.CommandText = blnIsThumb ? "thumbnailthumbdelete" : "storyboardthumbdeleteall";

            command.Parameters["p_pobjectid"].Value = objectID;
            int result = commandExecuteIntScalar(command);
            disposeDataItems(command, null, null);

            return result;
        }

        private int thumbDeleteWithID(int objectID, CasThumbnail thumb)
        {
           
            NpgsqlCommand command = SetCommand("");

            command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar);
            
            command.Parameters["p_pguid"].Value = thumb.GUID;

            command.CommandText = "storyboardthumbdeletewithid";
            int result = commandExecuteIntScalar(command);
            disposeDataItems(command, null, null);

            return result;
        }

        /// <summary>
        ///    Deletes a thumbnail</summary>
        /// <param name="objectID">ID of the object</param>
        /// <param name="thumb"><see cref="CasThumbnail">CasThumbnail</see> that will be deleted</param>
        /// <param name="blnIsThumb">Indicates whether the general purpose thumbnail is deleted instead of a storyboard thumbnail</param>
        /// <returns>Number of affected rows</returns>
        private int thumbDelete(int objectID, CasThumbnail thumb, bool blnIsThumb)
        {
            // Custom storyboard thumbnails are deleted by their GUID; every other kind is matched
            // by object ID, time code and, for storyboards, type.
            if (thumb.Type == CasStoryboardType.Custom)
                return thumbDeleteWithID(objectID, thumb);


            NpgsqlCommand command = SetCommand("");
            
            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            command.Parameters.Add("p_ptimecode", NpgsqlDbType.Varchar, 11);
            if (!blnIsThumb)
            {
                command.CommandText = "storyboardthumbdeletewithtimecode";
                command.Parameters.Add("p_ptype", NpgsqlDbType.Smallint);
                command.Parameters["p_ptype"].Value = (short)thumb.Type;
           }
            else
                command.CommandText = "thumbnailthumbdeletewithtimecode";

            command.Parameters["p_pobjectid"].Value = objectID;

            // TimeCode is read without a null check here, unlike in thumbWriter.
            command.Parameters["p_ptimecode"].Value = thumb.TimeCode.ToString();
            int result = commandExecuteIntScalar(command);

            disposeDataItems(command, null, null);

            return result;
        }

        /// <summary>
        ///   Returns the general purpose thumbnail of an object.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>The thumbnail of an object returned in a 
        /// <see cref="CasThumbnail">CasThumbnail</see> object</returns>
        public CasThumbnail ThumbRead(int objectID)
        {
            return m_ThumbnailDatabase.ThumbRead(objectID);
        }

        /// <summary>
        ///   Reads a thumbnail.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <param name="blnIsThumb">Indicates whether the general purpose thumbnail is read instead of a storyboard thumbnail</param>
        /// <returns>The thumbnail of an object returned in a
        /// <see cref="CasThumbnail">CasThumbnail</see> object</returns>
        private CasThumbnail thumbRead(int objectID, bool blnIsThumb)
        {
            CasThumbnail thumb = null;
            NpgsqlDataReader reader = null;
            NpgsqlCommand command = SetCommand(""); 
            try
            {
                command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                command.Parameters["p_pobjectid"].Value = objectID;

                command.CommandText = blnIsThumb ? "thumbnailthumbget" : "storyboardthumbget";

                // With sequential access, columns must be read in order: the image first, then the
                // time code.
                reader = command.ExecuteReader(CommandBehavior.SequentialAccess);

                if (reader.Read())
                {
                    // No row gives null; the thumbnail is built only when a row exists.
                    thumb = new CasThumbnail((byte[])reader.GetValue(0));
                    thumb.TimeCode = new CasTimeCode(reader.GetString(1));
                }
                return thumb;
            }
            catch (ThreadAbortException)
            {
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ThumbRead: ", e));
            }
            finally
            {
                if (reader != null) reader.Close();
                disposeDataItems(command, null, null);
            }

            return thumb;
        }

        /// <summary>
        ///    Enumerates the general purpose thumbnails</summary>
        /// <returns>An <see cref="IDbItemEnumerator{CasThumbnail}"/> object
        ///    that can enumerate the objectids-thumbnail pairs</returns>
        public IDbItemEnumerator<CasThumbnail> GetThumbnailsEnumerator()
        {
            return m_ThumbnailDatabase.GetThumbnailsEnumerator();
        }

        IDbItemEnumerator<CasThumbnail> getThumbnailsEnumerator()
        {
            return new ThumbnailsEnumerator(this);
        }

        /// <summary>
        ///   Saves a storyboard to the database</summary>
        /// <param name="objectID">ID of the object.</param>
        /// <param name="storyBoard"><see cref="CasStoryboard">CasStoryboard</see> object that will be deleted.</param>
        /// <param name="bDelOld">Indicates whether old storyboard will be deleted before write operation.</param>
        /// <param name="type">The
        ///     <see cref="CasStoryboardType">CasStoryboardType</see> of
        ///     <see cref="CasStoryboard">CasStoryboard</see> object.</param>
        /// <returns>A boolean which indicates success status</returns>
        public bool StoryWrite(int objectID, CasStoryboard storyBoard, Boolean bDelOld, CasStoryboardType type)
        {
            return m_ThumbnailDatabase.StoryWrite(objectID, storyBoard, bDelOld, type);
        }

        /// <summary>
        ///   Saves a storyboard</summary>
        /// <param name="objectID">ID of the object</param>
        /// <param name="storyBoard"><see cref="CasStoryboard">CasStoryboard</see> object that will be saved to database</param>
        /// <param name="bDelOld">indicates whether old storyboard will be deleted for write operation</param>
        /// <param name="type">The
        ///      <see cref="CasStoryboardType">CasStoryboardType</see> of
        ///      <see cref="CasStoryboard">CasStoryboard</see> object.</param>
        /// <returns>A boolean which indicates success status</returns>
        private bool storyWrite(int objectID, CasStoryboard storyBoard, Boolean bDelOld, CasStoryboardType type)
        {
            // With bDelOld set, the stored frames other than Manual and Marker are removed first,
            // so those loaded earlier with FromDB set are written back as well.
            if (bDelOld)
                StoryDelete(objectID);

            for (int i = 0; i < storyBoard.Count; i++)
            {
                CasThumbnail thumb = storyBoard[i];
                // Thumbnails whose type differs from the requested one are skipped unless All was
                // asked for.
                if (type == thumb.Type || type == CasStoryboardType.All)
                    if ((!thumb.FromDB || bDelOld && thumb.Type != CasStoryboardType.Manual && thumb.Type != CasStoryboardType.Marker) &&
                        !thumbWriter(objectID, thumb, false))
                        return false;
            }

            return true;
        }

        /// <summary>
        ///   Deletes a storyboard.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>Number of affected rows</returns>
        public int StoryDelete(int objectID)
        {
            return m_ThumbnailDatabase.StoryDelete(objectID);
        }

        /// <summary>
        ///   Deletes all storyboards.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>Number of affected rows</returns>
        public int StoryDeleteAll(int objectID)
        {
            return m_ThumbnailDatabase.StoryDeleteAll(objectID);
        }

        /// <summary>
        ///   Returns the storyboard object of an object.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>A <see cref="CasStoryboard">CasStoryboard</see> object of an object</returns>
        public CasStoryboard StoryRead(int objectID)
        {
            return m_ThumbnailDatabase.StoryRead(objectID);
        }

        /// <summary>
        ///   Reads a storyboard.</summary>
        /// <param name="objectID">ID of the object</param>
        /// <returns>A <see cref="CasStoryboard">CasStoryboard</see> object of an object</returns>
        private CasStoryboard storyRead(int objectID)
        {
            CasStoryboard storyboard = new CasStoryboard();
            NpgsqlDataReader reader = null;
            NpgsqlCommand command = SetCommand("");
           
            try
            {
                command.Parameters.Add(new NpgsqlParameter("p_pobjectid", NpgsqlDbType.Integer));
                command.Parameters["p_pobjectid"].Value = objectID;
                command.CommandText = "storyboardstoryget";

                reader = command.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    CasThumbnail th = new CasThumbnail((byte[])reader.GetValue(1));
                    th.TimeCode = new CasTimeCode(reader.GetValue(2).ToString());
                    // The type is narrowed to a byte before the enum cast, so only the low eight
                    // bits of the stored value count.
                    th.Type = (CasStoryboardType)(Byte)reader.GetInt32(3);
                    th.GUID = (string)reader.GetValue(0);
                    th.FromDB = true;
                    th.FromStoryboard = true;
                    storyboard.Add(th);
                }
            }
            catch (NpgsqlException)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                disposeDataItems(command, null, null);
            }

            // An empty storyboard is given as null, not as an empty object.
            if (storyboard.Count == 0)
                return null;

            return storyboard;
        }

        /// <summary>
        ///   Enumerates the thumbnails of storyboards.</summary>
        /// <returns>An <see cref="IDbItemEnumerator{CasThumbnail}"/> object
        ///    that can enumerate the objectids-thumbnail pairs</returns>
        public IDbItemEnumerator<CasThumbnail> GetStoryboardThumbnailsEnumerator()
        {
            return m_ThumbnailDatabase.GetStoryboardThumbnailsEnumerator();
        }

        IDbItemEnumerator<CasThumbnail> getStoryboardThumbnailsEnumerator()
        {
            return new StoryboardThumbnailsEnumerator(this);
        }

        /// <summary>
        ///   Disposes all used resources.</summary>
        public void Dispose()
        {
            // The thumbnail database is cleared after disposal, so a second Dispose call does
            // nothing.
            if (m_ThumbnailDatabase != null)
            {
                m_ThumbnailDatabase.Dispose();
                m_ThumbnailDatabase = null;
            }
        }
        #endregion

        #region Request and Request Action Functions

        /// <summary>
        ///   Selects & Returns objectIDs of objects those Lifetime or KillDate are elapsed</summary>
        /// <returns>Item Ids of objects those Lifetime or KillDate are elapsed as MtsIntList</returns>
        public MtsIntList ObjectGetLifeTimeOrKilldateElapsed()
        {
            MtsIntList retList = new MtsIntList();
            NpgsqlCommand command = null;
            DataTable dt = null;
            NpgsqlDataAdapter dataAdapter = null;
            try
            {
                // A server time of DateTime.MinValue means the time could not be read, and an
                // empty list is returned without querying.
                DateTime dtCurrentDateTimeOnServer = GetServerDateTime();
                if (dtCurrentDateTimeOnServer == DateTime.MinValue)
                    return retList;

                command = SetCommand("checklifetimeandkilldate");
                // The current time goes in as ticks, so the stored dates it is compared with must
                // be in ticks too.
                command.Parameters.AddWithValue("p_pnow", dtCurrentDateTimeOnServer.Ticks);
                // The field IDs tell the procedure which property fields hold the creation date,
                // lifetime and kill date.
                command.Parameters.AddWithValue("p_pfieldidofcreationdate", (int)MarqueFieldIDs.DateCreated);
                command.Parameters.AddWithValue("p_pfieldidoflifetime", (int)MarqueFieldIDs.LifeTime);
                command.Parameters.AddWithValue("p_pfieldidofkilldate", (int)MarqueFieldIDs.KillDate);

                dt = new DataTable();
                dataAdapter = new NpgsqlDataAdapter(command);
                dataAdapter.Fill(dt);
                // Items are released as soon as the fill ends; the finally block releases them
                // again, so disposeDataItems must tolerate a repeat call.
                disposeDataItems(command, null, dataAdapter);

                foreach (DataRow dr in dt.Rows)
                {
                    retList.Add(Convert.ToInt32(dr[0]));
                }
                dt.Dispose();
                return retList;
            }
            catch (NpgsqlException)
            {
                // A database error returns whatever was gathered, which is an empty list because
                // rows are added only after the fill.
                return retList;
            }
            finally
            {
                disposeDataItems(command, dt, dataAdapter);
            }
        }

        /// <summary>
        ///   Returns Guids of Valid Requests </summary>
        /// <returns> MtsStringList of Requests those are in life time </returns>
        public MtsStringList RequestGetLifeTimeElapsed(RequestType requestType)
        {
            MtsStringList retList = new MtsStringList();

            DateTime dtCurrentDateTimeOnServer = GetServerDateTime();

            if (dtCurrentDateTimeOnServer == DateTime.MinValue)
                return retList;

            NpgsqlCommand command = SetCommand("checklifetimeofrequest");
            command.Parameters.AddWithValue("p_pnow", dtCurrentDateTimeOnServer.Ticks);
            // The request lifetime comes from the archive project options of the owner project.
            command.Parameters.AddWithValue("p_plifetime", OwnerProject.ArchiveProject.ILMOptions.RequestLifeTime);
            command.Parameters.AddWithValue("p_prequesttype", Convert.ToInt32(requestType));

            DataTable dt = new DataTable();
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(command);
            try
            {
                dataAdapter.Fill(dt);
                disposeDataItems(command, null, dataAdapter);

                foreach (DataRow dr in dt.Rows)
                {
                    retList.Add(Convert.ToString(dr[0]));
                }
                dt.Dispose();
                return retList;
            }
            catch (NpgsqlException)
            {
                return retList;
            }
            finally
            {
                disposeDataItems(command, dt, dataAdapter);
            }
        }

        /// <summary>
        ///   Obtains Request Actions of request specified and adds them to child request actions</summary>
        /// <param name="requestObject">Request Object to obtain its child request actions from database</param>
        public void RequestGetRequestActions(MtsRequest requestObject)
        {

            NpgsqlCommand command = SetCommand("requestgetrequestactions");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(command);

            command.Parameters.Add("p_prequestguid", NpgsqlDbType.Varchar, 40);
            command.Parameters["p_prequestguid"].Value = requestObject.GUID;

            DataTable dt = new DataTable();
            // Existing child actions are disposed and replaced before the query runs, so a failed
            // fill leaves the request with an empty collection.
            if (requestObject.ChildActions != null)
                requestObject.ChildActions.Dispose();
            requestObject.ChildActions = new MtsRequestActionCollection(requestObject);
            try
            {
                nullsToDBNull(command);
                dataAdapter.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    MtsRequestAction actObj = new MtsRequestAction(requestObject);
                    this.setRequestActionMembers(actObj, dr);
                    requestObject.ChildActions.Add(actObj);
                }

            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetRequestActions: ", e));
                
            }
            finally
            {
                disposeDataItems(command, dt, dataAdapter);
            }

        }

        private void setRequestActionMembers(MtsRequestAction action, DataRow dr)
        {
            action.GUID = dr["GUID"].ToString();
            action.EditOn = (RequestActionType)Convert.ToByte(dr["EditType"]);
            // A null OnChangeID becomes 0.
            action.OnChangeID = dr["OnChangeID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["OnChangeID"]);
            action.Status = (RequestStatus)Convert.ToByte(dr["Status"]);
            action.Value = dr["Value"];
            action.OldValue = dr["OldValue"];
            action.FieldStatus = (RequestFieldStatus)Convert.ToByte(dr["FieldStatus"]);
            // Creation time is kept as ticks, matching how dates are compared in the lifetime
            // checks.
            action.CreatedDateTicks = Convert.ToInt64(dr["DateCreatedTicks"]);
        }

        /// <summary>
        ///   Gets Requests and add them to request manager </summary>
        /// <param name="requestManager">Request Manager to obtain its child requests from database</param>
        public void RequestsGet(MtsRequestManager requestManager)
        {
            NpgsqlCommand command = SetCommand("requestsget");
            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(command);

            DataTable dt = new DataTable();
            // Existing requests are disposed and replaced first, so an error leaves the manager
            // with an empty collection.
            if (requestManager.ChildRequests != null)
                requestManager.ChildRequests.Dispose();
            requestManager.ChildRequests = new MtsRequestCollection(requestManager);
            try
            {
                dataAdapter.Fill(dt);
                foreach (DataRow dr in dt.Rows)
                {
                    MtsRequest reqObj = new MtsRequest(requestManager);
                    this.setRequestObjectMembers(reqObj, dr);
                    requestManager.ChildRequests.Add(reqObj);
                }
            }
            catch (NpgsqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetRequestActions: ", e));
                // The items are also released in the finally block, so here they are released
                // twice.
                disposeDataItems(command, dt, dataAdapter);
            }
            finally
            {
                disposeDataItems(command, dt, dataAdapter);
            }
        }

        private void setRequestObjectMembers(MtsRequest reqObj, DataRow dr)
        {
            reqObj.RequestType = (RequestType)Convert.ToByte(dr["ActionType"]);
            reqObj.GUID = dr["GUID"].ToString();
            reqObj.ObjectGUID = dr["ObjectGUID"].ToString();
            // A null Property becomes null rather than DBNull; other text columns use ToString,
            // which turns a null column into an empty string.
            reqObj.Property = dr["Property"] == DBNull.Value ? null : dr["Property"];
            reqObj.Status = (RequestStatus)Convert.ToByte(dr["Status"]);
            reqObj.SecondaryObjectGUID = dr["SecondaryObjectGUID"].ToString();
            reqObj.UserID = dr["UserID"].ToString();
            reqObj.Priority = (Priority)Convert.ToByte(dr["Priority"]);
            reqObj.Comment = dr["Comment"].ToString();
            reqObj.CreatedDateTicks = Convert.ToInt64(dr["DateCreatedTicks"]);
            // Requests loaded from the database are marked as saved.
            reqObj.IsSaved = true;
        }

        /// <summary>
        ///   Adds Request Object to database
        /// </summary>
        /// <param name="reqObj">Request object to save into database</param>
        /// <returns>TRUE if request object saved, FALSE if unable to save</returns>
        public bool RequestObjectAdd(MtsRequest reqObj)
        {
            NpgsqlCommand command = SetCommand("requestobjectadd");
            setRequestObjectAddParams(command, reqObj);
            // Success means the procedure returned a positive integer.
            return commandExecuteIntScalar(command) > 0;
        }

        #endregion
    }
}
