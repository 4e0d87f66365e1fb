/*
 * Reads and writes object rows in the project database and keeps the per-asset-type length totals
 * in step with adds, updates and deletes. Each call builds its own SqlCommand through SetCommand,
 * binds parameters, runs the command and hands the command, reader, table or adapter to
 * disposeDataItems. Most readers catch SqlException, report it to the IApplicationInformer found
 * through ServiceLocator when one is registered, and return null, false, -1 or an empty result
 * instead of throwing. Objects built from rows get this database's OwnerProject, and the child
 * loaders attach the new objects to the given parent's ChildObjects collection. ObjectAdd needs
 * the parent object set and fixes the order of its steps: insert, take the new id, read back the
 * order, log the action, then update the length totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM.Services;
using static Elnenor.Library.CasLang;
using Elnenor.StorageManagement;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Objects: add, update, delete, get, children, archive paths.
    /// </summary>
    public sealed partial class CasSQLDatabase
    {
        /// <summary>
        /// Loads every object whose row is marked deleted and whose type matches into a new
        /// collection, optionally capped by maxItems. If Fill throws an SqlException, the informer
        /// is told and the collection comes back empty rather than null. Exceptions of other types,
        /// for example from CreateObject, are not caught here and reach the caller after the
        /// finally block has run.
        /// </summary>
        public CasObjectCollection ObjectGetDeletedObjectsByType(CasObjectType objType, int maxItems = 0)
        {
            string sqlCode = null;
            // Zero or a negative maxItems means no TOP is applied.
            if (maxItems <= 0)
            {
               sqlCode = "SELECT * FROM [OBJECTS] WHERE [IsDeleted] = 1 AND [ObjectType] = @pObjectType";
            }
            else
            {
               // TOP takes the cap as a parenthesised parameter, so maxItems 50 returns at most 50
               // rows. There is no ORDER BY, so which deleted rows fill the cap is left to the
               // server.
               sqlCode = "SELECT TOP (@pMaxItems) * FROM [OBJECTS] WHERE [IsDeleted] = 1 AND [ObjectType] = @pObjectType";
            }

            SqlCommand cmd = SetCommand(sqlCode);
            // Text is needed because sqlCode holds a query string, while the other calls in this
            // file pass procedure names to SetCommand.
            cmd.CommandType = CommandType.Text;
            // The enum is bound as its int value, so the type filter compares numbers in the
            // ObjectType column.
            cmd.Parameters.Add("@pObjectType", SqlDbType.Int).Value = (int)objType;
            // This matches the branch above: @pMaxItems is bound only when the TOP form was
            // chosen. With maxItems 0 only @pObjectType is sent.
            if (maxItems > 0)
            {
                cmd.Parameters.Add("@pMaxItems", SqlDbType.Int).Value = maxItems;
            }

            SqlDataAdapter adap = new SqlDataAdapter(cmd);

            CasObjectCollection objs = new CasObjectCollection();
            DataTable dt = new DataTable();

            try
            {
                // Fill runs the query and copies all matching rows into dt before any object is
                // built, so a failure here leaves objs empty.
                adap.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes one object tied to this database's project, in the order
                    // the server returned the rows.
                    CasObject obj = CasObject.CreateObject(dr, OwnerProject);
                    objs.Add(obj);
                }
            }
            catch (SqlException ex)
            {
                // The informer is looked up again for the call, and the null check keeps the
                // method quiet when no informer is registered.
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
            // Writes only the status fields of one object, identified by its ObjectID. The success
            // flag comes straight from commandExecuteNonQuery.
            SqlCommand cmd = SetCommand("ObjectUpdateStatus");
            setObjectUpdateStatusParams(cmd, obj, intCanUpdate);

            // The result is true when the procedure runs without an error; no action is logged and
            // no totals are touched.
            return commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// All four parameters are declared first and then filled by name, so each name must match
        /// in both steps. SubStatus and intCanUpdate are narrowed to Int16 to fit the SmallInt
        /// parameters. For example, intCanUpdate 1 is sent as 1, while a value such as 40000 wraps
        /// to -25536 in the default unchecked context instead of failing.
        /// </summary>
        private void setObjectUpdateStatusParams(SqlCommand command, CasObject obj, int intCanUpdate)
        {
            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters.Add("@pStatus", SqlDbType.TinyInt, 4);
            command.Parameters.Add("@pSubStatus", SqlDbType.SmallInt, 1);
            command.Parameters.Add("@pCanUpdate", SqlDbType.SmallInt, 1);
            command.Parameters["@pObjectID"].Value = obj.ObjectID;
            command.Parameters["@pStatus"].Value = obj.Status;
            command.Parameters["@pSubStatus"].Value = (Int16)obj.SubStatus;
            command.Parameters["@pCanUpdate"].Value = (Int16)intCanUpdate;
        }

        /// <summary>
        /// Updates the specified Object
        /// </summary>
        /// <param name="obj">Object to update</param>
        /// <returns>Returns true if action is success</returns>
        public bool ObjectUpdate(CasObject obj)
        {
            // Sends only the sub type, asset type and asset format of an existing object, keyed by
            // ObjectID. Name, status and metadata are not part of this update.
            SqlCommand cmd = SetCommand("ObjectUpdate");
            setObjectUpdateParams(cmd, obj);

            // The action log and the length refresh run only when the update runs without an
            // error.
            bool res = commandExecuteNonQuery(cmd);

            // When the update fails, the length totals are not refreshed and no edit is logged, so
            // the caller only sees false.
            if (res)
            {
                // The refresh reads the lengths stored in metadata for this object and returns
                // without touching the database for anything other than Asset and MasterAsset
                // objects of the six measured asset types.
                this.assetLengthRefresh(obj);
                // The log entry gets an empty user id when the object has no project or the
                // project has no current user.
                string userID = "";
                if (obj.OwnerProject != null && obj.OwnerProject.CurrentUser != null) { userID = obj.OwnerProject.CurrentUser.UserID; }

                // The edit is logged under the common group with the object's name and id, after
                // the length refresh has run.
                AddAction(CasActionGroup.Common, obj.ObjectName, CasActionType.Edit, CasLang.PredefinedLang.strLangLogObjectEdited, obj.ObjectID, userID);
            }

            return res;
        }

        /// <summary>
        /// Each enum is narrowed to byte before it is bound, so only values from 0 to 255 keep
        /// their meaning. An enum value of 300 would arrive as 44.
        /// </summary>
        private void setObjectUpdateParams(SqlCommand command, CasObject obj)
        {
            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters.Add("@pSubType", SqlDbType.Int, 1);
            command.Parameters.Add("@pAssetType", SqlDbType.Int, 1);
            command.Parameters.Add("@pAssetFormat", SqlDbType.TinyInt, 1);
            
            command.Parameters["@pObjectID"].Value = obj.ObjectID ;
            command.Parameters["@pSubType"].Value = (byte) obj.ObjectSubType ;
            command.Parameters["@pAssetType"].Value = (byte) obj.AssetType;
            command.Parameters["@pAssetFormat"].Value = (byte) obj.AssetFormat;
        }

        /// <summary>
        /// Fills every parameter the add procedure expects from the new object. It also changes the
        /// object itself: a null GUID is replaced, so after the call newObject.GUID holds the same
        /// value that was sent.
        /// </summary>
        private void setObjectAddParams(SqlCommand m_Command, CasObject newObject)
        {
            #region Assign GUID
            
            //if the GUID was not assigned already, assign an empty guid.
            if (newObject.GUID == null)
            {
                // The default-constructed Guid is turned into its string form and kept on the
                // object, so the caller and the database hold the same text.
                newObject.GUID = new System.Guid().ToString();
            }

            #endregion
            
            // The GUID parameter is VarChar 40, and the two signature parameters are VarChar 64.
            // Longer values are cut to these sizes when sent.
            m_Command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pParentObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pObjectType", SqlDbType.Int, 1);
            m_Command.Parameters.Add("@pAssetType", SqlDbType.Int, 1);
            m_Command.Parameters.Add("@pAssetFormat", SqlDbType.TinyInt, 1);
            m_Command.Parameters.Add("@pObjectSubType", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pStatus", SqlDbType.TinyInt, 4);
            m_Command.Parameters.Add("@pSubStatus", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pIsLocked", SqlDbType.Bit);
            m_Command.Parameters.Add("@pIsProtected", SqlDbType.Bit);
            m_Command.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);
            m_Command.Parameters.Add("@pOriginalFileSignature", SqlDbType.VarChar, 64);
            m_Command.Parameters.Add("@pOrder", SqlDbType.Float);
            m_Command.Parameters.Add("@pSecurityTFU", SqlDbType.Bit);

            m_Command.Parameters["@pGUID"].Value = newObject.GUID;
            // ParentObject must be set before ObjectAdd is called. A null parent throws
            // NullReferenceException here, before any command is run.
            m_Command.Parameters["@pParentObjectID"].Value = newObject.ParentObject.ObjectID;
            m_Command.Parameters["@pObjectType"].Value = (int)newObject.ObjectType;
            m_Command.Parameters["@pObjectSubType"].Value = (int)newObject.ObjectSubType;
            m_Command.Parameters["@pAssetType"].Value = (int)newObject.AssetType;
            m_Command.Parameters["@pAssetFormat"].Value = (int)newObject.AssetFormat;
            m_Command.Parameters["@pStatus"].Value = newObject.Status;
            m_Command.Parameters["@pSubStatus"].Value = (int)newObject.SubStatus;
            // New objects always start unlocked and unprotected, whatever these flags hold on the
            // object in memory.
            m_Command.Parameters["@pIsLocked"].Value = false;
            m_Command.Parameters["@pIsProtected"].Value = false;
            // Null signatures are sent as empty strings, so neither signature parameter ever
            // carries null to the procedure.
            m_Command.Parameters["@pFileSignature"].Value = newObject.FileSignature == null ? "" : newObject.FileSignature;
            m_Command.Parameters["@pOriginalFileSignature"].Value = newObject.OriginalFileSignature == null ? "" : newObject.OriginalFileSignature;
            m_Command.Parameters["@pOrder"].Value = newObject.Order;
            // The bit flag for security is sent as the object's SecurityTFU value unchanged.
            m_Command.Parameters["@pSecurityTFU"].Value = newObject.SecurityTFU;
        }

        /// <summary>
        /// Adds a new Object
        /// </summary>
        /// <param name="newObject">Object to add</param>
        /// <param name="userID">UserID of current user</param>
        /// <returns>Returns true if action is success</returns>
        public bool ObjectAdd(CasObject newObject, string userID)
        {
            // Inserts the object and returns whether it got a new id. Every later step depends on
            // that id, so nothing is logged and no totals change when the insert fails.
            SqlCommand cmd = SetCommand("ObjectAdd");
            setObjectAddParams(cmd, newObject);

            // The scalar returned by the procedure becomes the object's id. The code treats -1 as
            // failure; any other value is taken as the new row's id.
            newObject.ObjectID = commandExecuteIntScalar(cmd);
            newObject.GUID = newObject.GUID;

            bool res = newObject.ObjectID != -1 ? true : false;
            
            if (res)
            {
                // The object's Order is replaced by the value stored for the new row, read back by
                // its new id, so the in-memory order matches the database.
                newObject.Order = this.ObjectGetOrder(newObject.ObjectID);
                // The log text is the predefined add message formatted with the object type. The
                // user id is the caller's argument, not the project's current user.
                AddAction(CasActionGroup.Common, newObject.ObjectName, CasActionType.Add, string.Format(CasLang.PredefinedLang.strLangLogNewObjectAdded, newObject.ObjectType), newObject.ObjectID, userID);
                // Length totals are updated last, after ObjectID is known, because the length
                // procedure receives the new id.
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
            // Only Asset and MasterAsset objects count toward the totals; any other object type
            // returns before any metadata is read.
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return; }
            // Of those assets, only the six asset types checked here have a length. Any other
            // asset type returns without sending anything.
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image && 
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return; }
            
            long length = 0;
            // The length unit depends on the type. Video and audio use duration, image and
            // sequence use pixel count, and document and data use file size. All values are read
            // from the in-memory metadata on obj, not from the database.
            if (obj.AssetType == CasObjectType.Video || obj.AssetType == CasObjectType.Audio)
            {
                 length = obj.Metadata.GetLong (CFields.Elnenor_Media_Duration);
            }
            else if (obj.AssetType == CasObjectType.Image || obj.AssetType == CasObjectType.Sequence)
            {
                int width = obj.Metadata.GetInt(CFields.Elnenor_Media_Image_SizeX);
                int height = obj.Metadata.GetInt(CFields.Elnenor_Media_Image_SizeY);
                // The product is taken in int and then widened to long. For example, a 1920 by
                // 1080 image gives a length of 2073600.
                length = width * height;
            }
            else if (obj.AssetType == CasObjectType.Document || obj.AssetType == CasObjectType.Data)
            {
                length = obj.Metadata.GetLong (CFields.Elnenor_File_Size);
            }

            // A zero or negative length sends nothing, so assets without usable metadata leave the
            // totals unchanged.
            if (length <= 0) { return; }

            // Any exception from the procedure is reported and swallowed, so a failed total update
            // never changes ObjectAdd's result.
            try
            {
                SqlCommand cmd = SetCommand("AssetLengthUpdateOnAdd");
                cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
                cmd.Parameters.Add("@pAssetType", SqlDbType.Int);
                cmd.Parameters.Add("@pLength", SqlDbType.BigInt);

                cmd.Parameters["@pObjectID"].Value = obj.ObjectID;
                // The asset type enum is cast to int and then to byte before being bound to the
                // Int parameter.
                cmd.Parameters["@pAssetType"].Value = (byte)(int)obj.AssetType;
                cmd.Parameters["@pLength"].Value = length;

                commandExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) { ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("assetLengthUpdateOnAdd", ex)); }
            }
        }

        /// <summary>
        /// Computes an object's length from the metadata stored in the database, using one
        /// MetadataGet call per needed field, rather than from obj.Metadata. It returns 0 for
        /// objects that are not measured assets and never returns a negative number.
        /// </summary>
        private long assetLengthGetLength(CasObject obj)
        {
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return 0; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image &&
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return 0; }

            long length = 0;
            if (obj.AssetType == CasObjectType.Video || obj.AssetType == CasObjectType.Audio)
            {
                CasMetadataItem metadataItem = this.MetadataGet(obj.ObjectID, CFields.Elnenor_Media_Duration);
                // A missing metadata item, or one whose value is null or DBNull, leaves the length
                // at 0.
                if (metadataItem != null && !metadataItem.IsMetadataValueNullOrDbNull()) { length = CasMetadata.GetLong(metadataItem); }
            }
            else if (obj.AssetType == CasObjectType.Image || obj.AssetType == CasObjectType.Sequence)
            {
                CasMetadataItem metadataItemWidth = this.MetadataGet(obj.ObjectID, CFields.Elnenor_Media_Image_SizeX);
                CasMetadataItem metadataItemHeight = this.MetadataGet(obj.ObjectID, CFields.Elnenor_Media_Image_SizeY);

                int width = 0;
                int height = 0;
                // Width and height are read separately, so a missing height with a stored width of
                // 800 still gives 800 times 0, which is 0.
                if (metadataItemWidth != null && !metadataItemWidth.IsMetadataValueNullOrDbNull()) { width = CasMetadata.GetInt(metadataItemWidth); }
                if (metadataItemHeight != null && !metadataItemHeight.IsMetadataValueNullOrDbNull()) { height = CasMetadata.GetInt(metadataItemHeight); }

                length = width * height;
            }
            else if (obj.AssetType == CasObjectType.Document || obj.AssetType == CasObjectType.Data)
            {
                CasMetadataItem metadataItem = this.MetadataGet(obj.ObjectID, CFields.Elnenor_File_Size);
                if (metadataItem != null && !metadataItem.IsMetadataValueNullOrDbNull()) { length = CasMetadata.GetLong(metadataItem); }
            }

            // Negative stored values are clamped, so callers always receive zero or a positive
            // number.
            if (length < 0) { length = 0; }

            return length;
        }

        /// <summary>
        /// Subtracts a length from the totals for the object's asset type. The length comes from
        /// the caller, and the procedure gets only the asset type and the length, not the object
        /// id.
        /// </summary>
        private void assetLengthUpdateOnDelete(CasObject obj, long length)
        {
            // The length is checked before the type checks, so a length of zero or less returns at
            // once.
            if (length <= 0) { return; }
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image &&
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return; }

            // As on the add path, any exception is reported to the informer and not rethrown to
            // the caller.
            try
            {
                SqlCommand cmd = SetCommand("AssetLengthUpdateOnDelete");
                cmd.Parameters.Add("@pAssetType", SqlDbType.Int);
                cmd.Parameters.Add("@pLength", SqlDbType.BigInt);

                cmd.Parameters["@pAssetType"].Value = (byte)(int)obj.AssetType;
                cmd.Parameters["@pLength"].Value = length;

                commandExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) { ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("assetLengthUpdateOnDelete", ex)); }
            }
        }

        /// <summary>
        /// Sends the length read back from stored metadata to the AssetLengthUpdateOnDelete
        /// procedure under the object's asset type. Unlike the add and delete paths, a computed
        /// length of 0 is still sent, because this method has no check on the length.
        /// </summary>
        private void assetLengthRefresh(CasObject obj)
        {
            if (obj.ObjectType != CasObjectType.Asset && obj.ObjectType != CasObjectType.MasterAsset) { return; }
            if (obj.AssetType != CasObjectType.Video && obj.AssetType != CasObjectType.Audio && obj.AssetType != CasObjectType.Image &&
                obj.AssetType != CasObjectType.Document && obj.AssetType != CasObjectType.Data && obj.AssetType != CasObjectType.Sequence) { return; }

            try
            {
                SqlCommand cmd = SetCommand("AssetLengthUpdateOnDelete");
                cmd.Parameters.Add("@pAssetType", SqlDbType.Int);
                cmd.Parameters.Add("@pLength", SqlDbType.BigInt);

                cmd.Parameters["@pAssetType"].Value = (byte) (int) obj.AssetType;
                // The value comes from assetLengthGetLength, so it reflects what the database
                // holds for this object at the time of the call.
                cmd.Parameters["@pLength"].Value = this.assetLengthGetLength(obj);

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
                // Playlists go through PlaylistDelete and never reach deleteCurrentObject.
                return this.PlaylistDelete((Elnenor.Library.Playlist.MtsPlaylist) obj);
            } else {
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
            // Returns the parent row of objectID as an object with an empty child collection. It
            // returns null when there is no row or an SqlException occurs, and throws when the row
            // found is the object itself.
            SqlCommand cmd = SetCommand("ObjectGetParent");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters["@pObjectID"].Value = objectID;

            CasObject obj = null;
            SqlDataReader reader = null;
            try
            {
                // Only the first row is read, so if the procedure returns several rows the rest
                // are ignored.
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    obj = CasObject.CreateObject(reader, OwnerProject);
                    // A row pointing back at the same object throws ApplicationException. It is
                    // not an SqlException, so it leaves the method to the caller after finally
                    // disposes the command.
                    if (obj.ObjectID == objectID)
                    {
                        string name = obj.ObjectName;
                        obj = null;
                        throw new ApplicationException("Parent of an object is itself. Object ID:" + objectID.ToString() + ", Name:" + name);
                    }
                    // The parent gets a fresh, empty child collection tied to itself. Its children
                    // are not loaded here.
                    obj.ChildObjects = new CasObjectCollection(obj);
                    obj.OwnerProject = OwnerProject;
                }

                // Returning inside try still runs the finally block, so the reader and command are
                // handed to disposeDataItems before the caller gets the object.
                return obj;
            }
            catch (SqlException ex)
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
            
            // This line is reached only after a caught SqlException.
            return obj ;
        }

        /// <summary>
        /// Gets the parent id of the specified object.
        /// </summary>
        /// <param name="objectID">Id of the object</param>
        /// <returns>Returns parent id of the object</returns>
        public int ObjectGetParentID(int objectID)
        {
            // Returns the parent id as an int. When the procedure returns no row, ExecuteScalar
            // gives null and Convert.ToInt32 turns it into 0, so -1 marks only a caught
            // SqlException.
            SqlCommand cmd = SetCommand("ObjectGetParentID");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters["@pObjectID"].Value = objectID;
            try
            {
                object result = cmd.ExecuteScalar();
                return Convert.ToInt32(result);
            }
            catch (SqlException ex)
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
            // Without a name or with a parent id below 1 no query is run. For example,
            // parentObjectID 0 returns null at once.
            if (objectName == null || parentObjectID < 1) { return null; }
            // The metadata table name is built from the project's current language index; index 2
            // joins METADATA_2. The name must match the stored string value exactly, and deleted
            // objects are excluded.
            string sqlCode = "SELECT O.* FROM [OBJECTS] O INNER JOIN [METADATA_" + OwnerProject.CurrentLanguageIndex.ToString() + "] M ON O.[ObjectID] = M.[ObjectID] WHERE (M.[FieldID] = 1009 AND M.[Value_String] = @pObjectName) AND O.[ParentObjectID] = @pParentObjectID AND O.[IsDeleted] = 0";

            SqlCommand cmd = SetCommand(sqlCode);
            cmd.CommandType = CommandType.Text;
            // The name and the parent id are bound as parameters; only the language index (an
            // int) is part of the table name.
            cmd.Parameters.Add("@pObjectName", SqlDbType.NVarChar, 4000).Value = objectName;
            cmd.Parameters.Add("@pParentObjectID", SqlDbType.Int).Value = parentObjectID;

            // The adapter copies all matching rows into dt, even though only the first one is
            // used.
            SqlDataAdapter dataAdapter = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            CasObject obj = null;
            try
            {
                dataAdapter.Fill(dt);

                // When several non-deleted children under the same parent share the name, only the
                // first row is used. Without an ORDER BY, which row comes first is not fixed.
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    obj = CasObject.CreateObject(dr, OwnerProject);
                }
                return obj;

            }
            catch (SqlException ex)
            {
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
            // Loads one object by id. It returns null both when no row exists and after a reported
            // SqlException, so callers cannot tell the two cases apart.
            SqlCommand cmd = SetCommand("ObjectGet");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
            cmd.Parameters["@pObjectID"].Value = objectID;

            CasObject obj = null;


            SqlDataReader dataReader = null;
            try
            {
                // SingleRow tells the provider that one row is enough, which matches reading at
                // most one row below.
                dataReader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                if (dataReader.Read())
                {
                    obj = CasObject.CreateObject(dataReader, OwnerProject);
                }

                return obj;

            }
            catch (SqlException ex)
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
        /// Loads one object by its GUID string. Unlike the id overload, any other exception, for
        /// example one thrown while building the object from the row, is also reported and turned
        /// into null.
        /// </summary>
        public CasObject ObjectGet(string GUID)
        {
            SqlCommand cmd = SetCommand("ObjectGetWithGUID");
            cmd.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            cmd.Parameters["@pGUID"].Value = GUID ;

            SqlDataReader dataReader = null;
            
            CasObject obj = null;

            try
            {
                dataReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                if (dataReader.Read())
                {
                    obj = CasObject.CreateObject(dataReader, OwnerProject);
                }

                return obj;

            }
            catch (SqlException ex)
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
            // Refreshes an existing object in place from its row, looked up by obj.ObjectID. If no
            // row is found, obj is left unchanged. The project reference is replaced only when
            // this database has one, so a null OwnerProject never clears the object's own.
            SqlCommand cmd = SetCommand("ObjectGet");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters["@pObjectID"].Value = obj.ObjectID;

            SqlDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                if (reader.Read())
                {
                    // Assign copies the row's columns into the existing instance, so references
                    // other code holds to obj see the new values.
                    CasObject.Assign(obj, reader);
                    if (OwnerProject != null)
                    {
                        obj.OwnerProject = OwnerProject;
                    }
                }

                reader.Dispose();

            }
            catch (SqlException ex)
            {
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

        /// <summary>
        /// Finds the first object whose stored property under key has the given value. The value is
        /// sent as NText, so long path strings are not cut to a fixed size. It returns null when
        /// there is no match or an SqlException is reported.
        /// </summary>
        public CasObject ObjectGetByPropertiesValue(string key, string LocalPathVal)
        {
            var command = SetCommand("ObjectGetByPropertiesValue");
            command.Parameters.Add("@pKey", SqlDbType.NVarChar, 255);
            command.Parameters.Add("@pVal", SqlDbType.NText);

            command.Parameters["@pKey"].Value = key;
            command.Parameters["@pVal"].Value = LocalPathVal;

            DbDataReader Reader = null;
            try
            {

                Reader = command.ExecuteReader(CommandBehavior.SingleRow);

                if (Reader.Read())
                {
                    // The object is built from the reader's current row and returned from inside
                    // try, and finally still disposes the reader.
                    CasObject TempObj = CasObject.CreateObject(Reader, this.OwnerProject);

                    return TempObj;
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetByPropertiesValue: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }
            return null;
        }

        /// <summary>
        /// Finds one child of parentObjectID by its path through a procedure. AddWithValue takes
        /// the parameter types from the .NET values, so the id goes as Int and the path as
        /// NVarChar.
        /// </summary>
        public CasObject ObjectGetChildByPath(int parentObjectID, string LocalPath)
        {
            CasObject tSelected = null;

            SqlCommand command = SetCommand("ObjectGetChildByPath");
            SqlDataAdapter adapter = new SqlDataAdapter(command);

            command.Parameters.AddWithValue("@pParentObjectID", parentObjectID);
            command.Parameters.AddWithValue("@pPath", LocalPath);

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                // Once Fill has copied the rows into dt, the command and adapter are no longer
                // needed for building the object.
                disposeDataItems(command, null, adapter);

                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    tSelected = CasObject.CreateObject(row, this.OwnerProject);
                    // The parent is set to a new object that holds only the id. It is not loaded
                    // from the database, so its other fields hold whatever that constructor sets.
                    tSelected.ParentObject = new CasObject(parentObjectID);
                }
                return tSelected;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildByPath: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, dt, adapter);
            }
            return tSelected;
        }

        /// <summary>
        /// Same lookup as the child version but across all objects by path alone. Only the first
        /// row is used, and the result is null when nothing matches or on a reported SqlException.
        /// </summary>
        public CasObject ObjectGetByPath(string LocalPath)
        {
            CasObject tSelected = null;

            SqlCommand command = SetCommand("ObjectGetByPath");

            command.Parameters.AddWithValue("@pPath", LocalPath);
            DbDataReader Reader =null;
            try
            {
                Reader = command.ExecuteReader(CommandBehavior.SingleRow);
   
                if (Reader.Read())   
                {
                    tSelected = CasObject.CreateObject(Reader, this.OwnerProject);
                }
                return tSelected;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGet: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }
            return null;
        }

        /// <summary>
        /// Restores an object from the recycle bin. The procedure is keyed by GUID, the metadata
        /// removal and the log entry by ObjectID, so both must be set on obj.
        /// </summary>
        public void ObjectRecover(CasObject obj)
        {
            var command = SetCommand("ObjectRecover");

            command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            command.Parameters["@pGUID"].Value = obj.GUID;
            
            // The command runs directly, without try or commandExecuteNonQuery, so a database
            // error goes to the caller, and the metadata removal and logging below do not run.
            command.ExecuteNonQuery();

            disposeDataItems(command, null, null);

            // The item is built only to carry the field and the object id, so MetadataDelete
            // removes this object's to-be-deleted date.
            CasMetadataItem tTempItem = new CasMetadataItem(new CasField(CasPropertyType.ToBeDeletedDate));
            tTempItem.ObjectID = obj.ObjectID;
            MetadataDelete(tTempItem);

            // With no current user, the restore is logged under the anonymous user rather than
            // failing on a null user.
            CasUser user = OwnerProject.CurrentUser ?? CasStatics.AnonymousUser;

            AddAction(CasActionGroup.Administrative, obj.ObjectName, CasActionType.RestoreFromRecycleBin, "", obj.ObjectID, user.UserID);
        }

        /// <summary>
        /// Loads one page of children of a given type into obj.ChildObjects, replacing the old
        /// collection. Fill skips startIndex rows and keeps at most maxRecords. For example,
        /// startIndex 20 and maxRecords 10 give rows 21 to 30 of the procedure's result, and
        /// maxRecords 0 keeps every row after the start.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj, int startIndex, int maxRecords, CasObjectType objType)
        {
            var command = SetCommand("ObjectGetChildsByType");
            SqlDataAdapter adapter = new SqlDataAdapter(command);

            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters.Add("@pType", SqlDbType.TinyInt, 1);

            command.Parameters["@pObjectID"].Value = obj.ObjectID;
            // The type is cast to short and bound to a TinyInt parameter, so only enum values from
            // 0 to 255 can match.
            command.Parameters["@pType"].Value = (short)objType;

            DataSet _dt = new DataSet();
            // The old children are disposed and replaced before the query runs, so after a failed
            // query obj holds an empty collection, not its previous children.
            if (obj.ChildObjects != null) obj.ChildObjects.Dispose();
            obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;
            try
            {
                adapter.Fill(_dt, startIndex, maxRecords, "OBJECTS");

                // The rows were filled under the name OBJECTS, which is the only table in the set,
                // so Tables[0] holds the page.
                foreach (DataRow row in _dt.Tables[0].Rows)
                {
                    CasObject _tempObject = CasObject.CreateObject(row, this.OwnerProject);
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects: ", Exc));
                }
            }
            finally
            {
                // The DataSet is disposed here because it is not among the items passed to
                // disposeDataItems.
                _dt.Dispose();
                disposeDataItems(command, null, adapter);
            }
        }

        /// <summary>
        /// Replaces obj.ChildObjects with the childCount non-deleted children that have the highest
        /// ObjectID. With childCount 5, the five highest ids are returned, newest first. The other
        /// ORDER BY keys only order rows that share an ObjectID.
        /// </summary>
        public void ObjectGetLastNChilds(CasObject obj, int childCount)
        {
            var command = SetCommand("SELECT TOP (@pCount) * FROM [OBJECTS] WHERE [ParentObjectID] = @pObjectID AND [IsDeleted] = 0 ORDER BY [ObjectID] DESC, [ObjectOrder], [ObjectType] DESC, [AssetFormat] ASC");
            command.CommandType = CommandType.Text;

            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters.Add("@pCount", SqlDbType.Int);

            command.Parameters["@pObjectID"].Value = obj.ObjectID;
            command.Parameters["@pCount"].Value = childCount;

            if (obj.ChildObjects != null) obj.ChildObjects.Dispose();
            obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;

            // The reader is opened before try, so a failure here reaches the caller with the old
            // children already cleared and without the informer being told.
            DbDataReader Reader = command.ExecuteReader(CommandBehavior.Default);

            try
            {

                while (Reader.Read())
                {
                    CasObject _tempObject = CasObject.CreateObject(Reader, this.OwnerProject);
                    // Each child gets obj as its in-memory parent, so walking up from a child
                    // returns this instance.
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetLastNChilds: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }
        }

        /// <summary>
        /// Replaces obj.ChildObjects with the non-deleted children found by the procedure. Each
        /// child gets obj as its parent.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj)
        {
            var command = SetCommand("ObjectGetChilds");

            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters["@pObjectID"].Value = obj.ObjectID;
            if (obj.ChildObjects != null) obj.ChildObjects.Dispose();
            obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;
            // As in ObjectGetLastNChilds, the reader opens outside try, so errors while running
            // the procedure go to the caller after the child collection has been replaced.
            DbDataReader Reader = command.ExecuteReader(CommandBehavior.Default);
            try
            {

                while (Reader.Read())
                {
                    CasObject _tempObject = CasObject.CreateObject(Reader, this.OwnerProject);
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }
        }

        /// <summary>
        /// Same as the plain child load, but the procedure also returns children marked deleted.
        /// </summary>
        public void ObjectGetChildObjectsIncludingDeleted(CasObject obj)
        {
            // The collection is cleared the same way as in the plain loader, so deleted and
            // non-deleted children end up together in ChildObjects.
            var command = SetCommand("ObjectGetChildsIncludingDeleted");

            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters["@pObjectID"].Value = obj.ObjectID;
            if (obj.ChildObjects != null) obj.ChildObjects.Dispose();
            obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;
            DbDataReader Reader = command.ExecuteReader(CommandBehavior.Default);
            try
            {

                while (Reader.Read())
                {
                    CasObject _tempObject = CasObject.CreateObject(Reader, this.OwnerProject);
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildsIncludingDeleted: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }

        }

        /// <summary>
        /// Appends children of one type to obj.ChildObjects. Unlike the other loaders it keeps the
        /// existing collection and creates one only when it is null. Calling it twice for the same
        /// type adds each child twice, and calling it for two types collects both kinds.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj, CasObjectType type)
        {
            var command = SetCommand("ObjectGetChildsByType");
            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters.Add("@pType", SqlDbType.TinyInt, 1);

            command.Parameters["@pObjectID"].Value = obj.ObjectID;
            // The type is narrowed to byte for the TinyInt parameter.
            command.Parameters["@pType"].Value = (byte)type;
            if (obj.ChildObjects == null) obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;
            DbDataReader Reader = null;
            try
            {
                Reader = command.ExecuteReader(CommandBehavior.Default); ;

                while (Reader.Read())
                {
                    CasObject _tempObject = CasObject.CreateObject(Reader, this.OwnerProject);
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects(byType): ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }
        }

        /// <summary>
        /// Returns the children of one type in a plain list instead of attaching them to a parent.
        /// The objects get no ParentObject, and after a reported SqlException the list holds the
        /// rows read before the error.
        /// </summary>
        public List<CasObject> ObjectGetChildObjects(int objID, CasObjectType type)
        {
            var command = SetCommand("ObjectGetChildsByType");
            command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            command.Parameters.Add("@pType", SqlDbType.TinyInt, 1);

            command.Parameters["@pObjectID"].Value = objID;
            command.Parameters["@pType"].Value = (byte)type;

            DbDataReader Reader = null;
            List<CasObject> children = new List<CasObject>();
            try
            {
                Reader = command.ExecuteReader(CommandBehavior.Default); ;

                while (Reader.Read())
                {
                    CasObject _tempObject = CasObject.CreateObject(Reader, this.OwnerProject);
                    children.Add(_tempObject);
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects(byType): ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, null, Reader);
            }
            return children;
        }

        /// <summary>
        /// Returns the procedure's rows as a DataTable for the caller to read. The table is left
        /// out of disposeDataItems because it is the return value. The result is an empty table
        /// when there are no children and null after a reported SqlException.
        /// </summary>
        public DataTable ObjectGetChildObjectIDs(int ObjectID)
        {
            SqlCommand command = SetCommand("ObjectGetChildrenIDs");
            SqlDataAdapter adapter = new SqlDataAdapter(command);

            command.Parameters.Add("@pObjectID", SqlDbType.Int);
            command.Parameters["@pObjectID"].Value = ObjectID;
            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                return dt;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjectIDs(ObjectID): ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, adapter);
            }

            return null;
        }

        /// <summary>
        /// Same as the id lookup above, but filtered by asset type. The enum is set directly as the
        /// parameter value for the Int parameter.
        /// </summary>
        public DataTable ObjectGetChildObjectIDs(int ObjectID, CasObjectType assetType)
        {
            SqlCommand command = SetCommand("ObjectGetChildrenIDsByAssetType");
            SqlDataAdapter adapter = new SqlDataAdapter(command);

            command.Parameters.Add("@pObjectID", SqlDbType.Int);
            command.Parameters["@pObjectID"].Value = ObjectID;

            command.Parameters.Add("@pAssetType", SqlDbType.Int);
            command.Parameters["@pAssetType"].Value = assetType;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                return dt;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjectIDs(ObjectID): ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, null, adapter);
            }

            return null;
        }

        /// <summary>
        /// Returns all objects of one sub type. The collection is created only after Fill succeeds,
        /// so a reported SqlException gives null while an empty result gives an empty collection.
        /// </summary>
        public CasObjectCollection ObjectGets(CasObjectType objSubType)
        {
            var command = SetCommand("ObjectGetsBySubType");

            SqlDataAdapter adapter = new SqlDataAdapter(command);

            command.Parameters.Add("@pSubType", SqlDbType.Int, 1);

            command.Parameters["@pSubType"].Value = (byte)objSubType;

            DataTable dt = new DataTable();

            CasObjectCollection col = null;

            try
            {
                adapter.Fill(dt);

                col = new CasObjectCollection();

                foreach (DataRow row in dt.Rows)
                {
                    CasObject _tempObject = CasObject.CreateObject(row, this.OwnerProject);
                    col.Add(_tempObject);
                }

                return col;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGets(bySubType): ", Exc));
                }
            }
            finally
            {

                // dt can be disposed here because every row has already been turned into an
                // object.
                disposeDataItems(command, dt, adapter);
            }

            return null;
        }

        /// <summary>
        /// Same pattern as the sub-type lookup, keyed by object type. This method returns null
        /// after a reported SqlException, whereas ObjectGetDeletedObjectsByType returns an empty
        /// collection.
        /// </summary>
        public CasObjectCollection ObjectGetByType(CasObjectType objType)
        {
            var command = SetCommand("ObjectGetByType");

            SqlDataAdapter adapter = new SqlDataAdapter(command);

            command.Parameters.Add("@pObjectType", SqlDbType.Int, 1);

            command.Parameters["@pObjectType"].Value = (byte)objType;

            DataTable dt = new DataTable();

            CasObjectCollection col = null;

            try
            {
                adapter.Fill(dt);

                col = new CasObjectCollection();

                foreach (DataRow row in dt.Rows)
                {
                    CasObject _tempObject = CasObject.CreateObject(row, this.OwnerProject);
                    col.Add(_tempObject);
                }

                return col;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetByType: ", Exc));
                }
            }
            finally
            {

                disposeDataItems(command, dt, adapter);
            }
            
            return null;
        }

        /// <summary>
        /// Asks whether a child of parentID already has the given name. Convert.ToBoolean turns a
        /// null scalar into false, and any exception is reported and also yields false, so an error
        /// reads the same as "name is free".
        /// </summary>
        public bool ObjectCheckNameExists(string name, int parentID)
        {
            var cmd = SetCommand("ObjectCheckNameExists");

            cmd.Parameters.Add("@pParentID", SqlDbType.Int);
            cmd.Parameters.Add("@pName", SqlDbType.NVarChar, 512);
            cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            cmd.Parameters["@pParentID"].Value = parentID;
            cmd.Parameters["@pName"].Value = name;
            // The language index comes from CasStatics, not from OwnerProject.CurrentLanguageIndex
            // as in ObjectGetByNameAndParentObjectID, so the two lookups can check different
            // languages.
            cmd.Parameters["@pLanguageIndex"].Value = CasStatics.LANGUAGE_INDEX;

            try
            {
                return System.Convert.ToBoolean(cmd.ExecuteScalar());
            }
            catch (Exception Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectCheckNameExists: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }

            return false;
        }

        /// <summary>
        /// The new name is sent as fixed-length char, so trailing spaces follow char semantics in
        /// SQL Server.
        /// </summary>
        public void UpdateCartridgeName(string cartridgeID, string newName)
        {
            SqlCommand command = SetCommand("UpdateCartridgeName");

            command.Parameters.Add("@pCartridgeID", SqlDbType.VarChar);
            command.Parameters.Add("@pCartridgeName", SqlDbType.Char);

            command.Parameters["@pCartridgeID"].Value = cartridgeID;
            command.Parameters["@pCartridgeName"].Value = newName;

            // The success flag of commandExecuteNonQuery is dropped, so the caller learns nothing
            // about whether a cartridge was renamed.
            commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Renames an archive server in metadata rows. The procedure gets the old and new names
        /// plus the id of the archive-server-name field, so it knows which property rows to change.
        /// </summary>
        public void UpdateArchiveServerNameMetadata(string oldName, string newName)
        {
            SqlCommand command = SetCommand("UpdateMetadataAchiveServerName");

            command.Parameters.Add("@pOldName", SqlDbType.Char);
            command.Parameters.Add("@pNewName", SqlDbType.Char);
            command.Parameters.Add("@pFieldID", SqlDbType.Int);

            command.Parameters["@pOldName"].Value = oldName;
            command.Parameters["@pNewName"].Value = newName;
            command.Parameters["@pFieldID"].Value = (int)CasPropertyType.ArchiveServerName;

            commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns true when the update runs without an error.
        /// </summary>
        public bool UpdateMovingPath(string strOldPath, string strNewPath, string strNewLocalPath, int strPathFieldID, int strLocalPathFieldID)
        {
            // Sends the old path and both new paths, together with the two field ids that say
            // which metadata rows hold the path and the local path. The ids are bound as Int and
            // the paths as NVarChar, taken from the .NET values.
            SqlCommand command = SetCommand("UpdateMovingPaths");

            command.Parameters.AddWithValue("@pOldPath", strOldPath);
            command.Parameters.AddWithValue("@pNewPath", strNewPath);
            command.Parameters.AddWithValue("@pNewLocalPath", strNewLocalPath);
            command.Parameters.AddWithValue("@pPathFieldID", strPathFieldID);
            command.Parameters.AddWithValue("@pLocalPathFieldID", strLocalPathFieldID);

            return commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns the Value_String of every row the procedure gives for fieldID, as strings. Both
        /// an empty result and a reported SqlException return null; otherwise two rows give an
        /// ArrayList of two strings. A DBNull value becomes an empty string through ToString.
        /// </summary>
        private ArrayList GetMovingPaths(int fieldID)
        {
            SqlCommand command = SetCommand("GetMovingPaths");
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            command.Parameters.AddWithValue("@pFieldID", fieldID);

            DataTable dt = new DataTable();
            ArrayList paths = null;
            try
            {
                adapter.Fill(dt);

                // Returning inside try still runs finally, so the command, table and adapter are
                // handed to disposeDataItems on this path too.
                if (dt.Rows.Count == 0)
                {
                    return null;
                }

                paths = new ArrayList(dt.Rows.Count);

                foreach (DataRow row in dt.Rows)
                {
                    paths.Add(row["Value_String"].ToString());
                }

            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetMovingPaths: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, dt, adapter);
            }
            return paths;
        }

        public ArrayList GetMovingSourcePaths()
        {
            // Shares GetMovingPaths with the proxy variant; only the field id differs.
            return GetMovingPaths((int)CasPropertyType.MovingSourcePath);
        }

        public ArrayList GetMovingProxyPaths()
        {
            // Uses the moving proxy path field, so the same null-for-empty rule applies.
            return GetMovingPaths((int)CasPropertyType.MovingProxyPath);
        }

        /// <summary>
        /// Reports whether any object is stored on the disk with this serial number, as the main
        /// copy or as the backup copy. It runs the same procedure as ObjectGetOnArchiveDisk and
        /// loads the whole result only to count it. A reported SqlException also yields false.
        /// </summary>
        public bool HasFilesOnArchiveDisk(long diskSerialNumber)
        {
            // Prepare command
            SqlCommand command = SetCommand("ObjectGetOnArchiveDisk");

            // The long serial number is bound as BigInt through AddWithValue.
            command.Parameters.AddWithValue("@pDiskSerialNumber", diskSerialNumber);
            // The field IDs tell the procedure which property rows hold the serial numbers.
            command.Parameters.AddWithValue("@pDiskSerialNumberID", (int)CasPropertyType.ArchiveDiskSerialNumber);
            command.Parameters.AddWithValue("@pDoubleCopyDiskSerialNumberID", (int)CasPropertyType.BackupArchiveDiskSerialNumber);

            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable dt = new DataTable();
            bool hasFiles = false;
            try
            {
                adapter.Fill(dt);

                hasFiles = dt.Rows.Count > 0;
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetOnArchiveDisk: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, dt, adapter);
            }
            return hasFiles;
        }

        /// <summary>
        /// Returns the ids in the first column of the disk lookup as ints in an ArrayList. After a
        /// reported SqlException the list is empty, never null, so callers cannot tell an error
        /// from an empty disk.
        /// </summary>
        public ArrayList ObjectGetOnArchiveDisk(long diskSerialNumber)
        {
            ArrayList objectIDs = new ArrayList();
            // Prepare command
            SqlCommand command = SetCommand("ObjectGetOnArchiveDisk");

            command.Parameters.AddWithValue("@pDiskSerialNumber", diskSerialNumber);
            command.Parameters.AddWithValue("@pDiskSerialNumberID", (int)CasPropertyType.ArchiveDiskSerialNumber);
            command.Parameters.AddWithValue("@pDoubleCopyDiskSerialNumberID", (int)CasPropertyType.BackupArchiveDiskSerialNumber);

            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    // The first column is converted with Convert.ToInt32, so a DBNull in that
                    // column throws instead of being skipped.
                    objectIDs.Add(Convert.ToInt32(dr[0]));
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetOnArchiveDisk: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, dt, adapter);
            }
            return objectIDs;
        }

        /// <summary>
        /// A disk takes precedence over a disk set. Only when both are null does the lookup run
        /// across all assets with count as the limit.
        /// </summary>
        public ArrayList ObjectGetOldAssets(int count, MtsDisk disk, MtsDiskSet diskSet)
        {
            if (disk != null)
            {
                return objectGetOldAssetsByDisk(count, disk);
            }
            else if (diskSet != null)
            {
                return objectGetOldAssetsByDiskSet(count, diskSet);
            }
            else
            {
                return objectGetOldAssetsByTotal(count);
            }
        }

        /// <summary>
        /// Lists the ids of old assets on one disk, matched by serial number under the main archive
        /// disk field only. After a reported SqlException the list is empty.
        /// </summary>
        private ArrayList objectGetOldAssetsByDisk(int count, MtsDisk disk)
        {
            ArrayList objectIDs = new ArrayList();
            
            // Prepare command
            SqlCommand command = SetCommand("ObjectGetOldAssetsOnArchiveDisk");

            // disk must not be null here, because SerialNumber is read before anything is sent.
            command.Parameters.AddWithValue("@pDiskSerialNumber", disk.SerialNumber);
            command.Parameters.AddWithValue("@pDiskSerialNumberID", (int)CasPropertyType.ArchiveDiskSerialNumber);

            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    objectIDs.Add(Convert.ToInt32(dr[0]));
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetOldAssetsOnArchiveDisk: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, dt, adapter);
            }
            return objectIDs;
        }

        /// <summary>
        /// Runs the per-disk lookup once for each disk in the set and concatenates the results.
        /// Three disks mean three queries, and ids found on several disks are not merged.
        /// </summary>
        private ArrayList objectGetOldAssetsByDiskSet(int count, MtsDiskSet diskSet)
        {
            ArrayList objectIDs = new ArrayList();

            for (int i = 0; i < diskSet.DiskList.Count; i++)
            {
                // Every entry must be an MtsDisk. Any other entry becomes null through the as cast
                // and then throws when its serial number is read.
                MtsDisk disk = diskSet.DiskList[i] as MtsDisk;
                objectIDs.AddRange(objectGetOldAssetsByDisk(count, disk));
            }

            return objectIDs;
        }

        /// <summary>
        /// Lists the ids of the oldest assets across all disks, passing count as the limit and the
        /// Asset object type to the procedure. After a reported SqlException the list is empty.
        /// </summary>
        private ArrayList objectGetOldAssetsByTotal(int count)
        {
            ArrayList objectIDs = new ArrayList();

            // Prepare command
            SqlCommand command = SetCommand("ObjectGetOldAssets");

            command.Parameters.AddWithValue("@pLimit", count);
            command.Parameters.AddWithValue("@pType", (int)CasObjectType.Asset);

            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    objectIDs.Add(Convert.ToInt32(dr[0]));
                }
            }
            catch (SqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetIDListByFilePath: ", Exc));
                }
            }
            finally
            {
                disposeDataItems(command, dt, adapter);
            }
            return objectIDs;
        }
    }
}
