/*
 * Stores, reads and deletes the field values of objects through stored procedures, and maps each
 * value onto one shared parameter set: object, field, sub-field, row, string, number, formatted
 * text and language index. On the write paths, MetadataAdd and MetadataUpdate either write once or
 * write all six language indexes 0 to 5 for language-neutral types, and they hand list fields to
 * saveListmetadata, which writes every cell with its sub-field and row ID. On the read path,
 * metadataGetsParams fills a table, builds plain items, gathers the row IDs of list fields,
 * rebuilds those fields as DataTables in MetadataSetListMetadataValue, and swaps image IDs for
 * image objects. When the requested language is not the base language, a second read at the base
 * index goes into a separate object, and the two objects are passed to CasObject.CompareMetadata.
 * Shared state is OwnerProject's current and base language indexes, plus the m_AllFields cache,
 * which is locked while it is read.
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
    /// Metadata values, list metadata and images.
    /// </summary>
    public sealed partial class CasSQLDatabase
    {
        /// <summary>
        /// Add a metadata item to the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool MetadataAdd(CasMetadataItem item) {
            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            // The flag is read on every call and chooses between a single write and per-language
            // writes. The first branch below also applies when the flag is on, if the field is
            // both a system field and read-only.
            bool enableMultiLanguages = OwnerProject.ProjectInfo.GetBooleanValue(MtsProjectPropertyKeys.EnableMultiLanguages);

            // List fields bypass the single-value parameter mapping entirely, because their value
            // is a set of rows rather than one value.
            if (item.Field.Type != CasFieldType.List) {
                // The first branch and the six-pass loop discard the result of
                // commandExecuteNonQuery, so for them returnValue stays true. Only the single
                // command in the multi-language branch reports its own result.
                bool returnValue = true;
                if (!enableMultiLanguages || (item.Field.SystemField && item.Field.ReadOnly)) {
                    SqlCommand m_Command = SetCommand("MetadataAdd");

                    // This overwrites the caller's LanguageIndex, so after the call the item
                    // reports index 0 whatever it held before.
                    item.LanguageIndex = 0;
                    metadataSetParams(m_Command, item);
                    commandExecuteNonQuery(m_Command);
                } else {
                    // These types carry no language-specific text, so the same value is copied to
                    // every language index instead of being written at one.
                    if (item.Field.Type == CasFieldType.Number ||
                        item.Field.Type == CasFieldType.Decimal ||
                        item.Field.Type == CasFieldType.Image ||
                        item.Field.Type == CasFieldType.ImageList ||
                        item.Field.Type == CasFieldType.Boolean ||
                        item.Field.Type == CasFieldType.Date ||
                        item.Field.Type == CasFieldType.Time) {
                        // For these types a DBNull value returns false and writes nothing. A null
                        // value is not caught here: it reaches metadataSetParams, which returns
                        // early, and six commands are then executed with all value parameters
                        // null.
                        if (item.Value == DBNull.Value) return false;

                        // metadataSetParams can replace item.Value. A double Time value becomes a
                        // CasTimeCode, a zero number becomes null, and a Date value is converted.
                        // Keeping the original lets every pass start from the same input.
                        Object tempValue = item.Value;

                        // The indexes run from 0 to 5, so after the loop item.LanguageIndex is
                        // left at 5.
                        for (int i = 0; i < 6; i++) {
                            SqlCommand m_Command = SetCommand("MetadataAdd");

                            item.LanguageIndex = i;
                            metadataSetParams(m_Command, item);
                            // The parameters already hold this pass's value, so restoring
                            // item.Value before execution does not change what this command
                            // writes.
                            item.Value = tempValue;
                            commandExecuteNonQuery(m_Command);
                        }
                    } else {
                        // The remaining types, such as String, Text, RTF and AutoNumber, are
                        // written once at the item's own LanguageIndex. An index of -1 becomes the
                        // base language inside metadataSetParams.
                        SqlCommand m_Command = SetCommand("MetadataAdd");

                        // An AutoNumber with no value, or with an empty string, is given
                        // AutoNumberNext for its field before the parameters are built, so
                        // item.Value and the stored number match. Only this branch assigns a
                        // number; the single-index branch above writes the value exactly as it is.
                        if (item.Field.Type == CasFieldType.AutoNumber) {
                            if (item.IsMetadataValueNullOrDbNull() || Convert.ToString(item.Value) == string.Empty) {
                                item.Value = AutoNumberNext(item.Field.ID);
                            }
                        }

                        metadataSetParams(m_Command, item);
                        returnValue = (commandExecuteNonQuery(m_Command));
                    }

                }


                return returnValue;
            } else {
                // saveListmetadata returns nothing, so the list path reports true whether or not
                // any rows were written.
                saveListmetadata(item);

                return true;
            }
        }

        /// <summary>
        /// Accepts item.Value as a single DataRow, a List&lt;DataRow&gt; or a DataTable, checked in
        /// that order. A single row is written under the RowID it already carries, and no other
        /// rows are touched. A list or a table first clears the field's stored values, then writes
        /// its rows renumbered from 0, so the old row IDs are not kept. Any other value type writes
        /// nothing.
        /// </summary>
        private void saveListmetadata(CasMetadataItem item) {
            List<DataRow> newRows = item.Value as List<DataRow>;
            DataRow newRow = item.Value as DataRow;
            Int32 newRowID = 0;

            if (newRow != null) {
                metadataSaveDataRow(item, newRow, -1);
            } else if (newRows != null) {
                // MetadataDelete clears a List field at one language index only: the item's own
                // index, or the base index for -1. The only exception is LanguageIndex -2, which
                // clears all six.
                MetadataDelete(item);

                foreach (DataRow row in newRows) {
                    // The post-increment passes the current number and then advances it, so three
                    // rows are written as 0, 1 and 2.
                    metadataSaveDataRow(item, row, newRowID++);
                }
            } else {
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
        /// Issues one MetadataAdd per column of the list field whose field ID also names a column
        /// of the row's table; columns missing from the table are skipped. If the field's Columns
        /// are not loaded yet, they are loaded once from the project, and if they are still null
        /// nothing is written.
        /// </summary>
        void metadataSaveDataRow(CasMetadataItem item, DataRow row, int rowID) {
            if (item.Field.Columns == null) {
                OwnerProject.FieldLoadListColumns(item.Field);

                if (item.Field.Columns == null) return;
            }

            CasMetadataItem workItem = null;
            // A negative rowID comes from the single-row path, which passes -1, and means the
            // row's own RowID column is used. Otherwise the sequential number is used: a list of
            // three rows stores 0, 1 and 2, whatever their RowID cells hold.
            int recordID = (rowID < 0) ? Convert.ToInt32(row[MtsDataColumn.RowIDIDString]) : rowID;

            // Inside this edit bracket the loop only reads cells; it writes nothing back to the
            // row.
            row.BeginEdit();
            foreach (CasFieldColumn fc in item.Field.Columns.Values) {
                CasField field = fc.Field;
                // Each metadataSetParams call adds its full set of parameters to the command it is
                // given, so every cell needs a fresh command.
                SqlCommand m_Command = SetCommand("MetadataAdd");

                object fieldValue;
                // Columns in list tables are named by the field ID as text; field 1200, for
                // example, is looked up as column "1200".
                if (row.Table.Columns.Contains(field.ID.ToString())) {
                    fieldValue = row[field.ID.ToString()];

                    // Image cells hold a Bitmap whose Tag carries the MtsMetadataImageItem, and
                    // only its ImageID is stored. A Bitmap without a Tag is stored as null.
                    if (fieldValue is Bitmap) {
                        if (((Bitmap)fieldValue).Tag != null) {
                            MtsMetadataImageItem imgItem = ((Bitmap)fieldValue).Tag as MtsMetadataImageItem;
                            fieldValue = imgItem.ImageID;
                        } else {
                            fieldValue = null;
                        }
                    }

                    // The cell item takes the parent's language index, so all cells of the row are
                    // written under the same language as the list item.
                    workItem = new CasMetadataItem(field, fieldValue);

                    workItem.LanguageIndex = item.LanguageIndex;

                    // In the four-argument overload, the object ID and list field ID come from the
                    // parent item and only the sub-field comes from the cell item.
                    metadataSetParams(m_Command, item, workItem, recordID);

                    commandExecuteNonQuery(m_Command);
                }
            }
            row.EndEdit();
        }

        /// <summary>
        /// Fills the eight parameters used by MetadataAdd and MetadataUpdate for one list cell. The
        /// object ID and field ID come from the list item, the sub-field from the cell's field, and
        /// the row comes from rowID. All three value parameters start as DBNull and only those that
        /// suit the type are set. A null value returns with all three still DBNull. Unlike the
        /// single-value overload below, a DBNull value goes on into the switch, where DBNull's
        /// empty text drives the numeric default.
        /// </summary>
        void metadataSetParams(SqlCommand m_Command, CasMetadataItem listItem, CasMetadataItem item, int rowID) {
            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pSubFieldID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pRowID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pValue_String", SqlDbType.NText, -1);
            m_Command.Parameters.Add("@pValue_Number", SqlDbType.Float, 8);
            m_Command.Parameters.Add("@pValue_Formatted", SqlDbType.NText, -1);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = listItem.ObjectID;
            m_Command.Parameters["@pFieldID"].Value = listItem.Field.ID;
            m_Command.Parameters["@pSubFieldID"].Value = item.Field.ID;
            m_Command.Parameters["@pRowID"].Value = rowID;
            m_Command.Parameters["@pValue_String"].Value = DBNull.Value;
            m_Command.Parameters["@pValue_Number"].Value = DBNull.Value;
            m_Command.Parameters["@pValue_Formatted"].Value = DBNull.Value;
            // -1 stands for the project's base language; every other index is passed through
            // unchanged.
            m_Command.Parameters["@pLanguageIndex"].Value = (item.LanguageIndex == -1) ? OwnerProject.BaseLanguageIndex : item.LanguageIndex;

            if (item.Value == null) {
                return;
            }
            // The text form feeds String and Text directly, and serves as the emptiness test for
            // the numeric types.
            string fieldValue = item.Value.ToString();

            object fieldDoubleValue;

            // Types not listed in the switch, such as List, leave all three value parameters
            // DBNull.
            switch (item.Field.Type) {
                case CasFieldType.String:
                    m_Command.Parameters["@pValue_String"].Value = fieldValue;
                    break;
                // Time values are stored as ticks in the number parameter. A long is taken as
                // ticks already; a CasTimeCode gives its Time ticks; a DateTime gives only its
                // time of day, so the date part is dropped; a TimeSpan gives its ticks. A double
                // is wrapped in a CasTimeCode with 100d as its second argument, and that timecode
                // replaces item.Value. Any other type leaves the number null.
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

                    if (fieldDoubleValue != null) m_Command.Parameters["@pValue_Number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Number:
                case CasFieldType.Image: // number
                case CasFieldType.ImageList:
                case CasFieldType.Decimal:
                    // An empty value, including DBNull whose text is empty, becomes 0. The else
                    // branch then stores 0 and resets item.Value to null. So an empty numeric cell
                    // is stored as number 0 and, through the final step, string "0".
                    if (string.IsNullOrEmpty(fieldValue)) {
                        fieldValue = "0";
                        item.Value = 0;
                    }

                    // An image item that already has a positive ImageID is stored by its ID alone.
                    if (item.Value is MtsMetadataImageItem) {
                        MtsMetadataImageItem img = (MtsMetadataImageItem)item.Value;
                        if (img.ImageID > 0) {
                            m_Command.Parameters["@pValue_Number"].Value = img.ImageID;
                        } else {
                            // An unsaved image is added through ImageAdd, and the result replaces
                            // item.Value. The nested MetadataUpdate then builds another command
                            // and runs this method again with the new value. This command's number
                            // parameter stays DBNull.
                            item.Value = ImageAdd(item.ObjectID, null, img, true, false);
                            MetadataUpdate(listItem, item, rowID);
                        }
                    } else {
                        // Plain numbers are passed as they are and converted to double in the
                        // final step.
                        m_Command.Parameters["@pValue_Number"].Value = item.Value;

                        // A value whose text is "0" is stored as 0, but item.Value is set to null
                        // afterwards, so the caller's item no longer holds the zero.
                        if (fieldValue == "0") {
                            fieldValue = null;
                            item.Value = null;
                        }
                    }
                    break;
                // RTF takes either an object[] of formatted text at index 0 and plain text at
                // index 1, or a string, which is treated as the formatted part. Null or DBNull
                // stores two empty strings rather than DBNull.
                case CasFieldType.RTF:
                    object[] tagValues = new object[] { "", "" };

                    if (!item.IsMetadataValueNullOrDbNull()) {
                        if (item.Value is object[])
                            tagValues = (object[])item.Value;
                        else if (item.Value is string)
                            tagValues[0] = item.Value;
                    }

                    m_Command.Parameters["@pValue_Formatted"].Value = tagValues[0].ToString();
                    m_Command.Parameters["@pValue_String"].Value = tagValues[1].ToString();
                    break;
                case CasFieldType.Text:
                    m_Command.Parameters["@pValue_String"].Value = fieldValue;
                    break;
                // The value is normalised first. A DateTime is stored as its full Ticks, covering
                // date and time. Anything else is passed as it is and must convert to double in
                // the final step.
                case CasFieldType.Date:
                    fieldDoubleValue = null;
                    item.ConvertValueToTimeCodeOrDateTime();
                    if (item.Value is DateTime) {
                        fieldDoubleValue = ((DateTime)item.Value).Ticks;
                    } else {
                        fieldDoubleValue = item.Value;
                    }

                    if (fieldDoubleValue != null) m_Command.Parameters["@pValue_Number"].Value = fieldDoubleValue;
                    break;
                // MtsMetadataValueType.ParseValue turns the field's value into the stored number.
                // Null or DBNull leaves the number parameter DBNull.
                case CasFieldType.Boolean:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["@pValue_Number"].Value = MtsMetadataValueType.ParseValue(item.Field, item.Value);
                    }

                    break;
                // AutoNumber values are stored as given. Numbers are generated only in
                // MetadataAdd, never here.
                case CasFieldType.AutoNumber:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["@pValue_Number"].Value = item.Value;
                    }

                    break;
            }

            // Whatever number was set is converted to double for the Float parameter. Its text
            // from before the conversion is copied into the string parameter when no string was
            // set. For example, Time ticks 450000000L give number 450000000.0 and string
            // "450000000", which is the text the children queries below read back as ticks.
            if (m_Command.Parameters["@pValue_Number"].Value != DBNull.Value) {
                string f = m_Command.Parameters["@pValue_Number"].Value.ToString();
                m_Command.Parameters["@pValue_Number"].Value = Convert.ToDouble(m_Command.Parameters["@pValue_Number"].Value);

                if (m_Command.Parameters["@pValue_String"].Value == DBNull.Value) {
                    m_Command.Parameters["@pValue_String"].Value = f;
                }
            }
        }

        /// <summary>
        /// Same mapping as the list overload, for a value that is not part of a list: SubFieldID
        /// equals FieldID and RowID is -1. There are two differences. Null and DBNull both return
        /// before the switch. An unsaved image is added through ImageAdd with the item itself,
        /// instead of through a nested update.
        /// </summary>
        void metadataSetParams(SqlCommand m_Command, CasMetadataItem item) {
            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pSubFieldID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pRowID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pValue_String", SqlDbType.NText, -1);
            m_Command.Parameters.Add("@pValue_Number", SqlDbType.Float, 8);
            m_Command.Parameters.Add("@pValue_Formatted", SqlDbType.NText, -1);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = item.ObjectID;
            m_Command.Parameters["@pFieldID"].Value = item.Field.ID;
            m_Command.Parameters["@pSubFieldID"].Value = item.Field.ID;
            // RowID -1 marks a value outside any list; the children queries below select on
            // [RowID] = -1.
            m_Command.Parameters["@pRowID"].Value = -1;
            m_Command.Parameters["@pValue_String"].Value = DBNull.Value;
            m_Command.Parameters["@pValue_Number"].Value = DBNull.Value;
            m_Command.Parameters["@pValue_Formatted"].Value = DBNull.Value;
            m_Command.Parameters["@pLanguageIndex"].Value = (item.LanguageIndex == -1) ? OwnerProject.BaseLanguageIndex : item.LanguageIndex;

            // The parameters are already added, so the caller still executes the command, with all
            // three value parameters DBNull.
            if (item.IsMetadataValueNullOrDbNull()) return;

            string fieldValue = item.Value.ToString();
            object fieldDoubleValue;

            switch (item.Field.Type) {
                case CasFieldType.String:
                    m_Command.Parameters["@pValue_String"].Value = fieldValue;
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

                    if (fieldDoubleValue != null) m_Command.Parameters["@pValue_Number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Number:
                case CasFieldType.Image: // number
                case CasFieldType.ImageList:
                case CasFieldType.Decimal:
                    // Only a value whose ToString is empty reaches this default, since null and
                    // DBNull already returned above.
                    if (string.IsNullOrEmpty(fieldValue)) {
                        fieldValue = "0";
                        item.Value = 0;
                    }

                    if (item.Value is MtsMetadataImageItem) {
                        MtsMetadataImageItem img = (MtsMetadataImageItem)item.Value;
                        if (img.ImageID > 0) {
                            m_Command.Parameters["@pValue_Number"].Value = img.ImageID;

                        } else {
                            // The stored ID is read back from item.Value after the call. ImageAdd
                            // must therefore leave an MtsMetadataImageItem carrying the new ID in
                            // the item, otherwise newimg is null.
                            ImageAdd(item.ObjectID, item, img, false, false);
                            MtsMetadataImageItem newimg = item.Value as MtsMetadataImageItem;
                            m_Command.Parameters["@pValue_Number"].Value = newimg.ImageID;
                        }
                    } else {
                        m_Command.Parameters["@pValue_Number"].Value = item.Value;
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

                    // Plain text from index 1 goes to the string column and formatted text from
                    // index 0 to the formatted column, matching the list overload.
                    m_Command.Parameters["@pValue_String"].Value = tagValues[1].ToString();
                    m_Command.Parameters["@pValue_Formatted"].Value = tagValues[0].ToString();
                    break;
                case CasFieldType.Text:
                    m_Command.Parameters["@pValue_String"].Value = fieldValue;
                    break;
                case CasFieldType.Date:
                    fieldDoubleValue = null;
                    item.ConvertValueToTimeCodeOrDateTime();
                    if (item.Value is DateTime) {
                        fieldDoubleValue = ((DateTime)item.Value).Ticks;
                    } else {
                        fieldDoubleValue = item.Value;
                    }

                    if (fieldDoubleValue != null) m_Command.Parameters["@pValue_Number"].Value = fieldDoubleValue;
                    break;
                case CasFieldType.Boolean:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["@pValue_Number"].Value = MtsMetadataValueType.ParseValue(item.Field, item.Value);
                    }

                    break;
                case CasFieldType.AutoNumber:
                    if (!item.IsMetadataValueNullOrDbNull()) {
                        m_Command.Parameters["@pValue_Number"].Value = item.Value;
                    }

                    break;
            }
            // As in the list overload, the number is stored as a double, and its original text
            // fills the string column when nothing else did.
            if (m_Command.Parameters["@pValue_Number"].Value != DBNull.Value) {
                string f = m_Command.Parameters["@pValue_Number"].Value.ToString();
                m_Command.Parameters["@pValue_Number"].Value = Convert.ToDouble(m_Command.Parameters["@pValue_Number"].Value);

                if (m_Command.Parameters["@pValue_String"].Value == DBNull.Value) {
                    m_Command.Parameters["@pValue_String"].Value = f;
                }
            }
        }

        /// <summary>
        /// Update the metadata item in the database
        /// </summary>
        /// <param name="item">CasMetadataItem object</param>
        /// <returns></returns>
        public bool MetadataUpdate(CasMetadataItem item) {
            // returnValue changes only in the single-command multi-language branch; the other
            // write paths leave it true.
            bool returnValue = true;

            // A null value deletes the stored value instead of updating it, and true is returned
            // whatever the delete reports. DBNull does not take this path.
            if (item.Value == null)
            {
                MetadataDelete(item);
                return true;
            }

            bool enableMultiLanguages = OwnerProject.ProjectInfo.GetBooleanValue(MtsProjectPropertyKeys.EnableMultiLanguages);

            // Follows the same branching as MetadataAdd against the "MetadataUpdate" procedure,
            // except that no AutoNumber value is generated.
            if (item.Field.Type != CasFieldType.List) {
                if (!enableMultiLanguages || (item.Field.SystemField && item.Field.ReadOnly)) {
                    SqlCommand m_Command = SetCommand("MetadataUpdate");

                    // As in MetadataAdd, the caller's LanguageIndex is forced to 0 for the single
                    // write.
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
                        // DBNull for a language-neutral type returns false with nothing written,
                        // while null was already handled above as a delete.
                        if (item.Value == DBNull.Value) return false;

                        Object tempValue = item.Value;

                        // Language-neutral types are rewritten for all six language indexes.
                        // As in MetadataAdd, item.Value is restored after each pass, so a
                        // change metadataSetParams makes to the value does not carry into the
                        // later indexes.
                        for (int i = 0; i < 6; i++) {
                            SqlCommand m_Command = SetCommand("MetadataUpdate");

                            item.LanguageIndex = i;
                            metadataSetParams(m_Command, item);
                            item.Value = tempValue;
                            commandExecuteNonQuery(m_Command);
                        }
                    } else {
                        // Written once at the item's own LanguageIndex, where -1 means the base
                        // language.
                        SqlCommand m_Command = SetCommand("MetadataUpdate");
                        metadataSetParams(m_Command, item);
                        returnValue = (commandExecuteNonQuery(m_Command));
                    }
                }

                return returnValue;
            } else {
                // A row list or table passed here replaces all stored rows of the field; a single
                // DataRow rewrites only that row.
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
            // Writes one list cell at the given row. metadataSetParams also calls this for an
            // unsaved image, which re-enters the parameter mapping with the image ImageAdd
            // returned.
            SqlCommand m_Command = SetCommand("MetadataUpdate");
            metadataSetParams(m_Command, masterItem, _subItem, rowID);

            return (commandExecuteNonQuery(m_Command));
        }

        /// <summary>
        /// Get the metadata item
        /// </summary>
        /// <param name="obj">CasObject</param>
        /// <returns></returns>
        public void MetadataGets(CasObject obj) {
            // Reloads every value of the object at the current language, replacing obj.Metadata.
            // Nothing more is done when the current language is the base language. Otherwise a
            // second read at the base index fills a separate object. That read skips RTF formatted
            // lookups and image loading and builds no list tables. Both objects are then passed to
            // CasObject.CompareMetadata.
            SqlCommand m_Command = SetCommand("MetadataGets");

            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            m_Command.Parameters["@pLanguageIndex"].Value = OwnerProject.CurrentLanguageIndex;

            // The flags are, in order: forML2 false, forFakeObject false, and loadListMetadata
            // true. So RTF fields get their formatted value, images are loaded and list tables are
            // built.
            metadataGetsParams(obj, m_Command, false, false, true);

            if (OwnerProject.CurrentLanguageIndex == OwnerProject.BaseLanguageIndex) return;

            // A second object with the same ID and project receives the base-language values
            // without disturbing obj.
            CasObject objeng = new CasObject(obj.ObjectID) { OwnerProject = obj.OwnerProject };

            // A new command is needed because metadataGetsParams disposes the one it was given.
            m_Command = SetCommand("MetadataGets");

            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            m_Command.Parameters["@pLanguageIndex"].Value = OwnerProject.BaseLanguageIndex;

            metadataGetsParams(objeng, m_Command, false, true, false);

            CasObject.CompareMetadata(obj, objeng);
        }

        /// <summary>
        /// With loadListMetadata true this is simply MetadataGets(obj). Otherwise it runs the same
        /// two-step read through the "MetadataGetsWithoutListMetadata" procedure.
        /// </summary>
        public void MetadataGets(CasObject obj, bool loadListMetadata) {
            if (loadListMetadata) {
                MetadataGets(obj);
                return;
            }

            SqlCommand m_Command = SetCommand("MetadataGetsWithoutListMetadata");

            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            m_Command.Parameters["@pLanguageIndex"].Value = OwnerProject.CurrentLanguageIndex;

            metadataGetsParams(obj, m_Command, false, false, true);

            if (OwnerProject.CurrentLanguageIndex == OwnerProject.BaseLanguageIndex) return;

            CasObject objeng = new CasObject(obj.ObjectID) { OwnerProject = obj.OwnerProject };

            m_Command = SetCommand("MetadataGetsWithoutListMetadata");

            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            m_Command.Parameters["@pLanguageIndex"].Value = OwnerProject.BaseLanguageIndex;

            metadataGetsParams(objeng, m_Command, false, true, false);

            CasObject.CompareMetadata(obj, objeng);

        }

        /// <summary>
        /// Get the metadata items
        /// </summary>
        /// <param name="obj">CasObject</param>
        /// <returns></returns>
        public void MetadataGets(CasObject obj, int languageIndex) {
            // Same two-step read as MetadataGets(obj), but at an explicit language index. The
            // base-language read and comparison happen only when that index differs from the base.
            SqlCommand m_Command = SetCommand("MetadataGets");

            ObmenoTaskManager.UpdateUserActivityTime(OwnerProject);

            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            m_Command.Parameters["@pLanguageIndex"].Value = languageIndex;

            metadataGetsParams(obj, m_Command, false, false, true);

            if (languageIndex == OwnerProject.BaseLanguageIndex) return;

            CasObject objeng = new CasObject(obj.ObjectID) { OwnerProject = obj.OwnerProject };

            m_Command = SetCommand("MetadataGets");

            m_Command.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            m_Command.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            m_Command.Parameters["@pObjectID"].Value = obj.ObjectID;
            m_Command.Parameters["@pLanguageIndex"].Value = OwnerProject.BaseLanguageIndex;

            metadataGetsParams(objeng, m_Command, false, true, false);

            CasObject.CompareMetadata(obj, objeng);
        }

        /// <summary>
        /// Rebuilds obj.Metadata from one stored-procedure result. Plain fields become items at
        /// once. List fields only collect their distinct row IDs, because their cells are spread
        /// over many result rows and are assembled afterwards. Image items are resolved last, and
        /// only for the real object. On an empty result the object keeps an empty metadata
        /// collection.
        /// </summary>
        private void metadataGetsParams(CasObject obj, SqlCommand m_Command, bool forML2, bool forFakeObject, bool loadListMetadata)
        {
            if (obj.Metadata != null)
            {
                // Clearing the old collection before replacing it means any other holder of the
                // old collection sees it empty too.
                obj.Metadata.Items.Clear();
            }
            obj.Metadata = new CasMetadata(obj);

            DataTable m_Table = new DataTable();
            SqlDataAdapter DtAdapter = new SqlDataAdapter(m_Command);
            try
            {
                // With no rows the method returns early. The finally block still disposes the
                // command, table and adapter.
                if (DtAdapter.Fill(m_Table) < 1) return;

                // The command and adapter are released as soon as the table is filled, because
                // everything after this works on the table. The finally block calls
                // disposeDataItems on them again, together with the table.
                disposeDataItems(m_Command, null, DtAdapter);

                // Holds one entry per list field, with the distinct RowIDs seen for it across all
                // result rows.
                List<FieldAndRows> allListFields = new List<FieldAndRows> { };   //hold list fields ids
                // Image items keep their stored image ID here until GetImageMetadata swaps each ID
                // for the image object.
                List<CasMetadataItem> listImages = new List<CasMetadataItem> { };
                for (int i = 0; i < m_Table.Rows.Count; i++)
                {
                    DataRow dr = m_Table.Rows[i];
                    CasField field = null;
                    int fieldID = Convert.ToInt32(dr["FieldID"]);
                    // The shared field cache is locked only for the lookup. A miss falls back to
                    // FieldGet outside the lock.
                    lock (m_AllFields)
                    {
                        if (m_AllFields.ContainsKey(fieldID))
                        {
                            field = m_AllFields[fieldID];
                        }
                    }
                    if (field == null)
                    {
                        field = FieldGet(fieldID);
                        if (field == null)
                        {
                            // A field that is not found still loads its value, under a read-only
                            // String placeholder named CasStatics.MISSING_FIELD_NAME.
                            field = new CasField()
                            {
                                ID = Convert.ToInt32(dr["FieldID"]),
                                Type = CasFieldType.String,
                                ReadOnly = true,
                                Name = CasStatics.MISSING_FIELD_NAME
                            };
                        }
                    }
                    
                    object value = dr["VALUE"];
                    bool firstTime = true;
                    // For list fields only the row IDs are recorded. For example, rows (40, RowID
                    // 0), (40, 0) and (40, 1) leave one entry for field 40 with RowIDs 0 and 1.
                    // The boxed values are compared with Equals, so equal integers count as
                    // duplicates.
                    if (field.Type == CasFieldType.List)
                    {
                        foreach (FieldAndRows fir in allListFields)
                        {
                            if (fir.ListField.ID == field.ID)
                            {
                                firstTime = false;
                                if (fir.RowIDs.Contains(dr["RowID"]))
                                { break; }
                                else
                                {
                                    fir.RowIDs.Add(dr["RowID"]);
                                    break;
                                }
                            }
                        }
                        if (firstTime)
                        {
                            FieldAndRows fir = new FieldAndRows();
                            fir.ListField = field;
                            if (!fir.RowIDs.Contains(dr["RowID"]))
                            {
                                fir.RowIDs.Add(dr["RowID"]);
                            }
                            allListFields.Add(fir);
                        }
                    }
                    else
                    {
                        // in order to load RTF metadata as formatted
                        if (field.Type == CasFieldType.RTF && !forFakeObject)
                        {
                            // The formatted value is queried per row, using the ObjectID column of
                            // the result. A null answer keeps the VALUE column's content.
                            object rtfmodel_Value = MetadataGetFormattedValue(int.Parse(dr["ObjectID"].ToString()), field.ID);
                            if (rtfmodel_Value != null)
                            {
                                value = rtfmodel_Value;
                            }
                        }
                        CasMetadataItem item = new CasMetadataItem(field, value);
                        item.ObjectID = obj.ObjectID;
                        // Every plain item is tagged with the base language index, whichever
                        // language the command actually read.
                        item.LanguageIndex = OwnerProject.BaseLanguageIndex;
                        obj.Metadata.Items.Add(item);
                        // The flag is cleared after the item is added, so the loaded item ends up
                        // not dirty whatever Add does to it.
                        item.IsDirty = false;
                        if (field.Type == CasFieldType.ImageList)
                        {
                            // For ImageList fields the field's image list is loaded into the
                            // project, and the item keeps the value it was read with.
                            OwnerProject.LoadImageListFromFieldPackage(field);
                        }
                        else if (field.Type == CasFieldType.Image)
                        {
                            listImages.Add(item);
                        }
                    }
                }                

                // List tables can only be built after the whole result has been scanned, since one
                // list field's cells come from many rows.
                if (loadListMetadata)
                {
                    MetadataSetListMetadataValue(obj, m_Table, allListFields);
                }

                if (!forFakeObject)
                {
                    // Only the real object loads image objects; the base-language copy keeps the
                    // raw image IDs.
                    GetImageMetadata(obj, listImages);
                }

                // These run after all items, including list tables and images, are in place.
                obj.Metadata.PutToTimeCode(true);
                obj.GetMetadataOnObject();

                m_Table.Dispose();
                // Stored paths are rewritten by project type, through the archive or library
                // project; other project types keep them unchanged.
                if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                {
                    obj.OwnerProject.ArchiveProject.ReplacePathsWithIP(obj);
                }
                else if (obj.OwnerProject.ProjectType == CasProjectType.LIBRARY)
                {
                    obj.OwnerProject.LibraryProject.ReplacePathsWithIP(obj);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("metadataGetsParams: ", ex));
                }
            }
            finally
            {
                disposeDataItems(m_Command, m_Table, DtAdapter);
            }
        }

        /// <summary>
        /// Called once for each RTF row during a current-language load, so every RTF field on an
        /// object costs its own query.
        /// </summary>
        public object MetadataGetFormattedValue(int objectID, int fieldID)
        {
            SqlCommand cmd = SetCommand("MetadataGetFormattedValue");
            cmd.Parameters.AddWithValue("@pObjectID", objectID);
            cmd.Parameters.AddWithValue("@pFieldID", fieldID);
            object value = null;
            
            try
            {
                using (SqlDataAdapter DtAdapter = new SqlDataAdapter(cmd))
                {
                    using (DataTable m_Table = new DataTable())
                    {
                        DtAdapter.Fill(m_Table);
                        // Fill and ExecuteScalar both run the stored procedure. The returned value
                        // is the first column of the first row, or null if there is none. On
                        // error, null is returned after reporting.
                        value = cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                }
            }
            finally
            {
                cmd.Dispose();
            }
            return value;
        }

        /// <summary>
        /// Replaces each image item's stored ID with the result of ImageGet and clears IsAdded and
        /// IsModified. Items whose value is DBNull, or whose Field is null, are left unchanged.
        /// </summary>
        public void GetImageMetadata(CasObject obj, List<CasMetadataItem> listImages)
        {
            CasMetadataItem item;
            for (int i = 0; i < listImages.Count; i++)
            {
                item = listImages[i];
                if (item.Field != null && item.Value != DBNull.Value)
                {
                    item.Value = ImageGet(obj, Convert.ToInt32(item.Value));
                    item.IsAdded = false;
                    item.IsModified = false;
                }
            }
        }

        /// <summary>
        /// Builds one DataTable for each collected list field. The field's row IDs are sorted
        /// ascending, and for each row ID the field's result rows are selected and turned into one
        /// table row, with one cell per SubFieldID. Columns are created as cells need them.
        /// checkListMetadata then reconciles the table with the field's column definitions before
        /// the table is added as the field's value.
        /// </summary>
        private void MetadataSetListMetadataValue(CasObject obj, DataTable dt, List<FieldAndRows> allListFields)
        {
            Type colType = typeof(object);
            // Field 1932 is looked up once and becomes an extra column for list fields whose
            // ShowMarkerOutAsColumn property is true.
            CasField orderAsColumnField = obj.OwnerProject.FindField(1932);
            foreach (FieldAndRows fir in allListFields)
            {
                DataTable listDataTable = MtsListFieldhelper.CreateDataTableFromListField(obj.OwnerProject, fir.ListField);
                // Sorting makes table rows follow row-ID order: collected IDs 2, 0, 1 become rows
                // for 0, 1 and 2, and checkListMetadata relies on this order.
                fir.RowIDs.Sort();
                CasMetadataItem item = null;
                // Field 1025 reloads its properties from FieldPropertiesGetAll each time before
                // its table is built.
                if (fir.ListField.ID == 1025)
                {
                    fir.ListField.Properties = FieldPropertiesGetAll(1025);
                }
                foreach (int rowID in fir.RowIDs)
                {
                    // The filter is built from integer IDs; field 40 and row 1 give "FieldID='40'
                    // AND RowID='1'".
                    DataRow[] rows = dt.Select("FieldID='" + fir.ListField.ID.ToString() + "' AND RowID='" + rowID.ToString() + "'");
                    DataRow newRow = listDataTable.NewRow();

                    CasField field = null;
                    MtsMetadataImageItem img = null;
                    foreach (DataRow row in rows)
                    {
                        string fieldID = row["SubFieldID"].ToString();
                        // These column additions happen inside the cell loop, so a list with no
                        // cells at all never gets the row-count or marker column.
                        if (fir.ListField.ShowRowCount)
                        {
                            MtsDataColumn.AddColumn(listDataTable, OwnerProject, MtsDataColumn.OrderIDNameString, MtsDataColumn.OrderIDString, colType);
                        }

                        if (fir.ListField.Properties != null && fir.ListField.Properties.ContainsKey(MtsProjectPropertyKeys.ShowMarkerOutAsColumn) && Convert.ToBoolean(fir.ListField.Properties[MtsProjectPropertyKeys.ShowMarkerOutAsColumn]) == true)
                        {
                            MtsDataColumn.AddColumn(listDataTable, OwnerProject, orderAsColumnField.Name, orderAsColumnField.ID.ToString(), colType);
                        }

                        // AddColumn returns the field for the sub-field ID, and the ID text is
                        // used as both caption and column name.
                        field = MtsDataColumn.AddColumn(listDataTable, OwnerProject, fieldID, fieldID, colType);
                        
                        // An image cell shows the thumbnail of the image found by its stored ID.
                        // It stays empty when the stored value is DBNull or ImageGet returns null.
                        if (field.Type == CasFieldType.Image)
                        {
                            img = null;
                            if (row["Value"] != DBNull.Value)
                            {
                                img = ImageGet(obj, Convert.ToInt32(row["Value"]));
                            }
                            
                            if (img != null) { newRow[fieldID] = img.Img.ThumbImage; }
                        }
                        else
                        {
                            // Other cells are converted with ConvertValueToTimeCodeOrDateTime(0),
                            // and element 1 of GetMetadataRow(false) is placed in the cell.
                            item = new CasMetadataItem(field, row["Value"]);
                            item.ConvertValueToTimeCodeOrDateTime(0);
                            object[] objs = item.GetMetadataRow(false);
                            newRow[fieldID] = objs[1];
                        }
                    }

                    MtsDataColumn.AddColumn(listDataTable, OwnerProject, MtsDataColumn.RowIDNameString, MtsDataColumn.RowIDIDString, colType);

                    // The RowID column keeps the stored row ID, which is what saveListmetadata
                    // reads back when it writes a single DataRow.
                    newRow[MtsDataColumn.RowIDIDString] = rowID;

                    if (fir.ListField.ShowRowCount)
                    {
                        // The order number is assigned before the row is added, so the first row
                        // gets 0 + 1 = 1, the second gets 2, and so on.
                        newRow[MtsDataColumn.OrderIDString] = listDataTable.Rows.Count + 1;
                    }

                    listDataTable.Rows.Add(newRow);
                }
                // Reconciliation can write default values to the database for columns that are
                // defined but missing from the table.
                checkListMetadata(obj, fir.ListField, listDataTable, fir.RowIDs);
                if (fir.ListField.ID == 1025)
                {
                    // Field 1025 is sorted by column "1926". Normally only DefaultView carries the
                    // sort. When CasStatics.IsElnenorOnline is set, the view is copied into a new
                    // table so the rows themselves are stored in sorted order.
                    listDataTable.DefaultView.Sort = 1926.ToString();

                    if (CasStatics.IsElnenorOnline)
                    {
                        listDataTable = listDataTable.DefaultView.ToTable();
                    }
                }

                // The finished table becomes the list field's value on the object.
                obj.Metadata.AddItem(new CasMetadataItem(fir.ListField, listDataTable));
            }
        }

        /// <summary>
        /// Makes the table match the field's column definitions in two passes. First, each defined
        /// column missing from the table is added, and a default value is stored for every row ID
        /// through MetadataAdd and copied into the table. Then, columns whose field is no longer
        /// defined or not Visible are removed. The order-number, row-ID and 1932 columns are never
        /// removed.
        /// </summary>
        private void checkListMetadata(CasObject obj, CasField listField, DataTable dt, System.Collections.ArrayList rowIDs)
        {
            CasField field = null;
            // The flag is reset on every call, so it reflects only the changes made by this
            // reconciliation.
            listField.ListColumnsChanged = false;
            // With no column definitions nothing is reconciled and the flag stays false.
            if (listField.Columns == null) { return; }
            foreach (CasFieldColumn c in listField.Columns.Values)
            {
                field = c.Field;
                if (!dt.Columns.Contains(field.ID.ToString()))
                {
                    MtsDataColumn.AddColumn(dt, OwnerProject, field.Name, field.ID.ToString(), typeof(object));
                    listField.ListColumnsChanged = true;
                    for (int i = 0; i < rowIDs.Count; i++)
                    {
                        SqlCommand cmd = SetCommand("MetadataAdd");
                        // The default is computed once for each row, from the project, list field,
                        // column field and object.
                        object value = CasField.GetDefaultValue(OwnerProject, listField, field, obj);
                        CasMetadataItem item = new CasMetadataItem(field, value);
                        // The placeholder item carries the list field and object ID that
                        // metadataSetParams needs. Its LanguageIndex, from the constructor, is
                        // copied to the cell item.
                        CasMetadataItem fakeItem = new CasMetadataItem(listField);
                        fakeItem.ObjectID = obj.ObjectID;
                        item.LanguageIndex = fakeItem.LanguageIndex;
                        metadataSetParams(cmd, fakeItem, item, (int)rowIDs[i]);
                        commandExecuteNonQuery(cmd);
                        // rowIDs[i] is paired with dt.Rows[i], which matches because the rows were
                        // added in sorted row-ID order, one per ID.
                        dt.Rows[i][field.ID.ToString()] = value;
                    }
                }
            }
            MtsDataColumn column = null;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Every column is cast to MtsDataColumn, since the table's columns were all
                // created through MtsDataColumn.AddColumn.
                column = (MtsDataColumn)dt.Columns[i];
                if (column.Tag != null)
                {
                    field = column.Tag as CasField;
                    if (field.ID != MtsDataColumn.OrderID && field.ID != MtsDataColumn.RowIDID && field.ID != 1932)
                    {
                        if (!listField.Columns.ContainsKey(field.ID))
                        {
                            listField.ListColumnsChanged = true;
                            dt.Columns.RemoveAt(i);
                            // Stepping back keeps the loop on the column that shifted into the
                            // freed index: removing column 3 moves column 4 to index 3, which is
                            // checked next.
                            i--;
                        }
                        else
                        {
                            if (!((CasFieldColumn)listField.Columns[field.ID]).Visible)
                            {
                                listField.ListColumnsChanged = true;
                                dt.Columns.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the unit columns of a row to a CasUnit. The DbDataReader overload below performs
        /// the same mapping, so both must change together.
        /// </summary>
        private static CasUnit createUnit(DataRow dr)
        {
            CasUnit unit = new CasUnit();
            unit.ID = Convert.ToInt32(dr["UnitID"]);
            unit.Name = dr["UnitName"].ToString();
            unit.Description = dr["UnitDescription"].ToString();
            unit.Category = Convert.ToByte(dr["UnitCategory"]);
            unit.IsPrimary = Convert.ToBoolean(dr["IsPrimaryUnit"]);
            unit.IsSytemUnit = Convert.ToBoolean(dr["IsSystemUnit"]);
            unit.Factor = Convert.ToDouble(dr["UnitFactor"]);
            return unit;
        }

        private static CasUnit createUnit(DbDataReader dr)
        {
            CasUnit unit = new CasUnit();
            unit.ID = Convert.ToInt32(dr["UnitID"]);
            unit.Name = dr["UnitName"].ToString();
            unit.Description = dr["UnitDescription"].ToString();
            unit.Category = Convert.ToByte(dr["UnitCategory"]);
            unit.IsPrimary = Convert.ToBoolean(dr["IsPrimaryUnit"]);
            unit.IsSytemUnit = Convert.ToBoolean(dr["IsSystemUnit"]);
            unit.Factor = Convert.ToDouble(dr["UnitFactor"]);
            return unit;
        }

        /// <summary>
        /// Deletes a field's value at all six language indexes when LanguageIndex is -2 or the type
        /// is language-neutral, and then always returns true. Otherwise it deletes at a single
        /// index, the item's own or the base index for -1, and returns that result. A String field
        /// at index 3, for example, is removed only at index 3.
        /// </summary>
        public bool MetadataDelete(CasMetadataItem item)
        {
            SqlCommand cmd = null;
            if (item.LanguageIndex == -2 ||
                item.Field.Type == CasFieldType.Number ||
                item.Field.Type == CasFieldType.Decimal ||
                item.Field.Type == CasFieldType.Image ||
                item.Field.Type == CasFieldType.ImageList ||
                item.Field.Type == CasFieldType.Boolean ||
                item.Field.Type == CasFieldType.Date ||
                item.Field.Type == CasFieldType.Time)
            {
                for (int i = 0; i < 6; i++)
                {
                    cmd = SetCommand("MetadataDelete");
                    cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
                    cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
                    cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);
                    cmd.Parameters["@pObjectID"].Value = item.ObjectID;
                    cmd.Parameters["@pFieldID"].Value = item.Field.ID;
                    cmd.Parameters["@pLanguageIndex"].Value = i;
                    commandExecuteNonQuery(cmd);
                }
                return true;
            }
            else
            {
                cmd = SetCommand("MetadataDelete");
                cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
                cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
                cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

                cmd.Parameters["@pObjectID"].Value = item.ObjectID;
                cmd.Parameters["@pFieldID"].Value = item.Field.ID;
                cmd.Parameters["@pLanguageIndex"].Value = (item.LanguageIndex == -1 ? OwnerProject.BaseLanguageIndex : item.LanguageIndex);
                return (commandExecuteNonQuery(cmd));
            }
        }

        /// <summary>
        /// No object ID is passed, so the procedure receives only the list field and the removed
        /// column.
        /// </summary>
        public bool MetadataDeleteAfterRemoveColumnFromListField(CasField listField, CasField columnField)
        {
            SqlCommand cmd = SetCommand("MetadataDeleteAfterRemoveColumnFromListField");
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pSubFieldID", SqlDbType.Int, 4);

            cmd.Parameters["@pFieldID"].Value = listField.ID;
            cmd.Parameters["@pSubFieldID"].Value = columnField.ID;

            return (commandExecuteNonQuery(cmd));
        }

        /// <summary>
        /// Deletes one row of a list field at a single language, where -1 means the base language.
        /// </summary>
        public bool MetadataListDelete(CasMetadataItem item, int rowID)
        {
            SqlCommand cmd = SetCommand("MetadataListDelete");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pRowID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            cmd.Parameters["@pObjectID"].Value = item.ObjectID;
            cmd.Parameters["@pFieldID"].Value = item.Field.ID;
            cmd.Parameters["@pRowID"].Value = rowID;
            cmd.Parameters["@pLanguageIndex"].Value = (item.LanguageIndex == -1 ? OwnerProject.BaseLanguageIndex : item.LanguageIndex);

            return (commandExecuteNonQuery(cmd));
        }

        /// <summary>
        /// Returns the scalar from the procedure for the current language. DBNull gives 0, and so
        /// does a missing row, because Convert.ToInt32 of null is 0.
        /// </summary>
        public int MetadataGetListFieldRowID(int objectID, CasField listField)
        {
            SqlCommand cmd = SetCommand("MetadataGetListFieldRowID");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            cmd.Parameters["@pObjectID"].Value = objectID;
            cmd.Parameters["@pFieldID"].Value = listField.ID;
            cmd.Parameters["@pLanguageIndex"].Value = OwnerProject.CurrentLanguageIndex;

            object value = cmd.ExecuteScalar();
            // The command is released before the value is interpreted; only the returned object is
            // used afterwards.
            disposeDataItems(cmd, null, null);
            if (value == DBNull.Value)
            { return 0; }
            else
            { return Convert.ToInt32(value); }
        }

        /// <summary>
        /// Succeeds only when the procedure's scalar is greater than 0, so a result of 0 reports
        /// false.
        /// </summary>
        public bool MetadataDeleteObjMetadata(int objectID)
        {
            SqlCommand cmd = SetCommand("MetadataDeleteObjMetadata");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters["@pObjectID"].Value = objectID;
            int value = commandExecuteIntScalar(cmd);
            return (value > 0);
        }

        /// <summary>
        /// Any non-negative scalar, including 0, counts as success here.
        /// </summary>
        public bool MetadataOfThisFieldDelete(int fieldID)
        {
            SqlCommand cmd = SetCommand("MetadataOfThisFieldDelete");
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters["@pFieldID"].Value = fieldID;
            return (commandExecuteIntScalar(cmd) >= 0);
        }

        /// <summary>
        /// Returns the bool from commandExecuteNonQuery as it is.
        /// </summary>
        public bool MetadataHas(int fieldID)
        {
            SqlCommand cmd = SetCommand("MetadataHas");
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters["@pFieldID"].Value = fieldID;
            return commandExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Tries the current language first and falls back to the base language when nothing is
        /// found.
        /// </summary>
        public CasMetadataItem MetadataGet(int objectID, int fieldID)
        {
            CasMetadataItem item = MetadataGet(objectID, fieldID, OwnerProject.CurrentLanguageIndex);
            if (item == null)
            {
                item = MetadataGet(objectID, fieldID, OwnerProject.BaseLanguageIndex);
            }
            return item;
        }

        /// <summary>
        /// Reads the string column for one field of every direct child of the parent, keeping only
        /// values outside lists (RowID -1). Date and Time values are rebuilt from that text as
        /// ticks, because the final step of metadataSetParams copies the number's text into the
        /// string column. DISTINCT applies to the ObjectID and value pair, so a child with two
        /// different values would make Dictionary.Add throw.
        /// </summary>
        public Dictionary<int, CasMetadataItem> MetadataGetChildrenValuesDictionary(int parentObjectId, int fieldID)
        {
            string commandString = "select distinct [ObjectID], [Value_String] as [VALUE] from [METADATA_0] where [ObjectID] in (select [ObjectID] from [OBJECTS] where [ParentObjectID] = @pParentObjectID) and [FieldID] = @pFieldID and [RowID] = -1";

            SqlCommand cmd = SetCommand(commandString);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("@pParentObjectID", SqlDbType.Int, 4);
            cmd.Parameters["@pParentObjectID"].Value = parentObjectId;
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters["@pFieldID"].Value = fieldID;

            // The field is looked up once and shared by all returned items.
            CasField field = OwnerProject.FindField(fieldID);

            Dictionary<int, CasMetadataItem> retDt = null;
            SqlDataReader m_Reader = null;
            try
            {
                m_Reader = cmd.ExecuteReader(CommandBehavior.Default);
                retDt = new Dictionary<int, CasMetadataItem>(128);
                if (m_Reader.HasRows)
                {
                    while (m_Reader.Read())
                    {
                        CasMetadataItem item = new CasMetadataItem();
                        item.Field = field;
                        item.ObjectID = Convert.ToInt32(m_Reader["ObjectID"]);
                        // DBNull values are kept as DBNull; only non-null Date and Time strings
                        // are parsed as Int64 ticks.
                        if ((field.Type == CasFieldType.Date || field.Type == CasFieldType.Time) && m_Reader["VALUE"] != DBNull.Value)
                        {
                            item.Value = new DateTime(Convert.ToInt64(m_Reader["VALUE"]));
                        }
                        else
                        {
                            item.Value = m_Reader["VALUE"];
                        }
                        retDt.Add(item.ObjectID, item);
                    }
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, m_Reader);

            }
            if (retDt == null)
            {
                retDt = new Dictionary<int, CasMetadataItem>(0);
            }
            return retDt;
        }

        public CasMetadataItemCollection MetadataGetChildrenValues(int parentObjectId, int fieldID)
        {

            // Same selection as the dictionary version, but without DISTINCT and skipping null
            // strings, so the Date and Time conversion never receives DBNull. Repeated values are
            // all kept.
            string commandString = "select [ObjectID], [Value_String] as [VALUE] from [METADATA_0] where [ObjectID] in (select [ObjectID] from [OBJECTS] where [ParentObjectID] = @pParentObjectID) and [FieldID] = @pFieldID and [RowID] = -1 AND [Value_String] is not null";
            SqlCommand cmd = SetCommand(commandString);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("@pParentObjectID", SqlDbType.Int, 4);
            cmd.Parameters["@pParentObjectID"].Value = parentObjectId;
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters["@pFieldID"].Value = fieldID;

            CasField field = OwnerProject.FindField(fieldID);
            // The collection is created with a null owner.
            CasMetadataItemCollection metadataItems = new CasMetadataItemCollection(null);
            try
            {
                using (DataTable dt = new DataTable())
                {
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt);
                        foreach (DataRow row in dt.Rows)
                        {
                            CasMetadataItem item = new CasMetadataItem();
                            item.Field = field;
                            if (field.Type == CasFieldType.Date || field.Type == CasFieldType.Time)
                            {
                                item.Value = new DateTime(Convert.ToInt64(row["VALUE"]));
                            }
                            else
                            {
                                item.Value = row["VALUE"];
                            }
                            item.ObjectID = Convert.ToInt32(row["ObjectID"]);
                            metadataItems.Add(item);
                        }
                    }
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, null);
            }
            return metadataItems;
        }

        /// <summary>
        /// Reads one value at one language. A null or DBNull scalar returns null. An unknown field
        /// is treated as a plain String field. Date and Time values are rebuilt as DateTime from
        /// their stored ticks. A SqlException is reported and null is returned, while other
        /// exceptions propagate after the finally block.
        /// </summary>
        public CasMetadataItem MetadataGet(int objectID, int fieldID, int laguageIndex)
        {
            CasMetadataItem value = null;
            SqlCommand cmd = SetCommand("MetadataGet");
            cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pFieldID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);

            cmd.Parameters["@pObjectID"].Value = objectID;
            cmd.Parameters["@pFieldID"].Value = fieldID;
            cmd.Parameters["@pLanguageIndex"].Value = laguageIndex;

            SqlDataReader dr = null;

            try
            {
                object obj = cmd.ExecuteScalar();
                if (obj == null || obj == DBNull.Value)
                { return null; }
                CasField field = FieldGet(fieldID);
                if (field == null)
                {
                    field = new CasField(fieldID);
                    field.Type = CasFieldType.String;
                }
                if (field.Type == CasFieldType.Date || field.Type == CasFieldType.Time)
                {
                    obj = new DateTime(Convert.ToInt64(obj));
                }
                value = new CasMetadataItem(field, obj);
                value.ObjectID = objectID;
                return value;
            }
            catch (SqlException ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("MetadataGet: ", ex));
                }
            }
            finally
            {
                disposeDataItems(cmd, null, null, dr);
            }

            return null;

        }

    }
}
