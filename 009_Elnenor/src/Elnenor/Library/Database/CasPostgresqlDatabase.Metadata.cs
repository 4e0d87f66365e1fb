/*
 * Reads and writes an object's category links and field metadata through named PostgreSQL
 * commands. Each public method gets a command from SetCommand, adds typed parameters, fills them
 * and runs it. Both metadataSetParams overloads turn a metadata value into three columns: a
 * string, a double and a formatted text. List fields are stored one row per table row and
 * sub-field. Non-list writes look at the project's multi-language setting: language-neutral types
 * are copied to six language indexes. Reads load the current language and, when it differs from
 * the base language, also load the base language and compare the two objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM;
using Npgsql;
using NpgsqlTypes;

namespace Elnenor.Library.Database {
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable {

        // M CasObjects
        public void CategoriedObjectsAdd(int objectID, int categoryID, bool selected) {
            // Adds one category link. The selected flag is stored with the link, so the same
            // category can be stored as selected or not selected.
            var m_Command = SetCommand("categoriedobjectsadd");

            // p_pobjectid integer
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer); // p_pobjectid integer
            m_Command.Parameters.Add("p_pcategoryid", NpgsqlDbType.Integer); // p_pcategoryid integer
            m_Command.Parameters.Add("p_pselected", NpgsqlDbType.Boolean, 1); // p_pselected boolean

            m_Command.Parameters["p_pobjectid"].Value = objectID; // p_pobjectid integer
            m_Command.Parameters["p_pcategoryid"].Value = categoryID; // p_pcategoryid integer
            m_Command.Parameters["p_pselected"].Value = selected; // p_pselected boolean

            commandExecuteNonQuery(m_Command);
        }

        public void CategoriedObjectsAddCategories(CasObject obj) {
            // Deletes every existing link first, so a null or empty Categories list leaves the
            // object with no categories at all.
            CategoriedObjectDeleteCategories(obj);

            if (obj.Categories == null) return;
            if (obj.Categories.Count == 0) return;

            // A single command is built once and run for each category. Only the category ID and
            // selected values change between runs, and the object ID is set once for all of them.
            var m_Command = SetCommand("categoriedobjectsadd");

            // p_pobjectid integer
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4); // p_pobjectid integer
            m_Command.Parameters.Add("p_pcategoryid", NpgsqlDbType.Integer); // p_pcategoryid integer
            m_Command.Parameters.Add("p_pselected", NpgsqlDbType.Boolean, 1); // p_pselected boolean

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID; // p_pobjectid integer

            foreach (CasObjectCategory category in obj.Categories) {
                m_Command.Parameters["p_pcategoryid"].Value = category.ID; // p_pcategoryid integer
                m_Command.Parameters["p_pselected"].Value = category.IsSelected; // p_pselected boolean
                // Calls ExecuteNonQuery on the command directly instead of commandExecuteNonQuery.
                // disposeDataItems is called only once, after the loop, to release the shared
                // command.
                m_Command.ExecuteNonQuery();
            }

            disposeDataItems(m_Command, null, null);
        }

        public void CategoriedObjectsDelete(int objectID, int categoryID) {
            // Removes the one link between the object and the category. Other categories of the
            // object are left as they are.
            var m_Command = SetCommand("categoriedobjectsdelete");

            // p_pobjectid integer
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4); // p_pobjectid integer
            m_Command.Parameters.Add("p_pcategoryid", NpgsqlDbType.Integer); // p_pcategoryid integer

            m_Command.Parameters["p_pobjectid"].Value = objectID; // p_pobjectid integer
            m_Command.Parameters["p_pcategoryid"].Value = categoryID; // p_pcategoryid integer


            commandExecuteNonQuery(m_Command);
        }

        public void CategoriedObjectDeleteCategories(CasObject obj) {
            // Removes all category links for obj.ObjectID. CategoriedObjectsAddCategories calls
            // this before it rewrites the list.
            var m_Command = SetCommand("categoriedobjectdeletecategories");


            // p_pobjectid integer
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4); // p_pobjectid integer

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID; // p_pobjectid integer
            commandExecuteNonQuery(m_Command);
        }

        // M CasProject -- Metadata
        /// <summary>
        /// Add a metadata item to the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool MetadataAdd(CasMetadataItem item) {
            // Records user activity before any branch runs, so the activity time is updated even
            // when the method later returns false.
            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            // The multi-language setting is read from the project properties on every call. It
            // decides whether a value is written once or once per language index.
            bool enableMultiLanguages = OwnerProject.ProjectInfo.GetBooleanValue(MtsProjectPropertyKeys.EnableMultiLanguages);

            // List fields skip all of the branches below and are saved row by row in
            // saveListmetadata. That path always returns true.
            if (item.Field.Type != CasFieldType.List) {
                bool returnValue = true;
                // A single write at language index 0 happens when multi-language is off, or for
                // fields that are both system and read-only, even if multi-language is on.
                if (!enableMultiLanguages || (item.Field.SystemField && item.Field.ReadOnly)) {
                    NpgsqlCommand m_Command = SetCommand("metadataadd");

                    item.LanguageIndex = 0;
                    metadataSetParams(m_Command, item);
                    commandExecuteNonQuery(m_Command);
                } else {
                    // Numbers, decimals, images, booleans, dates and times do not depend on
                    // language. Each of them is written with the same value at indexes 0 through
                    // 5.
                    if (item.Field.Type == CasFieldType.Number ||
                        item.Field.Type == CasFieldType.Decimal ||
                        item.Field.Type == CasFieldType.Image ||
                        item.Field.Type == CasFieldType.ImageList ||
                        item.Field.Type == CasFieldType.Boolean ||
                        item.Field.Type == CasFieldType.Date ||
                        item.Field.Type == CasFieldType.Time) {
                        // Only DBNull is refused here, and nothing is written in that case. A null
                        // value still goes on to metadataSetParams, which then leaves all value
                        // parameters as DBNull.
                        if (item.Value == DBNull.Value) return false;

                        Object tempValue = item.Value;

                        for (int i = 0; i < 6; i++) {
                            NpgsqlCommand m_Command = SetCommand("metadataadd");

                            item.LanguageIndex = i;
                            metadataSetParams(m_Command, item);
                            // The original value is put back after the parameters are filled.
                            // metadataSetParams can change item.Value, for example a double time
                            // becomes a CasTimeCode or a zero number becomes null, and without
                            // this the later indexes would start from the changed value.
                            item.Value = tempValue;
                            commandExecuteNonQuery(m_Command);
                        }
                    } else {
                        // Language-dependent types (String, Text, RTF, AutoNumber and others) are
                        // written once at item.LanguageIndex. An index of -1 maps to the base
                        // language inside metadataSetParams.
                        NpgsqlCommand m_Command = SetCommand("metadataadd");

                        if (item.Field.Type == CasFieldType.AutoNumber) {
                            // An AutoNumber that is null, DBNull or an empty string gets the next
                            // number from AutoNumberNext before it is saved. An existing value is
                            // kept.
                            if (item.IsMetadataValueNullOrDbNull() || Convert.ToString(item.Value) == string.Empty) {
                                item.Value = AutoNumberNext(item.Field.ID);
                            }
                        }

                        metadataSetParams(m_Command, item);
                        // Only this path uses the scalar result. The add counts as successful when
                        // the command returns a positive integer.
                        returnValue = (commandExecuteIntScalar(m_Command) > 0);
                    }

                }


                return returnValue;
            } else {
                saveListmetadata(item);

                return true;
            }
        }


        /// <summary>
        /// Saves a list field according to the runtime type of item.Value. A single DataRow is
        /// saved under its own row ID. A List of DataRow or a DataTable replaces the stored rows.
        /// Any other value type writes nothing.
        /// </summary>
        private void saveListmetadata(CasMetadataItem item) {
            List<DataRow> newRows = item.Value as List<DataRow>;
            DataRow newRow = item.Value as DataRow;
            Int32 newRowID = 0;

            if (newRow != null) {
                // A row ID of -1 tells metadataSaveDataRow to read the ID from the row itself.
                // Existing rows are not deleted, so only this row is written.
                metadataSaveDataRow(item, newRow, -1);
            } else if (newRows != null) {
                // The field's stored rows are passed to MetadataDelete first, and then the list is
                // saved with new sequential IDs. For example, three rows are saved as row IDs 0, 1
                // and 2.
                MetadataDelete(item);

                foreach (DataRow row in newRows) {
                    metadataSaveDataRow(item, row, newRowID++);
                }
            } else {
                // A DataTable is handled like a list, in the order of table.Rows, with row IDs
                // starting at 0.
                DataTable table = item.Value as DataTable;
                if (table != null) {
                    MetadataDelete(item);
                    foreach (DataRow row in table.Rows) {
                        metadataSaveDataRow(item, row, newRowID++);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one table row as one metadataadd command per sub-field column. The parent item
        /// supplies the object and the list field ID, and each column supplies the sub-field ID and
        /// value.
        /// </summary>
        void metadataSaveDataRow(CasMetadataItem item, DataRow row, int rowID) {
            // Columns are loaded on demand through the owner project. If they are still null after
            // that, nothing is saved for this row.
            if (item.Field.Columns == null) {
                OwnerProject.FieldLoadListColumns(item.Field);

                if (item.Field.Columns == null) return;
            }

            CasMetadataItem workItem = null;
            // A negative rowID means the row ID comes from the row's MtsDataColumn.RowIDIDString
            // column. Otherwise the caller's sequential index is used.
            int recordID = (rowID < 0) ? Convert.ToInt32(row[MtsDataColumn.RowIDIDString]) : rowID;

            row.BeginEdit();
            foreach (CasFieldColumn fc in item.Field.Columns.Values) {
                CasField field = fc.Field;
                NpgsqlCommand m_Command = SetCommand("metadataadd");

                object fieldValue;
                // Table columns are looked up by the sub-field ID as text. A sub-field with no
                // matching column in the row's table is skipped, and nothing is written for it.
                if (row.Table.Columns.Contains(field.ID.ToString())) {
                    fieldValue = row[field.ID.ToString()];

                    // A Bitmap cell is stored by image ID, taken from its MtsMetadataImageItem
                    // Tag. A Bitmap without a Tag is stored as null, so only the row and field
                    // keys are written.
                    if (fieldValue is Bitmap) {
                        if (((Bitmap)fieldValue).Tag != null) {
                            MtsMetadataImageItem imgItem = ((Bitmap)fieldValue).Tag as MtsMetadataImageItem;
                            fieldValue = imgItem.ImageID;
                        } else {
                            fieldValue = null;
                        }
                    }

                    // Every sub-value is wrapped in its own CasMetadataItem and uses the parent's
                    // language index, so all cells of a row go to the same language.
                    workItem = new CasMetadataItem(field, fieldValue);

                    workItem.LanguageIndex = item.LanguageIndex;

                    metadataSetParams(m_Command, item, workItem, recordID);

                    commandExecuteNonQuery(m_Command);
                }
            }
            row.EndEdit();
        }

        /// <summary>
        /// Fills the parameters for one list sub-value. The object ID and field ID come from the
        /// list item, while the sub-field ID and value come from item. The value is split across
        /// three columns according to item.Field.Type.
        /// </summary>
        void metadataSetParams(NpgsqlCommand m_Command, CasMetadataItem listItem, CasMetadataItem item, int rowID) {
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_psubfieldid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_prowid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pvalue_string", NpgsqlDbType.Text, -1);
            m_Command.Parameters.Add("p_pvalue_number", NpgsqlDbType.Double, 8);
            m_Command.Parameters.Add("p_pvalue_formatted", NpgsqlDbType.Text, -1);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = listItem.ObjectID;
            m_Command.Parameters["p_pfieldid"].Value = listItem.Field.ID;
            m_Command.Parameters["p_psubfieldid"].Value = item.Field.ID;
            m_Command.Parameters["p_prowid"].Value = rowID;
            m_Command.Parameters["p_pvalue_string"].Value = DBNull.Value;
            m_Command.Parameters["p_pvalue_number"].Value = DBNull.Value;
            m_Command.Parameters["p_pvalue_formatted"].Value = DBNull.Value;
            // A language index of -1 stands for the project's base language. Any other index is
            // passed through as it is.
            m_Command.Parameters["p_planguageindex"].Value = (item.LanguageIndex == -1) ? OwnerProject.BaseLanguageIndex : item.LanguageIndex;

            // Here only a C# null ends the method early. DBNull goes on to the type switch, unlike
            // the single-value overload, which stops on both.
            if (item.Value == null) {
                return;
            }
            string fieldValue = item.Value.ToString();

            object fieldDoubleValue;

            switch (item.Field.Type) {
                case CasFieldType.String:
                    m_Command.Parameters["p_pvalue_string"].Value = fieldValue;
                    break;
                case CasFieldType.Time:
                    // Time values are stored as ticks. For example, a TimeSpan of 1 second becomes
                    // 10000000. A long is taken as it is, and a CasTimeCode contributes the ticks
                    // of its Time. Other value types leave the number column as DBNull.
                    fieldDoubleValue = null;

                    if (item.Value is long) {
                        fieldDoubleValue = item.Value;
                    } else if (item.Value is CasTimeCode) {
                        fieldDoubleValue = ((CasTimeCode)item.Value).Time.Ticks;
                    } else if (item.Value is DateTime) {
                        fieldDoubleValue = ((DateTime)item.Value).TimeOfDay.Ticks;
                    } else if (item.Value is TimeSpan) {
                        fieldDoubleValue = ((TimeSpan)item.Value).Ticks;
                    } else if (item.Value is double) {
                        // A double is turned into a CasTimeCode with the second argument set to
                        // 100. item.Value is replaced with it, which is why callers that loop over
                        // languages restore the value.
                        CasTimeCode tc = new CasTimeCode(Convert.ToDouble(item.Value), 100d);
                        fieldDoubleValue = tc.Ticks;
                        item.Value = tc;
                    }

                    if (fieldDoubleValue != null) m_Command.Parameters["p_pvalue_number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Number:
                case CasFieldType.Image: // number
                case CasFieldType.ImageList:
                case CasFieldType.Decimal:
                    // An empty number is treated as 0. The next steps then write 0 and set
                    // item.Value to null.
                    if (string.IsNullOrEmpty(fieldValue)) {
                        fieldValue = "0";
                        item.Value = 0;
                    }

                    if (item.Value is MtsMetadataImageItem) {
                        MtsMetadataImageItem img = (MtsMetadataImageItem)item.Value;
                        if (img.ImageID > 0) {
                            m_Command.Parameters["p_pvalue_number"].Value = img.ImageID;
                        } else {
                            // An image without an ID yet is added through ImageAdd, and item.Value
                            // becomes the call's result. The row is then written through the
                            // sub-item MetadataUpdate overload. This command's number parameter
                            // stays DBNull.
                            item.Value = ImageAdd(item.ObjectID, null, img, true, false);
                            MetadataUpdate(listItem, item, rowID);
                        }
                    } else {
                        m_Command.Parameters["p_pvalue_number"].Value = item.Value;

                        // The parameter already holds the value when it is zero, and only
                        // item.Value is cleared afterwards. So 0 is still stored as 0.0, with "0"
                        // as its string form.
                        if (fieldValue == "0") {
                            fieldValue = null;
                            item.Value = null;
                        }
                    }
                    break;
                case CasFieldType.RTF:
                    // An RTF value is either an array whose element 0 is the formatted text and
                    // element 1 the plain text, or a string that is used as the formatted text
                    // only. The plain text then stays "".
                    object[] tagValues = new object[] { "", "" };

                    if (!item.IsMetadataValueNullOrDbNull()) {
                        if (item.Value is object[])
                            tagValues = (object[])item.Value;
                        else if (item.Value is string)
                            tagValues[0] = item.Value;
                    }

                    m_Command.Parameters["p_pvalue_formatted"].Value = tagValues[0].ToString();
                    m_Command.Parameters["p_pvalue_string"].Value = tagValues[1].ToString();
                    break;
                case CasFieldType.Text:
                    m_Command.Parameters["p_pvalue_string"].Value = fieldValue;
                    break;
                case CasFieldType.Date:
                    fieldDoubleValue = null;
                    // ConvertValueToTimeCodeOrDateTime normalizes the value first. A DateTime is
                    // stored as its Ticks, and any other result is passed as it is, unless it is
                    // null.
                    item.ConvertValueToTimeCodeOrDateTime();
                    if (item.Value is DateTime) {
                        fieldDoubleValue = ((DateTime)item.Value).Ticks;
                    } else {
                        fieldDoubleValue = item.Value;
                    }

                    if (fieldDoubleValue != null) m_Command.Parameters["p_pvalue_number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Boolean:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        // Booleans are turned into a number by MtsMetadataValueType.ParseValue for
                        // the field. The number is what gets stored.
                        m_Command.Parameters["p_pvalue_number"].Value = MtsMetadataValueType.ParseValue(item.Field, item.Value);
                    }

                    break;
                case CasFieldType.AutoNumber:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["p_pvalue_number"].Value = item.Value;
                    }

                    break;
            }

            // Every numeric result is converted to a double. If no type branch set the string
            // column, it gets the text of the number before conversion. For example, Date ticks
            // 638000000000000000 are also stored as that text.
            if (m_Command.Parameters["p_pvalue_number"].Value != DBNull.Value) {
                string f = m_Command.Parameters["p_pvalue_number"].Value.ToString();
                m_Command.Parameters["p_pvalue_number"].Value = Convert.ToDouble(m_Command.Parameters["p_pvalue_number"].Value);

                if (m_Command.Parameters["p_pvalue_string"].Value == DBNull.Value) {
                    m_Command.Parameters["p_pvalue_string"].Value = f;
                }
            }
        }

        /// <summary>
        /// Single-value form: the sub-field ID equals the field ID, and the row ID is fixed at -1.
        /// Null and DBNull both leave all three value columns as DBNull.
        /// </summary>
        void metadataSetParams(NpgsqlCommand m_Command, CasMetadataItem item) {
            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_psubfieldid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_prowid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pvalue_string", NpgsqlDbType.Text, -1);
            m_Command.Parameters.Add("p_pvalue_number", NpgsqlDbType.Double, 8);
            m_Command.Parameters.Add("p_pvalue_formatted", NpgsqlDbType.Text, -1);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = item.ObjectID;
            m_Command.Parameters["p_pfieldid"].Value = item.Field.ID;
            m_Command.Parameters["p_psubfieldid"].Value = item.Field.ID;
            m_Command.Parameters["p_prowid"].Value = -1;
            m_Command.Parameters["p_pvalue_string"].Value = DBNull.Value;
            m_Command.Parameters["p_pvalue_number"].Value = DBNull.Value;
            m_Command.Parameters["p_pvalue_formatted"].Value = DBNull.Value;
            m_Command.Parameters["p_planguageindex"].Value = (item.LanguageIndex == -1) ? OwnerProject.BaseLanguageIndex : item.LanguageIndex;

            if (item.IsMetadataValueNullOrDbNull()) return;

            string fieldValue = item.Value.ToString();
            object fieldDoubleValue;

            switch (item.Field.Type) {
                case CasFieldType.String:
                    m_Command.Parameters["p_pvalue_string"].Value = fieldValue;
                    break;
                case CasFieldType.Time:
                    fieldDoubleValue = null;

                    if (item.Value is long) {
                        fieldDoubleValue = item.Value;
                    } else if (item.Value is CasTimeCode) {
                        fieldDoubleValue = ((CasTimeCode)item.Value).Time.Ticks;
                    } else if (item.Value is DateTime) {
                        fieldDoubleValue = ((DateTime)item.Value).TimeOfDay.Ticks;
                    } else if (item.Value is TimeSpan) {
                        fieldDoubleValue = ((TimeSpan)item.Value).Ticks;
                    } else if (item.Value is double) {
                        CasTimeCode tc = new CasTimeCode(Convert.ToDouble(item.Value), 100d);
                        fieldDoubleValue = tc.Ticks;
                        item.Value = tc;
                    }

                    if (fieldDoubleValue != null) m_Command.Parameters["p_pvalue_number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Number:
                case CasFieldType.Image: // number
                case CasFieldType.ImageList:
                case CasFieldType.Decimal:
                    if (string.IsNullOrEmpty(fieldValue)) {
                        fieldValue = "0";
                        item.Value = 0;
                    }

                    if (item.Value is MtsMetadataImageItem) {
                        MtsMetadataImageItem img = (MtsMetadataImageItem)item.Value;
                        if (img.ImageID > 0) {
                            m_Command.Parameters["p_pvalue_number"].Value = img.ImageID;

                        } else {
                            // A new image is added with the item itself passed in. Its ID is read
                            // afterwards from item.Value, so this call has to leave an
                            // MtsMetadataImageItem there, or the next line will throw.
                            ImageAdd(item.ObjectID, item, img, false, false);
                            MtsMetadataImageItem newimg = item.Value as MtsMetadataImageItem;
                            m_Command.Parameters["p_pvalue_number"].Value = newimg.ImageID;
                        }
                    } else {
                        m_Command.Parameters["p_pvalue_number"].Value = item.Value;
                        // As in the list overload, a zero is written as 0 but item.Value is
                        // cleared afterwards.
                        if (fieldValue == "0") {
                            fieldValue = null;
                            item.Value = null;
                        }
                    }
                    break;
                case CasFieldType.RTF:
                    object[] tagValues = new object[] { "", "" };

                    if (!item.IsMetadataValueNullOrDbNull()) {
                        if (item.Value is object[])
                            tagValues = (object[])item.Value;
                        else if (item.Value is string)
                            tagValues[0] = item.Value;
                    }

                    // The array slots have the same meaning as in the list overload: slot 1 is the
                    // plain string and slot 0 is the formatted text.
                    m_Command.Parameters["p_pvalue_string"].Value = tagValues[1].ToString();
                    m_Command.Parameters["p_pvalue_formatted"].Value = tagValues[0].ToString();
                    break;
                case CasFieldType.Text:
                    m_Command.Parameters["p_pvalue_string"].Value = fieldValue;
                    break;
                case CasFieldType.Date:
                    fieldDoubleValue = null;
                    item.ConvertValueToTimeCodeOrDateTime();
                    if (item.Value is DateTime) {
                        fieldDoubleValue = ((DateTime)item.Value).Ticks;
                    } else {
                        fieldDoubleValue = item.Value;
                    }

                    if (fieldDoubleValue != null) m_Command.Parameters["p_pvalue_number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Boolean:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["p_pvalue_number"].Value = MtsMetadataValueType.ParseValue(item.Field, item.Value);
                    }

                    break;
                case CasFieldType.AutoNumber:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["p_pvalue_number"].Value = item.Value;
                    }

                    break;
            }
            if (m_Command.Parameters["p_pvalue_number"].Value != DBNull.Value) {
                string f = m_Command.Parameters["p_pvalue_number"].Value.ToString();
                m_Command.Parameters["p_pvalue_number"].Value = Convert.ToDouble(m_Command.Parameters["p_pvalue_number"].Value);

                if (m_Command.Parameters["p_pvalue_string"].Value == DBNull.Value) {
                    m_Command.Parameters["p_pvalue_string"].Value = f;
                }
            }
        }


        /// <summary>
        /// Update the metadata item in the database
        /// </summary>
        /// <param name="item">CasMetadataItem object</param>
        /// <returns></returns>
        public bool MetadataUpdate(CasMetadataItem item) {
            // Updates one non-list value or a whole list field. For non-list values it chooses
            // between one write and per-language writes with the same rules as MetadataAdd.
            bool returnValue = true;

            // A C# null is treated as clearing the value. The item is passed to MetadataDelete and
            // the update reports success without running metadataupdate.
            if (item.Value == null)
            {
                MetadataDelete(item);
                return true;
            }

            bool enableMultiLanguages = OwnerProject.ProjectInfo.GetBooleanValue(MtsProjectPropertyKeys.EnableMultiLanguages);

            if (item.Field.Type != CasFieldType.List) {
                // Without multi-language support, or for system read-only fields, LanguageIndex is
                // forced to 0. The caller's index on the item is overwritten.
                if (!enableMultiLanguages || (item.Field.SystemField && item.Field.ReadOnly)) {
                    NpgsqlCommand m_Command = SetCommand("metadataupdate");

                    item.LanguageIndex = 0;
                    metadataSetParams(m_Command, item);
                    commandExecuteNonQuery(m_Command);
                } else {
                    if (item.Field.Type == CasFieldType.Number ||
                        item.Field.Type == CasFieldType.Decimal ||
                        item.Field.Type == CasFieldType.Image ||
                        item.Field.Type == CasFieldType.ImageList ||
                        item.Field.Type == CasFieldType.Boolean ||
                        item.Field.Type == CasFieldType.Date ||
                        item.Field.Type == CasFieldType.Time) {
                        // DBNull, unlike null, is not treated as a delete. For language-neutral
                        // types nothing is written and false is returned.
                        if (item.Value == DBNull.Value) return false;

                        Object tempValue = item.Value;

                        // Language-neutral types are rewritten for all six language indexes.
                        // As in MetadataAdd, item.Value is restored after each pass, so a
                        // change metadataSetParams makes to the value does not carry into the
                        // later indexes.
                        for (int i = 0; i < 6; i++) {
                            NpgsqlCommand m_Command = SetCommand("metadataupdate");

                            item.LanguageIndex = i;
                            metadataSetParams(m_Command, item);
                            item.Value = tempValue;
                            commandExecuteNonQuery(m_Command);
                        }
                    } else {
                        // Language-dependent types are updated only at the item's own language
                        // index. The positive-scalar rule decides whether the update succeeded.
                        NpgsqlCommand m_Command = SetCommand("metadataupdate");
                        metadataSetParams(m_Command, item);
                        returnValue = (commandExecuteIntScalar(m_Command) > 0);
                    }
                }

                return returnValue;
            } else {
                saveListmetadata(item);
                return true;
            }

        }

        /// <summary>
        /// Update the sub metadata item in the database
        /// </summary>
        /// <param name="masterItem">CasMetadataItem object. This object is the parent of the sub item</param>
        /// <param name="rowid">Row ID</param>
        /// <returns></returns>
        public bool MetadataUpdate(CasMetadataItem masterItem, CasMetadataItem _subItem, int rowID) {
            // Updates one cell of a list field. The master item supplies the object and list
            // field, and rowID picks the row. The result is true when the command returns a
            // positive integer.
            NpgsqlCommand m_Command = SetCommand("metadataupdate");
            metadataSetParams(m_Command, masterItem, _subItem, rowID);

            return (commandExecuteIntScalar(m_Command) > 0);
        }

        /// <summary>
        /// Get the metadata item
        /// </summary>
        /// <param name="obj">CasObject</param>
        /// <returns></returns>
        public void MetadataGets(CasObject obj) {
            // Loads obj's metadata in the project's current language.
            NpgsqlCommand m_Command = SetCommand("metadatagets");

            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            m_Command.Parameters["p_planguageindex"].Value = OwnerProject.CurrentLanguageIndex;

            metadataGetsParams(obj, m_Command, false, false, true);

            // When the current language is the base language, one load is enough. Otherwise the
            // base values are loaded into a second object.
            if (OwnerProject.CurrentLanguageIndex == OwnerProject.BaseLanguageIndex) return;

            // The second object shares obj's ID and owner project, and it receives only the
            // base-language values.
            CasObject objeng = new CasObject(obj.ObjectID) { OwnerProject = obj.OwnerProject };

            m_Command = SetCommand("metadatagets");

            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            m_Command.Parameters["p_planguageindex"].Value = OwnerProject.BaseLanguageIndex;

            metadataGetsParams(objeng, m_Command, false, true, false);

            // obj and the base-language object are compared after both loads, so both must be
            // filled before this call.
            CasObject.CompareMetadata(obj, objeng);
        }


        public void MetadataGets(CasObject obj, bool loadListMetadata) {
            // Loading with list metadata is the same as the one-argument overload, which runs the
            // whole operation on its own.
            if (loadListMetadata) {
                MetadataGets(obj);
                return;
            }

            // Without list metadata the same two-step load is used, with a different command name.
            // Current language is read first, then the base language is compared if it differs.
            NpgsqlCommand m_Command = SetCommand("metadatagetswithoutlistmetadata");

            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            m_Command.Parameters["p_planguageindex"].Value = OwnerProject.CurrentLanguageIndex;

            metadataGetsParams(obj, m_Command, false, false, true);

            if (OwnerProject.CurrentLanguageIndex == OwnerProject.BaseLanguageIndex) return;

            CasObject objeng = new CasObject(obj.ObjectID) { OwnerProject = obj.OwnerProject };

            m_Command = SetCommand("metadatagetswithoutlistmetadata");

            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            m_Command.Parameters["p_planguageindex"].Value = OwnerProject.BaseLanguageIndex;

            metadataGetsParams(objeng, m_Command, false, true, false);

            CasObject.CompareMetadata(obj, objeng);

        }


        /// <summary>
        /// Get the metadata items
        /// </summary>
        /// <param name="obj">CasObject</param>
        /// <returns></returns>
        public void MetadataGets(CasObject obj, int languageIndex) {
            // Same as the one-argument overload, except the caller chooses the language index
            // instead of the project's current one.
            NpgsqlCommand m_Command = SetCommand("metadatagets");

            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            m_Command.Parameters["p_planguageindex"].Value = languageIndex;

            metadataGetsParams(obj, m_Command, false, false, true);

            // The base-language comparison is skipped only when the requested index equals the
            // base index. CurrentLanguageIndex plays no part here.
            if (languageIndex == OwnerProject.BaseLanguageIndex) return;

            CasObject objeng = new CasObject(obj.ObjectID) { OwnerProject = obj.OwnerProject };

            m_Command = SetCommand("metadatagets");

            m_Command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);

            m_Command.Parameters["p_pobjectid"].Value = obj.ObjectID;
            m_Command.Parameters["p_planguageindex"].Value = OwnerProject.BaseLanguageIndex;

            metadataGetsParams(objeng, m_Command, false, true, false);

            CasObject.CompareMetadata(obj, objeng);
        }

    }
}
