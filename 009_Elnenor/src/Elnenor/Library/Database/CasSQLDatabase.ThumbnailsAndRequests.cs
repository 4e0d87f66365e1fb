/*
 * Stores and loads preview thumbnails and storyboard frames, and reads and writes requests and
 * their actions, by running stored procedures through SQL commands obtained from SetCommand. The
 * public thumbnail and storyboard members forward to m_ThumbnailDatabase, while the private
 * lower-case methods of the same names hold SQL Server implementations, most of them switched
 * between the preview-thumbnail and storyboard procedures by a blnIsThumb flag. Request readers
 * first replace the target collection on a manager, request or virtual parent object, then fill a
 * DataTable and turn each row into a model object. Request writers bind parameters and send a
 * single insert, delete or status update. Most methods catch only SqlException, reporting it
 * through IApplicationInformer or dropping it, and then return an empty, null or false result.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.StorageManagement;

namespace Elnenor.Library.Database
{
    public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Writes one image either as the object's preview thumbnail (blnIsThumb true) or as a
        /// storyboard frame, and returns true only when the procedure ran without a SqlException. A
        /// null thumb returns false before any command is made. The command is passed to
        /// disposeDataItems in the finally block, so it is released on success and on a reported
        /// failure alike.
        /// </summary>
        private bool thumbWriter(int objectID, CasThumbnail thumb, bool blnIsThumb)
        {
            bool written = false;
            if (thumb == null)
            {
                return false;
            }

            // The command text is set only after the branch below, since the procedure name
            // depends on blnIsThumb; the three parameters bound here are shared by both
            // procedures.
            SqlCommand command = SetCommand("");
            command.Parameters.Add("@pObjectID", SqlDbType.Int);
            command.Parameters.Add("@pImage", SqlDbType.Image);
            command.Parameters.Add("@pTimeCode", SqlDbType.VarChar, 11);
            command.Parameters["@pObjectID"].Value = objectID;
            command.Parameters["@pImage"].Value = thumb.Buffer;
            // A missing time code is sent as "00:00:00.00", which is exactly 11 characters and so
            // fits the VarChar(11) parameter.
            command.Parameters["@pTimeCode"].Value = thumb.TimeCode != null ? thumb.TimeCode.ToString() : "00:00:00.00";

            // Only storyboard frames carry a GUID and a frame type; the thumbnail procedure
            // receives just the object ID, image and time code.
            if (!blnIsThumb)
            {
                command.CommandText = "StoryboardThumbAdd";
                command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
                command.Parameters.Add("@pType", SqlDbType.TinyInt);
                command.Parameters["@pType"].Value = thumb.Type;
                command.Parameters["@pGUID"].Value = thumb.GUID;
            }
            else
            {
                command.CommandText = "ThumbnailThumbAdd";
            }

            try
            {
                command.ExecuteNonQuery();
                // FromDB is set only after a successful insert, so a failed frame keeps FromDB
                // false and storyWrite will try it again on its next call.
                thumb.FromDB = true;
                written = true;
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("ThumbWrite: ", ex));
                }
            }
            finally
            {
                disposeDataItems(command, null, null);
            }
            return written;
        }

        /// <summary>
        /// The three public delete methods forward unchanged to m_ThumbnailDatabase, so they fail
        /// with a NullReferenceException once Dispose has cleared it.
        /// </summary>
        public int ThumbDelete(int objectID)
        {
            return m_ThumbnailDatabase.ThumbDelete(objectID);
        }

        public int ThumbDeleteAll(int objectID)
        {
            return m_ThumbnailDatabase.ThumbDeleteAll(objectID);
        }

        public int ThumbDelete(int objectID, CasThumbnail thumb)
        {
            return m_ThumbnailDatabase.ThumbDelete(objectID, thumb);
        }

        /// <summary>
        /// With blnIsThumb false this removes the frames of the object other than Manual and
        /// Marker, which stay. With blnIsThumb true the object's preview thumbnail is
        /// removed. Returns the affected row count.
        /// </summary>
        private int thumbDelete(int objectID, bool blnIsThumb)
        {
            // No try block surrounds ExecuteNonQuery, so a SqlException propagates to the caller
            // instead of being reported.
            SqlCommand command = SetCommand("");
            command.Parameters.Add("@pObjectID", SqlDbType.Int);
            if (!blnIsThumb)
            {
                command.Parameters.Add("@pTypeManual", SqlDbType.TinyInt);
                command.Parameters.Add("@pTypeMarker", SqlDbType.TinyInt);
                // The Manual and Marker type values go to the procedure as parameters; the
                // procedure uses them to decide which frames stay, as the summary above describes.
                command.Parameters["@pTypeManual"].Value = CasStoryboardType.Manual;
                command.Parameters["@pTypeMarker"].Value = CasStoryboardType.Marker;
                command.CommandText = "StoryboardThumbDelete";
            }
            else
            {
                command.CommandText = "ThumbnailThumbDelete";
            }
            command.Parameters["@pObjectID"].Value = objectID;
            int affected = command.ExecuteNonQuery();
            disposeDataItems(command, null, null);
            return affected;
        }

        /// <summary>
        /// Deletes every stored row of one kind for the object and returns the affected row count.
        /// Unlike thumbDelete, the storyboard branch passes no type values, so nothing is kept back
        /// by type. The thumbnail branch calls the same ThumbnailThumbDelete procedure as
        /// thumbDelete. Exceptions are not caught here.
        /// </summary>
        private int thumbDeleteAll(int objectID, bool blnIsThumb)
        {
            SqlCommand command = SetCommand("");
            command.Parameters.Add("@pObjectID", SqlDbType.Int);
            command.CommandText = !blnIsThumb ? "StoryboardThumbDeleteAll" : "ThumbnailThumbDelete";
            command.Parameters["@pObjectID"].Value = objectID;
            int affected = command.ExecuteNonQuery();
            disposeDataItems(command, null, null);
            return affected;
        }

        /// <summary>
        /// Deletes a single storyboard frame chosen by its GUID alone; only the GUID parameter is
        /// bound, so the frame is found without the object ID. Returns the procedure's affected row
        /// count, and exceptions pass to the caller.
        /// </summary>
        private int thumbDeleteWithID(int objectID, CasThumbnail thumb)
        {
            SqlCommand command = SetCommand("");
            // This VarChar parameter is added without a size, unlike the 40-character GUID
            // parameters elsewhere in this class.
            command.Parameters.Add("@pGUID", SqlDbType.VarChar);
            command.Parameters["@pGUID"].Value = thumb.GUID;
            command.CommandText = "StoryboardThumbDeleteWithID";
            int affected = command.ExecuteNonQuery();
            disposeDataItems(command, null, null);
            return affected;
        }

        /// <summary>
        /// Deletes one frame and returns the affected row count. Manual frames are always deleted
        /// by GUID through thumbDeleteWithID, even when blnIsThumb is true. Every other frame is
        /// matched by object ID and time code, and storyboard frames also by type. The thumb and
        /// its TimeCode must be non-null, because both are dereferenced without a check.
        /// </summary>
        private int thumbDelete(int objectID, CasThumbnail thumb, bool blnIsThumb)
        {
            if (thumb.Type == CasStoryboardType.Manual)
            {
                return thumbDeleteWithID(objectID, thumb);
            }

            SqlCommand command = SetCommand("");
            command.Parameters.Add("@pObjectID", SqlDbType.Int);
            command.Parameters.Add("@pTimeCode", SqlDbType.VarChar, 11);
            if (!blnIsThumb)
            {
                command.CommandText = "StoryboardThumbDeleteWithTimeCode";
                command.Parameters.Add("@pType", SqlDbType.TinyInt);
                command.Parameters["@pType"].Value = thumb.Type;
            }
            else
            {
                command.CommandText = "ThumbnailThumbDeleteWithTimeCode";
            }
            command.Parameters["@pObjectID"].Value = objectID;
            // The time code is written in its string form, the same form thumbWriter stores, so a
            // frame can be matched against the value it was saved with.
            command.Parameters["@pTimeCode"].Value = thumb.TimeCode.ToString();
            int affected = command.ExecuteNonQuery();
            disposeDataItems(command, null, null);
            return affected;
        }

        /// <summary>
        /// Forwards to m_ThumbnailDatabase; thumbRead below holds the SQL Server version of the
        /// same read.
        /// </summary>
        public CasThumbnail ThumbRead(int objectID)
        {
            return m_ThumbnailDatabase.ThumbRead(objectID);
        }

        /// <summary>
        /// Reads the first row returned for the object and turns it into a thumbnail with its time
        /// code. Rows after the first are ignored. Returns null when there is no row, when a
        /// SqlException is reported, or when a ThreadAbortException is caught.
        /// </summary>
        private CasThumbnail thumbRead(int objectID, bool blnIsThumb)
        {
            CasThumbnail thumb = null;
            SqlDataReader reader = null;
            SqlCommand command = SetCommand("");
            try
            {
                command.Parameters.Add("@pObjectID", SqlDbType.Int);
                command.Parameters["@pObjectID"].Value = objectID;
                command.CommandText = blnIsThumb ? "ThumbnailThumbGet" : "StoryboardThumbGet";
                // With SequentialAccess the columns must be read in ascending order, so the image
                // in column 0 is read before the time code in column 1; swapping these reads would
                // make the second one fail.
                reader = command.ExecuteReader(CommandBehavior.SequentialAccess);
                if (reader.Read())
                {
                    thumb = new CasThumbnail((byte[])reader.GetSqlBinary(0));
                    thumb.TimeCode = new CasTimeCode(reader.GetString(1));
                }
                return thumb;
            }
            catch (ThreadAbortException)
            {
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("ThumbRead: ", ex));
                }
            }
            finally
            {
                // The reader is null when ExecuteReader itself threw, so it is closed only when it
                // was actually opened.
                if (reader != null)
                {
                    reader.Close();
                }
                disposeDataItems(command, null, null);
            }
            return thumb;
        }

        public IDbItemEnumerator<CasThumbnail> GetThumbnailsEnumerator()
        {
            return m_ThumbnailDatabase.GetThumbnailsEnumerator();
        }

        /// <summary>
        /// Returns a thumbnail enumerator built over this database instance; how it reads rows lies
        /// in ThumbnailsEnumerator.
        /// </summary>
        private IDbItemEnumerator<CasThumbnail> getThumbnailsEnumerator()
        {
            return new ThumbnailsEnumerator(this);
        }

        /// <summary>
        /// Forwards to m_ThumbnailDatabase; storyWrite below is the SQL Server version.
        /// </summary>
        public bool StoryWrite(int objectID, CasStoryboard storyBoard, bool bDelOld, CasStoryboardType type)
        {
            return m_ThumbnailDatabase.StoryWrite(objectID, storyBoard, bDelOld, type);
        }

        /// <summary>
        /// When bDelOld is set, the frames other than Manual and Marker are deleted first (through
        /// StoryDelete), and only frames matching type are written, with All matching every frame.
        /// </summary>
        private bool storyWrite(int objectID, CasStoryboard storyBoard, bool bDelOld, CasStoryboardType type)
        {
            if (bDelOld)
            {
                // StoryDelete is the public forwarding method, so the old frames are removed
                // through m_ThumbnailDatabase rather than by calling thumbDelete directly.
                StoryDelete(objectID);
            }
            // storyBoard must be non-null because Count is read without a check. Example: with
            // type Manual and frames of types Manual, Marker and Manual, only the first and third
            // frames are considered for writing.
            for (int i = 0; i < storyBoard.Count; i++)
            {
                CasThumbnail thumb = storyBoard[i];
                if (type == thumb.Type || type == CasStoryboardType.All)
                {
                    // Frames already loaded from the database are skipped unless they were just
                    // deleted above. The loop stops at the first failed write, so earlier frames
                    // stay written and later ones are not attempted.
                    bool deleted = bDelOld && thumb.Type != CasStoryboardType.Manual && thumb.Type != CasStoryboardType.Marker;
                    // Short-circuit order matters: thumbWriter runs only for frames that pass the
                    // FromDB test, and its false result ends the whole write.
                    if ((!thumb.FromDB || deleted) && !thumbWriter(objectID, thumb, false))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public int StoryDelete(int objectID)
        {
            return m_ThumbnailDatabase.StoryDelete(objectID);
        }

        public int StoryDeleteAll(int objectID)
        {
            return m_ThumbnailDatabase.StoryDeleteAll(objectID);
        }

        public CasStoryboard StoryRead(int objectID)
        {
            return m_ThumbnailDatabase.StoryRead(objectID);
        }

        /// <summary>
        /// Loads every storyboard frame of the object, in the order the procedure returns them, and
        /// marks each frame as both loaded from the database and belonging to a storyboard. Returns
        /// null instead of an empty storyboard, so callers must test for null.
        /// </summary>
        private CasStoryboard storyRead(int objectID)
        {
            CasStoryboard storyboard = new CasStoryboard();
            SqlDataReader reader = null;
            SqlCommand command = SetCommand("");
            try
            {
                command.Parameters.Add(new SqlParameter("@pObjectID", SqlDbType.Int));
                command.Parameters["@pObjectID"].Value = objectID;
                command.CommandText = "StoryboardStoryGet";
                reader = command.ExecuteReader();
                // Columns are read by position: 0 is the GUID, 1 the image bytes, 2 the time code
                // and 3 the frame type. The reader is opened without SequentialAccess, so these
                // columns may be read out of order.
                while (reader.Read())
                {
                    CasThumbnail thumb = new CasThumbnail((byte[])reader.GetValue(1));
                    thumb.TimeCode = new CasTimeCode(reader.GetValue(2).ToString());
                    thumb.Type = (CasStoryboardType)reader.GetValue(3);
                    thumb.GUID = (string)reader.GetValue(0);
                    thumb.FromDB = true;
                    thumb.FromStoryboard = true;
                    storyboard.Add(thumb);
                }
            }
            catch (SqlException)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                disposeDataItems(command, null, null);
            }

            // No rows and a failure before the first row both end here, and both give null.
            if (storyboard.Count == 0)
            {
                return null;
            }
            return storyboard;
        }

        public IDbItemEnumerator<CasThumbnail> GetStoryboardThumbnailsEnumerator()
        {
            return m_ThumbnailDatabase.GetStoryboardThumbnailsEnumerator();
        }

        /// <summary>
        /// Returns a storyboard-frame enumerator built over this database instance.
        /// </summary>
        private IDbItemEnumerator<CasThumbnail> getStoryboardThumbnailsEnumerator()
        {
            return new StoryboardThumbnailsEnumerator(this);
        }

        /// <summary>
        /// Disposes only the forwarding target and clears it, so a second call does nothing. After
        /// this call, every public member that forwards to m_ThumbnailDatabase throws a
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (m_ThumbnailDatabase != null)
            {
                m_ThumbnailDatabase.Dispose();
                m_ThumbnailDatabase = null;
            }
        }

        /// <summary>
        /// Returns the IDs of objects whose lifetime or kill date has passed, measured against the
        /// server clock. Returns an empty list when the server time can't be read, when the query
        /// finds nothing, or when a SqlException occurs; the exception is not reported.
        /// </summary>
        public MtsIntList ObjectGetLifeTimeOrKilldateElapsed()
        {
            MtsIntList objectIds = new MtsIntList();
            SqlCommand command = null;
            DataTable table = null;
            SqlDataAdapter adapter = null;
            try
            {
                DateTime now = GetServerDateTime();
                // DateTime.MinValue from GetServerDateTime is treated as a failed clock read, and
                // no query is run in that case.
                if (now == DateTime.MinValue)
                {
                    return objectIds;
                }
                command = SetCommand("CheckLifeTimeAndKillDate");
                // The time is passed as DateTime ticks, so the procedure compares it with tick
                // values; the three field IDs that follow are sent as fixed numbers.
                command.Parameters.AddWithValue("@pNow", now.Ticks);
                command.Parameters.AddWithValue("@pFieldIDofCreationDate", 1010);
                command.Parameters.AddWithValue("@pFieldIDofLifeTime", 2003);
                command.Parameters.AddWithValue("@pFieldIdofKillDate", 2002);
                table = new DataTable();
                adapter = new SqlDataAdapter(command);
                adapter.Fill(table);
                // The command and adapter are released as soon as Fill completes, because the rows
                // now live in the DataTable.
                disposeDataItems(command, null, adapter);
                foreach (DataRow row in table.Rows)
                {
                    // Only the first column of each row is read and converted to an int object ID.
                    objectIds.Add(Convert.ToInt32(row[0]));
                }
                table.Dispose();
            }
            catch (SqlException)
            {
                disposeDataItems(command, table, adapter);
            }
            return objectIds;
        }

        /// <summary>
        /// Returns the GUIDs of requests of the given type whose lifetime, taken from the archive
        /// project's options, has passed by server time. An unreadable server time or a
        /// SqlException gives an empty list, with no report.
        /// </summary>
        public MtsStringList RequestGetLifeTimeElapsed(RequestType requestType)
        {
            MtsStringList requestGuids = new MtsStringList();
            DateTime now = GetServerDateTime();
            if (now == DateTime.MinValue)
            {
                return requestGuids;
            }
            // The command and adapter are created outside the try block, so an exception thrown
            // while building them reaches the caller.
            SqlCommand command = SetCommand("CheckLifeTimeOfRequest");
            command.Parameters.AddWithValue("@pNow", now.Ticks);
            // OwnerProject, ArchiveProject and ILMOptions are dereferenced in a chain, so each one
            // must be set before this method is called.
            command.Parameters.AddWithValue("@pLifeTime", OwnerProject.ArchiveProject.ILMOptions.RequestLifeTime);
            command.Parameters.AddWithValue("@pRequestType", Convert.ToInt32(requestType));
            DataTable table = new DataTable();
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            try
            {
                adapter.Fill(table);
                disposeDataItems(command, null, adapter);
                foreach (DataRow row in table.Rows)
                {
                    requestGuids.Add(Convert.ToString(row[0]));
                }
                table.Dispose();
            }
            catch (SqlException)
            {
                disposeDataItems(command, table, adapter);
            }
            return requestGuids;
        }

        /// <summary>
        /// Rebuilds requestObject.ChildActions from the database, creating one action per row for
        /// the request's GUID.
        /// </summary>
        public void RequestGetRequestActions(MtsRequest requestObject)
        {
            SqlCommand command = SetCommand("RequestGetRequestActions");
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            command.Parameters.Add("@pRequestGUID", SqlDbType.VarChar, 40);
            command.Parameters["@pRequestGUID"].Value = requestObject.GUID;
            DataTable table = new DataTable();
            // The old collection is disposed and replaced before the query runs, so after a
            // SqlException the request holds an empty collection rather than its previous actions.
            if (requestObject.ChildActions != null)
            {
                requestObject.ChildActions.Dispose();
            }
            requestObject.ChildActions = new MtsRequestActionCollection(requestObject);
            try
            {
                adapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    MtsRequestAction action = new MtsRequestAction(requestObject);
                    setRequestActionMembers(action, row);
                    requestObject.ChildActions.Add(action);
                }
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("GetRequestActions: ", ex));
                }
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }
        }

        /// <summary>
        /// Copies one action row into the action by column name. A NULL OnChangeID becomes 0, while
        /// Value and OldValue are stored as the raw column objects, so a NULL arrives as
        /// DBNull.Value rather than null.
        /// </summary>
        private void setRequestActionMembers(MtsRequestAction action, DataRow dr)
        {
            action.GUID = dr["GUID"].ToString();
            // Status-like columns are converted to byte before the enum cast, so a column value
            // above 255 throws an OverflowException.
            action.EditOn = (RequestActionType)Convert.ToByte(dr["EditType"]);
            action.OnChangeID = dr["OnChangeID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["OnChangeID"]);
            action.Status = (RequestStatus)Convert.ToByte(dr["Status"]);
            action.Value = dr["Value"];
            action.OldValue = dr["OldValue"];
            action.FieldStatus = (RequestFieldStatus)Convert.ToByte(dr["FieldStatus"]);
            action.CreatedDateTicks = Convert.ToInt64(dr["DateCreatedTicks"]);
        }

        /// <summary>
        /// Replaces requestManager.ChildRequests with every request the RequestsGet procedure
        /// returns. As with the actions above, the old collection is disposed before the query, so
        /// a failed read leaves the manager with an empty collection.
        /// </summary>
        public void RequestsGet(MtsRequestManager requestManager)
        {
            SqlCommand command = SetCommand("RequestsGet");
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            if (requestManager.ChildRequests != null)
            {
                requestManager.ChildRequests.Dispose();
            }
            requestManager.ChildRequests = new MtsRequestCollection(requestManager);
            try
            {
                adapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    MtsRequest request = new MtsRequest(requestManager);
                    setRequestObjectMembers(request, row);
                    requestManager.ChildRequests.Add(request);
                }
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("GetRequestActions: ", ex));
                }
                // On a SqlException, disposeDataItems runs here and then again in the finally
                // block.
                disposeDataItems(command, table, adapter);
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }
        }

        /// <summary>
        /// Maps one request row onto reqObj by column name and marks the request as saved, since it
        /// came from the database. Property is stored as null when the column is NULL; the string
        /// columns use ToString, so their NULL values become empty strings.
        /// </summary>
        private void setRequestObjectMembers(MtsRequest reqObj, DataRow dr)
        {
            reqObj.RequestType = (RequestType)Convert.ToByte(dr["ActionType"]);
            reqObj.GUID = dr["GUID"].ToString();
            reqObj.ObjectGUID = dr["ObjectGUID"].ToString();
            reqObj.Property = dr["Property"] == DBNull.Value ? null : dr["Property"];
            reqObj.Status = (RequestStatus)Convert.ToByte(dr["Status"]);
            reqObj.SecondaryObjectGUID = dr["SecondaryObjectGUID"].ToString();
            reqObj.UserID = dr["UserID"].ToString();
            reqObj.Priority = (Priority)Convert.ToByte(dr["Priority"]);
            reqObj.Comment = dr["Comment"].ToString();
            reqObj.CreatedDateTicks = Convert.ToInt64(dr["DateCreatedTicks"]);
            reqObj.IsSaved = true;
        }

        /// <summary>
        /// Inserts the request row and returns the boolean result of commandExecuteNonQuery; child
        /// actions are not written here and must be added one by one with RequestActionAdd.
        /// </summary>
        public bool RequestObjectAdd(MtsRequest reqObj)
        {
            SqlCommand command = SetCommand("RequestObjectAdd");
            setRequestObjectAddParams(command, reqObj);
            return commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Binds every insert parameter of the RequestObjectAdd procedure from reqObj; the command
        /// must not already hold these parameter names.
        /// </summary>
        public void setRequestObjectAddParams(SqlCommand m_Command, MtsRequest reqObj)
        {
            m_Command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pActionType", SqlDbType.TinyInt);
            m_Command.Parameters.Add("@pObjectGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pSecondaryObjectGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pProperty", SqlDbType.Image);
            m_Command.Parameters.Add("@pComment", SqlDbType.NVarChar, 255);
            m_Command.Parameters.Add("@pPriority", SqlDbType.TinyInt);
            m_Command.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            m_Command.Parameters.Add("@pDateCreatedTicks", SqlDbType.BigInt);
            m_Command.Parameters["@pGUID"].Value = reqObj.GUID;
            // Enum values are narrowed to byte and then widened to int, matching the TinyInt
            // parameter type.
            m_Command.Parameters["@pActionType"].Value = (int)(byte)reqObj.RequestType;
            m_Command.Parameters["@pObjectGUID"].Value = reqObj.ObjectGUID;
            // A null SecondaryObjectGUID is sent as the string form of DBNull.Value, which is the
            // empty string, not as a database NULL.
            m_Command.Parameters["@pSecondaryObjectGUID"].Value = reqObj.SecondaryObjectGUID ?? DBNull.Value.ToString();
            m_Command.Parameters["@pUserID"].Value = reqObj.UserID;
            // A null Property is sent as a database NULL.
            m_Command.Parameters["@pProperty"].Value = reqObj.Property ?? DBNull.Value;
            m_Command.Parameters["@pComment"].Value = reqObj.Comment;
            m_Command.Parameters["@pPriority"].Value = (int)reqObj.Priority;
            m_Command.Parameters["@pStatus"].Value = (int)(byte)reqObj.Status;
            m_Command.Parameters["@pDateCreatedTicks"].Value = reqObj.CreatedDateTicks;
        }

        /// <summary>
        /// Deletes the request row by its GUID and returns the boolean result of
        /// commandExecuteNonQuery; whether the actions go with it is decided by the procedure.
        /// </summary>
        public bool RequestObjectDelete(MtsRequest reqObj)
        {
            SqlCommand command = SetCommand("RequestObjectDelete");
            command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            command.Parameters["@pGUID"].Value = reqObj.GUID;
            return commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Deletes one action row by its GUID and returns the boolean result of
        /// commandExecuteNonQuery.
        /// </summary>
        public bool RequestActionDelete(MtsRequestAction reqAct)
        {
            SqlCommand command = SetCommand("RequestActionDelete");
            command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            command.Parameters["@pGUID"].Value = reqAct.GUID;
            return commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Inserts a single action row for its owning request and returns the boolean result of
        /// commandExecuteNonQuery.
        /// </summary>
        public bool RequestActionAdd(MtsRequestAction reqAction)
        {
            SqlCommand command = SetCommand("RequestActionAdd");
            setRequestActionAddParams(command, reqAction);
            return commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Binds the RequestActionAdd parameters; reqAct.OwnerRequest must be non-null, because its
        /// GUID links the action to its request.
        /// </summary>
        private void setRequestActionAddParams(SqlCommand m_Command, MtsRequestAction reqAct)
        {
            m_Command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pOwnerRequestGUID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pEditType", SqlDbType.TinyInt);
            m_Command.Parameters.Add("@pOnChangeID", SqlDbType.Int);
            m_Command.Parameters.Add("@pValue", SqlDbType.NText);
            m_Command.Parameters.Add("@pOldValue", SqlDbType.NText);
            m_Command.Parameters.Add("@pFieldStatus", SqlDbType.TinyInt);
            m_Command.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            m_Command.Parameters.Add("@pDateCreatedTicks", SqlDbType.BigInt);
            m_Command.Parameters["@pGUID"].Value = reqAct.GUID;
            m_Command.Parameters["@pOwnerRequestGUID"].Value = reqAct.OwnerRequest.GUID;
            m_Command.Parameters["@pEditType"].Value = (int)(byte)reqAct.EditOn;
            m_Command.Parameters["@pOnChangeID"].Value = reqAct.OnChangeID;
            // Null Value and OldValue are sent as database NULLs, which setRequestActionMembers
            // later reads back as DBNull.Value.
            m_Command.Parameters["@pValue"].Value = reqAct.Value ?? DBNull.Value;
            m_Command.Parameters["@pOldValue"].Value = reqAct.OldValue ?? DBNull.Value;
            m_Command.Parameters["@pFieldStatus"].Value = reqAct.FieldStatus;
            m_Command.Parameters["@pStatus"].Value = (int)(byte)reqAct.Status;
            m_Command.Parameters["@pDateCreatedTicks"].Value = reqAct.CreatedDateTicks;
        }

        /// <summary>
        /// Same flow as RequestsGet, but only requests of the given user are loaded, by that user's
        /// UserID.
        /// </summary>
        public void RequestGetUserRequests(MtsRequestManager requestManager, CasUser user)
        {
            SqlCommand command = SetCommand("RequestGetUserRequests");
            command.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
            command.Parameters["@pUserID"].Value = user.UserID;
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            if (requestManager.ChildRequests != null)
            {
                requestManager.ChildRequests.Dispose();
            }
            requestManager.ChildRequests = new MtsRequestCollection(requestManager);
            try
            {
                adapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    MtsRequest request = new MtsRequest(requestManager);
                    setRequestObjectMembers(request, row);
                    requestManager.ChildRequests.Add(request);
                }
            }
            catch (SqlException ex)
            {
                // Unlike the other readers, this call does not check whether the informer service
                // exists before reporting.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetRequestActions: ", ex));
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }
        }

        /// <summary>
        /// Sets a request's status in the database only; the request object itself is left
        /// unchanged, and the outcome of commandExecuteNonQuery is discarded, so callers get no
        /// indication of success.
        /// </summary>
        public void RequestUpdateStatus(RequestStatus requestStatus, MtsRequest request)
        {
            SqlCommand command = SetCommand("RequestUpdateStatus");
            command.Parameters.Add("@pGUID", SqlDbType.VarChar, 40);
            command.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            command.Parameters["@pGUID"].Value = request.GUID;
            command.Parameters["@pStatus"].Value = (int)(byte)requestStatus;
            commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Builds one virtual group object per row, grouping requests of the given status by user,
        /// by object or by request type. Each group's GUID is the status name, a dot, and the group
        /// key, and its Tag holds the status so the group's requests can be loaded later. Returns
        /// null after a SqlException.
        /// </summary>
        public CasObjectCollection RequestGetGroups(RequestGroupType groupType, RequestStatus requestStatus)
        {
            CasObjectCollection groups = new CasObjectCollection();
            SqlCommand command = SetCommand("RequestGetGroups");
            command.Parameters.Add("@pEnumGroupType", SqlDbType.TinyInt);
            command.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            command.Parameters["@pEnumGroupType"].Value = (int)(byte)groupType;
            command.Parameters["@pStatus"].Value = (int)(byte)requestStatus;
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            try
            {
                adapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    CasObject group;
                    string key;
                    switch (groupType)
                    {
                        case RequestGroupType.ByUser:
                            key = row["UserID"].ToString();
                            string displayName = key;
                            // The user ID "Anonymous" is shown as it is, with no user lookup; any
                            // other ID must resolve through UserGet, or its row is skipped.
                            if (key != "Anonymous")
                            {
                                CasUser user = UserGet(key);
                                if (user == null)
                                {
                                    continue;
                                }
                                displayName = user.Username;
                            }
                            // Example: for a status whose name is S and a user ID U, the group
                            // GUID is "S.U", and the object name is the user's Username.
                            group = new CasObject(requestStatus.ToString() + "." + key);
                            group.ObjectName = displayName;
                            group.ObjectSubType = CasObjectType.RequestByUser;
                            break;
                        case RequestGroupType.ByObject:
                            key = row["ObjectGUID"].ToString();
                            // The group is the object returned by ObjectGet, re-keyed below with
                            // the status prefix; rows whose object can't be found are skipped.
                            group = ObjectGet(key);
                            if (group == null)
                            {
                                continue;
                            }
                            group.GUID = requestStatus.ToString() + "." + key;
                            group.ObjectSubType = CasObjectType.RequestByObject;
                            break;
                        case RequestGroupType.ByType:
                            // The type is read from column 0 and narrowed to byte before the enum
                            // cast, so a value above 255 throws an OverflowException.
                            RequestType requestType = (RequestType)(byte)Convert.ToInt32(row[0]);
                            group = new CasObject(requestStatus.ToString() + "." + requestType.ToString());
                            group.ObjectName = requestType.ToString();
                            group.ObjectSubType = CasObjectType.RequestByType;
                            break;
                        default:
                            // Any other group type yields an unnamed, default object for each row.
                            group = new CasObject();
                            break;
                    }
                    group.Tag = requestStatus;
                    groups.Add(group);
                }
                return groups;
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("GetRequestActions: ", ex));
                }
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }
            return null;
        }

        /// <summary>
        /// Replaces the children of parentVirtualObject with the requests of the given status for
        /// one object GUID. The children are cleared before the query, so a failed read leaves the
        /// parent with no children rather than stale ones. Each row is turned into a child by
        /// createRequestObject.
        /// </summary>
        public void RequestGetRequestsByObject(CasObject parentVirtualObject, string objectGuid, RequestStatus status)
        {
            if (parentVirtualObject.ChildObjects == null)
            {
                parentVirtualObject.ChildObjects = new CasObjectCollection(parentVirtualObject);
            }
            else
            {
                parentVirtualObject.ChildObjects.Clear();
            }
            SqlCommand command = SetCommand("RequestGetRequestsByObject");
            // The object GUID is sent as fixed-length Char(40), unlike the VarChar GUID parameters
            // elsewhere in this class.
            command.Parameters.Add("@pObjectGUID", SqlDbType.Char, 40);
            command.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            command.Parameters["@pObjectGUID"].Value = objectGuid;
            command.Parameters["@pStatus"].Value = (int)(byte)status;
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            DataTable table = new DataTable();
            try
            {
                adapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    createRequestObject(parentVirtualObject, row);
                }
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("RequestGetRequestsByObject: ", ex));
                }
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }
        }

        /// <summary>
        /// Same flow as RequestGetRequestsByObject, but selects requests by action type and status;
        /// the type is narrowed to byte to fit the TinyInt parameter.
        /// </summary>
        public void RequestGetRequestsByType(CasObject parentVirtualObject, RequestType type, RequestStatus status)
        {
            if (parentVirtualObject.ChildObjects == null)
            {
                parentVirtualObject.ChildObjects = new CasObjectCollection(parentVirtualObject);
            }
            else
            {
                parentVirtualObject.ChildObjects.Clear();
            }
            SqlCommand command = SetCommand("RequestGetRequestsByType");
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            command.Parameters.Add("@pActionType", SqlDbType.TinyInt);
            command.Parameters.Add("@pStatus", SqlDbType.TinyInt);
            command.Parameters["@pActionType"].Value = (int)(byte)type;
            command.Parameters["@pStatus"].Value = (int)(byte)status;
            DataTable table = new DataTable();
            try
            {
                adapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    createRequestObject(parentVirtualObject, row);
                }
            }
            catch (SqlException ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    informer.ExceptionMessage(this, new MtsExceptionArg("RequestGetRequestsByObject: ", ex));
                }
            }
            finally
            {
                disposeDataItems(command, table, adapter);
            }
        }
    }
}
