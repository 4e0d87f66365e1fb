using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;
using Elnenor.MAM.Services;
using Elnenor.Library.Enums;
using Elnenor.Library.Playlist;
using Elnenor.Utility;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Partial class of CasPostgresqlDatabase that contains the implementation of the functions
    /// related to the records in the database tables "Requests", "RequestActions" and "Playlists"
    /// </summary>
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Sets the parameters that are related to the add-function to the request object.
        /// </summary>
        /// <param name="m_Command"></param>
        /// <param name="reqObj"></param>
        public void setRequestObjectAddParams(NpgsqlCommand m_Command, MtsRequest reqObj)
        {
            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pactiontype", NpgsqlDbType.Smallint); //Enumeration
            m_Command.Parameters.Add("p_pobjectguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_psecondaryobjectguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pproperty", NpgsqlDbType.Bytea);
            m_Command.Parameters.Add("p_pcomment", NpgsqlDbType.Varchar, 255);
            m_Command.Parameters.Add("p_ppriority", NpgsqlDbType.Smallint); //Enumeration
            m_Command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration
            m_Command.Parameters.Add("p_pdatecreatedticks", NpgsqlDbType.Bigint);

            m_Command.Parameters["p_pguid"].Value = reqObj.GUID;
            m_Command.Parameters["p_pactiontype"].Value = (int)reqObj.RequestType;
            m_Command.Parameters["p_pobjectguid"].Value = reqObj.ObjectGUID;
            // A null secondary GUID is sent as DBNull.Value.ToString(), which is an empty string,
            // not SQL NULL. Property, by contrast, is sent as a real NULL.
            m_Command.Parameters["p_psecondaryobjectguid"].Value = reqObj.SecondaryObjectGUID ?? DBNull.Value.ToString();
            m_Command.Parameters["p_puserid"].Value = reqObj.UserID;
            m_Command.Parameters["p_pproperty"].Value = reqObj.Property ?? DBNull.Value;
            m_Command.Parameters["p_pcomment"].Value = reqObj.Comment;
            m_Command.Parameters["p_ppriority"].Value = (int)reqObj.Priority;
            m_Command.Parameters["p_pstatus"].Value = (int)reqObj.Status;
            m_Command.Parameters["p_pdatecreatedticks"].Value = reqObj.CreatedDateTicks;
        }

        /// <summary>
        /// Deletes the request object passed as parameter. Note that this function also deletes all child actions
        /// Returns true on success and false on failure.
        /// </summary>
        /// <param name="reqObj"></param>

        public bool RequestObjectDelete(MtsRequest reqObj)
        {
            NpgsqlCommand m_Command = SetCommand("requestobjectdelete");
            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_pguid"].Value = reqObj.GUID;

            // The procedure's scalar result is read as a count of affected rows, so any value of
            // zero or less counts as failure.
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Deletes the request action from the database, returns true on success and false on failure.
        /// </summary>
        /// <param name="reqAct">The request action to be deleted.</param>

        public bool RequestActionDelete(MtsRequestAction reqAct)
        {
            NpgsqlCommand m_Command = SetCommand("requestactiondelete");
            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_pguid"].Value = reqAct.GUID;

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Adds a request action to the database
        /// </summary>
        /// <param name="reqAction">Reference to the request action object to be added</param>

        public bool RequestActionAdd(MtsRequestAction reqAction)
        {
            NpgsqlCommand m_Command = SetCommand("requestactionadd");
            setRequestActionAddParams(m_Command, reqAction);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// This function sets the parameters in the supplied command for the request action add stored procedure.
        /// </summary>
        /// <param name="m_Command"></param>
        /// <param name="reqAct"></param>

        private void setRequestActionAddParams(NpgsqlCommand m_Command, MtsRequestAction reqAct)
        {
            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pownerrequestguid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pedittype", NpgsqlDbType.Smallint); //Enumeration
            m_Command.Parameters.Add("p_ponchangeid", NpgsqlDbType.Integer);
            m_Command.Parameters.Add("p_pvalue", NpgsqlDbType.Text);
            m_Command.Parameters.Add("p_poldvalue", NpgsqlDbType.Text);
            m_Command.Parameters.Add("p_pfieldstatus", NpgsqlDbType.Smallint); //Enumeration
            m_Command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration
            m_Command.Parameters.Add("p_pdatecreatedticks", NpgsqlDbType.Bigint);

            m_Command.Parameters["p_pguid"].Value = reqAct.GUID;
            m_Command.Parameters["p_pownerrequestguid"].Value = reqAct.OwnerRequest.GUID;
            m_Command.Parameters["p_pedittype"].Value = (int)reqAct.EditOn;
            m_Command.Parameters["p_ponchangeid"].Value = reqAct.OnChangeID;
            m_Command.Parameters["p_pvalue"].Value = reqAct.Value ?? DBNull.Value;
            m_Command.Parameters["p_poldvalue"].Value = reqAct.OldValue ?? DBNull.Value;
            m_Command.Parameters["p_pfieldstatus"].Value = (int)reqAct.FieldStatus;
            m_Command.Parameters["p_pstatus"].Value = (int)reqAct.Status;
            m_Command.Parameters["p_pdatecreatedticks"].Value = reqAct.CreatedDateTicks;
        }

        /// <summary>
        /// This function retrieves the request objects belonging to a specific user into the suppplied manager as child requests.
        /// </summary>
        /// <param name="requestManager"></param>
        /// <param name="user"></param>

        public void RequestGetUserRequests(MtsRequestManager requestManager, CasUser user)
        {
            NpgsqlCommand m_Command = SetCommand("requestgetuserrequests");
            m_Command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters["p_puserid"].Value = user.UserID;

            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(m_Command);
            DataTable m_dt = new DataTable();

            // The old collection is disposed and replaced before the query runs. If the query
            // fails, the manager is left holding an empty collection rather than the previous
            // requests.
            if (requestManager.ChildRequests != null)
                requestManager.ChildRequests.Dispose();
            requestManager.ChildRequests = new MtsRequestCollection(requestManager);

            try
            {
                nullsToDBNull(m_Command);
                m_da.Fill(m_dt);

                MtsRequest reqObj;

                // Populate the values
                foreach (DataRow dr in m_dt.Rows)
                {
                    reqObj = new MtsRequest(requestManager);
                    setRequestObjectMembers(reqObj, dr);
                    requestManager.ChildRequests.Add(reqObj);
                }
            }
            catch (NpgsqlException ex)
            {
                MtsExceptionArg arg = new MtsExceptionArg("GetRequestActions: ", ex);
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
            }
            finally
            {
                disposeDataItems(m_Command, m_dt, m_da);
            }
        }

        /// <summary>
        /// Updates the status of the request item in the database.
        /// </summary>
        /// <param name="requestStatus"></param>
        /// <param name="request"></param>

        public void RequestUpdateStatus(RequestStatus requestStatus, MtsRequest request)
        {
            NpgsqlCommand m_cmd = SetCommand("requestupdatestatus");
            m_cmd.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
            m_cmd.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration

            m_cmd.Parameters["p_pguid"].Value = request.GUID;
            m_cmd.Parameters["p_pstatus"].Value = (int)requestStatus;

            commandExecuteNonQuery(m_cmd);
        }

        /// <summary>
        /// This function retrieves a collection of CasObjects that represent a group depending on the group type.
        /// i.e RequestGroupType.ByUser -> retrieves the users as CasObjects
        /// RequestGroupType.ByObject -> retrieves the first CasObject belonging to the request as a CasObject
        /// The GUID of each group object is the request status + "." + the group GUID.
        /// </summary>
        /// <returns>
        /// A CasObjectCollection containing the requested objects.
        /// </returns>
        /// <param name="groupType"></param>
        /// <param name="requestStatus"></param>

        public CasObjectCollection RequestGetGroups(RequestGroupType groupType, RequestStatus requestStatus)
        {
            CasObjectCollection _objColl = new CasObjectCollection();

            // Spool off the reader
            NpgsqlCommand _command = SetCommand("requestgetgroups");
            _command.Parameters.Add("p_penumgrouptype", NpgsqlDbType.Smallint); //Enumeration
            _command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration

            _command.Parameters["p_penumgrouptype"].Value = (int)groupType;
            _command.Parameters["p_pstatus"].Value = (int)requestStatus;
            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            DataTable m_dt = new DataTable();

            try
            {
                m_da.Fill(m_dt);

                foreach (DataRow dr in m_dt.Rows)
                {
                    CasObject m_obj;
                    string _objGuid = "";

                    switch (groupType)
                    {
                        case RequestGroupType.ByUser:
                            _objGuid = dr[0].ToString();

                            string m_uname = _objGuid;

                            // The literal "Anonymous" is used as the display name directly and
                            // never looked up as a user. Any other key that has no matching user
                            // drops the whole row through continue, so that group is left out of
                            // the result.
                            if (_objGuid != "Anonymous")
                            {
                                CasUser _user = UserGet(_objGuid);
                                if (_user == null) continue;
                                m_uname = _user.Username;
                            }
                            // Each group's GUID is the status name, a dot and the raw group key,
                            // so the same user or object gets a different GUID under each status.
                            // For example, a user key "42" under a status named Open yields
                            // "Open.42".
                            m_obj = new CasObject(requestStatus.ToString() + "." + _objGuid);
                            m_obj.ObjectName = m_uname;
                            m_obj.ObjectSubType = CasObjectType.RequestByUser;
                            break;
                        case RequestGroupType.ByObject:
                            _objGuid = dr[0].ToString();
                            m_obj = ObjectGet(_objGuid);
                            if (m_obj == null) continue;
                            // The GUID of the object returned by ObjectGet is overwritten with the
                            // status-prefixed key. From here on the object carries the group
                            // identity, not its own database GUID.
                            m_obj.GUID = requestStatus.ToString() + "." + _objGuid;
                            m_obj.ObjectSubType = CasObjectType.RequestByObject;
                            break;
                        case RequestGroupType.ByType:
                            // In this mode the first column holds the numeric request type, so
                            // Convert.ToInt32 throws if that column is null or non-numeric. Only
                            // NpgsqlException is caught below, so such a failure escapes the
                            // method.
                            RequestType _reqType = (RequestType)Convert.ToInt32(dr[0]);
                            m_obj = new CasObject(requestStatus.ToString() + "." + _reqType.ToString());
                            m_obj.ObjectName = _reqType.ToString();
                            m_obj.ObjectSubType = CasObjectType.RequestByType;
                            break;
                        default:
                            m_obj = new CasObject();
                            break;
                    }
                    // The status is stored in Tag so that later per-group loads can tell which
                    // status the virtual object was built for.
                    m_obj.Tag = requestStatus;
                    _objColl.Add(m_obj);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("GetRequestActions: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
                // A null return is how callers learn that the query failed. An empty collection
                // instead means the query ran and found no groups.
                return null;
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }
            return _objColl;
        }

        /// <summary>
        /// Retrieves a list of request objects for a virtual object that has been constructed according to a group.
        /// The GUID of the parent object determines what to select.
        /// </summary>
        /// <param name="parentVirtualObject"></param>
        /// <param name="objectGuid"></param>
        /// <param name="status"></param>

        public void RequestGetRequestsByObject(CasObject parentVirtualObject, string objectGuid, RequestStatus status)
        {
            // The children are cleared before the query runs, so after a failed query the parent
            // shows no children.
            if (parentVirtualObject.ChildObjects == null)
                parentVirtualObject.ChildObjects = new CasObjectCollection(parentVirtualObject);
            else
                parentVirtualObject.ChildObjects.Clear();

            NpgsqlCommand _command = SetCommand("requestgetrequestsbyobject");
            _command.Parameters.Add("p_pobjectguid", NpgsqlDbType.Char, 40);
            _command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration
            _command.Parameters["p_pobjectguid"].Value = objectGuid;
            _command.Parameters["p_pstatus"].Value = (int)status;

            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            DataTable m_dt = new DataTable();
            try
            {
                nullsToDBNull(_command);
                m_da.Fill(m_dt);

                foreach (DataRow dr in m_dt.Rows)
                {
                    createRequestObject(parentVirtualObject, dr);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("RequestGetRequestsByObject: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }
        }

        /// <summary>
        /// Retrieves a list of request objects for a virtual object that has been constructed according to a group.
        /// The GUID of the parent object determines what to select.
        /// </summary>
        public void RequestGetRequestsByType(CasObject parentVirtualObject, RequestType type, RequestStatus status)
        {
            // first reset all the child objects
            if (parentVirtualObject.ChildObjects == null)
                parentVirtualObject.ChildObjects = new CasObjectCollection(parentVirtualObject);
            else
                parentVirtualObject.ChildObjects.Clear();

            NpgsqlCommand _command = SetCommand("requestgetrequestsbytype");
            // The adapter holds a reference to the command, so parameters added after the adapter
            // is built are still sent when Fill runs.
            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            _command.Parameters.Add("p_pactiontype", NpgsqlDbType.Smallint); //Enumeration
            _command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration
            _command.Parameters["p_pactiontype"].Value = (int)type;
            _command.Parameters["p_pstatus"].Value = (int)status;

            DataTable m_dt = new DataTable();
            try
            {
                m_da.Fill(m_dt);

                foreach (DataRow dr in m_dt.Rows)
                {
                    createRequestObject(parentVirtualObject, dr);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("RequestGetRequestsByObject: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }
        }

        /// <summary>
        /// Retrieves a list of request objects for a virtual object that has been constructed according to a group.
        /// The GUID of the parent object determines what to select.
        /// </summary>
        public void RequestGetRequestsByUser(CasObject parentVirtualObject, string UserID, RequestStatus status)
        {
            // first reset all the child objects
            if (parentVirtualObject.ChildObjects == null)
                parentVirtualObject.ChildObjects = new CasObjectCollection(parentVirtualObject);
            else
                parentVirtualObject.ChildObjects.Clear();

            NpgsqlCommand _command = SetCommand("requestgetrequestsbyuser");
            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            _command.Parameters.Add("p_puserid", NpgsqlDbType.Char, 40);
            _command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration
            _command.Parameters["p_puserid"].Value = UserID;
            _command.Parameters["p_pstatus"].Value = (int)status;

            DataTable m_dt = new DataTable();
            try
            {
                nullsToDBNull(_command);
                m_da.Fill(m_dt);

                foreach (DataRow dr in m_dt.Rows)
                {
                    createRequestObject(parentVirtualObject, dr);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("RequestGetRequestsByObject: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }
        }

        /// <summary>
        /// Helper method that creates a request object from the data row supplied and adds it to the child objects
        /// of the provided CasObject
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dr"></param>

        void createRequestObject(CasObject obj, DataRow dr)
        {
            // populate the object with only the GUID it will be loaded when the user clicks on it
            CasObject m_reqObj = new CasObject();
            // Only the GUID and type markers are set here. The full request is loaded later from
            // this GUID, and the row must have a "GUID" column.
            m_reqObj.GUID = dr["GUID"].ToString();
            m_reqObj.ObjectID = MtsReservedIDs.GeneralRequestID;
            m_reqObj.ObjectSubType = CasObjectType.RequestItem;
            m_reqObj.ObjectType = CasObjectType.VirtualItem;
            m_reqObj.OwnerProject = this.OwnerProject;
            m_reqObj.ParentObject = obj;

            obj.ChildObjects.Add(m_reqObj);
        }

        /// <summary>
        /// Deletes the request objects for the cas object
        /// </summary>
        /// <param name="obj"></param>

        public void RequestDeleteObjectRequests(CasObject obj)
        {
            // An object without a GUID has no stored requests to remove, so no call is made to the
            // database.
            if (obj.GUID == null)
                return;

            NpgsqlCommand _command = SetCommand("requestdeleteobjectrequests");
            _command.Parameters.Add("p_pobjectguid", NpgsqlDbType.Varchar, 40);
            _command.Parameters["p_pobjectguid"].Value = obj.GUID;
            commandExecuteNonQuery(_command);
        }

        /// <summary>
        /// Retrieves a request by its GUID and returns a reference to the newly created request object,
        /// returns null if object could not be retrieved.
        /// </summary>
        /// <param name="GUID"></param>

        public MtsRequest RequestGetByGuid(string GUID)
        {
            MtsRequest m_reqObj = null;

            // Set up the command
            NpgsqlCommand _command = SetCommand("requestgetbyguid");

            // Add the parameters
            _command.Parameters.Add("p_pguid", NpgsqlDbType.Char, 40);
            _command.Parameters["p_pguid"].Value = GUID;

            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            DataTable m_dt = new DataTable();
            try
            {
                nullsToDBNull(_command);
                m_da.Fill(m_dt);

                // The request is created only when at least one row is returned, so a GUID with no
                // matching row returns null. Null is also returned when the query throws. If
                // several rows come back, each one overwrites the members set from the
                // previous row.
                if (m_dt.Rows.Count > 0)
                    m_reqObj = new MtsRequest(OwnerProject.RequestManager);
                // if there is data, build up the object
                foreach (DataRow dr in m_dt.Rows)
                {
                    setRequestObjectMembers(m_reqObj, dr);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("RequestGetByGuid: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }
            return m_reqObj;
        }

        /// <summary>
        /// This function retrieves the request objects which belong to an object as child requests.
        /// Later call the property obj.Requests to get the object containing the child requests.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="status"></param>
        /// <param name="requestManager"></param>
        public void RequestLoadObjectRequests(CasObject obj, RequestStatus status, MtsRequestManager requestManager)
        {
            NpgsqlCommand _command = SetCommand("requestgetrequestsbyobject");
            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            _command.Parameters.Add("p_pobjectguid", NpgsqlDbType.Char, 40);
            _command.Parameters.Add("p_pstatus", NpgsqlDbType.Smallint); //Enumeration

            _command.Parameters["p_pobjectguid"].Value = obj.GUID;
            _command.Parameters["p_pstatus"].Value = (int)status;

            DataTable m_dt = new DataTable();

            try
            {
                nullsToDBNull(_command);
                m_da.Fill(m_dt);

                // Unlike RequestGetUserRequests, the collection is replaced only after Fill
                // succeeds, and the old one is not disposed. A failed query keeps the previous
                // child requests.
                requestManager.ChildRequests = new MtsRequestCollection(requestManager);

                // Populate the values
                foreach (DataRow dr in m_dt.Rows)
                {
                    MtsRequest reqObj = new MtsRequest(requestManager);
                    setRequestObjectMembers(reqObj, dr);
                    requestManager.ChildRequests.Add(reqObj);
                }
            }
            catch (NpgsqlException ex)
            {
                MtsExceptionArg arg = new MtsExceptionArg("RequestGetRequestsByObject: ", ex);
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }
        }

        /// <summary>
        /// Sets the parameters which are related to the playlist object
        /// </summary>
        /// <param name="_command"></param>
        /// <param name="item"></param>
        /// <param name="forAdd"></param>

        private void addPlaylistItemParameters(NpgsqlCommand _command, MtsPlaylistItem item, bool forAdd)
        {
            // p_pid is added only for updates, because on add the database assigns the id and
            // hands it back through the scalar result.
            if (!forAdd)
                _command.Parameters.Add("p_pid", NpgsqlDbType.Integer, 4);

            // Add the rest of the parameters
            _command.Parameters.Add("p_pversion", NpgsqlDbType.Double); //C# Single -> SQL Float

            // The stored procedure binds these parameters by name, so their order here does not
            // matter, but every name must match the procedure's argument names exactly.
            _command.Parameters.Add("p_pentryid", NpgsqlDbType.Varchar, 50); //C# String -> SQL Nvarchar

            _command.Parameters.Add("p_pitemtype", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT
            _command.Parameters.Add("p_psubtype", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT
            _command.Parameters.Add("p_passetid", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT
            _command.Parameters.Add("p_passettype", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT
            _command.Parameters.Add("p_pownerplaylistid", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT
            _command.Parameters.Add("p_ptrack", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT
            _command.Parameters.Add("p_pitemorder", NpgsqlDbType.Integer, 4); //C# Int32 -> SQL INT

            _command.Parameters.Add("p_pintime", NpgsqlDbType.Bigint); //C# Int64 -> SQL INT8
            _command.Parameters.Add("p_pouttime", NpgsqlDbType.Bigint); //C# Int64 -> SQL INT8

            _command.Parameters.Add("p_pnotetext", NpgsqlDbType.Varchar, 500); //C# String -> SQL Nvarchar

            _command.Parameters.Add("p_padditionaldata", NpgsqlDbType.Text); //C# string -> SQL TEXT

            _command.Parameters.Add("p_pcustommetadata", NpgsqlDbType.Bytea); //C# byte[] -> SQL BYTEA

            // Setup the values for the command

            if (!forAdd)
                _command.Parameters["p_pid"].Value = item.ItemID;
            _command.Parameters["p_pversion"].Value = (double)item.Version;
            _command.Parameters["p_pentryid"].Value = item.PlaylistEntryID;
            _command.Parameters["p_pitemtype"].Value = (int)item.ItemType;
            _command.Parameters["p_psubtype"].Value = (int)item.SubType;
            _command.Parameters["p_passetid"].Value = item.AssetID;
            _command.Parameters["p_passettype"].Value = (int)item.AssetType;
            _command.Parameters["p_pownerplaylistid"].Value = item.OwnerPlaylistID;
            _command.Parameters["p_ptrack"].Value = (int)item.TrackType;
            _command.Parameters["p_pitemorder"].Value = item.ItemIndex;
            _command.Parameters["p_pintime"].Value = item.In;
            _command.Parameters["p_pouttime"].Value = item.Out;
            // A null note or null additional data is stored as an empty string rather than SQL
            // NULL.
            _command.Parameters["p_pnotetext"].Value = item.Note ?? "";
            _command.Parameters["p_padditionaldata"].Value = item.AdditionalData ?? "";
            // The custom metadata is always converted and sent. What is stored when it is empty
            // depends on MtsConverter.ToByteArray.
            _command.Parameters["p_pcustommetadata"].Value = MtsConverter.ToByteArray(item.CustomMetadata);
        }

        /// <summary>
        /// Adds a playlist item to the database, returns true on success and false otherwise.
        /// </summary>
        /// <param name="item">Reference to the playlist item object to be added</param>

        public bool PlaylistAddItem(MtsPlaylistItem item)
        {
            NpgsqlCommand _command = SetCommand("playlistadditem");

            addPlaylistItemParameters(_command, item, true);
            // The scalar result is written back into ItemID as the new database id. A result of -1
            // is treated as failure and is still stored on the item.
            item.ItemID = commandExecuteIntScalar(_command);
            return (item.ItemID != -1);
        }

        /// <summary>
        /// Deletes a playlist item from the database, returns true on success and false otherwise.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool PlaylistDeleteItem(MtsPlaylistItem item)
        {
            NpgsqlCommand _command = SetCommand("playlistdeleteitem");

            _command.Parameters.Add("p_pid", NpgsqlDbType.Integer);
            _command.Parameters["p_pid"].Value = item.ItemID;

            return commandExecuteIntScalar(_command) > 0;
        }

        /// <summary>
        /// Updates a playlist item in the database, returns true on success and false on failure.
        /// </summary>

        public bool PlaylistUpdateItem(MtsPlaylistItem item)
        {
            NpgsqlCommand _command = SetCommand("playlistupdateitem");

            addPlaylistItemParameters(_command, item, false);

            return (commandExecuteIntScalar(_command) > 0);
        }

        /// <summary>
        /// Retrieves all the items in the playlist referenced by the parameter "playlistID"
        /// </summary>
        /// <param name="playlistID"></param>
        /// <returns>
        /// Returns a list of playlist items on success and null otherwise,
        /// </returns>
        public List<MtsPlaylistItem> PlaylistGetAllItems(int playlistID)
        {
            List<MtsPlaylistItem> _list = null;

            // Set up the command
            NpgsqlCommand _command = SetCommand("playlistgetallitems");
            NpgsqlDataAdapter m_da = new NpgsqlDataAdapter(_command);
            _command.Parameters.Add("p_pplaylistid", NpgsqlDbType.Integer, 4);
            _command.Parameters["p_pplaylistid"].Value = playlistID;

            DataTable m_dt = new DataTable();

            try
            {
                m_da.Fill(m_dt);

                // An empty playlist returns null, the same as a failed query. Callers cannot tell
                // the two cases apart from the return value alone.
                if (m_dt.Rows.Count == 0)
                    return null;

                _list = new List<MtsPlaylistItem>();
                for (int _index = 0; _index < m_dt.Rows.Count; ++_index)
                {
                    MtsPlaylistItem m_item = MtsPlaylistHelper.CreatePlaylistItem(m_dt.Rows[_index]);
                    _list.Add(m_item);
                }
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("PlaylistGetAllItems: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
            finally
            {
                disposeDataItems(_command, m_dt, m_da);
            }

            return _list;
        }

        /// <summary>
        /// Deletes all the items in the playlist referenced by the parameter "playlistID"
        /// </summary>
        /// <param name="playlistID"></param>
        /// <returns>
        /// Returns true on success and false on failure
        /// </returns>
        public bool PlaylistDeleteAllItems(int playlistID)
        {
            NpgsqlCommand _command = SetCommand("playlistdeleteallitems");
            _command.Parameters.Add("p_pplaylistid", NpgsqlDbType.Integer);
            _command.Parameters["p_pplaylistid"].Value = playlistID;

            return commandExecuteIntScalar(_command) > 0;
        }

        /// <summary>
        /// This function overrides the standard deletecurrentobject method and also deletes
        /// all the items in the current playlist.
        /// </summary>
        /// <param name="playlist"></param>
        /// <returns></returns>

        public bool PlaylistDelete(MtsPlaylist playlist)
        {
            // The base object is deleted first, and the items are removed only when that step
            // marks the playlist as deleted. If item removal then fails, the method returns false
            // even though the playlist row is already gone.
            if (!deleteCurrentObject(playlist))
                return false;

            // PlaylistDeleteAllItems also succeeds when it removes zero rows, so deleting a
            // playlist that has no items reports true.
            if ((playlist.IsDeleted) && (!PlaylistDeleteAllItems(playlist.ObjectID)))
                return false;

            return true;
        }

        /// <summary>
        /// Gets the CasObjects for the all the playlists for a specific server, the playState can be used
        /// to filter out only the enabled playlists for that server. If the playState = PlaylistState.Disabled
        /// The playlists for the specific server are returned regardless of their state.
        /// </summary>
        /// <param name="serverID"></param>
        /// <param name="playState"></param>
        /// <returns></returns>

        public CasObjectCollection PlayoutGetServerPlaylists(int serverID, PlaylistState playState)
        {
            NpgsqlCommand _command = SetCommand("playoutgetserverplaylists");
            _command.Parameters.Add("p_pserverid", NpgsqlDbType.Integer, 4);
            _command.Parameters["p_pserverid"].Value = serverID;
            _command.Parameters.Add("p_pplstate", NpgsqlDbType.Integer, 4);
            _command.Parameters["p_pplstate"].Value = (int)playState;

            DbDataReader m_dataReader = null;
            CasObjectCollection _coll = new CasObjectCollection();

            try
            {
                m_dataReader = _command.ExecuteReader();
                while (m_dataReader.Read())
                {
                    CasObject m_obj = CasObject.CreateObject(m_dataReader, this.OwnerProject);
                    _coll.Add(m_obj);
                }
                // The collection is returned from inside the try block, and the reader is still
                // disposed in finally. A null return means the query failed.
                return _coll;
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("PlayoutGetServerPlaylists: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
                return null;
            }
            finally
            {
                disposeDataItems(_command, null, null, m_dataReader);
            }
        }

        /// <summary>
        /// Attempt to get an image item from the supplied data reader. Function returns null if it fails.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="reader"></param>
        /// <returns>
        /// Returns the image item if it was read from the data reader
        /// Returns null if it failed to read the data reader
        /// </returns>

        internal MtsMetadataImageItem ImageGet(CasObject obj, NpgsqlDataReader reader)
        {
            MtsMetadataImageItem _imageItem = null;
            try
            {
                if (reader.Read())
                {
                    _imageItem = new MtsMetadataImageItem();
                    // Column 0 must hold the image bytes, column 1 the integer id and column 2 the
                    // description. With SequentialAccess the columns have to be read in this
                    // increasing order.
                    CasThumbnail m_thumb = new CasThumbnail((byte[])reader.GetValue(0));
                    _imageItem.Img = m_thumb;
                    _imageItem.ImageID = reader.GetInt32(1);
                    _imageItem.Description = reader.GetString(2);
                    _imageItem.ObjectID = obj.ObjectID;
                    // The thumbnail image's Tag points back to its item, so code that has only the
                    // image can find the metadata that belongs to it.
                    m_thumb.ThumbImage.Tag = _imageItem;
                }
            }
            catch (Exception)
            {
                // Ignore the exception since we are testing the function
            }
            return _imageItem;
        }

        /// <summary>
        /// Retrieves an image from the database Returns null if it fails.
        /// </summary>
        /// <returns></returns>

        public MtsMetadataImageItem ImageGet(CasObject obj, int imageID)
        {
            MtsMetadataImageItem _imageItem = null;
            NpgsqlDataReader _reader = null;
            // Set up the command
            NpgsqlCommand _command = SetCommand("imageget");
            try
            {
                // Add the parameters
                _command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                _command.Parameters.Add("p_pimageid", NpgsqlDbType.Integer);
                _command.Parameters["p_pobjectid"].Value = obj.ObjectID;
                _command.Parameters["p_pimageid"].Value = imageID;

                // SequentialAccess streams each row's columns in order instead of buffering the
                // whole row, which keeps large image blobs out of memory all at once.
                _reader = _command.ExecuteReader(CommandBehavior.SequentialAccess);

                _imageItem = ImageGet(obj, _reader);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Ignore the exception since sometimes we cancel current execution pipeline
            }
            catch (NpgsqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    MtsExceptionArg arg = new MtsExceptionArg("ImageGet: ", ex);
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
            finally
            {
                // The reader is disposed before the method returns. The image item built from it
                // must therefore not depend on the reader staying open.
                disposeDataItems(_command, null, null, _reader);
            }
            return _imageItem;
        }
    }
}
