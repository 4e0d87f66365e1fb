/*
 * Database access for requests, playlists, images, checkouts, protection flags, file signatures
 * and versions, written as one part of the partial CasSQLDatabase class. Most methods follow one
 * pattern: they get a stored-procedure command from SetCommand, add typed parameters and set their
 * values, then run it through a data adapter, a reader, ExecuteScalar or ExecuteNonQuery. They map
 * the rows into CasObject, MtsRequest, playlist, image or checkout objects, and release the
 * command in a finally block through disposeDataItems. A SqlException is passed to the
 * IApplicationInformer service found through ServiceLocator instead of reaching the caller, so a
 * failure shows up as null, false, -1 or 0, or an empty table. CheckIn and CheckOut share one
 * private worker, and ImageAdd calls ImageDelete and the metadata methods in a fixed order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Security;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using Elnenor.Library.Playlist;
using System.Data.Common;

using Elnenor.Utility;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Database {
    /// <summary>
    /// CasSQLDatabase is the class through which all database data is accessed
    /// </summary>
    public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable {

        #region Request handling

        /// <summary>
        /// Fills parentVirtualObject with one virtual request child per row returned for the user
        /// and status. The status enum is sent as a byte to match the TinyInt parameter.
        /// </summary>
        public void RequestGetRequestsByUser(CasObject parentVirtualObject, string UserID, RequestStatus status)
        {
            // An existing child collection is reused but emptied, so the results replace earlier
            // children instead of adding to them. If the query then fails, the parent is left with
            // no children.
            if (parentVirtualObject.ChildObjects == null)
                parentVirtualObject.ChildObjects = new CasObjectCollection(parentVirtualObject);
            else
                parentVirtualObject.ChildObjects.Clear();

            // The adapter is built on the command before the parameters are added. That works
            // because Fill reads the parameters only when it runs.
            SqlCommand _command = SetCommand("RequestGetRequestsByUser");
            SqlDataAdapter adapter = new SqlDataAdapter(_command);

            _command.Parameters.Add("@pUserID", SqlDbType.Char, 40);
            _command.Parameters.Add("@pStatus", SqlDbType.TinyInt);

            _command.Parameters["@pUserID"].Value = UserID;
            _command.Parameters["@pStatus"].Value = (byte)status;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                    createRequestObject(parentVirtualObject, dr);

                 
            }
            catch (SqlException sExc)
            {
                // The informer service is looked up again before each report. When no informer is
                // registered, the exception is dropped without notice and the method returns
                // normally.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("RequestGetRequestsByObject: ", sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, dt, adapter);
            }
        }

        /// <summary>
        /// Builds a lightweight virtual child for one request row. Every such child gets the same
        /// reserved ObjectID, so only the GUID read from the row tells one request from another.
        /// </summary>
        private void createRequestObject(CasObject obj, DataRow dr)
        {
            CasObject reqObject = new CasObject();
            reqObject.GUID = dr["GUID"].ToString();
            reqObject.ObjectID = MtsReservedIDs.GeneralRequestID;
            reqObject.ObjectSubType = CasObjectType.RequestItem;
            reqObject.ObjectType = CasObjectType.VirtualItem;
            reqObject.OwnerProject = OwnerProject;
            reqObject.ParentObject = obj;
            // Adding to obj.ChildObjects relies on the caller having created the collection.
            // RequestGetRequestsByUser does that before its loop.
            obj.ChildObjects.Add(reqObject);
        }

        public void RequestDeleteObjectRequests(CasObject obj)
        {
            // The guard checks GUID, and the value sent as @pObjectGUID is the GUID.
            if (obj.GUID == null) return;

            SqlCommand _command = SetCommand("RequestDeleteObjectRequests");

            _command.Parameters.Add("@pObjectGUID", SqlDbType.VarChar, 40);

            _command.Parameters["@pObjectGUID"].Value = obj.GUID;

            commandExecuteNonQuery(_command);
        }

        /// <summary>
        /// Looks up one request by its GUID. It returns a populated MtsRequest tied to the
        /// project's RequestManager, or null.
        /// </summary>
        public MtsRequest RequestGetByGuid(string GUID)
        {
             MtsRequest req = null;
             SqlCommand _command = SetCommand("RequestGetByGuid");

             _command.Parameters.Add("@pGuid",SqlDbType.Char,40);
             _command.Parameters["@pGuid"].Value = GUID;
            

             SqlDataAdapter adapter = new SqlDataAdapter(_command);

             DataTable dt = new DataTable();
             try
             {
                 adapter.Fill(dt);
                 // A request object is created only when a row matches; it stays null when none
                 // does or when the query throws.
                 if (dt.Rows.Count > 0)
                     req = new MtsRequest(OwnerProject.RequestManager);

                 // Every returned row is applied to the same request object, in row order.
                 foreach (DataRow dr in dt.Rows)
                     setRequestObjectMembers(req, dr);
             }
             catch (SqlException sExc)
             {
                 if (ServiceLocator.GetService<IApplicationInformer>() != null)
                 {
                     ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("RequestGetByGuid: ", sExc));
                 }
             }
             finally
             {
                 disposeDataItems(_command, dt, adapter);
             }
             return req;
        }

        /// <summary>
        /// Gets requests by object
        /// </summary>
        /// <param name="obj"></param>
        public void RequestLoadObjectRequests(CasObject obj, RequestStatus status, MtsRequestManager requestManager)
        {
           
            // Loads the requests of one object with the given status into
            // requestManager.ChildRequests. The object is matched by its GUID, not its ObjectID.
            SqlCommand _command = SetCommand("RequestGetRequestsByObject");
            SqlDataAdapter adapter = new SqlDataAdapter(_command);

            _command.Parameters.Add("@pObjectGUID", SqlDbType.Char, 40);
            _command.Parameters.Add("@pStatus", SqlDbType.TinyInt);

            _command.Parameters["@pObjectGUID"].Value = obj.GUID;
            _command.Parameters["@pStatus"].Value = (byte)status;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                // The collection is replaced only after Fill succeeds. If the query throws, the
                // manager keeps its earlier child requests.
                requestManager.ChildRequests = new MtsRequestCollection(requestManager);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row gets its own MtsRequest owned by the manager that receives it.
                    MtsRequest req = new MtsRequest(requestManager);
                    setRequestObjectMembers(req, dr);
                    requestManager.ChildRequests.Add(req);
                }
            }
            catch (SqlException sExc)
            {
                // Unlike the other handlers, this one calls the informer without checking that the
                // service exists.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("RequestGetRequestsByObject: ", sExc));
            }
            finally
            {
                disposeDataItems(_command, dt, adapter);
            }
           
        }

        #endregion

        #region Playlist database access

        ///////////////////////////////////////////////////////////////////////
        #region Playlist item
        private void addPlaylistItemParameters(SqlCommand _command, MtsPlaylistItem item, bool forAdd)
        {
            // For an insert, @pID is left out because the database assigns the ID. PlaylistAddItem
            // reads the new ID back from the scalar result.
            if (!forAdd)
                _command.Parameters.Add("@pID", SqlDbType.Int, 4);
            _command.Parameters.Add("@pVersion", SqlDbType.Float);
            _command.Parameters.Add("@pEntryID", SqlDbType.VarChar, 50);
            _command.Parameters.Add("@pItemType", SqlDbType.Int, 4);
            _command.Parameters.Add("@pSubType", SqlDbType.Int, 4);
            _command.Parameters.Add("@pAssetID", SqlDbType.Int, 4);
            _command.Parameters.Add("@pAssetType", SqlDbType.Int, 4);
            _command.Parameters.Add("@pOwnerPlaylistID", SqlDbType.Int, 4);
            _command.Parameters.Add("@pTrack", SqlDbType.Int, 4);
            _command.Parameters.Add("@pItemOrder", SqlDbType.Int, 4);
            _command.Parameters.Add("@pInTime", SqlDbType.BigInt);
            _command.Parameters.Add("@pOutTime", SqlDbType.BigInt);
            _command.Parameters.Add("@pNoteText", SqlDbType.NVarChar, 500);
            // A size of -1 declares an NVarChar(max) parameter, so AdditionalData has no fixed
            // length limit.
            _command.Parameters.Add("@pAdditionalData", SqlDbType.NVarChar, -1);
			_command.Parameters.Add("@pCustomMetadata", SqlDbType.VarBinary);

            if (!forAdd)
                _command.Parameters["@pID"].Value = item.ItemID;
            _command.Parameters["@pVersion"].Value = item.Version;
            _command.Parameters["@pEntryID"].Value = item.PlaylistEntryID;
            // Enum values are cast to int to fit the Int parameters. The order index goes into
            // @pItemOrder and the track type into @pTrack.
            _command.Parameters["@pItemType"].Value = (int)item.ItemType;
            _command.Parameters["@pSubType"].Value = (int)item.SubType;
            _command.Parameters["@pAssetID"].Value = item.AssetID;
            _command.Parameters["@pAssetType"].Value = (int)item.AssetType;
            _command.Parameters["@pOwnerPlaylistID"].Value = item.OwnerPlaylistID;
            _command.Parameters["@pTrack"].Value = (int)item.TrackType;
            _command.Parameters["@pItemOrder"].Value = item.ItemIndex;
            _command.Parameters["@pInTime"].Value = item.In;
            _command.Parameters["@pOutTime"].Value = item.Out;
            // Null note and additional data are stored as empty strings, not as database nulls.
            _command.Parameters["@pNoteText"].Value = (item.Note ?? "");
            _command.Parameters["@pAdditionalData"].Value = (item.AdditionalData ?? "");
			// The custom metadata is turned into a byte array for the VarBinary column by
			// MtsConverter.
			_command.Parameters["@pCustomMetadata"].Value = MtsConverter.ToByteArray(item.CustomMetadata);
        }

        /// <summary>
        /// Inserts the item and writes the returned ID back into item.ItemID. A result of -1 from
        /// commandExecuteIntScalar is treated as failure, and that -1 also stays on the item.
        /// </summary>
        public bool PlaylistAddItem(MtsPlaylistItem item)
        {
            SqlCommand _command = SetCommand("PlaylistAddItem");
            addPlaylistItemParameters(_command, item, true);
            item.ItemID = commandExecuteIntScalar(_command);
            return item.ItemID != -1;
            
        }

        public bool PlaylistDeleteItem(MtsPlaylistItem item)
        {
            SqlCommand _command = SetCommand("PlaylistDeleteItem");
            _command.Parameters.Add("@pID", SqlDbType.Int);
            _command.Parameters["@pID"].Value = item.ItemID;
            return commandExecuteNonQuery(_command);
        }

        public bool PlaylistUpdateItem(MtsPlaylistItem item)
        {
            SqlCommand _command = SetCommand("PlaylistUpdateItem");
            addPlaylistItemParameters(_command, item, false);
            return commandExecuteNonQuery(_command);
        }


        /// <summary>
        /// Returns every item of the playlist, each built from its row by
        /// MtsPlaylistHelper.CreatePlaylistItem. It returns null both when the playlist has no
        /// items and when the query throws, so callers must handle null in either case.
        /// </summary>
        public List<MtsPlaylistItem> PlaylistGetAllItems(int playlistID)
        {
            List<MtsPlaylistItem> res = null;

            SqlCommand _command = SetCommand("PlaylistGetAllItems");
            SqlDataAdapter adapter = new SqlDataAdapter(_command);
            _command.Parameters.Add("@pPlaylistID", SqlDbType.Int, 4);
            _command.Parameters["@pPlaylistID"].Value = playlistID;
            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                // This early return still runs the finally block, so the command, table and
                // adapter are released.
                if (dt.Rows.Count == 0)
                    return null;//Playlist does not have items yet
                res = new List<MtsPlaylistItem>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    MtsPlaylistItem newItem = MtsPlaylistHelper.CreatePlaylistItem(dt.Rows[i]);
                    res.Add(newItem);
                }


            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("PlaylistGetAllItems: ", sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, dt, adapter);
            }
            return res;
        }

        public bool PlaylistDeleteAllItems(int playlistID)
        {
            SqlCommand _command = SetCommand("PlaylistDeleteAllItems");
            _command.Parameters.Add("@pPlaylistID", SqlDbType.Int);
            _command.Parameters["@pPlaylistID"].Value = playlistID;
            return commandExecuteNonQuery(_command);
        }

        #endregion
        ///////////////////////////////////////////////////////////////////////
        #region Playlist

        /// <summary>
        /// Deletes item
        /// </summary>
        /// <param name="Playlist"></param>
        /// <returns></returns>
        public bool PlaylistDelete(MtsPlaylist playlist)
        {
            //normal implementation, delete current object
            if (!deleteCurrentObject(playlist)) return false;
            // The object row is deleted first. Its items are removed only if the playlist reports
            // IsDeleted after that call; otherwise the items stay and the method still returns
            // true.
            if (playlist.IsDeleted)
            { //delete all playlist items
                // Items are matched on the playlist's ObjectID, which is the value stored in their
                // owner-playlist column.
                if (!this.PlaylistDeleteAllItems(playlist.ObjectID)) return false;
            }

            return true;
        }

        /// <summary>
        /// Gets all playlists for a server that match the specified state
        /// </summary>
        /// <param name="serverID"></param>
        /// <param name="playState"></param>
        /// <returns></returns>
        public CasObjectCollection PlayoutGetServerPlaylists(int serverID, PlaylistState playState)
        {
            // Returns the playlists of one server in one play state, each built by
            // CasObject.CreateObject from the current reader row. It returns null if the query
            // throws.
            SqlCommand _command = this.SetCommand("PlayoutGetServerPlaylists");

            _command.Parameters.Add("@pServerID", SqlDbType.Int, 4);
            _command.Parameters["@pServerID"].Value = serverID;

            _command.Parameters.Add("@pPlState", SqlDbType.Int, 4);
            _command.Parameters["@pPlState"].Value = (int)playState;

            // The reader is declared outside the try block so the finally block can dispose it.
            // That happens both after the return on success and after a caught exception.
            DbDataReader reader = null;

            CasObjectCollection newcoll = new CasObjectCollection();
            try
            {
                reader = _command.ExecuteReader();
                while (reader.Read())
                {
                    CasObject newobj = CasObject.CreateObject(reader, OwnerProject);
                    newcoll.Add(newobj);
                }
                // The finally block closes the reader after the collection is fully built, so no
                // reader stays open for the caller.
                return newcoll;

            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("PlayoutGetServerPlaylists: ", sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null, null, reader);
            }
            return null;

        }

        #endregion
        #endregion

        #region Handling for images
        /// <summary>
        /// Reads the image of a cas object from the reader
        /// </summary>
        /// <param name="obj">the cas object the image belongs to</param>
        /// <param name="reader">reader positioned before the image row</param>
        /// <returns>the image item, or null if none was read</returns>
        internal MtsMetadataImageItem ImageGet(CasObject obj, SqlDataReader reader)
        {
            // Reads at most one row from a reader the caller has already opened. The caller keeps
            // ownership of the reader and disposes it.
            MtsMetadataImageItem img = null;


            try
            {
                // Columns are read by position as image bytes, image ID and description, in
                // ascending order. The caller opens the reader with SequentialAccess, which
                // requires columns to be read in that order.
                if (reader.Read())
                {
                    img= new MtsMetadataImageItem();
                    CasThumbnail newImg = new CasThumbnail((byte[])reader.GetSqlBinary(0));
                    img.Img = newImg;
                    img.ImageID = reader.GetInt32(1);
                    img.Description = reader.GetString(2);
                    img.ObjectID = obj.ObjectID;
                    // The thumbnail's Tag points back to its metadata image item, so code holding
                    // only the thumbnail image can reach the ID and description.
                    newImg.ThumbImage.Tag = img;
                }

            }
            catch (Exception ex)
            {
            }
            // Any exception during the read is swallowed. The result is then null, or a partly
            // filled item if the error came after it was created.
            return img;
        }

        /// <summary>
        /// Opens a reader for one image of the object and hands it to the reader overload. It
        /// returns null when no row matches or a SqlException is caught.
        /// </summary>
        public MtsMetadataImageItem ImageGet(CasObject obj, int imageID)
        {
            MtsMetadataImageItem img = null;
            SqlDataReader reader = null;
            SqlCommand _command = SetCommand("ImageGet");
            try
            {

                _command.Parameters.Add("@pObjectID", SqlDbType.Int);
                _command.Parameters.Add("@pImageID", SqlDbType.Int);
                _command.Parameters["@pObjectID"].Value =obj.ObjectID;
                _command.Parameters["@pImageID"].Value = imageID;
                // SequentialAccess streams the columns instead of buffering the whole row, which
                // keeps large image blobs out of memory until they are read.
                reader = _command.ExecuteReader(CommandBehavior.SequentialAccess);
                img = ImageGet(obj, reader);
                

            }
            catch (System.Threading.ThreadAbortException abExc)
            {
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ImageGet: ", sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null, null, reader);
            }

            return img;
        }


        /// <summary>
        /// Adds a new image on the database for a cas object
        /// </summary>
        /// <param name="objID">Id of the cas object</param>
        /// <param name="metadataItem">metadata item that holds the image</param>
        /// <param name="imageItem">image to be stored in the database</param>
        /// <param name="islistMetadata">if true, only the new image ID is returned</param>
        /// <param name="saveToMetadata">if it is not list, the metadata item is saved again</param>
        /// <returns>the ID of the image inside the database</returns>
        public int ImageAdd(int objID, CasMetadataItem metadataItem,  MtsMetadataImageItem imageItem,  bool islistMetadata, bool saveToMetadata)
        {
            // A missing image item or a missing image buffer returns -1 before any command is
            // created.
            if (imageItem == null)
                return -1;
            if(imageItem.Img==null)
                 return -1;
            SqlCommand _command = SetCommand("ImageAdd");

            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pImage", SqlDbType.Image);
            _command.Parameters.Add("@pDescription", SqlDbType.NVarChar);

            _command.Parameters["@pObjectID"].Value = objID;
            _command.Parameters["@pImage"].Value =imageItem.Img.Buffer;
            _command.Parameters["@pDescription"].Value = imageItem.Description;

            object o = null;
            try
            {
               
                // If the metadata item already holds a value, the image it refers to is deleted
                // before the new one is inserted. The value is either the image item itself or a
                // raw int image ID, and both cases lead to ImageDelete.
                if (metadataItem!=null && !metadataItem.IsMetadataValueNullOrDbNull())
                {
                    //delete the previous image if any
                    if (metadataItem.Value is MtsMetadataImageItem)
                      ImageDelete(objID, ((MtsMetadataImageItem)metadataItem.Value).ImageID);
                    else
                      ImageDelete(objID, (int)metadataItem.Value);
                }

                // The procedure returns the new image ID as a scalar. For list metadata, that ID
                // is returned directly and the metadata item is not touched.
                o = _command.ExecuteScalar();
                if (islistMetadata)
                    return Convert.ToInt32(o);

                //update the metadata saved image
                metadataItem.Value = o;
                if (saveToMetadata)
                {
                    MetadataDelete(metadataItem);
                    MetadataAdd(metadataItem);
                }

                imageItem.ImageID = Convert.ToInt32(o);
                imageItem.MetadataItem = metadataItem;
                // After any save, the in-memory value is swapped for the image item, which is
                // linked both ways with the metadata item.
                metadataItem.Value = imageItem;
                
            
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ImageAdd: ", sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            // If a SqlException is caught before the scalar returns, o is still null and
            // Convert.ToInt32(null) gives 0. For example, a failed insert returns 0, while a
            // missing image returns -1.
            return Convert.ToInt32(o);
        }



        /// <summary>
        /// Returns true only when at least one row was deleted. A missing image, or a SqlException
        /// that was caught, both give false.
        /// </summary>
        public bool ImageDelete(int objID,  int imageID)
        {
            bool res = false;
            SqlCommand _command = SetCommand("ImageDelete");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pImageID", SqlDbType.Int);
            _command.Parameters["@pObjectID"].Value = objID;
            _command.Parameters["@pImageID"].Value = imageID;
            try
            {
                if (_command.ExecuteNonQuery() > 0) res = true;
                
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ImageDelete: ", sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            return res;
        }
        #endregion

        #region Handling for checkouts

        public bool CheckIn(CasObject obj)
        {
            return this.checkInOut(obj, false);
        }

        public bool CheckOut(CasObject obj)
        {
            return this.checkInOut(obj, true);
        }

        /// <summary>
        /// One procedure serves both directions. Check out sends IsLocked=1 with EnsureUpdate=0,
        /// and check in sends IsLocked=0 with EnsureUpdate=1.
        /// </summary>
        private bool checkInOut(CasObject obj, bool locked)
        {
            SqlCommand _command = SetCommand("ObjectCheckInOut");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pIsLocked", SqlDbType.Bit);
            _command.Parameters.Add("@pEnsureUpdate", SqlDbType.Bit);

            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            _command.Parameters["@pIsLocked"].Value = (locked) ? 1 : 0;
            _command.Parameters["@pEnsureUpdate"].Value = (locked) ? 0 : 1;

            try
            {
                // The affected-row count is kept in the class-level intResult field, not in a
                // local, so it stays readable after the call. CheckAdd, CheckDelete,
                // CheckAdminDelete, ObjectSetProtected and ObjectSetFileSignature write to the
                // same field.
                intResult = _command.ExecuteNonQuery();

                if (intResult > 0) return true;
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("checkInOut: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            return false;
        }


        /// <summary>
        /// Records that the user has the object checked out, identified by ObjectID and the user's
        /// UserID. It returns true only when a row was affected.
        /// </summary>
        public bool CheckAdd(CasObject obj, CasUser user)
        {
            SqlCommand _command = SetCommand("CheckOutAdd");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pUserGUID", SqlDbType.VarChar);

            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            _command.Parameters["@pUserGUID"].Value = user.UserID;
            try
            {

                intResult = _command.ExecuteNonQuery();

                if (intResult > 0) return true;

            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CheckAdd: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            return false;
        }

        /// <summary>
        /// Removes the checkout record for this object and user. It returns false when nothing
        /// matched, for example when another user holds the checkout.
        /// </summary>
        public bool CheckDelete(CasObject obj, CasUser user)
        {
            SqlCommand _command = SetCommand("CheckOutDelete");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pUserGUID", SqlDbType.VarChar);

            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            _command.Parameters["@pUserGUID"].Value = user.UserID;
            try
            {

                intResult = _command.ExecuteNonQuery();

                if (intResult > 0) return true;
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CheckDelete: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            return false;
        }

        /// <summary>
        /// Removes the checkout for the object whatever user holds it.
        /// </summary>
        public bool CheckAdminDelete(CasObject obj)
        {
            SqlCommand _command = SetCommand("CheckOutAdminDelete");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            try
            {
                intResult = _command.ExecuteNonQuery();

                // Unlike CheckDelete, a count of zero also counts as success, so clearing an
                // object with no checkout returns true. Only a caught SqlException gives false.
                if (intResult >= 0) return true;
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CheckDelete: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            return false;
        }

        /// <summary>
        /// Gets the checkout user GUID for an object
        /// </summary>
        /// <param name="obj">The object to check if it is checked out or not</param>
        public string CheckOutGet(CasObject obj)
        {
            // Returns the scalar as text, or null when the query returns no row or throws. A
            // database null in the first column comes back as an empty string, because
            // DBNull.ToString() returns "".
            SqlCommand _command = SetCommand("CheckOutGet");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            try
            {
                object resObj = _command.ExecuteScalar();
                if (resObj != null)
                    return resObj.ToString();
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CheckDelete: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
            return null;
        }


        /// <summary>
        /// Gets the checkout information
        /// </summary>
        /// <param name="obj"></param>
        public CheckOutInfo CheckOutGetInfo(CasObject obj)
        {
            // Reads the GUID, user name and date by position from the first row. SingleRow lets
            // the provider fetch no more than that one row.
            SqlCommand _command = SetCommand("CheckOutGetInfo");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            DbDataReader reader = null;
            try
            {
                reader = _command.ExecuteReader(CommandBehavior.SingleRow);
                if (reader.Read())
                {
                    CheckOutInfo info = new CheckOutInfo();
                    info.UserGUID = reader[0].ToString();
                    info.UserName = reader[1].ToString();
                    info.Date = Convert.ToDateTime(reader[2]);
                    // The reader is disposed in the finally block even on this return. Null is
                    // returned when no row exists or a SqlException is caught.
                    return info;
                }
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CheckDelete: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null, null, reader);
            }

            return null;
        }

        #endregion

        #region common methods


        /// <summary>
        /// Sets the protect flag in the database and then mirrors it in the object's Protected
        /// metadata entry.
        /// </summary>
        public void ObjectSetProtected(CasObject obj, bool protect)
        {
            SqlCommand _command = SetCommand("ObjectSetProtect");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pIsProtected", SqlDbType.Bit);

            _command.Parameters["@pObjectID"].Value = obj.ObjectID;
            _command.Parameters["@pIsProtected"].Value = (protect) ? 1 : 0;
            try
            {
                intResult = _command.ExecuteNonQuery();
                // Metadata is loaded on demand so AddItem has a collection to write into. If
                // ExecuteNonQuery throws, this step is skipped and the metadata stays unchanged.
                if (obj.Metadata == null)
                    obj.LoadMetadata();
                obj.Metadata.AddItem((int)DC.Protected, protect);
                // The metadata is written back to storage right away, so the flag and the metadata
                // entry are stored by the same call.
                obj.Metadata.Save(false);
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectSetProtected: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
        }

        /// <summary>
        /// Updates the file signature for the object
        /// </summary>
        /// <param name="obj">The object</param>
        public void ObjectSetFileSignature(CasObject obj)
        {
            // Sends the object's current ObjectID and FileSignature to the overload below.
            ObjectSetFileSignature(obj.ObjectID, obj.FileSignature);
        }


        /// <summary>
        /// Writes the signature into a 64-character VarChar parameter. Nothing is returned, and a
        /// SqlException is only reported.
        /// </summary>
        public void ObjectSetFileSignature(int objectID , string fileSignature)
        {
            SqlCommand _command = SetCommand("ObjectSetFileSignature");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);

            _command.Parameters["@pObjectID"].Value = objectID;
            _command.Parameters["@pFileSignature"].Value = fileSignature;
            try
            {
                intResult = _command.ExecuteNonQuery();

            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectSetFileSignature: CmdText=" + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }
        }

        #endregion

        /// <summary>
        /// Creates a version of an object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="parentObjectID"></param>
        /// <returns></returns>
        public DataTable CreateVersion(VersionType versionType, string modifiedBy, CasObject obj, int parentObjectID)
        {
            // A null object returns null before any command is made. An unsupported version type
            // throws ArgumentException, also before a command is made.
            if (obj == null) return null;
            SqlCommand _command = null;

            if (versionType == VersionType.AssetVersion)
            {
                // Only an asset version sends the parent object ID. The metadata and source-file
                // versions send just the object ID and the modifiedBy name.
                _command = SetCommand("VersionsCreateAssetVersion");
                _command.Parameters.Add("@pObjectID", SqlDbType.Int);
                _command.Parameters.Add("@pParentObjectID", SqlDbType.Int);
                _command.Parameters.Add("@pModifiedBy", SqlDbType.NVarChar, 50);
                _command.Parameters["@pObjectID"].Value = obj.ObjectID;
                _command.Parameters["@pParentObjectID"].Value = parentObjectID;
                _command.Parameters["@pModifiedBy"].Value = modifiedBy;
            }
            else if (versionType == VersionType.MetadataVersion)
            {
                _command = SetCommand("VersionsCreateMetadataVersion");
                _command.Parameters.Add("@pObjectID", SqlDbType.Int);
                _command.Parameters.Add("@pModifiedBy", SqlDbType.NVarChar, 50);
                _command.Parameters["@pObjectID"].Value = obj.ObjectID;
                _command.Parameters["@pModifiedBy"].Value = modifiedBy;
            }
            else if (versionType == VersionType.SourceFileVersion)
            {
                _command = SetCommand("VersionsCreateSourceFileVersion");
                _command.Parameters.Add("@pObjectID", SqlDbType.Int);
                _command.Parameters.Add("@pModifiedBy", SqlDbType.NVarChar, 50);
                _command.Parameters["@pObjectID"].Value = obj.ObjectID;
                _command.Parameters["@pModifiedBy"].Value = modifiedBy;
            }
            else throw new ArgumentException("Not supported", "versionType");


            DataTable dt = new DataTable();
            try
            {
                // The adapter is disposed right here by the using block, so disposeDataItems only
                // needs to release the command.
                using (SqlDataAdapter adapter = new SqlDataAdapter(_command))
                {
                    adapter.Fill(dt);
                }
            }
            catch (SqlException sExc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("CreateVersion CmdText = " + _command.CommandText, sExc));
                }
            }
            finally
            {
                disposeDataItems(_command, null);
            }

            // Returns the table the procedure produced, which is empty if Fill was caught by the
            // SqlException handler.
            return dt;
        }

        /// <summary>
        /// Gets the versions of an object
        /// </summary>
        /// <param name="ObjectID"></param>
        /// <returns></returns>
        public DataTable GetVersions(int ObjectID, bool ofSourceFiles)
        {
            // The flag picks the procedure: VersionsGetSourceFiles for source files, VersionsGet
            // for everything else. Both take only the object ID.
            SqlCommand _command;
            if (ofSourceFiles)
                _command = this.SetCommand("VersionsGetSourceFiles");
            else
                _command = this.SetCommand("VersionsGet");
            _command.Parameters.Add("@pObjectID", SqlDbType.Int);
            _command.Parameters["@pObjectID"].Value = ObjectID;

            DataTable res = new DataTable();
            SqlDataAdapter adapter = new SqlDataAdapter(_command);
            try
            {
                adapter.Fill(res);
            }
            catch (SqlException sExc)
            {
                // This handler calls the informer without checking that it is registered, and
                // passes no method label with the exception.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(sExc));
            }
            finally
            {
                disposeDataItems(_command, null, adapter);
            }
            // An empty table comes back both when the object has no versions and when the query
            // failed.
            return res;
        }
    }
}
