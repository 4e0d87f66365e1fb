/*
 * Reads and updates the project's object tree in PostgreSQL, mostly by calling server-side
 * functions named in SetCommand and turning result rows into CasObject instances through
 * CasObject.CreateObject with this database's OwnerProject. Each method builds its own command,
 * binds named parameters, and runs it through a data reader, a data adapter or a helper. It then
 * hands the command, reader, adapter or table to disposeDataItems in a finally block. Child
 * loaders attach results to the passed object's ChildObjects and set ParentObject, while the bulk
 * queries return detached collections, lists or tables. An NpgsqlException is usually not
 * rethrown: it goes to the IApplicationInformer found through ServiceLocator, if one is
 * registered, and the method returns null, false or whatever it had collected so far.
 */
using Elnenor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Elnenor.Library.Enums;
using Npgsql;
using NpgsqlTypes;

using System.Xml.Xsl;
using System.Xml.XPath;
using System.ServiceProcess;
using System.Management;
using Elnenor.MAM;
using Elnenor.MAM.Services;
using Elnenor.StorageManagement;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        #region ICasDatabase METHODS

        /// <summary>
        /// Looks up one object by a property key and value pair. Only the first row is read, so if
        /// several objects match, the one the function returns first wins. Null comes back when
        /// nothing matches or when the query fails.
        /// </summary>
        public CasObject ObjectGetByPropertiesValue(string key, string LocalPathVal)
        {
            var command = SetCommand("objectgetbypropertiesvalue");
            // The key is bound as a varchar of size 255 and the value as text.
            command.Parameters.Add("p_pkey", NpgsqlDbType.Varchar, 255);
            command.Parameters.Add("p_pval", NpgsqlDbType.Text);

            command.Parameters["p_pkey"].Value = key;
            command.Parameters["p_pval"].Value = LocalPathVal;

            DbDataReader Reader = null;
            try
            {

                nullsToDBNull(command);
                // SingleRow asks the provider for at most one row, which matches the single Read
                // below.
                Reader = command.ExecuteReader(CommandBehavior.SingleRow);

                if (Reader.Read())
                {
                    CasObject TempObj = CasObject.CreateObject(Reader, this.OwnerProject);

                    // Returning inside the try still runs the finally block, so the reader and
                    // command are disposed before the caller receives the object.
                    return TempObj;
                }
            }
            catch (NpgsqlException Exc)
            {
                // The informer is optional: with no IApplicationInformer registered, the error is
                // dropped and the method falls through to return null.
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
        /// Finds a direct child of parentObjectID whose path equals LocalPath, filling a DataTable
        /// instead of reading through a data reader. Returns null when the parent has no such child
        /// or the query fails.
        /// </summary>
        public CasObject ObjectGetChildByPath(int parentObjectID, string LocalPath)
        {
            CasObject tSelected = null;

            NpgsqlCommand command = SetCommand("objectgetchildbypath");
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);

            command.Parameters.AddWithValue("p_pparentobjectid", parentObjectID);
            command.Parameters.AddWithValue("p_ppath", LocalPath);

            DataTable dt = new DataTable();
            try
            {
                nullsToDBNull(command);
                adapter.Fill(dt);
                disposeDataItems(command, null, adapter);

                // Only the first row is used; any further matching rows are ignored.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    tSelected = CasObject.CreateObject(row, this.OwnerProject);
                    // The parent is a new CasObject built from parentObjectID alone rather than a
                    // record reloaded from the database.
                    tSelected.ParentObject = new CasObject(parentObjectID);
                }
                return tSelected;
            }
            catch (NpgsqlException Exc)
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
        /// Looks up a single object by path with no parent filter. The first row wins, and null is
        /// returned when there is no match or the query fails.
        /// </summary>
        public CasObject ObjectGetByPath(string LocalPath)
        {
            CasObject tSelected = null;

            NpgsqlCommand command = SetCommand("objectgetbypath");

            command.Parameters.AddWithValue("p_ppath", LocalPath);
            DbDataReader Reader =null;
            try
            {
                nullsToDBNull(command);
                Reader = command.ExecuteReader(CommandBehavior.SingleRow);
   
                if (Reader.Read())   
                {
                    tSelected = CasObject.CreateObject(Reader, this.OwnerProject);
                }
                return tSelected;
            }
            catch (NpgsqlException Exc)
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
        /// Restores a recycled object in three steps. It calls objectrecover with the object's
        /// GUID, removes the ToBeDeletedDate metadata entry for its ObjectID, and logs a
        /// RestoreFromRecycleBin action. Nothing is caught here, so a database failure in any step
        /// reaches the caller and the later steps do not run.
        /// </summary>
        public void ObjectRecover(CasObject obj)
        {
            var command = SetCommand("objectrecover");

            // The GUID is bound as a fixed-length char of size 40.
            command.Parameters.Add("p_pguid", NpgsqlDbType.Char, 40);
            command.Parameters["p_pguid"].Value = obj.GUID;
            
            nullsToDBNull(command);
            command.ExecuteNonQuery();

            disposeDataItems(command, null, null);

            // MetadataDelete receives a metadata item built from just the ToBeDeletedDate field
            // and the object's ObjectID, which names the entry to remove.
            CasMetadataItem tTempItem = new CasMetadataItem(new CasField(CasPropertyType.ToBeDeletedDate));
            tTempItem.ObjectID = obj.ObjectID;
            MetadataDelete(tTempItem);

            // When the project has no current user, the action is attributed to
            // CasStatics.AnonymousUser.
            CasUser user = OwnerProject.CurrentUser ?? CasStatics.AnonymousUser;

            AddAction(CasActionGroup.Administrative, obj.ObjectName, CasActionType.RestoreFromRecycleBin, "", obj.ObjectID, user.UserID);
        }

        /// <summary>
        /// Loads one page of children of a given type into obj.ChildObjects, replacing any
        /// collection already there. Paging is done by the data adapter: Fill skips startIndex rows
        /// and keeps up to maxRecords. For example, startIndex 20 with maxRecords 10 yields the
        /// 21st to 30th rows the function returns, and maxRecords 0 keeps every row after the skip.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj, int startIndex, int maxRecords, CasObjectType objType)
        {
            var command = SetCommand("objectgetchildsbytype");
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters.Add("p_ptype", NpgsqlDbType.Smallint, 1);

            command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            // The type is cast to short to match the smallint parameter.
            command.Parameters["p_ptype"].Value = (short)objType;

            DataSet _dt = new DataSet();
            // The old collection is disposed and a fresh one owned by obj is created before the
            // query runs. Children from an earlier load therefore never mix with this page, and on
            // failure obj is left with an empty collection.
            if (obj.ChildObjects != null) obj.ChildObjects.Dispose();
            obj.ChildObjects = new CasObjectCollection(obj);
            // obj also takes this database's OwnerProject, so the parent and the children created
            // below share one project.
            obj.OwnerProject = OwnerProject;
            try
            {
                // The page lands in a table named OBJECTS. It is the only table in the set, so it
                // is read back as Tables[0].
                adapter.Fill(_dt, startIndex, maxRecords, "OBJECTS");

                foreach (DataRow row in _dt.Tables[0].Rows)
                {
                    CasObject _tempObject = CasObject.CreateObject(row, this.OwnerProject);
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (NpgsqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildObjects: ", Exc));
                }
            }
            finally
            {
                _dt.Dispose();
                disposeDataItems(command, null, adapter);
            }
        }

        /// <summary>
        /// Loads up to childCount children with IsDeleted false into a fresh obj.ChildObjects,
        /// highest ObjectID first, with ObjectOrder, ObjectType descending and AssetFormat
        /// ascending as further sort keys. For example, childCount 5 with children 10 to 17 gives
        /// 17, 16, 15, 14, 13 in that order.
        /// </summary>
        public void ObjectGetLastNChilds(CasObject obj, int childCount)
        {
            var command = SetCommand("SELECT * FROM \"OBJECTS\" WHERE \"ParentObjectID\"=(@p_pobjectid) AND \"IsDeleted\"=false ORDER BY \"ObjectID\" DESC, \"ObjectOrder\", \"ObjectType\" DESC, \"AssetFormat\" ASC LIMIT " + childCount.ToString());
            // The command text is a full SELECT rather than a function name, so the command type
            // is set to plain text. The limit is appended as the integer's string form, while the
            // parent id stays a bound parameter.
            command.CommandType = CommandType.Text;

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);

            command.Parameters["p_pobjectid"].Value = obj.ObjectID;

            if (obj.ChildObjects != null) obj.ChildObjects.Dispose();
            obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;

            // The reader opens before the try, so an NpgsqlException raised by the query itself
            // reaches the caller instead of the informer. Only errors raised while reading rows
            // are reported there.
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
            catch (NpgsqlException Exc)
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
        /// Loads every child returned by objectgetchilds into a new ChildObjects collection and
        /// sets each child's ParentObject to obj. As in ObjectGetLastNChilds, the reader opens
        /// outside the try, so a query error propagates to the caller.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj)
        {
            var command = SetCommand("objectgetchilds");

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters["p_pobjectid"].Value = obj.ObjectID;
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
            catch (NpgsqlException Exc)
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
        /// Follows the same flow as the all-children loader and differs only in the server function
        /// it calls. That function's rows, deleted or not, become obj's children.
        /// </summary>
        public void ObjectGetChildObjectsIncludingDeleted(CasObject obj)
        {
            var command = SetCommand("objectgetchildsincludingdeleted");

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters["p_pobjectid"].Value = obj.ObjectID;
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
            catch (NpgsqlException Exc)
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
        /// Adds children of one type to obj.ChildObjects. Unlike the other loaders, it keeps an
        /// existing collection and appends to it, so calling it twice with different types gathers
        /// both kinds in one collection.
        /// </summary>
        public void ObjectGetChildObjects(CasObject obj, CasObjectType type)
        {
            var command = SetCommand("objectgetchildsbytype");
            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters.Add("p_ptype", NpgsqlDbType.Smallint, 1);

            command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            command.Parameters["p_ptype"].Value = (byte)type;
            if (obj.ChildObjects == null) obj.ChildObjects = new CasObjectCollection(obj);
            obj.OwnerProject = OwnerProject;
            DbDataReader Reader = null;
            try
            {
                // Here the reader opens inside the try, so a query error is reported to the
                // informer and obj keeps whatever children it already had.
                Reader = command.ExecuteReader(CommandBehavior.Default); ;

                while (Reader.Read())
                {
                    CasObject _tempObject = CasObject.CreateObject(Reader, this.OwnerProject);
                    _tempObject.ParentObject = obj;
                    obj.ChildObjects.Add(_tempObject);
                }
            }
            catch (NpgsqlException Exc)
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
        /// Runs the same type-filtered query but returns the children in a new list, without
        /// touching any parent object or setting ParentObject. On a database error the informer is
        /// told and the list is returned as far as it was filled, possibly empty. Callers therefore
        /// cannot tell a failure from a parent with no children.
        /// </summary>
        public List<CasObject> ObjectGetChildObjects(int objID, CasObjectType type)
        {
            var command = SetCommand("objectgetchildsbytype");
            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            command.Parameters.Add("p_ptype", NpgsqlDbType.Smallint, 1);

            command.Parameters["p_pobjectid"].Value = objID;
            command.Parameters["p_ptype"].Value = (byte)type;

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
            catch (NpgsqlException Exc)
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
        /// Returns the raw table from objectgetchildrenids for callers that want ids without
        /// building CasObject instances. Returns null on a database error.
        /// </summary>
        public DataTable ObjectGetChildObjectIDs(int ObjectID)
        {
            NpgsqlCommand command = SetCommand("objectgetchildrenids");
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            command.Parameters["p_pobjectid"].Value = ObjectID;
            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                // The table goes to the caller, so only the command and adapter are passed to
                // disposeDataItems, and the caller owns dt from here on.
                return dt;
            }
            catch (NpgsqlException Exc)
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
        /// Overload that also filters on asset type, which is bound as an integer. It returns the
        /// table to the caller, or null on a database error.
        /// </summary>
        public DataTable ObjectGetChildObjectIDs(int ObjectID, CasObjectType assetType)
        {
            NpgsqlCommand command = SetCommand("objectgetchildrenidsbyassettype");
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);

            command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            command.Parameters["p_pobjectid"].Value = ObjectID;

            command.Parameters.Add("p_passettype", NpgsqlDbType.Integer);
            command.Parameters["p_passettype"].Value = (int)assetType;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);
                return dt;
            }
            catch (NpgsqlException Exc)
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
        /// Collects every object of a given subtype into a collection with no owner, and sets no
        /// ParentObject on them. A query with no rows yields an empty collection, while a database
        /// error yields null, so callers can tell the two apart.
        /// </summary>
        public CasObjectCollection ObjectGets(CasObjectType objSubType)
        {
            var command = SetCommand("objectgetsbysubtype");

            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);

            command.Parameters.Add("p_psubtype", NpgsqlDbType.Smallint, 1);

            command.Parameters["p_psubtype"].Value = (byte)objSubType;

            DataTable dt = new DataTable();

            CasObjectCollection col = null;

            try
            {
                adapter.Fill(dt);

                // The collection is created only after Fill succeeds, which keeps null as the
                // failure signal.
                col = new CasObjectCollection();

                foreach (DataRow row in dt.Rows)
                {
                    CasObject _tempObject = CasObject.CreateObject(row, this.OwnerProject);
                    col.Add(_tempObject);
                }

                return col;
            }
            catch (NpgsqlException Exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGets(bySubType): ", Exc));
                }
            }
            finally
            {

                disposeDataItems(command, dt, adapter);
            }

            return null;
        }

        /// <summary>
        /// Uses the same pattern as ObjectGets but filters on object type through objectgetbytype.
        /// It returns an empty collection when nothing matches and null on a database error.
        /// </summary>
        public CasObjectCollection ObjectGetByType(CasObjectType objType)
        {
            var command = SetCommand("objectgetbytype");

            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);

            command.Parameters.Add("p_pobjecttype", NpgsqlDbType.Smallint, 1);

            command.Parameters["p_pobjecttype"].Value = (byte)objType;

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
            catch (NpgsqlException Exc)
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
        /// Asks whether parentID already has a child named name in the current language, which
        /// comes from CasStatics.LANGUAGE_INDEX rather than from a parameter. A null scalar gives
        /// false. A DBNull scalar, or any other exception, is caught, reported and also gives
        /// false, so false means either no clash or a failed check.
        /// </summary>
        public bool ObjectCheckNameExists(string name, int parentID)
        {
            var cmd = SetCommand("objectchecknameexists");

            cmd.Parameters.Add("p_pparentid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pname", NpgsqlDbType.Varchar, 512);
            cmd.Parameters.Add("p_planguageindex", NpgsqlDbType.Integer);

            cmd.Parameters["p_pparentid"].Value = parentID;
            cmd.Parameters["p_pname"].Value = name;
            cmd.Parameters["p_planguageindex"].Value = CasStatics.LANGUAGE_INDEX;

            try
            {
                // Unlike most methods here, the catch below takes every exception type, not just
                // NpgsqlException.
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
        /// Renames a cartridge by id through updatecartridgename. Execution and error handling are
        /// left to commandExecuteNonQuery.
        /// </summary>
        public void UpdateCartridgeName(string cartridgeID, string newName)
        {
            NpgsqlCommand command = SetCommand("updatecartridgename");

            command.Parameters.Add("p_pcartridgeid", NpgsqlDbType.Varchar);
            command.Parameters.Add("p_pcartridgename", NpgsqlDbType.Char);

            command.Parameters["p_pcartridgeid"].Value = cartridgeID;
            command.Parameters["p_pcartridgename"].Value = newName;

            commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Sends oldName and newName to updatemetadataachiveservername together with the
        /// ArchiveServerName field id. Execution and error handling are left to
        /// commandExecuteNonQuery.
        /// </summary>
        public void UpdateArchiveServerNameMetadata(string oldName, string newName)
        {
            NpgsqlCommand command = SetCommand("updatemetadataachiveservername");

            command.Parameters.Add("p_poldname", NpgsqlDbType.Char);
            command.Parameters.Add("p_pnewname", NpgsqlDbType.Char);
            command.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);

            command.Parameters["p_poldname"].Value = oldName;
            command.Parameters["p_pnewname"].Value = newName;
            command.Parameters["p_pfieldid"].Value = (int)CasPropertyType.ArchiveServerName;

            commandExecuteNonQuery(command);
        }

        /// <summary>
        /// Sends the old path, the new path and the new local path to updatemovingpaths, together
        /// with the two field ids that tell the function which metadata fields hold the path and
        /// the local path. Returns true only when commandExecuteIntScalar gives a positive number.
        /// </summary>
        public bool UpdateMovingPath(string strOldPath, string strNewPath, string strNewLocalPath, int strPathFieldID, int strLocalPathFieldID)
        {
            NpgsqlCommand command = SetCommand("updatemovingpaths");

            command.Parameters.AddWithValue("p_poldpath", strOldPath);
            command.Parameters.AddWithValue("p_pnewpath", strNewPath);
            command.Parameters.AddWithValue("p_pnewlocalpath", strNewLocalPath);
            command.Parameters.AddWithValue("p_ppathfieldid", strPathFieldID);
            command.Parameters.AddWithValue("p_plocalpathfieldid", strLocalPathFieldID);

            return commandExecuteIntScalar(command) > 0;
        }

        /// <summary>
        /// Reads the Value_String column of every row that getmovingpaths returns for one field id.
        /// Both an empty result and a database error yield null rather than an empty list, so
        /// callers must check for null before iterating.
        /// </summary>
        private ArrayList GetMovingPaths(int fieldID)
        {
            NpgsqlCommand command = SetCommand("getmovingpaths");
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command);
            command.Parameters.AddWithValue("p_pfieldid", fieldID);

            DataTable dt = new DataTable();
            ArrayList paths = null;
            try
            {
                nullsToDBNull(command);
                adapter.Fill(dt);

                if (dt.Rows.Count == 0)
                {
                    return null;
                }

                // Capacity matches the row count because exactly one string is added per row. A
                // DBNull value becomes an empty string through ToString.
                paths = new ArrayList(dt.Rows.Count);

                foreach (DataRow row in dt.Rows)
                {
                    paths.Add(row["Value_String"].ToString());
                }

            }
            catch (Npgsql.NpgsqlException Exc)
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
            // Passes the MovingSourcePath field id to GetMovingPaths, so the same null-for-empty
            // rule applies.
            return GetMovingPaths((int)CasPropertyType.MovingSourcePath);
        }

        public ArrayList GetMovingProxyPaths()
        {
            // Passes the MovingProxyPath field id to GetMovingPaths, with the same null-for-empty
            // rule.
            return GetMovingPaths((int)CasPropertyType.MovingProxyPath);
        }

        /// <summary>
        /// Reports whether objectgetonarchivedisk returns any row for the disk serial number, which
        /// is checked against both the ArchiveDiskSerialNumber and BackupArchiveDiskSerialNumber
        /// fields. A database error is reported and returns false, the same answer as for an empty
        /// disk.
        /// </summary>
        public bool HasFilesOnArchiveDisk(long diskSerialNumber)
        {
            // Prepare command
            NpgsqlCommand command = SetCommand("objectgetonarchivedisk");

            command.Parameters.AddWithValue("p_pdiskserialnumber", diskSerialNumber);
            command.Parameters.AddWithValue("p_pdiskserialnumberid", (int)CasPropertyType.ArchiveDiskSerialNumber);
            command.Parameters.AddWithValue("p_pdoublecopdiskserialnumberid", (int)CasPropertyType.BackupArchiveDiskSerialNumber);

            // The adapter is built empty and then given the command as its SelectCommand. This has
            // the same effect as passing the command to the constructor.
            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable dt = new DataTable();
            bool hasFiles = false;
            try
            {
                adapter.Fill(dt);

                hasFiles = dt.Rows.Count > 0;
            }
            catch (Npgsql.NpgsqlException Exc)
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
        /// Runs the same query as HasFilesOnArchiveDisk but returns the first column of each row as
        /// an int object id. An empty disk and a failed query both give an empty list, never null.
        /// </summary>
        public ArrayList ObjectGetOnArchiveDisk(long diskSerialNumber)
        {
            ArrayList objectIDs = new ArrayList();
            // Prepare command
            NpgsqlCommand command = SetCommand("objectgetonarchivedisk");

            command.Parameters.AddWithValue("p_pdiskserialnumber", diskSerialNumber);
            command.Parameters.AddWithValue("p_pdiskserialnumberid", (int)CasPropertyType.ArchiveDiskSerialNumber);
            command.Parameters.AddWithValue("p_pdoublecopdiskserialnumberid", (int)CasPropertyType.BackupArchiveDiskSerialNumber);

            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable dt = new DataTable();
            try
            {
                adapter.Fill(dt);

                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToInt32 throws InvalidCastException on a DBNull first column. That
                    // exception is not an NpgsqlException, so it leaves the method after the
                    // finally block runs.
                    objectIDs.Add(Convert.ToInt32(dr[0]));
                }
            }
            catch (Npgsql.NpgsqlException Exc)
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
        /// Chooses the scope of the old-asset search: a disk wins over a disk set, and with neither
        /// given, the search runs across all assets. For example, passing both a disk and a disk
        /// set searches only that disk.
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
        /// Returns ids from objectgetoldassetsonarchivedisk for the disk's serial number, matched
        /// against the ArchiveDiskSerialNumber field. Returns an empty list on a database error.
        /// </summary>
        private ArrayList objectGetOldAssetsByDisk(int count, MtsDisk disk)
        {
            ArrayList objectIDs = new ArrayList();
            
            // Prepare command
            NpgsqlCommand command = SetCommand("objectgetoldassetsonarchivedisk");

            command.Parameters.AddWithValue("p_pdiskserialnumber", disk.SerialNumber);
            command.Parameters.AddWithValue("p_pdiskserialnumberid", (int)CasPropertyType.ArchiveDiskSerialNumber);

            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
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
            catch (Npgsql.NpgsqlException Exc)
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
        /// Runs the per-disk query for each entry of diskSet.DiskList in order and joins the id
        /// lists with AddRange. Ids are not de-duplicated across disks. Each entry is expected to
        /// be an MtsDisk, since a failed as-cast passes null to the per-disk query.
        /// </summary>
        private ArrayList objectGetOldAssetsByDiskSet(int count, MtsDiskSet diskSet)
        {
            ArrayList objectIDs = new ArrayList();

            for (int i = 0; i < diskSet.DiskList.Count; i++)
            {
                MtsDisk disk = diskSet.DiskList[i] as MtsDisk;
                objectIDs.AddRange(objectGetOldAssetsByDisk(count, disk));
            }

            return objectIDs;
        }

        /// <summary>
        /// Calls objectgetoldassets with count as the limit and the Asset type bound as an integer,
        /// and collects the ids from the first column. Returns an empty list on a database error.
        /// </summary>
        private ArrayList objectGetOldAssetsByTotal(int count)
        {
            ArrayList objectIDs = new ArrayList();

            // Prepare command
            NpgsqlCommand command = SetCommand("objectgetoldassets");

            command.Parameters.AddWithValue("p_plimit", count);
            command.Parameters.AddWithValue("p_ptype", (int)CasObjectType.Asset);

            NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();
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
            catch (Npgsql.NpgsqlException Exc)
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
        #endregion
    }
}
