/*
 * Maps CAS field definitions between CasField objects and PostgreSQL, mostly through named
 * procedures passed to SetCommand, and keeps the m_AllFields cache of loaded fields keyed by ID.
 * The add and update paths share one parameter builder: addFieldCmdParams declares the parameter
 * set and setFieldParamCmdValues copies a field's properties into it, with the ID parameter only
 * when the caller supplies the row ID. After a field row is written, follow-up calls save names
 * and descriptions and, on the add paths, properties. Reads build CasField objects from readers or
 * table rows, resolve units, link children to parents and register fields that carry a selected
 * value with OwnerProject. Deletes remove a field's metadata before its row and work child-first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using NpgsqlTypes;

namespace Elnenor.Library.Database
{
    /// <summary>
    ///     CAS FIELDS ROUTINE COLLECTION
    /// </summary>
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Removes every stored property of one field by running the fieldpropertiesdeleteall
        /// procedure. It returns true only when the procedure's integer result is positive, so a
        /// field that had no properties may report false.
        /// </summary>
        public bool FieldDefinitionsDeleteAll(int fieldID)
        {
            var cmd = SetCommand("fieldpropertiesdeleteall");
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pfieldid", NpgsqlDbType.Integer)
            {                
                Value = fieldID
            }); 
            return (commandExecuteIntScalar(cmd) > 0);
        }


        /// <summary>
        /// Declares the full field parameter set on a command, typed for the field procedures. Call
        /// it before setFieldParamCmdValues, which looks each parameter up by name and needs it to
        /// exist already.
        /// </summary>
        private void addFieldCmdParams(Npgsql.NpgsqlCommand m_Command, bool addIDField)
        {
            // The command is cleared first, so a command that already holds parameters does not
            // end up with duplicate names.
            m_Command.Parameters.Clear();
            // Only the update and add-with-ID paths pass true. Plain adds let the database assign
            // the ID.
            if (addIDField)
            {
                m_Command.Parameters.Add("p_pid", NpgsqlDbType.Integer, 4);
            }
            m_Command.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 255);
            m_Command.Parameters.Add("p_pversion", NpgsqlDbType.Varchar, 10);
            m_Command.Parameters.Add("p_pparentid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_punit", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_ptype", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pobjectsapplied", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters.Add("p_pcontroltype", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pselectedvalue", NpgsqlDbType.Varchar, 1024);            
            m_Command.Parameters.Add("p_psystemfield", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pvisible", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_preadonly", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_phidden", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pcopyable", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pbold", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pcolumncount", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pdecimaldigits", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pcolor", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pforfile", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pnotsaveable", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pcopytoarchive", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pisforweb", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pisfavorite", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pissynchronized", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pboundparentfieldid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pdefinitionpackid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pshowrowcount", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pmaxlength", NpgsqlDbType.Integer);
        }

        /// <summary>
        /// Copies a CasField's values into the parameters that addFieldCmdParams declared. The same
        /// addIDField flag must be passed to both methods, or the p_pid lookup will not find its
        /// parameter.
        /// </summary>
        private void setFieldParamCmdValues(Npgsql.NpgsqlCommand m_Command, CasField newField, bool addIDField)
        {
            if (addIDField)
            {
                // This is only reached when the ID parameter was declared, which is the update and
                // add-with-ID paths.
                m_Command.Parameters["p_pid"].Value = newField.ID;
            }
            m_Command.Parameters["p_pguid"].Value = newField.GUID;
            m_Command.Parameters["p_pversion"].Value = newField.Version;
            m_Command.Parameters["p_pparentid"].Value = newField.ParentFieldID;
            m_Command.Parameters["p_punit"].Value = newField.UnitID;
            // Enum values are cast through byte to int so they fit the smallint parameter. An enum
            // value above 255 would wrap during the byte cast.
            m_Command.Parameters["p_ptype"].Value = (int)(byte)newField.Type;
            // ObjectsApplied is stored as a single comma-separated string, limited to the
            // 100-character parameter size.
            m_Command.Parameters["p_pobjectsapplied"].Value = newField.CreateCommaSeperatedString(newField.ObjectsApplied);
            m_Command.Parameters["p_pcontroltype"].Value = (int)(byte)newField.ControlType;
            // A missing selected value is sent as a database NULL instead of an empty string. Any
            // other value is stored as its ToString text.
            if (newField.SelectedValue == null)
            {
                m_Command.Parameters["p_pselectedvalue"].Value = DBNull.Value;
            }
            else
            {
                m_Command.Parameters["p_pselectedvalue"].Value = (newField.SelectedValue).ToString();
            }
            
            m_Command.Parameters["p_psystemfield"].Value = newField.SystemField;
            m_Command.Parameters["p_pvisible"].Value = newField.Visible;
            m_Command.Parameters["p_preadonly"].Value = newField.ReadOnly;
            m_Command.Parameters["p_phidden"].Value = newField.Hidden;
            m_Command.Parameters["p_pcopyable"].Value = newField.Copyable;
            m_Command.Parameters["p_pbold"].Value = newField.BoldFont;
            m_Command.Parameters["p_pcolumncount"].Value = newField.ColumnCount;
            m_Command.Parameters["p_pdecimaldigits"].Value = newField.DecimalDigits;
            // The colour is stored as its packed ARGB integer. ToArgb keeps alpha in the high
            // byte, so opaque colours come out as negative ints.
            m_Command.Parameters["p_pcolor"].Value = newField.Color.ToArgb();
            m_Command.Parameters["p_pforfile"].Value = newField.ForFile;
            m_Command.Parameters["p_pnotsaveable"].Value = newField.NotSaveable;
            m_Command.Parameters["p_pcopytoarchive"].Value = newField.CopyToArchive;
            m_Command.Parameters["p_pisforweb"].Value = newField.IsForWeb;
            m_Command.Parameters["p_pisfavorite"].Value = newField.IsFavorite;
            m_Command.Parameters["p_pissynchronized"].Value = newField.IsSynchronized;
            m_Command.Parameters["p_pboundparentfieldid"].Value = newField.BoundParentFieldID;
            m_Command.Parameters["p_pdefinitionpackid"].Value = newField.DefinitionPackageID;
            m_Command.Parameters["p_pshowrowcount"].Value = newField.ShowRowCount;
            m_Command.Parameters["p_pmaxlength"].Value = newField.MaxLength;
        }
        /// <summary>
        /// Builds and fills the parameter set in one step. The add and update methods call this
        /// with a command from SetCommand.
        /// </summary>
        private void setFieldParamsForAdd(Npgsql.NpgsqlCommand m_Command, CasField newField, bool addIDField)
        {
            addFieldCmdParams(m_Command, addIDField);
            setFieldParamCmdValues(m_Command, newField, addIDField);
        }

        /// <summary>
        /// Deletes one field without touching its children. Metadata rows go first, and the field
        /// row is only removed if that step succeeds, so a failed metadata delete leaves the field
        /// row in place.
        /// </summary>
        private bool deleteTheField(CasField field)
        {
            bool isSucceed = MetadataOfThisFieldDelete(field.ID);
            if (!isSucceed)
                return false;
            var cmd = SetCommand("fielddelete");
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pid", NpgsqlDbType.Integer)
            {                
                Value = field.ID
            });
            // A successful delete is recorded as a field-delete action under the field's display
            // name, with an empty detail string.
            if (commandExecuteIntScalar(cmd) > 0)
            {
                AddAction(CasActionGroup.Field, field.DisplayName, CasActionType.FieldDelete, "");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes a field's stored type and moves its existing metadata values into the column the
        /// new type uses. Number, String and Text fields can be converted. Group, Time, Boolean and
        /// Date fields return false at once.
        /// </summary>
        public bool ChangeFieldType(CasField field, CasFieldType newType)
        {
            // The other methods in this file pass procedure names to SetCommand. Here the text is
            // the start of an SQL statement, so the command type is switched to Text.
            Npgsql.NpgsqlCommand cmd = SetCommand("UPDATE \"METADATA\" SET ");
            cmd.CommandType = CommandType.Text;
            string sSQL = null;
            string sSetNull = null;
            // The flag starts out true. Only the default branches of the inner switches set it to
            // false, which rejects the conversion before any SQL runs.
            var isSameType = true;
            switch (field.Type)
            { 
                case CasFieldType.Group:
                    return false;
                case CasFieldType.Time:
                    return false;
                case CasFieldType.Boolean:
                    return false;
                case CasFieldType.Date:
                    return false;
                case CasFieldType.Number:
                    switch (newType)
                    { 
                        case CasFieldType.String:
                            sSQL = "\"Value_String\"";
                            // Each conversion also sets the control type that matches the new
                            // type. Those changes are held on the field object and are only saved
                            // by the FieldUpdate call at the end.
                            field.ControlType = CasControlType.TextBox;
                            break;
                        case CasFieldType.Text:
                            sSQL = "\"Value_String\"";
                            field.ControlType = CasControlType.MemoBox;
                            break;
                        case CasFieldType.Time:
                            isSameType = true;
                            break;
                        default:
                            isSameType = false;
                            break;
                    }
                    // The source column is appended after the target column. For Number to String,
                    // sSQL becomes "Value_String" = "Value_Number", and "Value_Number" is then set
                    // to NULL.
                    sSQL += " = \"Value_Number\"";
                    sSetNull = "\"Value_Number\"";
                    break;
                case CasFieldType.String:
                    switch (newType)
                    {
                        case CasFieldType.Number:
                            sSQL = "\"Value_Number\"";
                            field.ControlType = CasControlType.NumericBox;
                            break;
                        case CasFieldType.Text:
                            sSQL = "\"Value_String\"";
                            field.ControlType = CasControlType.MemoBox;
                            break;
                        case CasFieldType.String:
                            isSameType = true;
                            break;
                        default:
                            isSameType = false;
                            break;
                    }
                    sSQL += " = \"Value_String\"";
                    sSetNull = "\"Value_String\"";
                    break;
                case CasFieldType.Text:
                    switch (newType)
                    {
                        case CasFieldType.Number:
                            sSQL = "\"Value_Number\"";
                            field.ControlType = CasControlType.NumericBox;
                            break;
                        case CasFieldType.String:
                            sSQL = "\"Value_String\"";
                            field.ControlType = CasControlType.TextBox;
                            break;
                        case CasFieldType.Text:
                            isSameType = true;
                            break;
                        default:
                            isSameType = false;
                            break;
                    }
                    sSQL += " = \"Value_String\"";
                    sSetNull = "\"Value_String\"";
                    break;
            }
            if (!isSameType)
            {
                return false;
            }
            // The finished statement has the form UPDATE "METADATA" SET target = source , source =
            // NULL WHERE "FieldID" = id. For field 7 going from Number to String, that copies each
            // value into "Value_String" and clears "Value_Number".
            cmd.CommandText += sSQL;
            cmd.CommandText += " , " + sSetNull + " = NULL";
            // The field ID is an int, so it is concatenated into the SQL text directly rather than
            // passed as a parameter.
            cmd.CommandText += " WHERE \"FieldID\" = " + field.ID.ToString();
            // String and Text both keep their values in "Value_String", so a conversion between
            // them skips the SQL and only changes the field definition.
            var sameTypeString = (field.Type == CasFieldType.String && newType == CasFieldType.Text);
            sameTypeString = sameTypeString || (field.Type == CasFieldType.Text && newType == CasFieldType.String);
            if (!sameTypeString)
                isSameType = commandExecuteIntScalar(cmd) > 0;
            if (!isSameType)
            {
                return false;
            }
            // The new type is set on the object before FieldUpdate saves the definition row and
            // the control type chosen above. The result of that save is returned.
            field.Type = newType;
            return FieldUpdate(field);
        }

        /// <summary>
        /// Removes every field definition through the fielddeleteall procedure. It returns true
        /// when the procedure's scalar result is positive.
        /// </summary>
        public bool FieldDeleteAll()
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fielddeleteall");
            return commandExecuteIntScalar(cmd) > 0;
        }

        /// <summary>
        /// It will add map field to fileds with all child fields associated with it..
        /// </summary>
        /// <param name="_rootField"></param>
        /// <returns></returns>
        public bool FieldAddMap(CasField _rootField)
        {
            // The root is added before its children, so the root's new ID already exists when each
            // child row is written.
            var val = FieldAdd(_rootField);

            if (_rootField.ChildFields == null)
                return val;

            foreach (CasField childField in _rootField.ChildFields)
            {
                // The recursion is depth-first, so each child's own ChildFields are added before
                // the next sibling.
                val = FieldAddMap(childField);
            }
            return val;

        }

        /// <summary>
        /// Inserts a new field and lets the database assign its ID. On success the names,
        /// descriptions and properties are saved and the field is cached.
        /// </summary>
        public bool FieldAdd(CasField newField)
        {
            // A field with no GUID gets a fresh one before the insert, so the caller's object ends
            // up carrying the GUID that was stored.
            if (newField.GUID == null)
            {
                newField.GUID = System.Guid.NewGuid().ToString();
            }
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldadd");
            setFieldParamsForAdd(cmd, newField, false);
            // The procedure's scalar result becomes the field's ID, and Order is seeded from that
            // same number. For example, a returned ID of 42 gives Order 42.
            newField.ID = commandExecuteIntScalar(cmd);
            newField.Order = newField.ID;
            if (newField.ID > 0)
            {
                // If saving the names fails, the method returns false even though the field row
                // was already inserted, and the field is not put in the cache.
                if (!FieldSetNamesAndDesc(newField))
                    return false;
                FieldPropertiesSaveAll(newField);
            }

            // The cache check uses -1 as the failure value. The ContainsKey guard keeps an
            // existing entry with the same ID unchanged instead of throwing on a duplicate key.
            if (newField.ID != -1)
            {
                lock (m_AllFields)
                {
                    if (!m_AllFields.ContainsKey(newField.ID))
                    {
                        m_AllFields.Add(newField.ID, newField);
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Imports field definitions from a DataTable. Each row must carry a GUID to be used. The
        /// row's own ID is kept through FieldAddWithID, and then names and each property are
        /// written.
        /// </summary>
        public void FieldAdd(DataTable dt)
        {
            try
            {
                // Only NpgsqlException is caught, and the catch sits outside the loop. A database
                // error therefore stops the import at that row, and the rows before it stay
                // imported.
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["GUID"] != DBNull.Value)
                    {
                        CasField field = new CasField(dr);
                        if (FieldAddWithID(field))
                        {
                            // FieldAddWithID already saves names when the ID is positive. This
                            // second call writes them again for each imported row.
                            FieldSetNamesAndDesc(field);
                            if (field.Properties != null)
                            {
                                foreach (var key in field.Properties.Keys)
                                {
                                    // Each property is written as a key/value string pair, so
                                    // property values are stored as their ToString text.
                                    FieldPropertiesSet(field.ID, key.ToString(), field.Properties[key].ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldAdd(dt): ", sqlEx));
                }
            }
        }

        /// <summary>
        /// Inserts a field using the caller's ID instead of a generated one. Success is taken from
        /// the procedure's scalar result, while the follow-up saves depend on the ID that was
        /// already set on the object.
        /// </summary>
        public bool FieldAddWithID(CasField newField)
        {
            if (newField.GUID == null)
            {
                newField.GUID = System.Guid.NewGuid().ToString();
            }
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldaddwithid");
            setFieldParamsForAdd(cmd, newField, true);
            bool isSucceed = commandExecuteIntScalar(cmd) > 0;
            // Names and properties are saved whenever the preset ID is positive, even if the
            // insert result was not positive.
            if (newField.ID > 0)
            {
                if (!FieldSetNamesAndDesc(newField))
                    return false;
                FieldPropertiesSaveAll(newField);
            }
            return isSucceed;
        }

        /// <summary>
        /// Looks in the m_AllFields cache under its lock when useCache is true. A miss, or useCache
        /// false, reads from the database through FieldGet(int), and that result is not added to
        /// the cache.
        /// </summary>
        public CasField FieldGet(int ID, bool useCache)
        {
            if (useCache)
            {
                lock (m_AllFields)
                {
                    if (m_AllFields.ContainsKey(ID))
                    {
                        return m_AllFields[ID];
                    }
                }
            }
            return FieldGet(ID);
        }

        /// <summary>
        /// Reads a single field by ID and resolves its unit when UnitID is positive. It returns
        /// null when no row matches or when a database error is reported.
        /// </summary>
        public CasField FieldGet(int ID)
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldget");
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pid", NpgsqlDbType.Integer)
            {                
                Value = ID
            });
            // The reader is opened before the try block, so an exception thrown while opening it
            // is not handled by the catch clauses below.
            Npgsql.NpgsqlDataReader dataReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
            CasField field = null;
            try
            {

                if (dataReader.Read())
                {
                    field = new CasField(dataReader);
                    if (field.UnitID > 0)
                        field.Unit = UnitGet(field.UnitID);
                }
                return field;
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", sqlEx));
                }
            }
            finally
            {
                // The finally block disposes the command and reader on every path, including the
                // early return of the found field.
                disposeDataItems(cmd, null, null, dataReader);
            }
            return null;            
        }

        /// <summary>
        /// Does the same as FieldGet(int) but looks the field up by GUID through fieldgetwithguid.
        /// The GUID is passed as a varchar of up to 255 characters.
        /// </summary>
        public CasField FieldGet(string GUID)
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldgetwithguid");
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pguid", NpgsqlDbType.Varchar, 255)
            {
                Value = GUID
            }); 
            Npgsql.NpgsqlDataReader dataReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
            CasField field = null;
            try
            {

                if (dataReader.Read())
                {
                    field = new CasField(dataReader);
                    if (field.UnitID > 0)
                        field.Unit = UnitGet(field.UnitID);
                }
                return field;
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldGet: ", sqlEx));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, dataReader);
            }
            return null;
            
        }

        /// <summary>
        /// Reloads the direct children of one field from the database into its ChildFields. Each
        /// child gets its unit and a back-reference to its parent. A null field is ignored.
        /// </summary>
        public void FieldGetChilds(CasField field)
        {
            if (field == null)
            {
                return;
            } 
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldgetchilds");
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pid", NpgsqlDbType.Integer)
            {                
                Value = field.ID
            }); 
            Npgsql.NpgsqlDataReader dataReader = null; 
            try
            {
                nullsToDBNull(cmd);
                dataReader = cmd.ExecuteReader(CommandBehavior.Default); 
                // The existing collection is cleared rather than replaced, so code holding the
                // same CasFieldCollection sees the reloaded children. A database error partway
                // through leaves the collection partly filled.
                if (field.ChildFields == null) field.ChildFields = new CasFieldCollection();
                field.ChildFields.Clear();
                while (dataReader.Read())
                {
                    CasField childField = new CasField(dataReader);
                    if (childField.UnitID > 0)
                        childField.Unit = UnitGet(childField.UnitID);
                    childField.ParentField = field;
                    field.ChildFields.Add(childField);
                    // Group children are never registered. For other children, removing by GUID
                    // before adding keeps one entry per GUID in
                    // OwnerProject.FieldsWithSelectedValue when the children are reloaded.
                    if (childField.SelectedValue != null && childField.Type != CasFieldType.Group)
                    {
                        OwnerProject.FieldsWithSelectedValue.Remove(childField.GUID);
                        OwnerProject.FieldsWithSelectedValue.Add(childField); 
                    }    
                    // A freshly loaded child counts as unchanged, even though setting ParentField
                    // above may have marked it dirty.
                    childField.IsDirty = false;
                }
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsFieldGetChilds- GetChildFields of '" + field.DisplayName + "': ", sqlEx));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, dataReader);
            }
        }

        /// <summary>
        /// Please use only for the fields not mapped vocabulary fields...
        /// First delete all its child fields then delete the provided field.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public bool FieldDelete(CasField field)
        {
            bool bSucceed;
            if (field.ChildFields != null)
            {
                foreach (CasField childField in field.ChildFields)
                {
                    bSucceed = FieldDelete(childField);
                    if (!bSucceed)
                    {
                        return false;
                    }
                }
            }
            bSucceed = deleteTheField(field);
            return bSucceed;
            
        }

        /// <summary>
        /// Deletes only the given field and its metadata, leaving its children's rows untouched.
        /// </summary>
        public bool FieldDeleteSingle(CasField field)
        {
            return deleteTheField(field);
        }

        /// <summary>
        /// Loads every field definition, rebuilds the m_AllFields cache from them and links each
        /// Group or Set field to its children. The supplied rootField object takes the place of the
        /// loaded copy with the same ID.
        /// </summary>
        public void FieldsGetAll(CasField rootField)
        {
            
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldgetall");
            DataTable dt = new DataTable(); 
            List<CasField> lst = null;
            try
            {
                int r;
                using (var da = new Npgsql.NpgsqlDataAdapter(cmd))
                {
                    da.Fill(dt);
                    //Lets fill them in one loop,
                    DataRowCollection rows = dt.Rows;
                    lst = new List<CasField>(rows.Count + 10);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        DataRow dr = rows[i];

                        CasField newfld = new CasField(dr);
                        // Duplicates are dropped with List.Contains, which relies on CasField's
                        // equality, and the first copy is kept.
                        if (!lst.Contains(newfld))
                            lst.Add(newfld);
                    }
                }
                //There comes a trick for the project file
                //Project file's ParentField's ParentField must be the project itself otherwise we cannot have the candidates for the file
                r = lst.FindIndex(f => f.ID == rootField.ID);
                // When the root's ID is not among the loaded rows, the list is left unchanged and
                // rootField is not cached.
                if (r >= 0)
                    lst[r] = rootField;
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                // If the fill fails, the method returns and the cached fields are left as they
                // were. The informer is also assumed to be registered here.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldsGetAll: ", sqlEx));
                return;
            }
            finally
            {
                // The table is disposed here, after the CasField objects were built from its rows,
                // and before the cache is rebuilt from the list.
                disposeDataItems(cmd, dt);
            }

            // Now lets fill the dictionary. sorted lists is great but some serious performance problems during Add and at find
            // So we decided to use a dictionary
            lock (m_AllFields)
            {
                // The cache is cleared and refilled inside one lock, so FieldGet and FieldAdd
                // never see it half rebuilt. A duplicate ID in the list would make Add throw after
                // the clear.
                m_AllFields.Clear();
                for (int i = 0; i < lst.Count; i++)
                {
                    var item = lst[i];
                    m_AllFields.Add(item.ID, item);
                    //----UNIT SETTING------
                    if (item.UnitID > 0)
                        item.Unit = UnitGet(item.UnitID);
                    if (item.SelectedValue != null && item.Type != CasFieldType.Group)
                    {
                        OwnerProject.FieldsWithSelectedValue.Remove(item.GUID);
                        OwnerProject.FieldsWithSelectedValue.Add(item);
                    }
                    item.IsDirty = false;
                    // Only Group and Set fields collect children. An existing collection is
                    // cleared first, so an existing root's ChildFields gets no duplicates. The
                    // Where scan costs O(n) for each container.
                    if (item.Type == CasFieldType.Group || item.Type == CasFieldType.Set)
                    {
                        if (item.ChildFields == null) item.ChildFields = new CasFieldCollection();
                        CasFieldCollection chlds = item.ChildFields;
                        chlds.Clear();
                        var _parentId = item.ID;
                        // Children are matched only by ParentFieldID within this same list. A
                        // field whose parent is not a Group or Set is cached but is not attached
                        // to any parent.
                        foreach (CasField childField in lst.Where(f => f.ParentFieldID == _parentId))
                        {
                            childField.ParentField = item;
                            chlds.Add(childField);
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Moves a field under a new parent, sending the field's current Order as a double. The
        /// caller sets Order first, and the in-memory ParentField and ChildFields are not changed
        /// here.
        /// </summary>
        public bool FieldMove(CasField field, CasField parentField)
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldmove");
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pid", NpgsqlDbType.Integer)
            {                
                Value = field.ID
            }); 
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pparentid", NpgsqlDbType.Integer)
            {                
                Value = parentField.ID
            }); 
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_porder", NpgsqlDbType.Double)
            {                
                Value = field.Order
            });
            return commandExecuteIntScalar(cmd) > 0;
        }

        /// <summary>
        /// Returns the result of the fieldgetfilefields procedure as a DataSet. The adapter and its
        /// command are disposed once the fill completes.
        /// </summary>
        public DataSet GetFileFields()
        {
            DataSet ds = new DataSet();
            Npgsql.NpgsqlDataAdapter da = new Npgsql.NpgsqlDataAdapter(SetCommand("fieldgetfilefields"));
            // The fill is not wrapped in a try block, so a database error here goes straight to
            // the caller.
            da.Fill(ds);

            disposeDataItems(da.SelectCommand, null, da);

            return ds;
        }

        /// <summary>
        /// Rewrites a field's definition row using its existing ID and then saves its names and
        /// descriptions. Properties are not saved here, unlike on the add paths.
        /// </summary>
        public bool FieldUpdate(CasField field)
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldupdate");
            setFieldParamsForAdd(cmd, field, true);            
            bool bSucceed = commandExecuteIntScalar(cmd) > 0;
            if (bSucceed)
               FieldSetNamesAndDesc(field);
            return bSucceed;
        }

        /// <summary>
        /// Returns the fields whose applied-objects entry matches the given object type. The result
        /// is null when nothing matches or when an error is reported, and these fields are not
        /// given units or linked to parents.
        /// </summary>
        public CasFieldCollection FieldsLoadObjectApplied(string strType)
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldgetsbyobjecttype"); ;
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pobjecttype", NpgsqlDbType.Varchar, 255)
            {                
                Value = strType
            }); 
            CasFieldCollection fieldCollection = null;
            Npgsql.NpgsqlDataReader dataReader = null;
            try
            {
                nullsToDBNull(cmd);
                dataReader = cmd.ExecuteReader(CommandBehavior.Default); 
                if (dataReader.HasRows)
                {
                    fieldCollection = new CasFieldCollection();
                    while (dataReader.Read())
                    {
                        CasField field = new CasField(dataReader);
                        fieldCollection.Add(field);
                    }
                }
                return fieldCollection;
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                // Unlike the other reads, this handler uses the informer without first checking
                // that the service is registered.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(sqlEx));
            }
            finally
            {
                disposeDataItems(cmd, null, null, dataReader);
            }
            return fieldCollection;
        }

        /// <summary>
        /// Facilitates user based field security assignments.
        /// </summary>
        /// <param name="security"></param>
        public void FieldSecuritySet(CasFieldSecurity security)
        {
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldsecurityset");
            try
            { 
                cmd.Parameters.AddWithValue("p_pfieldid", security.FieldID); 
                cmd.Parameters.AddWithValue("p_puserid", security.UserGUID);  
                cmd.Parameters.AddWithValue("p_pread", security.Read);
                cmd.Parameters.AddWithValue("p_pedit", security.Edit);
                cmd.Parameters.AddWithValue("p_pdelete", security.Delete);
                // nullsToDBNull runs after all the values are set, so it sees every parameter
                // before the command executes.
                nullsToDBNull(cmd);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            { 
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
            finally
            {
                disposeDataItems(cmd);
            }

        }

        /// <summary>
        /// Facilitates user based field security assignments deletion.
        /// </summary>
        /// <param name="security"></param>
        public void FieldSecurityDelete(CasFieldSecurity security)
        {
            security.Read = true;
            security.Edit = true;
            security.Delete = true;
            FieldSecuritySet(security);
        }

        /// <summary>
        /// Returns the stored rights of a user on a field. The object from the constructor is
        /// returned unchanged when no row matches or when a database error is reported.
        /// </summary>
        public CasFieldSecurity FieldSecurityGet(int fieldID , string userGUID)
        {
            CasFieldSecurity security = new CasFieldSecurity(fieldID, userGUID);
            Npgsql.NpgsqlCommand cmd = SetCommand("fieldsecurityget");
            Npgsql.NpgsqlDataAdapter da;
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_pfieldid", NpgsqlDbType.Integer)
            {                
                Value = fieldID
            });
            cmd.Parameters.Add(new Npgsql.NpgsqlParameter("p_puserguid", NpgsqlDbType.Varchar)
            {
                Value = userGUID
            });

            try
            {
                using (DataTable dt = new DataTable())
                {
                    using (da = new Npgsql.NpgsqlDataAdapter(cmd))
                    {
                        nullsToDBNull(cmd);
                        // Only the first row is applied when the procedure returns more than one.
                        if (da.Fill(dt) > 0)
                            security.AssignValues(dt.Rows[0]); 
                    }
                } 
            }
            catch (Npgsql.NpgsqlException sqlEx)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldSecurityGet", sqlEx));
                }
            }
            finally
            {
                // Only the command is disposed here, because the adapter and table were already
                // disposed by their using blocks.
                disposeDataItems(cmd);
            }
            return security;
        }
    }
}
