/*
 * Reads and writes field metadata in PostgreSQL through named database routines: definition
 * packages, the definitions inside them and the parent–child relations between definitions,
 * per-field key/value properties, per-language field names and descriptions, and the project's
 * language list. Each method builds an NpgsqlCommand with SetCommand, binds typed parameters by
 * name, and then either reads rows through a reader or data adapter or reads one integer result
 * through commandExecuteIntScalar, where a positive value counts as success. Reads report
 * NpgsqlException to the IApplicationInformer service and return null or leave the target object
 * partly filled. Definition reads fill the package's own Definitions dictionary rather than
 * returning a collection, so callers read results from the package afterwards.
 */
using System;
using Npgsql;
using System.Web;
using Elnenor.Library.Enums;
using System.Data.Common;
using System.Collections;
using Elnenor.MAM.Services;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Data;
using System.Linq;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        /// <summary>
        /// Writes every language slot for one field in a single call. Slots 0 to 5 are first set to
        /// NULL, and then only the non-empty entries of Names and Descriptions overwrite them, so a
        /// language missing from the dictionaries or holding an empty string is stored as NULL. For
        /// example, Names {0:"Title", 2:""} sends p_pname_0 = "Title" and NULL for p_pname_1 to
        /// p_pname_5.
        /// </summary>
        public bool FieldSetNamesAndDesc(CasField field)
        {
            // The routine takes exactly six name and six description parameters, so only language
            // keys 0 to 5 have a matching parameter.
            NpgsqlCommand objCommand = SetCommand("fieldlangset");
            objCommand.Parameters.Add(new NpgsqlParameter("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer));

            objCommand.Parameters.Add(new NpgsqlParameter("p_pname_0", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname_1", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname_2", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname_3", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname_4", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname_5", NpgsqlTypes.NpgsqlDbType.Varchar));

            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription_0", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription_1", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription_2", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription_3", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription_4", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription_5", NpgsqlTypes.NpgsqlDbType.Varchar));

            // Defaulting all twelve slots to NULL keeps every parameter bound even when the field
            // has fewer languages than slots.
            objCommand.Parameters["p_pname_0"].Value = DBNull.Value;
            objCommand.Parameters["p_pname_1"].Value = DBNull.Value;
            objCommand.Parameters["p_pname_2"].Value = DBNull.Value;
            objCommand.Parameters["p_pname_3"].Value = DBNull.Value;
            objCommand.Parameters["p_pname_4"].Value = DBNull.Value;
            objCommand.Parameters["p_pname_5"].Value = DBNull.Value;

            objCommand.Parameters["p_pdescription_0"].Value = DBNull.Value;
            objCommand.Parameters["p_pdescription_1"].Value = DBNull.Value;
            objCommand.Parameters["p_pdescription_2"].Value = DBNull.Value;
            objCommand.Parameters["p_pdescription_3"].Value = DBNull.Value;
            objCommand.Parameters["p_pdescription_4"].Value = DBNull.Value;
            objCommand.Parameters["p_pdescription_5"].Value = DBNull.Value;

            objCommand.Parameters["p_pfieldid"].Value = field.ID;

            foreach (KeyValuePair<int, string> language in field.Names)
            {
                if (!string.IsNullOrEmpty(language.Value))
                {
                    // The parameter name is built from the dictionary key, e.g. key 3 becomes
                    // "p_pname_3".
                    objCommand.Parameters["p_pname_" + language.Key].Value = language.Value;
                }
            }

            foreach (KeyValuePair<int, string> description in field.Descriptions)
            {
                if (!string.IsNullOrEmpty(description.Value))
                {
                    objCommand.Parameters["p_pdescription_" + description.Key].Value = description.Value;
                }
            }

            // The routine's integer result is read as a flag: any value above zero means the row
            // was written.
            return commandExecuteIntScalar(objCommand) > 0;
        }

        /// <summary>
        /// Loads one package by ID and returns null when no row matches or when the query fails.
        /// Columns are read by position: 0 ID, 1 name, 2 content type, 3 type, then the system,
        /// hidden and editable flags.
        /// </summary>
        public MtsFieldDefinitionPackage FieldDefPackagesGet(int packageID)
        {
            MtsFieldDefinitionPackage package = null;
            NpgsqlDataReader reader = null;

            NpgsqlCommand objCommand = SetCommand("fielddefpackagesget");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));

            objCommand.Parameters["p_ppackageid"].Value = packageID;

            try
            {
                // SingleRow limits the reader to at most one row, so the loop below builds the
                // package at most once.
                reader = objCommand.ExecuteReader(CommandBehavior.SingleRow);
                if (reader != null)
                {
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
            catch (NpgsqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            }
            finally
            {
                // The reader and command are released here on every path, including after an
                // exception has been reported.
                disposeDataItems(objCommand, null, null, reader);
            }

            return package;
        }

        /// <summary>
        /// Lists packages of one content type. The None value is treated as no filter and hands off
        /// to the parameterless overload.
        /// </summary>
        public ArrayList FieldDefPackagesGetAll(MtsDefPackageContentType packageContentType)
        {
            if (packageContentType == MtsDefPackageContentType.None)
            {
                return FieldDefPackagesGetAll();
            }

            NpgsqlCommand objCommand = SetCommand("fielddefpackagesgetallbytype");
            DataTable dataTable = new DataTable();
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);

            objCommand.Parameters.Add(new NpgsqlParameter("p_pcontenttype", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters["p_pcontenttype"].Value = (int)packageContentType;

            // The list stays null if Fill throws, so callers can tell a failed query (null) from
            // one that found no packages (empty list).
            ArrayList list = null;

            try
            {
                objAdap.Fill(dataTable);

                list = new ArrayList();
                foreach (DataRow row in dataTable.Rows)
                {
                    // Each row is turned into a package by the MtsFieldDefinitionPackage row
                    // constructor, so column mapping lives there rather than in this method.
                    list.Add(new MtsFieldDefinitionPackage(row));
                }
            }
            catch (NpgsqlException e)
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
        /// Lists every package regardless of content type. Like the filtered overload, it returns
        /// null on a database error and an empty list when there are no rows.
        /// </summary>
        public ArrayList FieldDefPackagesGetAll()
        {
            NpgsqlCommand objCommand = SetCommand("fielddefpackagesgetall");
            DataTable dataTable = new DataTable();
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);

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
            catch (NpgsqlException e)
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
        /// Overwrites all stored columns of an existing package, matched by its ID, with the
        /// object's current values.
        /// </summary>
        public bool FieldDefPackagesUpdate(MtsFieldDefinitionPackage package)
        {
            NpgsqlCommand objCommand = SetCommand("fielddefpackagesupdate");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pcontenttype", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pissystem", NpgsqlTypes.NpgsqlDbType.Boolean));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pishidden", NpgsqlTypes.NpgsqlDbType.Boolean));
            objCommand.Parameters.Add(new NpgsqlParameter("p_piseditable", NpgsqlTypes.NpgsqlDbType.Boolean));
            objCommand.Parameters["p_pname"].Value = package.Name;

            objCommand.Parameters["p_ppackageid"].Value = package.ID;
            // Enums are sent as their integer values, matching how FieldDefPackagesGet casts them
            // back from integers.
            objCommand.Parameters["p_pcontenttype"].Value = (int)package.ContentType;
            objCommand.Parameters["p_ptype"].Value = (int)package.Type;
            objCommand.Parameters["p_pissystem"].Value = package.IsSystem;
            objCommand.Parameters["p_pishidden"].Value = package.IsHidden;
            objCommand.Parameters["p_piseditable"].Value = package.IsEditable;

            return commandExecuteIntScalar(objCommand) > 0;
        }

        /// <summary>
        /// Inserts a new package and writes the ID returned by the routine back into the object.
        /// </summary>
        public bool FieldDefPackagesAdd(MtsFieldDefinitionPackage package)
        {
            NpgsqlCommand objCommand = SetCommand("fielddefpackagesadd");
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname", NpgsqlTypes.NpgsqlDbType.Varchar));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pcontenttype", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_ptype", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pissystem", NpgsqlTypes.NpgsqlDbType.Boolean));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pishidden", NpgsqlTypes.NpgsqlDbType.Boolean));
            objCommand.Parameters.Add(new NpgsqlParameter("p_piseditable", NpgsqlTypes.NpgsqlDbType.Boolean));
            objCommand.Parameters["p_pname"].Value = package.Name;

            objCommand.Parameters["p_pcontenttype"].Value = (int)package.ContentType;
            objCommand.Parameters["p_ptype"].Value = (int)package.Type;
            objCommand.Parameters["p_pissystem"].Value = package.IsSystem;
            objCommand.Parameters["p_pishidden"].Value = package.IsHidden;
            objCommand.Parameters["p_piseditable"].Value = package.IsEditable;

            package.ID = commandExecuteIntScalar(objCommand);
            // Any negative result is replaced with -5 before returning, so after a failed insert
            // the package holds either 0 or -5 as its ID and the method returns false.
            if (package.ID < 0)
            {
                package.ID = -5;
            }

            return package.ID > 0;
        }

        /// <summary>
        /// Removes a package by its ID only; no other property of the object is sent.
        /// </summary>
        public bool FieldDefPackageDelete(MtsFieldDefinitionPackage package)
        {
            NpgsqlCommand objCommand = SetCommand("fielddefpackagesdelete");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));

            objCommand.Parameters["p_ppackageid"].Value = package.ID;

            return commandExecuteIntScalar(objCommand) > 0;
        }

        /// <summary>
        /// Returns all properties of one field as a Hashtable keyed by property name, or null when
        /// the field has none or the query fails. For each row the binary ValueImg column wins over
        /// the text ValueStr column, and rows with both columns NULL are left out.
        /// </summary>
        public Hashtable FieldPropertiesGetAll(int fieldID)
        {
            NpgsqlCommand objCommand = SetCommand("fieldpropertiesgetall");
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);
            objCommand.Parameters.AddWithValue("p_pfieldid", fieldID);

            DataTable dt = new DataTable();
            try
            {
                objAdap.Fill(dt);
                disposeDataItems(objCommand, null, objAdap);
                if (dt.Rows.Count == 0)
                {
                    // No rows gives null rather than an empty table, so callers must check for
                    // null before iterating.
                    return null;
                }

                Hashtable attributes = new Hashtable();
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["ValueImg"] != DBNull.Value)
                    {
                        // Hashtable.Add throws ArgumentException on a repeated key, which is not
                        // caught by the NpgsqlException handler below.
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
            catch (NpgsqlException nex)
            {
                // The informer is looked up before use because this handler can run without the
                // service registered.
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
        /// Looks up one property value for a field by key, returning the bytes from ValueImg if
        /// present, otherwise the text from ValueStr, and null when there is no row, both columns
        /// are NULL, or the query fails.
        /// </summary>
        public object FieldPropertiesGet(int fieldID, string key)
        {
            NpgsqlCommand objCommand = SetCommand("fieldpropertiesget");
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);
            objCommand.Parameters.AddWithValue("p_pfieldid", fieldID);
            objCommand.Parameters.AddWithValue("p_pkey", key);

            DataTable dt = new DataTable();
            try
            {
                nullsToDBNull(objCommand);
                objAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read; any further rows for the same key are ignored.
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
                return null;
            }
            catch (ThreadAbortException)
            {
                // Do nothing
            }
            catch (NpgsqlException nex)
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
        /// Stores one property, choosing the column by the runtime type of the value. A null value
        /// or an empty string is treated as a removal: the key is deleted and the method returns
        /// true without checking the delete.
        /// </summary>
        public bool FieldPropertiesSet(int fieldID, string key, object value)
        {
            if (value == null || ((value as string) != null && value.ToString() == ""))
            {
                // Deleting row
                FieldPropertiesDelete(fieldID, key);
                return true;
            }

            NpgsqlCommand objCommand = SetCommand("fieldpropertiesset");
            objCommand.Parameters.AddWithValue("p_pfieldid", fieldID);
            objCommand.Parameters.AddWithValue("p_pkey", key);
            // Both value parameters are declared and set to NULL so that exactly one of them
            // carries the value and the other column is cleared.
            objCommand.Parameters.Add("p_pvaluestr", NpgsqlTypes.NpgsqlDbType.Text);
            objCommand.Parameters.Add("p_pvalueimg", NpgsqlTypes.NpgsqlDbType.Bytea);
            objCommand.Parameters["p_pvalueimg"].Value = DBNull.Value;
            objCommand.Parameters["p_pvaluestr"].Value = DBNull.Value;
            if (value is byte[])
            {
                // Byte arrays go to the bytea column through ObjectToByteArray.
                objCommand.Parameters["p_pvalueimg"].Value = ObjectToByteArray(value);
            }
            else
            {
                // Every other type is stored as text through Convert.ToString, e.g. the integer 42
                // becomes "42" and the boolean true becomes "True"; reading it back returns the
                // string, not the original type.
                objCommand.Parameters["p_pvaluestr"].Value = Convert.ToString(value);
            }

            return commandExecuteIntScalar(objCommand) > 0;
        }

        /// <summary>
        /// Removes every property of the field in one call; nothing is returned or checked.
        /// </summary>
        public void FieldPropertiesDeleteAll(int fieldID)
        {
            NpgsqlCommand objCommand = SetCommand("fieldpropertiesdeleteall");
            objCommand.Parameters.AddWithValue("p_pfieldid", fieldID);

            commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Removes a single property by field ID and key; FieldPropertiesSet also uses it for null
        /// or empty values.
        /// </summary>
        public void FieldPropertiesDelete(int fieldID, string key)
        {
            NpgsqlCommand objCommand = SetCommand("fieldpropertiesdelete");
            objCommand.Parameters.AddWithValue("p_pfieldid", fieldID);
            objCommand.Parameters.AddWithValue("p_pkey", key);

            commandExecuteNonQuery(objCommand);
        }

        /// <summary>
        /// Saves a field's property table one key at a time. A null table removes every stored
        /// property for the field; otherwise each entry is written through FieldPropertiesSet, so
        /// entries with null or empty-string values are deleted, while keys stored earlier but
        /// absent from the table are left in the database.
        /// </summary>
        public bool FieldPropertiesSaveAll(CasField field)
        {
            if (field.Properties == null)
            {
                FieldPropertiesDeleteAll(field.ID);
                return true;
            }

            int fieldId = field.ID;
            foreach (object key in field.Properties.Keys)
            {
                // Keys are converted with ToString, so non-string keys are stored under their text
                // form.
                FieldPropertiesSet(fieldId, key.ToString(), field.Properties[key]);
            }

            // The result is true on both paths; the outcome of each individual FieldPropertiesSet
            // call is not collected.
            return true;
        }

        /// <summary>
        /// Gets all parent definitions in a given definition package.
        /// </summary>
        /// <param name="package">Definition package object.</param>
        public void FieldDefinitionsGet(MtsFieldDefinitionPackage package)
        {
            // Fills package.Definitions from the database instead of returning a collection; the
            // package's ID selects the rows.
            NpgsqlCommand objCommand = SetCommand("fielddefinitionsget");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters["p_ppackageid"].Value = package.ID;

            DataTable dataTable = new DataTable();
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);

            try
            {
                // The dictionary is reset before the query, so on an empty result or an error the
                // package ends with an empty dictionary rather than stale entries.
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
                if (definitionCount == 0)
                {
                    return;
                }

                MtsFieldDefinition objDef;
                foreach (DataRow row in dataTable.Rows)
                {
                    // Each definition is keyed by its own ID; Dictionary.Add throws if two rows
                    // share an ID.
                    objDef = new MtsFieldDefinition(row, package);
                    package.Definitions.Add(objDef.ID, objDef);
                }
            }
            catch (NpgsqlException e)
            {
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
            // Looks up children through the parent's name together with the parent's own package
            // ID, since the parent can sit in a different package from ownerPackage. The children
            // replace whatever ownerPackage.Definitions held.
            NpgsqlCommand objCommand = SetCommand("fielddefinitionsgetchildrenbyname");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pparentpackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pparentname", NpgsqlTypes.NpgsqlDbType.Text));
            objCommand.Parameters["p_pparentname"].Value = parentDefinitionName;

            objCommand.Parameters["p_ppackageid"].Value = ownerPackage.ID;
            objCommand.Parameters["p_pparentpackageid"].Value = parentDefPackageID;

            DataTable dataTable = new DataTable();
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);

            // The reset happens before the try block, so the dictionary is emptied even if the
            // query later fails.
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
                // nullsToDBNull runs on the bound parameters before Fill, since
                // parentDefinitionName is a caller-supplied string.
                nullsToDBNull(objCommand);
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
            catch (NpgsqlException e)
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
            // Same result shape as the name-based overload, but the parent is identified by its
            // definition ID within ownerPackage.
            NpgsqlCommand objCommand = SetCommand("fielddefinitionsgetchildren");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pparentid", NpgsqlTypes.NpgsqlDbType.Integer));

            objCommand.Parameters["p_ppackageid"].Value = ownerPackage.ID;
            objCommand.Parameters["p_pparentid"].Value = parentDefinitionID;

            DataTable dataTable = new DataTable();
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);

            try
            {
                // As in FieldDefinitionsGet, the previous contents are discarded first, so this
                // call always leaves only the children just read.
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
            catch (NpgsqlException e)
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
            // Finds a definition whose value matches definitionName within the given package. It
            // returns null when nothing matches or on a database error, and FieldDefinitionAdd and
            // FieldDefinitionUpdate rely on it as their duplicate check.
            NpgsqlCommand objCommand = SetCommand("fielddefinitiongetbyname");
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pname", NpgsqlTypes.NpgsqlDbType.Text));

            objCommand.Parameters["p_ppackageid"].Value = package.ID;
            objCommand.Parameters["p_pname"].Value = definitionName;

            NpgsqlDataReader reader = null;
            MtsFieldDefinition definition = null;
            try
            {
                nullsToDBNull(objCommand);
                reader = objCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Columns are read by position: 0 is the ID, 1 the stored value, 2 the
                // description.
                if (reader != null && reader.Read())
                {
                    definition = new MtsFieldDefinition();
                    definition.OwnerPackage = package;
                    definition.ID = reader.GetInt32(0);
                    definition.Value = reader.GetValue(1);

                    // A NULL description arrives as DBNull, whose ToString is an empty string, so
                    // such a definition ends up with Description "" rather than null.
                    object desc = reader.GetValue(2);
                    if (desc != null)
                    {
                        definition.Description = desc.ToString();
                    }
                }
            }
            catch (NpgsqlException e)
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
            // Selects one row from FIELD_DEFINITIONS by ID; the package argument is only attached
            // to the result and does not filter the query.
            NpgsqlCommand objCommand = SetCommand("SELECT * FROM \"FIELD_DEFINITIONS\"  WHERE \"ID\"=" + definitionId
                );

            // Unlike the other lookups in this file, the command text is a full SELECT statement,
            // so it is set to run as plain SQL text.
            objCommand.CommandType = CommandType.Text;

            NpgsqlDataReader reader = null;
            MtsFieldDefinition definition = null;
            try
            {
                reader = objCommand.ExecuteReader(CommandBehavior.SingleRow);
                // With SELECT *, the ID, value and description are expected as the table's first
                // three columns, in that order.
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
            catch (NpgsqlException e)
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
            // Resolves the package that owns a definition in two steps: a scalar query for the
            // definition's PackageID, then a full package load through FieldDefPackagesGet.
            try
            {
                object scalar = ExecuteScalar("SELECT \"PackageID\" FROM \"FIELD_DEFINITIONS\" WHERE \"ID\"=" +
                                                       definitionItemId);
                // A missing definition gives null and a NULL PackageID gives DBNull; both return
                // null.
                if (scalar == null || scalar == DBNull.Value)
                {
                    return null;
                }
                // The unboxing cast requires the column to come back as a 32-bit integer.
                int packageId = (int)scalar;
                return FieldDefPackagesGet(packageId);
            }
            catch (NpgsqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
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
            // Rejects a definition whose value text already exists in the same package, returning
            // false before any insert. A definition with a null Value skips this check.
            if (definition.Value != null && FieldDefinitionGet(definition.OwnerPackage, definition.Value.ToString()) !=
                null)
            {
                return false;
            }

            NpgsqlCommand objCommand = SetCommand("fielddefinitionadd");
            objCommand.Parameters.AddWithValue("p_ppackageid", definition.OwnerPackage.ID);
            // The description defaults to NULL and is replaced only when the object has one; an
            // empty string is stored as empty, not NULL.
            objCommand.Parameters.AddWithValue("p_pdescription", DBNull.Value);
            objCommand.Parameters.Add(new NpgsqlParameter("p_pvaluestr", NpgsqlTypes.NpgsqlDbType.Text));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pvalueimg", NpgsqlTypes.NpgsqlDbType.Bytea));
            objCommand.Parameters["p_pvaluestr"].Value = DBNull.Value;
            objCommand.Parameters["p_pvalueimg"].Value = DBNull.Value;

            if (definition.Description != null)
            {
                objCommand.Parameters["p_pdescription"].Value = definition.Description;
            }

            // Image packages store the value as bytes in the bytea column; all other content types
            // store Value.ToString() as text, which requires Value to be non-null for them.
            if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.Image)
            {
                objCommand.Parameters["p_pvalueimg"].Value = definition.Value;
            }
            else
            {
                objCommand.Parameters["p_pvaluestr"].Value = definition.Value.ToString();
            }

            // The new ID from the routine is written back into the object, and a positive ID means
            // the insert succeeded.
            definition.ID = commandExecuteIntScalar(objCommand);

            return definition.ID > 0;
        }

        /// <summary>
        /// Deletes parent definition from given package.
        /// </summary>
        /// <param name="definition">Definition to delete.</param>
        public bool FieldDefinitionDelete(MtsFieldDefinition definition)
        {
            // Deletes a definition by its ID alone; the owner package is not sent.
            NpgsqlCommand objCommand = SetCommand("fielddefinitiondelete");
            objCommand.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters["p_pid"].Value = definition.ID;

            return commandExecuteIntScalar(objCommand) > 0;
        }

        /// <summary>
        /// Updates parent definition from given package.
        /// </summary>
        /// <param name="definition">Updated definition.</param>
        public bool FieldDefinitionUpdate(MtsFieldDefinition definition)
        {
            // Rejects the update when another definition in the same package already has the same
            // value text. A match with the same ID is allowed, so a definition can be saved
            // without changing its value. For example, updating definition 7 to "Red" fails if
            // definition 9 is already "Red", but succeeds if definition 7 itself is the only
            // "Red".
            if (definition.Value != null)
            {
                MtsFieldDefinition def = FieldDefinitionGet(definition.OwnerPackage, definition.Value.ToString());
                if (def != null && def.ID != definition.ID && def.Value.ToString() == definition.Value.ToString())
                {
                    return false;
                }
            }

            NpgsqlCommand objCommand = SetCommand("fielddefinitionupdate");
            objCommand.Parameters.Add(new NpgsqlParameter("p_pid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pvaluestr", NpgsqlTypes.NpgsqlDbType.Text));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pvalueimg", NpgsqlTypes.NpgsqlDbType.Bytea));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdescription", NpgsqlTypes.NpgsqlDbType.Varchar));

            objCommand.Parameters["p_pvaluestr"].Value = DBNull.Value;
            objCommand.Parameters["p_pvalueimg"].Value = DBNull.Value;
            objCommand.Parameters["p_pdescription"].Value = DBNull.Value;
            // Unlike FieldDefinitionAdd, an empty description is sent as NULL here as well.
            if (!string.IsNullOrEmpty(definition.Description))
            {
                objCommand.Parameters["p_pdescription"].Value = definition.Description;
            }

            // The value goes to exactly one column, chosen by the owner package's content type as
            // in FieldDefinitionAdd, and the other column is set to NULL.
            if (definition.OwnerPackage.ContentType == MtsDefPackageContentType.Image)
            {
                objCommand.Parameters["p_pvalueimg"].Value = definition.Value;
            }
            else
            {
                objCommand.Parameters["p_pvaluestr"].Value = definition.Value.ToString();
            }

            objCommand.Parameters["p_pid"].Value = definition.ID;

            return commandExecuteIntScalar(objCommand) > 0;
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
            // Links an existing definition to a parent definition within a package, reading the
            // IDs straight from the relation's fields.
            NpgsqlCommand objCommand = SetCommand("fielddefinitionrelationadd");
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdefinitionid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_ppackageid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pparentdefinitionid", NpgsqlTypes.NpgsqlDbType.Integer));

            objCommand.Parameters["p_pdefinitionid"].Value = defRelation.m_intDefinitionID;
            objCommand.Parameters["p_ppackageid"].Value = defRelation.m_intDefinitionPackageID;
            objCommand.Parameters["p_pparentdefinitionid"].Value = defRelation.m_intParentDefinitionID;

            // Any exception, not only NpgsqlException, turns into false here, and the command is
            // released in finally on every path.
            try
            {
                if (commandExecuteIntScalar(objCommand) > 0)
                {
                    return true;
                }
            }
            catch
            {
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
            // Removes only the link identified by the child and parent IDs; the definitions
            // themselves remain.
            NpgsqlCommand objCommand = SetCommand("fielddefinitionrelationdelete");
            objCommand.Parameters.Add(new NpgsqlParameter("p_pparentdefinitionid", NpgsqlTypes.NpgsqlDbType.Integer));
            objCommand.Parameters.Add(new NpgsqlParameter("p_pdefinitionid", NpgsqlTypes.NpgsqlDbType.Integer));

            objCommand.Parameters["p_pparentdefinitionid"].Value = parentDefinitionID;
            objCommand.Parameters["p_pdefinitionid"].Value = definitionID;

            return commandExecuteIntScalar(objCommand) > 0;
        }

        /// <summary>
        /// Loads project languages
        /// </summary>
        public void LanguagesLoad()
        {
            // Reads the project's languages, passes the whole table to MtsLanguages.LoadLanguages,
            // and then appends one language/index pair per row to OwnerProject.ProjectLanguages.
            NpgsqlCommand objCommand = SetCommand("languagesload");

            //Query database for project languages.
            DataTable dataTable = new DataTable();
            NpgsqlDataAdapter objAdap = new NpgsqlDataAdapter(objCommand);

            try
            {
                objAdap.Fill(dataTable);

                // With no rows, neither MtsLanguages nor the project's list is touched.
                if (dataTable.Rows.Count == 0)
                {
                    return;
                }

                MtsLanguages.LoadLanguages(dataTable);

                // The existing list is appended to, not cleared, so a second call adds the same
                // languages again.
                if (OwnerProject.ProjectLanguages == null)
                {
                    OwnerProject.ProjectLanguages = new List<MtsLanguageIndexPair>();
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    // The ID column is read through its string form and parsed, so it must hold an
                    // integer value.
                    OwnerProject.ProjectLanguages.Add(new MtsLanguageIndexPair(row["Language"].ToString(), int.Parse(row["ID"].ToString())));
                }
            }
            catch (NpgsqlException e)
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
            // One command is reused for every pair: the same two parameters are rebound and
            // executed once per language, so n pairs cause n separate executions.
            NpgsqlCommand objCommand = SetCommand("languagesset");

            objCommand.Parameters.Add("p_pid", NpgsqlTypes.NpgsqlDbType.Integer);
            // The language parameter is declared as varchar with size 50.
            objCommand.Parameters.Add("p_planguage", NpgsqlTypes.NpgsqlDbType.Varchar, 50);

            foreach (MtsLanguageIndexPair langPair in languages)
            {
                objCommand.Parameters["p_pid"].Value = langPair.Index;
                objCommand.Parameters["p_planguage"].Value = langPair.Language;

                // No try/catch surrounds this loop, so a database error stops it and propagates to
                // the caller, with earlier pairs already written.
                nullsToDBNull(objCommand);
                objCommand.ExecuteNonQuery();
            }
        }
    }
}
