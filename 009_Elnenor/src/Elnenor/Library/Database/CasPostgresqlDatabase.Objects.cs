/*
 * Reads and writes object rows in PostgreSQL through Npgsql, mostly by calling named database
 * functions prepared by SetCommand, with a few raw SQL queries built in place. Query methods map
 * each row through CasObject.CreateObject with the shared OwnerProject. When an NpgsqlException
 * occurs, they report it to the registered IApplicationInformer, if there is one, and return an
 * empty collection, null, 0 or -1. Add, update and status-update methods fill named parameters
 * through private setters and judge success from an integer scalar. Add and update then log an
 * action and call the assetLength helpers. These helpers derive a length from duration, pixel
 * count or file size, depending on the asset type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;


namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {

        #region OBJECTS


        /// <summary>
        /// Gets deleted objects, at most the given count
        /// </summary>
        /// <param name="maxCount">Maximum number of objects to get</param>
        /// <returns>Returns the deleted objects</returns>
        public CasObjectCollection ObjectGetDeletedObjects(int maxCount)
        {
            // Only NpgsqlException is caught below, so any other failure, such as one raised while
            // mapping a row, reaches the caller. After a caught database error the returned
            // collection is empty, because Fill failed before any row was mapped.
            CasObject obj = new CasObject();
            NpgsqlCommand cmd = SetCommand("objectgetdeletedobjectswithmaxcount");

            // The parameter name has to match the database function's argument name, because
            // values are bound by name.
            cmd.Parameters.Add("p_pmaxcount", NpgsqlDbType.Integer);
            cmd.Parameters["p_pmaxcount"].Value = maxCount;

            NpgsqlDataAdapter adap = new NpgsqlDataAdapter(cmd);
            
            CasObjectCollection objs = new CasObjectCollection();
            DataTable dt = new DataTable();
            
            try
            {
                adap.Fill(dt);

                // The command and adapter go to disposeDataItems as soon as the table is filled,
                // since the rows are already in memory. The finally block passes them again
                // together with the table.
                disposeDataItems(cmd, null, adap);
                
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes a CasObject bound to this database's OwnerProject, so the
                    // objects can reach project services without further setup.
                    obj = CasObject.CreateObject(dr, OwnerProject);
                    objs.Add(obj);
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex)
            {
                // When no IApplicationInformer is registered, the error is dropped silently and
                // the caller only sees an empty result.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetParent: ", ex));
                }
            }
            finally
            {
                // dataAdapter ile yürürken hata mesajı almadan problem olmadığı halde hatırlatma bildirisi veriliyor. datatable 
                disposeDataItems(cmd, dt, adap);
            }

            return objs;
        }

        /// <summary>
        /// Gets deleted Object Ids
        /// </summary>
        /// <returns>Returns the ids of the deleted objects</returns>
        public List<int> ObjectGetDeletedObjectIDs()
        {
            CasObject obj = new CasObject();
            NpgsqlCommand cmd = SetCommand("objectgetdeletedobjectids");

            NpgsqlDataReader reader = null;

            List<int> ids = new List<int>();

            try
            {
                // Rows are streamed with a reader rather than loaded into a DataTable, since only
                // one column is needed.
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // Convert.ToInt32 throws InvalidCastException on a DBNull ObjectID. That
                    // exception is not caught here and reaches the caller.
                    ids.Add(Convert.ToInt32(reader["ObjectID"]));
                }
            }
            catch (NpgsqlException ex)
            {
                // After a database error partway through reading, the IDs read so far are still
                // returned, so the list may be partial.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetDeletedObjectIDs: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, reader);
            }

            return ids;
        }

        /// <summary>
        /// Gets deleted Objects
        /// </summary>
        /// <returns>Returns the deleted objects</returns>
        public CasObjectCollection ObjectGetDeletedObjects()
        {
            // Same as the maxCount overload but with no row limit. The database function returns
            // every deleted object, and all of them are loaded into memory at once.
            CasObject obj = new CasObject();
            NpgsqlCommand cmd = SetCommand("objectgetdeletedobjects");

            NpgsqlDataAdapter adap = new NpgsqlDataAdapter(cmd);
            
            CasObjectCollection objs = new CasObjectCollection();
            DataTable dt = new DataTable();
            
            try
            {
                // Fill loads the whole result set before mapping starts, so the database round
                // trip ends before any CasObject is built.
                adap.Fill(dt);

                disposeDataItems(cmd, null, adap);
                
                foreach (DataRow dr in dt.Rows)
                {
                    obj = CasObject.CreateObject(dr, OwnerProject);
                    objs.Add(obj);
                }
                dt.Dispose();
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetParent: ", ex));
                }
            }
            finally
            {
                // dataAdapter ile yürürken hata mesajı almadan problem olmadığı halde hatırlatma bildirisi veriliyor. datatable 
                disposeDataItems(cmd, dt, adap);
            }

            return objs;
        }

        /// <summary>
        /// Gets deleted objects count
        /// </summary>
        /// <returns>Returns the count of the deleted objects</returns>
        public long ObjectGetDeletedObjectsCount()
        {
            CasObject obj = new CasObject();
            NpgsqlCommand cmd = SetCommand("objectgetdeletedobjectscount");

            // 0 is returned both for "no deleted objects" and after a logged database error, so
            // callers cannot tell the two apart.
            long count = 0;
            
            try
            {
                // ExecuteScalar returns null when there is no row, and Convert.ToInt64(null) gives
                // 0.
                count = Convert.ToInt64(cmd.ExecuteScalar());
                disposeDataItems(cmd, null, null);
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetDeletedObjectsCount: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }

            return count;
        }
        
        /// <summary>
        /// Builds raw SQL instead of calling a named function. Both values spliced in are integers
        /// formatted with ToString, and maxItems of zero or less means no LIMIT clause.
        /// </summary>
        public CasObjectCollection ObjectGetDeletedObjectsByType(CasObjectType objType, int maxItems = 0)
        {
            string sqlCode = null;
            if (maxItems <= 0)
            {
               sqlCode = @"SELECT * FROM ""OBJECTS"" WHERE ""IsDeleted"" = true AND ""ObjectType""=" + ((int)objType).ToString();
            }
            else
            {
               // For example, maxItems 50 appends " LIMIT 50" after the ObjectType filter.
               sqlCode = @"SELECT * FROM ""OBJECTS"" WHERE ""IsDeleted"" = true AND ""ObjectType""=" + ((int)objType).ToString() + @" LIMIT " + maxItems.ToString();
            }

            NpgsqlCommand cmd = SetCommand(sqlCode);
            // The string is a full SELECT statement, so the command type is set to Text to make it
            // run as a query rather than as a function name.
            cmd.CommandType = CommandType.Text;

            NpgsqlDataAdapter adap = new NpgsqlDataAdapter(cmd);

            CasObjectCollection objs = new CasObjectCollection();
            DataTable dt = new DataTable();

            try
            {
                // Unlike the other deleted-object readers, the command and adapter stay alive
                // until the finally block here.
                adap.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    CasObject obj = CasObject.CreateObject(dr, OwnerProject);
                    objs.Add(obj);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetDeletedObjectsWithType: ", ex));
                }
            }
            finally
            {
                // dataAdapter ile yürürken hata mesajı almadan problem olmadığı halde hatırlatma bildirisi veriliyor. Datatable
                disposeDataItems(cmd, dt, adap);

            }

            return objs;
        }

        /// <summary>
        /// Updates object's status
        /// </summary>
        /// <param name="obj">Object to update</param>
        /// <returns>Returns true if action is success</returns>
        public bool ObjectUpdateStatus(CasObject obj, int intCanUpdate)
        {
            // commandExecuteIntScalar supplies the returned integer, and only a value above zero
            // counts as success.
            NpgsqlCommand cmd = SetCommand("objectupdatestatus");
            setObjectUpdateStatusParams(cmd, obj, intCanUpdate);

            return commandExecuteIntScalar(cmd) > 0;
        }

        private void setObjectUpdateStatusParams(NpgsqlCommand command, CasObject obj, int intCanUpdate)
        {
            // Object ID and status are bound as Integer, while sub-status and the can-update flag
            // are bound as Smallint.
            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters.Add("p_pstatus", NpgsqlDbType.Integer, 4);
            command.Parameters.Add("p_psubstatus", NpgsqlDbType.Smallint, 1);
            command.Parameters.Add("p_pcanupdate", NpgsqlDbType.Smallint, 1);
            command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            command.Parameters["p_pstatus"].Value = obj.Status;
            command.Parameters["p_psubstatus"].Value = (Int16)obj.SubStatus;
            // intCanUpdate is narrowed to Int16 to fit the Smallint parameter.
            command.Parameters["p_pcanupdate"].Value = (Int16)intCanUpdate;
        }

        /// <summary>
        /// Updates the specified Object
        /// </summary>
        /// <param name="obj">Object to update</param>
        /// <returns>Returns true if action is success</returns>
        public bool ObjectUpdate(CasObject obj)
        {
            // Only the object ID, sub-type, asset type and asset format are sent, so this update
            // touches just those columns.
            NpgsqlCommand cmd = SetCommand("objectupdate");
            setObjectUpdateParams(cmd, obj);

            bool res = commandExecuteIntScalar(cmd) > 0;

            if (res)
            {
                // The asset length call runs only after the database reports success, so a failed
                // update leaves the length figures alone.
                this.assetLengthRefresh(obj);
                string userID = "";
                // The logged user ID falls back to an empty string when the object has no owner
                // project or the project has no current user.
                if (obj.OwnerProject != null && obj.OwnerProject.CurrentUser != null) { userID = obj.OwnerProject.CurrentUser.UserID; }

                AddAction(CasActionGroup.Common, obj.ObjectName, CasActionType.Edit, CasLang.PredefinedLang.strLangLogObjectEdited, obj.ObjectID, userID);
            }

            return res;
        }

        /// <summary>
        /// Enum values are cast to byte and boxed into Smallint parameters. The Npgsql type set on
        /// each parameter decides how the value is written.
        /// </summary>
        private void setObjectUpdateParams(NpgsqlCommand command, CasObject obj)
        {
            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters.Add("p_psubtype", NpgsqlDbType.Smallint, 1);
            command.Parameters.Add("p_passettype", NpgsqlDbType.Smallint, 1);
            command.Parameters.Add("p_passetformat", NpgsqlDbType.Smallint, 1);
            
            command.Parameters["p_pobjectid"].Value = obj.ObjectID ;
            command.Parameters["p_psubtype"].Value = (byte) obj.ObjectSubType ;
            command.Parameters["p_passettype"].Value = (byte) obj.AssetType;
            command.Parameters["p_passetformat"].Value = (byte) obj.AssetFormat;
        }

        /// <summary>
        /// Mutates newObject: a null GUID is replaced before binding, so the caller's object keeps
        /// the assigned value afterwards.
        /// </summary>
        private void setObjectAddParams(NpgsqlCommand m_Command, CasObject newObject)
        {
            #region Assign GUID
            
            //if the GUID was not assigned already, assign an empty guid.
            if (newObject.GUID == null)
            {
                // A default-constructed Guid is used here, not Guid.NewGuid, so every object added
                // without a GUID receives the same string.
                newObject.GUID = new System.Guid().ToString();
            }

            #endregion
            
            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pparentobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pobjecttype", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_passettype", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_passetformat", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pobjectsubtype", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pstatus", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_psubstatus", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pislocked", NpgsqlDbType.Boolean);
            m_Command.Parameters.Add("p_pisprotected", NpgsqlDbType.Boolean);
            m_Command.Parameters.Add("p_pfilesignature", NpgsqlDbType.Varchar, 64);
            m_Command.Parameters.Add("p_poriginalfilesignature", NpgsqlDbType.Varchar, 64);
            m_Command.Parameters.Add("p_porder", NpgsqlDbType.Double);
            m_Command.Parameters.Add("p_psecuritytfu", NpgsqlDbType.Boolean);

            m_Command.Parameters["p_pguid"].Value = newObject.GUID;
            // newObject.ParentObject must be set. A null parent throws NullReferenceException
            // here, before any database call.
            m_Command.Parameters["p_pparentobjectid"].Value = newObject.ParentObject.ObjectID;
            m_Command.Parameters["p_pobjecttype"].Value = (int)newObject.ObjectType;
            m_Command.Parameters["p_pobjectsubtype"].Value = (int)newObject.ObjectSubType;
            m_Command.Parameters["p_passettype"].Value = (int)newObject.AssetType;
            m_Command.Parameters["p_passetformat"].Value = (int)newObject.AssetFormat;
            m_Command.Parameters["p_pstatus"].Value = newObject.Status;
            m_Command.Parameters["p_psubstatus"].Value = (int)newObject.SubStatus;
            // New objects are always inserted unlocked and unprotected, whatever the object's own
            // state.
            m_Command.Parameters["p_pislocked"].Value = false;
            m_Command.Parameters["p_pisprotected"].Value = false;
            // Null file signatures are sent as empty strings rather than database NULL.
            m_Command.Parameters["p_pfilesignature"].Value = newObject.FileSignature == null ? "" : newObject.FileSignature;
            m_Command.Parameters["p_poriginalfilesignature"].Value = newObject.OriginalFileSignature == null ? "" : newObject.OriginalFileSignature;
            m_Command.Parameters["p_porder"].Value = newObject.Order;
            m_Command.Parameters["p_psecuritytfu"].Value = newObject.SecurityTFU;
        }
        
        /// <summary>
        /// Adds a new Object
        /// </summary>
        /// <param name="newObject">Object to add</param>
        /// <param name="userID">UserID of current user</param>
        /// <returns>Returns true if action is success</returns>
        public bool ObjectAdd(CasObject newObject, string userID)
        {
            NpgsqlCommand cmd = SetCommand("objectadd");
            setObjectAddParams(cmd, newObject);

            // The scalar from the add function becomes the new ObjectID, and -1 is the failure
            // value tested next.
            newObject.ObjectID = commandExecuteIntScalar(cmd);
            newObject.GUID = newObject.GUID;

            bool res = newObject.ObjectID != -1 ? true : false;
            
            if (res)
            {
                // Order is read back from the database because the stored value may differ from
                // what was sent in p_porder.
                newObject.Order = this.ObjectGetOrder(newObject.ObjectID);
                // The object type is formatted into the predefined log message, which records who
                // added which object.
                AddAction(CasActionGroup.Common, newObject.ObjectName, CasActionType.Add, string.Format(CasLang.PredefinedLang.strLangLogNewObjectAdded, newObject.ObjectType), newObject.ObjectID, userID);
                // Runs last, after ObjectID is known, because the length function is keyed by the
                // new object's ID.
                this.assetLengthUpdateOnAdd(newObject);
            }
            

            return res;
        }

        /// <summary>
        /// Length information is a kind of number which holds total length of all assets considering their types.
        /// </summary>
        /// <param name="obj">Added object</param>
        private void assetLengthUpdateOnAdd(CasObject obj)
        {
            // Only Asset and MasterAsset objects with one of six asset types count toward length.
            // Anything else returns without a database call.
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image && 
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return; }
            
            long length = 0;
            // Values come from the in-memory Metadata of the new object, not from the database.
            if (obj.AssetType == CasObjectType.Video || obj.AssetType == CasObjectType.Audio)
            {
                 length = obj.Metadata.GetLong (CFields.Elnenor_Media_Duration);
            }
            else if (obj.AssetType == CasObjectType.Image || obj.AssetType == CasObjectType.Sequence)
            {
                int width = obj.Metadata.GetInt(CFields.Elnenor_Media_Image_SizeX);
                int height = obj.Metadata.GetInt(CFields.Elnenor_Media_Image_SizeY);
                // For images and sequences the length is the pixel count, e.g. 1920 x 1080 gives
                // 2073600. The product is computed as an int and then widened to long.
                length = width * height;
            }
            else if (obj.AssetType == CasObjectType.Document || obj.AssetType == CasObjectType.Data)
            {
                length = obj.Metadata.GetLong (CFields.Elnenor_File_Size);
            }

            // Zero or negative lengths, such as missing metadata, skip the database call entirely.
            if (length <= 0) { return; }

            // Only the database call is inside the try. An exception thrown while reading Metadata
            // above reaches the caller.
            try
            {
                NpgsqlCommand cmd = SetCommand("assetlengthupdateonadd");
                cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                cmd.Parameters.Add("p_passettype", NpgsqlDbType.Smallint);
                cmd.Parameters.Add("p_plength", NpgsqlDbType.Bigint);

                cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;
                cmd.Parameters["p_passettype"].Value = (byte)(int)obj.AssetType;
                cmd.Parameters["p_plength"].Value = length;

                commandExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                // Failures are reported and swallowed, so a failed length update never fails the
                // surrounding add.
                if (ServiceLocator.GetService<IApplicationInformer>() != null) { ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("assetLengthUpdateOnAdd", ex)); }
            }
        }
        

        // does not deal physical location of the files to obtain the length
        // any exception will produce zero
        private long assetLengthGetLength(CasObject obj)
        {
            // Mirrors the type filters of assetLengthUpdateOnAdd, returning 0 for objects that do
            // not count.
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return 0; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image &&
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return 0; }

            long length = 0;
            if (obj.AssetType == CasObjectType.Video || obj.AssetType == CasObjectType.Audio)
            {
                // Each value is fetched from the database by object ID through MetadataGet, so
                // this reflects stored metadata rather than the object's in-memory copy.
                CasMetadataItem metadataItem = this.MetadataGet(obj.ObjectID, CFields.Elnenor_Media_Duration);
                // A missing item or a null/DBNull value leaves the length at 0.
                if (metadataItem != null && !metadataItem.IsMetadataValueNullOrDbNull()) { length = CasMetadata.GetLong(metadataItem); }
            }
            else if (obj.AssetType == CasObjectType.Image || obj.AssetType == CasObjectType.Sequence)
            {
                CasMetadataItem metadataItemWidth = this.MetadataGet(obj.ObjectID, CFields.Elnenor_Media_Image_SizeX);
                CasMetadataItem metadataItemHeight = this.MetadataGet(obj.ObjectID, CFields.Elnenor_Media_Image_SizeY);

                int width = 0;
                int height = 0;
                if (metadataItemWidth != null && !metadataItemWidth.IsMetadataValueNullOrDbNull()) { width = CasMetadata.GetInt(metadataItemWidth); }
                if (metadataItemHeight != null && !metadataItemHeight.IsMetadataValueNullOrDbNull()) { height = CasMetadata.GetInt(metadataItemHeight); }

                // If either dimension is missing, its 0 makes the whole pixel count 0, e.g. width
                // 1920 with no height gives 0.
                length = width * height;
            }
            else if (obj.AssetType == CasObjectType.Document || obj.AssetType == CasObjectType.Data)
            {
                CasMetadataItem metadataItem = this.MetadataGet(obj.ObjectID, CFields.Elnenor_File_Size);
                if (metadataItem != null && !metadataItem.IsMetadataValueNullOrDbNull()) { length = CasMetadata.GetLong(metadataItem); }
            }

            // Negative stored values are clamped to 0, so callers can rely on a result of zero or
            // more.
            if (length < 0) { length = 0; }

            return length;
        }

        // if length is CasObject.Metadata is already set, pass it as value to prevent additinal ram usage. 
        // length can be obtained via assetLengthGetLength function.
        // length should be zero or bigger than zero
        private void assetLengthUpdateOnDelete(CasObject obj, long length)
        {
            // Zero or negative lengths are ignored, so a caller may pass assetLengthGetLength
            // output directly without checking it.
            if (length <= 0) { return; }
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image &&
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return; }

            try
            {
                NpgsqlCommand cmd = SetCommand("assetlengthupdateondelete");
                // Unlike the add call, no object ID is passed. The function receives only the
                // asset type and the length to apply.
                cmd.Parameters.Add("p_passettype", NpgsqlDbType.Smallint);
                cmd.Parameters.Add("p_plength", NpgsqlDbType.Bigint);

                cmd.Parameters["p_passettype"].Value = (byte)(int)obj.AssetType;
                cmd.Parameters["p_plength"].Value = length;

                commandExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) { ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("assetLengthUpdateOnDelete", ex)); }
            }
        }

        // length = old total length - current object's length
        // length should be zero or bigger  than zero
        private void assetLengthRefresh(CasObject obj)
        {
            // Called from ObjectUpdate after a successful update. It applies the same type filters
            // as the other length helpers.
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image &&
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return; }

            try
            {
                // Reuses the assetlengthupdateondelete function with the object's stored length,
                // as in assetLengthUpdateOnDelete.
                NpgsqlCommand cmd = SetCommand("assetlengthupdateondelete");
                cmd.Parameters.Add("p_passettype", NpgsqlDbType.Smallint);
                cmd.Parameters.Add("p_plength", NpgsqlDbType.Bigint);

                cmd.Parameters["p_passettype"].Value = (byte) (int) obj.AssetType;
                // The length is read from the database inside the try, so an error while reading
                // metadata is logged here as well. Unlike assetLengthUpdateOnDelete, a length of 0
                // is still sent.
                cmd.Parameters["p_plength"].Value = this.assetLengthGetLength(obj);

                commandExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) { ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("assetLengthUpdateOnDelete", ex)); }
            }
        }

        /// <summary>
        /// Deletes the specified Object
        /// </summary>
        /// <param name="obj">Object to delete</param>
        /// <returns>Returns true if action is success</returns>
        public bool ObjectDelete(CasObject obj)
        {
            // Playlists are routed to PlaylistDelete, and the cast requires the object to actually
            // be a MtsPlaylist instance.
            if (obj.ObjectType == CasObjectType.Playlist) {
                return this.PlaylistDelete((Elnenor.Library.Playlist.MtsPlaylist) obj);
            } else {
                // Every non-playlist object type is handed to deleteCurrentObject, whose result is
                // returned unchanged.
                return deleteCurrentObject(obj);
            }

        }


        /// <summary>
        /// Gets the parent of the specified object.
        /// </summary>
        /// <param name="objectID">Id of the object</param>
        /// <returns>Returns parent object</returns>
        public CasObject ObjectGetParent(int objectID)
        {
            // Returns null when the function yields no row. Only the first row is used.
            NpgsqlCommand cmd = SetCommand("objectgetparent");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = objectID;

            CasObject obj = null;
            NpgsqlDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    obj = CasObject.CreateObject(reader, OwnerProject);
                    // A parent whose ID equals the child's ID is rejected. The
                    // ApplicationException is not an NpgsqlException, so it passes the catch below
                    // and reaches the caller, while finally still runs.
                    if (obj.ObjectID == objectID)
                    {
                        string name = obj.ObjectName;
                        obj = null;
                        throw new ApplicationException("Parent of an object is itself. Object ID:" + objectID.ToString() + ", Name:" + name);
                    }
                    // The returned parent starts with a new CasObjectCollection built with the
                    // parent, and its project is set explicitly.
                    obj.ChildObjects = new CasObjectCollection(obj);
                    obj.OwnerProject = OwnerProject;
                }

                return obj;
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetParent: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, reader);
            }
            
            // Reached only after a logged NpgsqlException, and returns whatever obj holds at that
            // point.
            return obj ;
        }

        /// <summary>
        /// Gets the parent id of the specified object.
        /// </summary>
        /// <param name="objectID">Id of the object</param>
        /// <returns>Returns parent id of the object</returns>
        public int ObjectGetParentID(int objectID)
        {
            NpgsqlCommand cmd = SetCommand("objectgetparentid");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = objectID;
            try
            {
                object result = cmd.ExecuteScalar();
                // Convert.ToInt32 maps a null scalar (no row) to 0, so callers see 0 for no result
                // and -1 for a logged database error.
                return Convert.ToInt32(result);
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGetParentID: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return -1;
        }
        
        public CasObject ObjectGetByNameAndParentObjectID(string objectName, int parentObjectID)
        {
            // A null name or a parent ID below 1 returns null without querying.
            if (objectName == null || parentObjectID < 1) { return null; }
            // The metadata table name is built from the current language index, e.g. index 2 gives
            // METADATA_2. The name is bound as a parameter, and the parent ID is spliced in as an
            // integer.
            string sqlCode = @"SELECT ""O"".* from ""OBJECTS"" ""O"" INNER JOIN ""METADATA_" + OwnerProject.CurrentLanguageIndex.ToString() + @""" ""M"" ON ""O"".""ObjectID"" = ""M"".""ObjectID"" WHERE (""M"".""FieldID"" = 1009 AND ""M"".""Value_String"" = @pobjectname) AND ""O"".""ParentObjectID"" = " + parentObjectID.ToString() + @" AND ""O"".""IsDeleted"" = false";

            NpgsqlCommand cmd = SetCommand(sqlCode);
            cmd.CommandType = CommandType.Text;
            // AddWithValue binds objectName to @pobjectname in the query text above.
            cmd.Parameters.AddWithValue("pobjectname", objectName);

            NpgsqlDataAdapter dataAdapter = new NpgsqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            CasObject obj = null;
            try
            {
                dataAdapter.Fill(dt);

                // If several non-deleted children share the name, only the first row returned is
                // used.
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    obj = CasObject.CreateObject(dr, OwnerProject);
                }
                return obj;

            }
            catch (NpgsqlException ex)
            {
                // Logs the database error and returns null, the same result as no match.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGet: ", ex));
                return null;
            }
            finally
            {
                // dataAdapter ile yürürken hata mesajı almadan problem olmadığı halde hatırlatma bildirisi veriliyor. datatable 
                disposeDataItems(cmd, dt, dataAdapter);
            }

        }
        /// <summary>
        /// Gets the specified object
        /// </summary>
        /// <param name="objectID">Id of the object</param>
        /// <returns>Returns requested object if query is success, null if fails</returns>
        public CasObject ObjectGet(int objectID)
        {
            NpgsqlCommand cmd = SetCommand("objectget");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pobjectid"].Value = objectID;

            CasObject obj = null;


            NpgsqlDataReader dataReader = null;
            try
            {
                // SingleRow tells the provider only one row is wanted. A missing row leaves obj
                // null.
                dataReader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                if (dataReader.Read())
                {
                    obj = CasObject.CreateObject(dataReader, OwnerProject);
                }

                return obj;

            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGet: ", ex));
                }
                // A database error also returns null, so callers cannot tell "not found" from
                // "query failed". Exceptions of other types reach the caller.
                return null;
            }
            finally
            {
                disposeDataItems(cmd, null, null, dataReader);
            }
        }

        public CasObject ObjectGet(string GUID)
        {
            // GUID lookup through a separate database function. The GUID is bound as a Varchar of
            // up to 40 characters.
            NpgsqlCommand cmd = SetCommand("objectgetwithguid");
            cmd.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            cmd.Parameters["p_pguid"].Value = GUID ;

            NpgsqlDataReader dataReader = null;
            
            CasObject obj = null;

            try
            {
                // The command goes through nullsToDBNull before it executes.
                nullsToDBNull(cmd);
                dataReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                if (dataReader.Read())
                {
                    obj = CasObject.CreateObject(dataReader, OwnerProject);
                }

                return obj;

            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGet: ", ex));
                }
                return null;
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGet: ", ex));
                }
                return null;
            }
            finally
            {
                disposeDataItems(cmd, null, null, dataReader);
            }
        }

        /// <summary>
        /// Gets infos of the specified object and assigns it to given object
        /// </summary>
        /// <param name="obj">Object to fill</param>
        public void ObjectGet(CasObject obj)
        {
            // Refreshes the caller's object in place using its ObjectID. If no row is found, the
            // object is left unchanged.
            NpgsqlCommand cmd = SetCommand("objectget");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = obj.ObjectID;

            NpgsqlDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                if (reader.Read())
                {
                    // CasObject.Assign copies the row's values into the existing instance, so
                    // references held elsewhere see the refreshed data.
                    CasObject.Assign(obj, reader);
                    // The owner project is overwritten only when this database has one, so an
                    // existing owner is kept otherwise.
                    if (OwnerProject != null)
                    {
                        obj.OwnerProject = OwnerProject;
                    }
                }

                // The reader is disposed right after use. The finally block still passes it to
                // disposeDataItems along with the command.
                reader.Dispose();

            }
            catch (NpgsqlException ex)
            {
                // On a database error the object keeps whatever values it had before the call, and
                // nothing signals the failure to the caller.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ObjectGet(obj): ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, reader);
            }
        }

        #endregion

    }
}
