/*
 * Reads and writes fields, field properties, definition packages, field definitions and project
 * languages through the CasSQLDatabase connection. Each method builds a command with SetCommand,
 * usually for a stored procedure and sometimes for a text query, fills its parameters from a model
 * object, and runs it. The result comes back as a model object, an ArrayList, a Hashtable or a
 * bool. Most read methods catch SqlException, pass it to the IApplicationInformer from
 * ServiceLocator, and then return null or leave the target collection empty. Adding a field builds
 * its parameters with addFieldCmdParams and setFieldParamCmdValues, then writes its names and
 * properties. FieldAdd also stores the new field in the m_AllFields cache, which FieldGet reads
 * under the same lock.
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
    /// Fields, field properties, definition packages and definitions, languages.
    /// </summary>
    public sealed partial class CasSQLDatabase
    {
        public bool FieldSetNamesAndDesc(CasField field)
        {
            // All twelve language parameters are declared before any value is set, so the loops
            // below can address any slot by name.
            SqlCommand objCommand = SetCommand("FieldLangSet");
            objCommand.Parameters.Add(new SqlParameter("@pFieldID", SqlDbType.Int));

            objCommand.Parameters.Add(new SqlParameter("@pname_0", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pname_1", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pname_2", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pname_3", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pname_4", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pname_5", SqlDbType.NVarChar));

            objCommand.Parameters.Add(new SqlParameter("@pdescription_0", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pdescription_1", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pdescription_2", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pdescription_3", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pdescription_4", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pdescription_5", SqlDbType.NVarChar));

            // Every slot starts as DBNull so that a language missing from the dictionaries is sent
            // as an explicit SQL NULL. SqlClient treats a parameter whose Value is still null as
            // not supplied, which a procedure expecting it rejects.
            objCommand.Parameters["@pname_0"].Value = DBNull.Value;
            objCommand.Parameters["@pname_1"].Value = DBNull.Value;
            objCommand.Parameters["@pname_2"].Value = DBNull.Value;
            objCommand.Parameters["@pname_3"].Value = DBNull.Value;
            objCommand.Parameters["@pname_4"].Value = DBNull.Value;
            objCommand.Parameters["@pname_5"].Value = DBNull.Value;

            objCommand.Parameters["@pdescription_0"].Value = DBNull.Value;
            objCommand.Parameters["@pdescription_1"].Value = DBNull.Value;
            objCommand.Parameters["@pdescription_2"].Value = DBNull.Value;
            objCommand.Parameters["@pdescription_3"].Value = DBNull.Value;
            objCommand.Parameters["@pdescription_4"].Value = DBNull.Value;
            objCommand.Parameters["@pdescription_5"].Value = DBNull.Value;

            // field.ID must already be the stored ID. For that reason FieldAdd calls this only
            // after the insert has returned an ID above zero.
            objCommand.Parameters["@pFieldID"].Value = field.ID;

            foreach (KeyValuePair<int, string> language in field.Names)
            {
                // Null and empty names are skipped, so their slots stay NULL rather than being
                // stored as empty strings.
                if (!string.IsNullOrEmpty(language.Value))
                {
                    // The parameter name is built from the dictionary key, for example key 3
                    // selects "@pname_3".
                    objCommand.Parameters["@pname_" + language.Key].Value = language.Value;
                }
            }

            // Descriptions follow the same rule as names. For example, key 0 with text "Size" sets
            // "@pdescription_0", and an empty text leaves that slot NULL.
            foreach (KeyValuePair<int, string> description in field.Descriptions)
            {
                if (!string.IsNullOrEmpty(description.Value))
                {
                    objCommand.Parameters["@pdescription_" + description.Key].Value = description.Value;
                }
            }

            // The bool from commandExecuteNonQuery is passed through unchanged. FieldAdd and
            // FieldAddWithID stop and return false when it is false.
            return commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Returns null when no package has this ID or when the query raises an SqlException.
        /// The error is reported to the message service and not rethrown.
        /// </summary>
        public MtsFieldDefinitionPackage FieldDefPackagesGet(int packageID)
        {
            MtsFieldDefinitionPackage package = null;
            SqlDataReader reader = null;

            // Only the package ID is sent. Every other attribute is read back from the result row.
            SqlCommand objCommand = SetCommand("FieldDefPackagesGet");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));

            objCommand.Parameters["@pPackageID"].Value = packageID;

            try
            {
                // SingleRow asks for at most one row. The loop below still overwrites package on
                // every row read, so if several rows arrived the last one would win.
                reader = objCommand.ExecuteReader(CommandBehavior.SingleRow);
                if (reader != null)
                {
                    // Columns are read by position: 0 ID, 1 name, 2 content type, 3 type, then the
                    // system, hidden and editable flags. The procedure's column order must match.
                    // A NULL in any of these columns makes the typed getter throw an exception
                    // that is not a SqlException, and that exception passes the catch below.
                    while (reader.Read())
                    {
                        package = new MtsFieldDefinitionPackage();
                        package.ID = reader.GetInt32(0);
                        package.Name = reader.GetString(1);
                        package.ContentType = (MtsDefPackageContentType)reader.GetInt32(2);
                        package.Type = (MtsDefPackageType)reader.GetInt32(3);
                        package.IsSystem = reader.GetBoolean(4);
                        package.IsHidden = reader.GetBoolean(5);
                        package.IsEditable = reader.GetBoolean(6);
                    }
                }
            }
            catch (SqlException e)
            {
                // The informer is used without a null check here, so it must be registered before
                // this method can report an error.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, null, null, reader);
            }

            return package;
        }

        /// <summary>
        /// Returns the packages of one content type as an untyped ArrayList of
        /// MtsFieldDefinitionPackage, each built from a DataRow. The list is empty when no rows
        /// match and null when Fill raises a SqlException.
        /// </summary>
        public ArrayList FieldDefPackagesGetAll(MtsDefPackageContentType packageContentType)
        {
            // None means no filter, and the unfiltered overload handles it, so None is never sent
            // as a content type value.
            if (packageContentType == MtsDefPackageContentType.None)
            {
                return FieldDefPackagesGetAll();
            }

            // The adapter is built on the command before the content-type parameter is added. This
            // works because the adapter only runs the command when Fill is called.
            SqlCommand objCommand = SetCommand("FieldDefPackagesGetAllByType");
            DataTable dataTable = new DataTable();
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);

            objCommand.Parameters.Add(new SqlParameter("@pContentType", SqlDbType.Int));
            objCommand.Parameters["@pContentType"].Value = (int)packageContentType;

            ArrayList list = null;

            try
            {
                objAdap.Fill(dataTable);

                // The list is created only after Fill succeeds. This is what lets a caller tell a
                // failed query (null) apart from a query with no packages (empty list).
                list = new ArrayList();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new MtsFieldDefinitionPackage(row));
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, dataTable, objAdap);
            }

            return list;
        }

        /// <summary>
        /// Returns every package regardless of content type, with the same null-on-error and
        /// empty-on-no-rows results as the filtered overload.
        /// </summary>
        public ArrayList FieldDefPackagesGetAll()
        {
            SqlCommand objCommand = SetCommand("FieldDefPackagesGetAll");
            DataTable dataTable = new DataTable();
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);

            ArrayList list = null;

            try
            {
                objAdap.Fill(dataTable);

                list = new ArrayList();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new MtsFieldDefinitionPackage(row));
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, dataTable, objAdap);
            }

            return list;
        }

        /// <summary>
        /// Overwrites all stored attributes of the package with this ID. True means the procedure
        /// ran without an error.
        /// </summary>
        public bool FieldDefPackagesUpdate(MtsFieldDefinitionPackage package)
        {
            SqlCommand objCommand = SetCommand("FieldDefPackagesUpdate");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pName", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pContentType", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt));
            objCommand.Parameters.Add(new SqlParameter("@pIsSystem", SqlDbType.Bit));
            objCommand.Parameters.Add(new SqlParameter("@pIsHidden", SqlDbType.Bit));
            objCommand.Parameters.Add(new SqlParameter("@pIsEditable", SqlDbType.Bit));
            objCommand.Parameters["@pName"].Value = package.Name;

            objCommand.Parameters["@pPackageID"].Value = package.ID;
            objCommand.Parameters["@pContentType"].Value = (int)package.ContentType;
            // @pType is declared as TinyInt, so the enum's integer value must fit in 0 to 255 for
            // SqlClient to convert it.
            objCommand.Parameters["@pType"].Value = (int)package.Type;
            objCommand.Parameters["@pIsSystem"].Value = package.IsSystem;
            objCommand.Parameters["@pIsHidden"].Value = package.IsHidden;
            objCommand.Parameters["@pIsEditable"].Value = package.IsEditable;

            return commandExecuteNonQuery(objCommand);
        }

        public bool FieldDefPackagesAdd(MtsFieldDefinitionPackage package)
        {
            // Inserts a new package and writes the ID produced by the database back into
            // package.ID. Any ID the caller set before is ignored.
            SqlCommand objCommand = SetCommand("FieldDefPackagesAdd");
            objCommand.Parameters.Add(new SqlParameter("@pName", SqlDbType.NVarChar));
            objCommand.Parameters.Add(new SqlParameter("@pContentType", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt));
            objCommand.Parameters.Add(new SqlParameter("@pIsSystem", SqlDbType.Bit));
            objCommand.Parameters.Add(new SqlParameter("@pIsHidden", SqlDbType.Bit));
            objCommand.Parameters.Add(new SqlParameter("@pIsEditable", SqlDbType.Bit));
            objCommand.Parameters["@pName"].Value = package.Name;

            objCommand.Parameters["@pContentType"].Value = (int)package.ContentType;
            objCommand.Parameters["@pType"].Value = (int)package.Type;
            objCommand.Parameters["@pIsSystem"].Value = package.IsSystem;
            objCommand.Parameters["@pIsHidden"].Value = package.IsHidden;
            objCommand.Parameters["@pIsEditable"].Value = package.IsEditable;

            package.ID = commandExecuteIntScalar(objCommand);
            // Every negative result is replaced by -5, while zero is kept. For example, a scalar
            // of -1 leaves package.ID at -5 and the method returns false; a scalar of 12 leaves 12
            // and returns true.
            if (package.ID < 0)
            {
                package.ID = -5;
            }

            // Zero also counts as failure, because only strictly positive IDs are accepted.
            return package.ID > 0;
        }

        /// <summary>
        /// Deletes the package by ID and reports success when the procedure runs without an
        /// error.
        /// </summary>
        public bool FieldDefPackageDelete(MtsFieldDefinitionPackage package)
        {
            // Only package.ID is sent. The other attributes of the object play no part in the
            // delete.
            SqlCommand objCommand = SetCommand("FieldDefPackagesDelete");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));

            objCommand.Parameters["@pPackageID"].Value = package.ID;

            return commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Loads every stored property of a field into a Hashtable keyed by the property key.
        /// Binary values come from ValueImg and text values from ValueStr. Null is returned when
        /// there are no rows, on a SqlException, and when the thread is aborted.
        /// </summary>
        public Hashtable FieldPropertiesGetAll(int fieldID)
        {
            SqlCommand objCommand = SetCommand("FieldPropertiesGetAll");
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);
            objCommand.Parameters.AddWithValue("@pFieldID", fieldID);

            DataTable dt = new DataTable();
            try
            {
                objAdap.Fill(dt);
                // The rows are already in dt, so the command and adapter are released before the
                // loop. The finally block calls disposeDataItems again together with dt.
                disposeDataItems(objCommand, null, objAdap);
                if (dt.Rows.Count == 0)
                {
                    return null;
                }

                Hashtable attributes = new Hashtable();
                // Hashtable.Add throws on a repeated key. Two rows with the same key therefore end
                // the method with an ArgumentException, which is not caught here.
                foreach (DataRow dr in dt.Rows)
                {
                    // ValueImg wins over ValueStr. A row with both columns NULL adds no entry, so
                    // such a key is simply absent from the result.
                    if (dr["ValueImg"] != DBNull.Value)
                    {
                        attributes.Add(dr["Key"].ToString(), dr["ValueImg"]);
                    }
                    else if (dr["ValueStr"] != DBNull.Value)
                    {
                        attributes.Add(dr["Key"].ToString(), dr["ValueStr"]);
                    }
                }
                dt.Dispose();

                return attributes;
            }
            catch (ThreadAbortException)
            {
                // Do nothing
            }
            catch (SqlException nex)
            {
                // Unlike the package and definition readers, this checks that an informer is
                // registered before reporting, so a missing informer does not turn a SQL error
                // into a NullReferenceException.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                                                         new MtsExceptionArg("ObjectPropertiesGetAll: ", nex));
                }
            }
            finally
            {
                disposeDataItems(objCommand, dt, objAdap);
            }
            return null;
        }

        /// <summary>
        /// Returns the stored value of one property key: a byte value from ValueImg if present,
        /// otherwise the string from ValueStr. A missing key, a row with both columns NULL and a
        /// SQL error all give null, so a caller cannot tell them apart.
        /// </summary>
        public object FieldPropertiesGet(int fieldID, string key)
        {
            SqlCommand objCommand = SetCommand("FieldPropertiesGet");
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);
            objCommand.Parameters.AddWithValue("@pFieldID", fieldID);
            objCommand.Parameters.AddWithValue("@pKey", key);

            DataTable dt = new DataTable();
            try
            {
                objAdap.Fill(dt);
                // Only the first row is used. Any further rows for the same key are ignored.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    if (row["ValueImg"] != DBNull.Value)
                    {
                        return row["ValueImg"];
                    }
                    else if (row["ValueStr"] != DBNull.Value)
                    {
                        return row["ValueStr"];
                    }
                }
                // This return sits inside the try, so the finally block still releases the
                // command, table and adapter. On .NET Framework a ThreadAbortException caught
                // below is raised again at the end of its catch, so the null return after it is
                // not reached in that case.
                return null;
            }
            catch (ThreadAbortException)
            {
                // Do nothing
            }
            catch (SqlException nex)
            {
                // Signal error
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                                                         new MtsExceptionArg("ObjectPropertiesGet: ", nex));
                }
            }
            finally
            {
                disposeDataItems(objCommand, dt, objAdap);
            }
            return null;
        }

        /// <summary>
        /// Stores one property value. A byte array goes to the image column, and any other value is
        /// turned into text. Null or an empty string deletes the key instead and always returns
        /// true, whatever the delete did.
        /// </summary>
        public bool FieldPropertiesSet(int fieldID, string key, object value)
        {
            // The empty-string test applies to strings only. For example, "" deletes the key,
            // while " " and the integer 0 are stored.
            if (value == null || ((value as string) != null && value.ToString() == ""))
            {
                // Deleting row
                FieldPropertiesDelete(fieldID, key);
                return true;
            }

            SqlCommand objCommand = SetCommand("FieldPropertiesSet");
            objCommand.Parameters.AddWithValue("@pFieldID", fieldID);
            objCommand.Parameters.AddWithValue("@pKey", key);
            objCommand.Parameters.Add("@pValueStr", SqlDbType.NText);
            objCommand.Parameters.Add("@pValueImg", SqlDbType.Image);
            // Both value columns start as NULL, so a stored row holds at most one of them. This
            // matches the getters, which check ValueImg first.
            objCommand.Parameters["@pValueImg"].Value = DBNull.Value;
            objCommand.Parameters["@pValueStr"].Value = DBNull.Value;
            // Only a real byte[] takes the image path. A string that looks like binary data is
            // stored as text.
            if (value is byte[])
            {
                objCommand.Parameters["@pValueImg"].Value = ObjectToByteArray(value);
            }
            else
            {
                // Non-binary values are stored through Convert.ToString. For example, 5 becomes
                // "5" and true becomes "True", and FieldPropertiesGet later returns these as
                // strings, not as their original types.
                objCommand.Parameters["@pValueStr"].Value = Convert.ToString(value);
            }

            return commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Removes all properties of the field. The result of the command is discarded, so the
        /// caller gets no sign of failure.
        /// </summary>
        public void FieldPropertiesDeleteAll(int fieldID)
        {
            SqlCommand objCommand = SetCommand("FieldPropertiesDeleteAll");
            objCommand.Parameters.AddWithValue("@pFieldID", fieldID);

            commandExecuteNonQuery(objCommand);
        }

        public void FieldPropertiesDelete(int fieldID, string key)
        {
            SqlCommand objCommand = SetCommand("FieldPropertiesDelete");
            objCommand.Parameters.AddWithValue("@pFieldID", fieldID);
            objCommand.Parameters.AddWithValue("@pKey", key);

            commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Writes field.Properties key by key through FieldPropertiesSet. It always returns true,
        /// because the results of the individual writes are not checked.
        /// </summary>
        public bool FieldPropertiesSaveAll(CasField field)
        {
            // A null Properties table means the field has no properties, so all stored ones are
            // deleted.
            if (field.Properties == null)
            {
                FieldPropertiesDeleteAll(field.ID);
                return true;
            }

            int fieldId = field.ID;
            // Keys that are in the database but not in field.Properties are left untouched,
            // because only present keys are written. Entries with a null or empty string value are
            // deleted by FieldPropertiesSet.
            foreach (object key in field.Properties.Keys)
            {
                FieldPropertiesSet(fieldId, key.ToString(), field.Properties[key]);
            }

            return true;
        }

        /// <summary>
        /// Gets all parent definitions in a given definition package.
        /// </summary>
        /// <param name="package">Definition package object.</param>
        public void FieldDefinitionsGet(MtsFieldDefinitionPackage package)
        {
            // Replaces package.Definitions with the definitions of that package, keyed by
            // definition ID. The dictionary is created or cleared before the query, so on an empty
            // result or a SqlException it ends up empty rather than keeping old entries.
            SqlCommand objCommand = SetCommand("FieldDefinitionsGet");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));
            objCommand.Parameters["@pPackageID"].Value = package.ID;

            DataTable dataTable = new DataTable();
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);

            try
            {
                // Clearing happens inside the try, so a package without a dictionary still
                // receives an empty one even when Fill fails.
                if (package.Definitions == null)
                {
                    package.Definitions = new Dictionary<int, object>();
                }
                else
                {
                    package.Definitions.Clear();
                }

                objAdap.Fill(dataTable);

                int definitionCount = dataTable.Rows.Count;
                // Returning from inside the try still runs the finally block that releases the
                // command, table and adapter.
                if (definitionCount == 0)
                {
                    return;
                }

                MtsFieldDefinition objDef;
                foreach (DataRow row in dataTable.Rows)
                {
                    // Each row becomes a definition owned by package. Dictionary.Add throws on a
                    // repeated ID, and that exception is not caught here.
                    objDef = new MtsFieldDefinition(row, package);
                    package.Definitions.Add(objDef.ID, objDef);
                }
            }
            catch (SqlException e)
            {
                // Only SqlException is caught and reported. Other exceptions still reach the
                // caller after the finally block.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, dataTable, objAdap);
            }
        }

        /// <summary>
        /// Gets children in given definition
        /// </summary>
        /// <remarks>Does not return other descendants.</remarks>
        /// <param name="ownerPackage">Definition package owner.</param>
        /// <param name="parentDefinitionName">Defintion name to return children from.</param>
        /// <param name="parentDefPackageID">Parent's owner package id.</param>
        public void FieldDefinitionGetChildren(MtsFieldDefinitionPackage ownerPackage, string parentDefinitionName, int parentDefPackageID)
        {
            // Finds the direct children by the parent's name and the parent's package ID, and puts
            // them into ownerPackage.Definitions. The parent name is sent as NText, so it has no
            // length limit in the parameter declaration.
            SqlCommand objCommand = SetCommand("FieldDefinitionsGetChildrenByName");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pParentPackageID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pParentName", SqlDbType.NText));
            objCommand.Parameters["@pParentName"].Value = parentDefinitionName;

            objCommand.Parameters["@pPackageID"].Value = ownerPackage.ID;
            objCommand.Parameters["@pParentPackageID"].Value = parentDefPackageID;

            DataTable dataTable = new DataTable();
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);

            // In this overload the dictionary is reset before the try, so a failure in Fill still
            // leaves it empty, as in the other readers.
            if (ownerPackage.Definitions == null)
            {
                ownerPackage.Definitions = new Dictionary<int, object>();
            }
            else
            {
                ownerPackage.Definitions.Clear();
            }

            try
            {
                objAdap.Fill(dataTable);

                int definitionCount = dataTable.Rows.Count;
                if (definitionCount == 0)
                {
                    return;
                }

                MtsFieldDefinition definition;
                foreach (DataRow row in dataTable.Rows)
                {
                    definition = new MtsFieldDefinition(row, ownerPackage);
                    ownerPackage.Definitions.Add(definition.ID, definition);
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, dataTable, objAdap);
            }
        }

        /// <summary>
        /// Gets children of given definition in a given definition package.
        /// </summary>
        /// <param name="ownerPackage">Owner definition package object.</param>
        /// <param name="parentDefinitionID">Defintion id to return children from.</param>
        public void FieldDefinitionGetChildren(MtsFieldDefinitionPackage ownerPackage, int parentDefinitionID)
        {
            // Finds the direct children of the parent definition with ID parentDefinitionID,
            // limited to ownerPackage. It then replaces ownerPackage.Definitions with them, keyed
            // by ID, using the same reset and error handling as FieldDefinitionsGet.
            SqlCommand objCommand = SetCommand("FieldDefinitionsGetChildren");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pParentID", SqlDbType.Int));

            objCommand.Parameters["@pPackageID"].Value = ownerPackage.ID;
            objCommand.Parameters["@pParentID"].Value = parentDefinitionID;

            DataTable dataTable = new DataTable();
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);

            try
            {
                if (ownerPackage.Definitions == null)
                {
                    ownerPackage.Definitions = new Dictionary<int, object>();
                }
                else
                {
                    ownerPackage.Definitions.Clear();
                }

                objAdap.Fill(dataTable);

                int definitionCount = dataTable.Rows.Count;
                if (definitionCount == 0)
                {
                    return;
                }

                MtsFieldDefinition objDef;
                foreach (DataRow row in dataTable.Rows)
                {
                    objDef = new MtsFieldDefinition(row, ownerPackage);
                    ownerPackage.Definitions.Add(objDef.ID, objDef);
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, dataTable, objAdap);
            }
        }

        /// <summary>
        /// Gets a field definition by name.
        /// </summary>
        /// <param name="package">Owner definition package object.</param>
        /// <param name="definitionName">Definition name.</param>
        /// <returns>Field definition object.</returns>
        public MtsFieldDefinition FieldDefinitionGet(MtsFieldDefinitionPackage package, string definitionName)
        {
            // Looks up a definition by its stored value within one package. It returns null when
            // none matches or when a SQL error occurs. FieldDefinitionAdd and
            // FieldDefinitionUpdate use it as their duplicate check.
            SqlCommand objCommand = SetCommand("FieldDefinitionGetByName");
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pName", SqlDbType.NVarChar));

            objCommand.Parameters["@pPackageID"].Value = package.ID;
            objCommand.Parameters["@pName"].Value = definitionName;

            SqlDataReader reader = null;
            MtsFieldDefinition definition = null;
            try
            {
                reader = objCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Columns 0, 1 and 2 are read as ID, value and description. The value is kept as
                // the raw object from the reader, so it can be a string or binary data depending
                // on the row.
                if (reader != null && reader.Read())
                {
                    definition = new MtsFieldDefinition();
                    definition.OwnerPackage = package;
                    definition.ID = reader.GetInt32(0);
                    definition.Value = reader.GetValue(1);

                    // A NULL description comes back as DBNull, not null, so this branch runs and
                    // Description becomes DBNull's empty string.
                    object desc = reader.GetValue(2);
                    if (desc != null)
                    {
                        definition.Description = desc.ToString();
                    }
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, null, null, reader);
            }

            return definition;
        }

        /// <summary>
        /// Gets a field definition by id.
        /// </summary>
        /// <param name="package">Owner definition package object.</param>
        /// <param name="definitionId">Definition id.</param>
        /// <returns>Field definition object.</returns>
        public MtsFieldDefinition FieldDefinitionGet(MtsFieldDefinitionPackage package, int definitionId)
        {
            // A text query by definition ID alone; the package argument is only attached as
            // OwnerPackage and does not filter. With SELECT *, the first three columns of the
            // table are read as ID, value and description, so the table's column order must put
            // them first.
            SqlCommand objCommand = SetCommand("SELECT * FROM [FIELD_DEFINITIONS] WHERE [ID] = @pID");

            objCommand.CommandType = CommandType.Text;
            objCommand.Parameters.Add("@pID", SqlDbType.Int).Value = definitionId;

            SqlDataReader reader = null;
            MtsFieldDefinition definition = null;
            try
            {
                // Returns null when no row has this ID or when a SqlException is reported.
                reader = objCommand.ExecuteReader(CommandBehavior.SingleRow);
                if (reader != null && reader.Read())
                {
                    definition = new MtsFieldDefinition();
                    definition.OwnerPackage = package;
                    definition.ID = reader.GetInt32(0);
                    definition.Value = reader.GetValue(1);

                    object desc = reader.GetValue(2);
                    if (desc != null)
                    {
                        definition.Description = desc.ToString();
                    }
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, null, null, reader);
            }

            return definition;
        }

        /// <summary>
        /// Gets parent definition package of given definition item.
        /// </summary>
        /// <param name="definitionItemId">Definition ID.</param>
        /// <returns>Definition package or NULL</returns>
        public MtsFieldDefinitionPackage FieldDefinitionGetParentPackage(int definitionItemId)
        {
            // Finds a definition's package in two steps. A text query reads its PackageID, and
            // FieldDefPackagesGet then loads the package. Null comes back when the ID is unknown,
            // when PackageID is NULL, or when a SQL error occurs.
            SqlCommand cmd = SetCommand("SELECT [PackageID] FROM [FIELD_DEFINITIONS] WHERE [ID] = @pID");
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("@pID", SqlDbType.Int).Value = definitionItemId;
            try
            {
                // ExecuteScalar gives null when the query returns no row, and DBNull when the
                // row's PackageID is NULL. Both cases return null.
                object scalar = cmd.ExecuteScalar();
                if (scalar == null || scalar == DBNull.Value)
                {
                    return null;
                }
                // The unboxing cast needs the column to be a SQL int. Any other numeric type
                // throws InvalidCastException, which the SqlException catch does not handle.
                int packageId = (int)scalar;
                // The command is released before the second query, which builds its own command.
                // The finally block runs disposeDataItems on it again.
                disposeDataItems(cmd);
                return FieldDefPackagesGet(packageId);
            }
            catch (SqlException e)
            {
                // Only SQL Server errors are reported. The method then returns null.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(cmd);
            }

            return null;
        }

        /// <summary>
        /// Adds a field definitions to database
        /// </summary>
        /// <param name="definition">Definition object which will be added to the database, the id will be generated automatically.</param>
        /// <returns>Success or failure.</returns>
        public bool FieldDefinitionAdd(MtsFieldDefinition definition)
        {
            // Refuses a definition whose value text already exists in the owner package, before
            // anything is inserted. For example, adding "Red" to a package that already holds
            // "Red" returns false. A null Value skips the check.
            if (definition.Value != null && FieldDefinitionGet(definition.OwnerPackage, definition.Value.ToString()) !=
                null)
            {
                return false;
            }

            SqlCommand objCommand = SetCommand("FieldDefinitionAdd");
            objCommand.Parameters.AddWithValue("@pPackageID", definition.OwnerPackage.ID);
            // The description is DBNull unless one is set. Unlike FieldDefinitionUpdate, an empty
            // string is stored as it is.
            objCommand.Parameters.AddWithValue("@pDescription", DBNull.Value);
            objCommand.Parameters.Add(new SqlParameter("@pValueStr", SqlDbType.NText));
            objCommand.Parameters.Add(new SqlParameter("@pValueImg", SqlDbType.Image));
            objCommand.Parameters["@pValueStr"].Value = DBNull.Value;
            objCommand.Parameters["@pValueImg"].Value = DBNull.Value;

            if (definition.Description != null)
            {
                objCommand.Parameters["@pDescription"].Value = definition.Description;
            }

            // The package's content type picks the column. Image packages store the raw Value in
            // ValueImg, and every other type stores Value.ToString() in ValueStr. A null Value for
            // a non-image package therefore throws here.
            if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.Image)
            {
                objCommand.Parameters["@pValueImg"].Value = definition.Value;
            }
            else
            {
                objCommand.Parameters["@pValueStr"].Value = definition.Value.ToString();
            }

            // The new ID from commandExecuteIntScalar is written into the definition, and only a
            // strictly positive ID counts as success.
            definition.ID = commandExecuteIntScalar(objCommand);

            return definition.ID > 0;
        }

        /// <summary>
        /// Deletes parent definition from given package.
        /// </summary>
        /// <param name="definition">Definition to delete.</param>
        public bool FieldDefinitionDelete(MtsFieldDefinition definition)
        {
            // Deletes the definition by ID. True when the procedure runs without an error.
            SqlCommand objCommand = SetCommand("FieldDefinitionDelete");
            // Only definition.ID identifies the row. Its value, description and package are not
            // sent.
            objCommand.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int));
            objCommand.Parameters["@pID"].Value = definition.ID;

            return commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Updates parent definition from given package.
        /// </summary>
        /// <param name="definition">Updated definition.</param>
        public bool FieldDefinitionUpdate(MtsFieldDefinition definition)
        {
            // Refuses the update when another definition in the same package already has the new
            // value. For example, changing ID 7 to "Blue" while ID 9 holds "Blue" returns false.
            // If the lookup finds ID 7 itself, the update goes ahead.
            if (definition.Value != null)
            {
                MtsFieldDefinition def = FieldDefinitionGet(definition.OwnerPackage, definition.Value.ToString());
                // The lookup may return a definition whose Value is null, for example binary
                // content read back as DBNull would not be null. In any case, def.Value.ToString()
                // needs a non-null Value.
                if (def != null && def.ID != definition.ID && def.Value.ToString() == definition.Value.ToString())
                {
                    return false;
                }
            }

            SqlCommand objCommand = SetCommand("FieldDefinitionUpdate");
            objCommand.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pValueStr", SqlDbType.NText));
            objCommand.Parameters.Add(new SqlParameter("@pValueImg", SqlDbType.Image));
            objCommand.Parameters.Add(new SqlParameter("@pDescription", SqlDbType.NVarChar));

            objCommand.Parameters["@pValueStr"].Value = DBNull.Value;
            objCommand.Parameters["@pValueImg"].Value = DBNull.Value;
            objCommand.Parameters["@pDescription"].Value = DBNull.Value;
            // Null and empty descriptions are both sent as NULL, so an update can clear a stored
            // description.
            if (!string.IsNullOrEmpty(definition.Description))
            {
                objCommand.Parameters["@pDescription"].Value = definition.Description;
            }

            // The column is chosen exactly as in FieldDefinitionAdd, so an update cannot move a
            // value between the image and text columns without the package's content type
            // changing.
            if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.Image)
            {
                objCommand.Parameters["@pValueImg"].Value = definition.Value;
            }
            else
            {
                objCommand.Parameters["@pValueStr"].Value = definition.Value.ToString();
            }

            objCommand.Parameters["@pID"].Value = definition.ID;

            return commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Adds a relation between existing field definition and its parent id.
        /// </summary>
        /// <remarks>This method does not create definitions in database. 
        /// It just creates a relation of a definition in database and parent id.</remarks>
        /// <param name="defRelation">Field definition relation object.</param>
        /// <returns>Operation success or failure.</returns>
        public bool FieldDefinitionRelationAdd(MtsFieldDefinitionRelation defRelation)
        {
            // Links an existing definition to a parent definition within a package, using the
            // three m_int fields of the relation object as they are. It returns true only when
            // commandExecuteNonQuery returns true.
            SqlCommand objCommand = SetCommand("FieldDefinitionRelationAdd");
            objCommand.Parameters.Add(new SqlParameter("@pDefinitionID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pPackageID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pParentDefinitionID", SqlDbType.Int));

            objCommand.Parameters["@pDefinitionID"].Value = defRelation.m_intDefinitionID;
            objCommand.Parameters["@pPackageID"].Value = defRelation.m_intDefinitionPackageID;
            objCommand.Parameters["@pParentDefinitionID"].Value = defRelation.m_intParentDefinitionID;

            try
            {
                if (commandExecuteNonQuery(objCommand))
                {
                    return true;
                }
            }
            catch
            {
                // Any exception from the call is swallowed and reported as false. Unlike the
                // readers, nothing is sent to the informer.
                return false;
            }
            finally
            {
                disposeDataItems(objCommand);
            }

            return false;
        }

        /// <summary>
        /// Removes the relation between the definition id and its parent from the database.
        /// </summary>
        /// <param name="definitionID">Field definition id.</param>
        /// <param name="parentDefinitionID">Parent definition id.</param>
        /// <returns>Operation success or failure.</returns>
        public bool FieldDefinitionRelationDelete(int definitionID, int parentDefinitionID)
        {
            // Removes the link between the two definitions. The definitions themselves stay in the
            // database.
            SqlCommand objCommand = SetCommand("FieldDefinitionRelationDelete");
            objCommand.Parameters.Add(new SqlParameter("@pParentDefinitionID", SqlDbType.Int));
            objCommand.Parameters.Add(new SqlParameter("@pDefinitionID", SqlDbType.Int));

            objCommand.Parameters["@pParentDefinitionID"].Value = parentDefinitionID;
            objCommand.Parameters["@pDefinitionID"].Value = definitionID;

            return commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Loads project languages
        /// </summary>
        public void LanguagesLoad()
        {
            // Loads the project's languages once into both MtsLanguages and
            // OwnerProject.ProjectLanguages, as language name and ID pairs.
            SqlCommand objCommand = SetCommand("LanguagesLoad");

            //Query database for project languages.
            DataTable dataTable = new DataTable();
            SqlDataAdapter objAdap = new SqlDataAdapter(objCommand);

            try
            {
                objAdap.Fill(dataTable);

                // With no rows, neither MtsLanguages nor ProjectLanguages is touched.
                if (dataTable.Rows.Count == 0)
                {
                    return;
                }

                // The whole table is passed to MtsLanguages first. The loop below then adds one
                // pair per row to the project's list.
                MtsLanguages.LoadLanguages(dataTable);

                // An existing list is appended to, not cleared, so any pairs already in it are
                // kept alongside the loaded ones.
                if (OwnerProject.ProjectLanguages == null)
                {
                    OwnerProject.ProjectLanguages = new List<MtsLanguageIndexPair>();
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    // The ID column is parsed through its text. A non-numeric value throws
                    // FormatException, which the SqlException catch does not handle.
                    OwnerProject.ProjectLanguages.Add(new MtsLanguageIndexPair(row["Language"].ToString(), int.Parse(row["ID"].ToString())));
                }
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                disposeDataItems(objCommand, dataTable, objAdap);
            }
        }

        /// <summary>
        /// Sets project languages.
        /// </summary>
        /// <remarks>DO NOT CALL OUTSIDE THE FW PROJECT CONSTRUCTOR!!!</remarks>
        /// <param name="languages">Project languages.</param>
        public void LanguagesSet(List<MtsLanguageIndexPair> languages)
        {
            // Runs LanguagesSet once per language pair, reusing one command and overwriting its
            // two parameter values on each pass. An empty list runs nothing.
            SqlCommand objCommand = SetCommand("LanguagesSet");

            objCommand.Parameters.Add("@pID", SqlDbType.Int);
            objCommand.Parameters.Add("@pLanguage", SqlDbType.NVarChar, 50);

            // Nothing here catches a SqlException. A failure stops the loop and reaches the
            // caller, and languages already written stay written.
            foreach (MtsLanguageIndexPair langPair in languages)
            {
                objCommand.Parameters["@pID"].Value = langPair.Index;
                objCommand.Parameters["@pLanguage"].Value = langPair.Language;

                // The language name parameter is declared with a size of 50.
                objCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the FieldPropertiesDeleteAll procedure with the field ID, as
        /// FieldPropertiesDeleteAll does, but returns the command's bool result to the caller.
        /// </summary>
        public bool FieldDefinitionsDeleteAll(int fieldID)
        {
            var cmd = SetCommand("FieldPropertiesDeleteAll");
            cmd.Parameters.Add(new SqlParameter("@pFieldID", SqlDbType.Int)
            {                
                Value = fieldID
            }); 
            return (commandExecuteNonQuery(cmd));
        }

        /// <summary>
        /// Clears the collection first so that a command can be refilled. The names and order must
        /// match the parameters of the stored procedures "fieldadd", "fieldaddwithid" and
        /// "FieldUpdate". @pID is added only when the procedure takes an explicit ID.
        /// </summary>
        private void addFieldCmdParams(SqlCommand m_Command, bool addIDField)
        {
            m_Command.Parameters.Clear();
            if (addIDField)
            {
                // @pID is added first and only for the procedures that take an explicit ID.
                // setFieldParamCmdValues must be told the same addIDField so that it sets or skips
                // it.
                m_Command.Parameters.Add("@pID", SqlDbType.Int, 4);
            }
            m_Command.Parameters.Add("@pGUID", SqlDbType.VarChar, 255);
            m_Command.Parameters.Add("@pVersion", SqlDbType.NVarChar, 10);
            m_Command.Parameters.Add("@pParentID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pUnit", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pType", SqlDbType.TinyInt, 1);
            m_Command.Parameters.Add("@pObjectsApplied", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pControlType", SqlDbType.SmallInt, 1);
            // SelectedValue is sent as text of at most 1024 characters. setFieldParamCmdValues
            // turns any non-null value into its string form first.
            m_Command.Parameters.Add("@pSelectedValue", SqlDbType.NVarChar, 1024);            
            m_Command.Parameters.Add("@pSystemField", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pVisible", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pReadOnly", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pHidden", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pCopyable", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pBold", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pColumnCount", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pDecimalDigits", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pColor", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pForFile", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pNotSaveable", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pCopyToArchive", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pIsForWeb", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pIsFavorite", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pIsSynchronized", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pBoundParentFieldID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pDefinitionPackID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pShowRowCount", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pMaxLength", SqlDbType.Int);
        }

        /// <summary>
        /// Expects the parameters created by addFieldCmdParams with the same addIDField value.
        /// Otherwise the indexer lookup of "@pID" fails.
        /// </summary>
        private void setFieldParamCmdValues(SqlCommand m_Command, CasField newField, bool addIDField)
        {
            if (addIDField)
            {
                m_Command.Parameters["@pID"].Value = newField.ID;
            }
            m_Command.Parameters["@pGUID"].Value = newField.GUID;
            m_Command.Parameters["@pVersion"].Value = newField.Version;
            m_Command.Parameters["@pParentID"].Value = newField.ParentFieldID;
            m_Command.Parameters["@pUnit"].Value = newField.UnitID;
            // The enum goes through byte before int, so only its low eight bits reach the TinyInt
            // parameter and the sent value always lies in 0 to 255.
            m_Command.Parameters["@pType"].Value = (int)(byte)newField.Type;
            // The applied object list is flattened into one comma-separated string. The parameter
            // is declared with a size of 100.
            m_Command.Parameters["@pObjectsApplied"].Value = newField.CreateCommaSeperatedString(newField.ObjectsApplied);
            m_Command.Parameters["@pControlType"].Value = (int)(byte)newField.ControlType;
            // A null SelectedValue is sent as SQL NULL, and any other value as its ToString()
            // text.
            if (newField.SelectedValue == null)
            {
                m_Command.Parameters["@pSelectedValue"].Value = DBNull.Value;
            }
            else
            {
                m_Command.Parameters["@pSelectedValue"].Value = (newField.SelectedValue).ToString();
            }
            
            m_Command.Parameters["@pSystemField"].Value = newField.SystemField;
            m_Command.Parameters["@pVisible"].Value = newField.Visible;
            m_Command.Parameters["@pReadOnly"].Value = newField.ReadOnly;
            m_Command.Parameters["@pHidden"].Value = newField.Hidden;
            m_Command.Parameters["@pCopyable"].Value = newField.Copyable;
            m_Command.Parameters["@pBold"].Value = newField.BoldFont;
            m_Command.Parameters["@pColumnCount"].Value = newField.ColumnCount;
            m_Command.Parameters["@pDecimalDigits"].Value = newField.DecimalDigits;
            // ToArgb packs alpha, red, green and blue into one signed 32-bit value. For example,
            // opaque white, 0xFFFFFFFF, is stored as -1.
            m_Command.Parameters["@pColor"].Value = newField.Color.ToArgb();
            m_Command.Parameters["@pForFile"].Value = newField.ForFile;
            m_Command.Parameters["@pNotSaveable"].Value = newField.NotSaveable;
            m_Command.Parameters["@pCopyToArchive"].Value = newField.CopyToArchive;
            m_Command.Parameters["@pIsForWeb"].Value = newField.IsForWeb;
            m_Command.Parameters["@pIsFavorite"].Value = newField.IsFavorite;
            m_Command.Parameters["@pIsSynchronized"].Value = newField.IsSynchronized;
            m_Command.Parameters["@pBoundParentFieldID"].Value = newField.BoundParentFieldID;
            m_Command.Parameters["@pDefinitionPackID"].Value = newField.DefinitionPackageID;
            m_Command.Parameters["@pShowRowCount"].Value = newField.ShowRowCount;
            m_Command.Parameters["@pMaxLength"].Value = newField.MaxLength;
        }

        /// <summary>
        /// Rebuilds the parameter list and then fills it. The order matters, because the value
        /// setter looks up each parameter by name and would throw on a command without them.
        /// </summary>
        private void setFieldParamsForAdd(SqlCommand m_Command, CasField newField, bool addIDField)
        {
            addFieldCmdParams(m_Command, addIDField);
            setFieldParamCmdValues(m_Command, newField, addIDField);
        }

        /// <summary>
        /// Deletes a field in two steps. The field's metadata is removed first with
        /// MetadataOfThisFieldDelete, and only after that succeeds is the FieldDelete procedure run
        /// for the field row.
        /// </summary>
        private bool deleteTheField(CasField field)
        {
            // When the metadata delete fails, the field row is not touched and no action entry is
            // written.
            bool isSucceed = MetadataOfThisFieldDelete(field.ID);
            if (!isSucceed)
                return false;
            var cmd = SetCommand("FieldDelete");
            cmd.Parameters.Add(new SqlParameter("@pID", SqlDbType.Int)
            {                
                Value = field.ID
            });
            if (commandExecuteNonQuery(cmd))
            {
                // An action entry is written only when the delete runs without an error.
                AddAction(CasActionGroup.Field, field.DisplayName, CasActionType.FieldDelete, "");
                return true;
            }
            return false;
        }

        public bool ChangeFieldType(CasField field, CasFieldType newType)
        {
            // Builds a text UPDATE on [METADATA] that copies each row's value into the column of
            // the new type and clears the old column. Only conversions between Number, String and
            // Text are handled; any other current type returns false before touching the database.
            SqlCommand cmd = SetCommand("UPDATE [METADATA] SET ");
            cmd.CommandType = CommandType.Text;
            string sSQL = null;
            string sSetNull = null;
            var isSameType = true;
            switch (field.Type)
            { 
                // Group, Time, Boolean and Date fields return false before any SQL is built or
                // run.
                case CasFieldType.Group:
                    return false;
                case CasFieldType.Time:
                    return false;
                case CasFieldType.Boolean:
                    return false;
                case CasFieldType.Date:
                    return false;
                // A Number field converts to String or Text by copying Value_Number into
                // Value_String and then clearing Value_Number. The control type becomes TextBox or
                // MemoBox. Any other target, Number included, makes isSameType false.
                case CasFieldType.Number:
                    switch (newType)
                    { 
                        case CasFieldType.String:
                            sSQL = "[Value_String]";
                            field.ControlType = CasControlType.TextBox;
                            break;
                        case CasFieldType.Text:
                            sSQL = "[Value_String]";
                            field.ControlType = CasControlType.MemoBox;
                            break;
                        // Number to Time keeps isSameType true but sets no target column, so sSQL
                        // becomes only " = [Value_Number]", which is not a complete assignment.
                        case CasFieldType.Time:
                            isSameType = true;
                            break;
                        default:
                            isSameType = false;
                            break;
                    }
                    // Appends the source column to the target chosen above. Number to String gives
                    // "[Value_String] = [Value_Number]", and "[Value_Number] = NULL" is
                    // added after it.
                    sSQL += " = [Value_Number]";
                    sSetNull = "[Value_Number]";
                    break;
                // A String field converts to Number by copying Value_String into Value_Number,
                // with NumericBox as the new control type. Converting to Text sets MemoBox and
                // skips the UPDATE below.
                case CasFieldType.String:
                    switch (newType)
                    {
                        case CasFieldType.Number:
                            sSQL = "[Value_Number]";
                            field.ControlType = CasControlType.NumericBox;
                            break;
                        case CasFieldType.Text:
                            sSQL = "[Value_String]";
                            field.ControlType = CasControlType.MemoBox;
                            break;
                        case CasFieldType.String:
                            isSameType = true;
                            break;
                        default:
                            isSameType = false;
                            break;
                    }
                    sSQL += " = [Value_String]";
                    sSetNull = "[Value_String]";
                    break;
                // A Text field converts the same way: to Number with NumericBox, or to String with
                // TextBox, and both use Value_String as the source column.
                case CasFieldType.Text:
                    switch (newType)
                    {
                        case CasFieldType.Number:
                            sSQL = "[Value_Number]";
                            field.ControlType = CasControlType.NumericBox;
                            break;
                        case CasFieldType.String:
                            sSQL = "[Value_String]";
                            field.ControlType = CasControlType.TextBox;
                            break;
                        case CasFieldType.Text:
                            isSameType = true;
                            break;
                        default:
                            isSameType = false;
                            break;
                    }
                    sSQL += " = [Value_String]";
                    sSetNull = "[Value_String]";
                    break;
            }
            // Returning here leaves field.Type unchanged. The control type stays unchanged too,
            // because no branch that sets a control type also makes isSameType false.
            if (!isSameType)
            {
                return false;
            }
            // The pieces are appended to the text passed to SetCommand. For Number to Text the
            // command reads "UPDATE [METADATA] SET [Value_String] = [Value_Number] ,
            // [Value_Number] = NULL WHERE [FieldID] = @pFieldID".
            cmd.CommandText += sSQL;
            cmd.CommandText += " , " + sSetNull + " = NULL";
            cmd.CommandText += " WHERE [FieldID] = @pFieldID";
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int).Value = field.ID;
            // String and Text both keep their data in Value_String. Between them no UPDATE is run,
            // and only Type and ControlType change.
            var sameTypeString = (field.Type == CasFieldType.String && newType == CasFieldType.Text);
            sameTypeString = sameTypeString || (field.Type == CasFieldType.Text && newType == CasFieldType.String);
            // A failing update refuses the type change.
            if (!sameTypeString)
                isSameType = commandExecuteNonQuery(cmd);
            if (!isSameType)
            {
                return false;
            }
            // field.Type changes only after the data step has succeeded or been skipped. The
            // ControlType chosen in the switch, however, is already on the object whatever
            // FieldUpdate returns.
            field.Type = newType;
            return FieldUpdate(field);
        }

        /// <summary>
        /// Runs FieldDeleteAll without parameters and returns its bool result.
        /// </summary>
        public bool FieldDeleteAll()
        {
            SqlCommand cmd = SetCommand("FieldDeleteAll");
            return commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// It will add map field to fileds with all child fields associated with it..
        /// </summary>
        /// <param name="_rootField"></param>
        /// <returns></returns>
        public bool FieldAddMap(CasField _rootField)
        {
            // Adds the root field and then each child's subtree, depth first and without stopping
            // on a failure. val is overwritten at every step, so the result reflects only the last
            // FieldAdd of the walk. For example, a failed root followed by two successful children
            // returns true.
            var val = FieldAdd(_rootField);

            if (_rootField.ChildFields == null)
                return val;

            // ChildFields may be null, which the check above handles, but an empty collection
            // simply skips the loop.
            foreach (CasField childField in _rootField.ChildFields)
            {
                val = FieldAddMap(childField);
            }
            return val;

        }

        /// <summary>
        /// Inserts a new field whose ID the database assigns, writes its names, descriptions and
        /// properties, and stores it in the m_AllFields cache.
        /// </summary>
        public bool FieldAdd(CasField newField)
        {
            // Only a null GUID is replaced, so a GUID the caller set, even an empty one, is kept.
            if (newField.GUID == null)
            {
                newField.GUID = System.Guid.NewGuid().ToString();
            }
            SqlCommand cmd = SetCommand("FieldAdd");
            setFieldParamsForAdd(cmd, newField, false);
            // Any ID the caller set is discarded and replaced by the one from
            // commandExecuteIntScalar.
            newField.ID = commandExecuteIntScalar(cmd);
            // Order takes the same number as the new ID. For example, a field inserted as ID 42
            // gets Order 42.
            newField.Order = newField.ID;
            if (newField.ID > 0)
            {
                // A failed name write returns false after the row has already been inserted, and
                // the field is then not cached.
                if (!FieldSetNamesAndDesc(newField))
                    return false;
                FieldPropertiesSaveAll(newField);
            }

            // The cache step and the true result depend only on the ID not being -1.
            if (newField.ID != -1)
            {
                // m_AllFields is the lock object here and in FieldGet, so cache lookups and
                // inserts do not interleave. A field already cached under the same ID is kept, not
                // replaced.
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
        /// Imports fields from a table, keeping the IDs stored in the rows. Rows with a NULL GUID
        /// are skipped. A SqlException ends the import and is reported, and rows written before it
        /// stay in the database.
        /// </summary>
        public void FieldAdd(DataTable dt)
        {
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["GUID"] != DBNull.Value)
                    {
                        CasField field = new CasField(dr);
                        // FieldAddWithID already writes names and properties when the ID is
                        // positive. This path writes them a second time and, unlike FieldAdd, does
                        // not add the field to m_AllFields.
                        if (FieldAddWithID(field))
                        {
                            FieldSetNamesAndDesc(field);
                            if (field.Properties != null)
                            {
                                foreach (var key in field.Properties.Keys)
                                {
                                    // Every property value is turned into text first, so
                                    // FieldPropertiesSet never sees a byte[] from this path and
                                    // stores each value in ValueStr.
                                    FieldPropertiesSet(field.ID, key.ToString(), field.Properties[key].ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (SqlException sqlEx)
            {
                // The informer is checked for null before use, as in FieldPropertiesGetAll.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FieldAdd(dt): ", sqlEx));
                }
            }
        }

        /// <summary>
        /// Inserts a field with the ID the caller already put in newField.ID, then writes its names
        /// and properties. The field is not added to m_AllFields.
        /// </summary>
        public bool FieldAddWithID(CasField newField)
        {
            if (newField.GUID == null)
            {
                newField.GUID = System.Guid.NewGuid().ToString();
            }
            SqlCommand cmd = SetCommand("FieldAddWithID");
            // Passing true adds and fills @pID from newField.ID. FieldAddWithID is the matching
            // procedure for that parameter list.
            setFieldParamsForAdd(cmd, newField, true);
            // The follow-up steps depend on the ID the caller supplied. Names and properties are
            // written even when the insert itself failed.
            bool isSucceed = commandExecuteNonQuery(cmd);
            if (newField.ID > 0)
            {
                if (!FieldSetNamesAndDesc(newField))
                    return false;
                FieldPropertiesSaveAll(newField);
            }
            return isSucceed;
        }

        /// <summary>
        /// Reads a field by ID. With useCache it first looks in m_AllFields under its lock, and it
        /// falls back to the FieldGet(int) overload on a miss or when useCache is false.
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
            // Nothing here adds the loaded field to m_AllFields, so a miss is not cached by this
            // method.
            return FieldGet(ID);
        }
    }
}
