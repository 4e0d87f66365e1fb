/*
 * Loads an object's metadata rows from PostgreSQL into CasMetadataItem objects, rebuilds list
 * fields as DataTables, and reads or deletes single metadata values through named commands. It
 * also provides raw query, transaction and connection-string helpers. Loading starts in
 * metadataGetsParams, which reads all rows once and builds plain items directly. It then groups
 * list-field cells by RowID in FieldAndRows, passes them to MetadataSetListMetadataValue and
 * checkListMetadata, and resolves image IDs through GetImageMetadata. Most other methods build a
 * command with SetCommand, add typed parameters and run it through shared helpers that also
 * dispose it. Date and Time values are stored as tick counts and become DateTime when read.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using Npgsql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elnenor.MAM.Services;
using Elnenor.Library.Enums;
using System.Windows.Forms;
using System.Threading;
using Elnenor.Library.Database.Postgres;
using static Elnenor.Library.Database.Postgres.MTSTypesTableMapper;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {

        #region > Metadata
        /// <summary>
        /// Replaces obj.Metadata with a fresh collection filled from the rows m_Command returns.
        /// Each row carries FieldID, VALUE, RowID, ObjectID and, for list cells, SubFieldID.
        /// Non-list fields become one item per row. List fields are only grouped here and are built
        /// later, and only when loadListMetadata is set. forFakeObject skips the extra RTF and
        /// image lookups.
        /// </summary>
        private void metadataGetsParams(CasObject obj, NpgsqlCommand m_Command, bool forML2, bool forFakeObject, bool loadListMetadata)
        {
            // Old items are cleared before the collection is replaced, so nothing from a previous
            // load survives, even when the query returns no rows.
            if (obj.Metadata != null)
            {
                obj.Metadata.Items.Clear();
            }
            obj.Metadata = new CasMetadata(obj);

            DataTable m_Table = new DataTable();
            NpgsqlDataAdapter DtAdapter = new NpgsqlDataAdapter(m_Command);
            try
            {
                // With no rows the method returns at once, leaving obj with an empty CasMetadata
                // and skipping the post-processing steps below.
                if (DtAdapter.Fill(m_Table) < 1) return;

                // The command and adapter are released as soon as the rows are in memory;
                // everything after this works only on m_Table.
                disposeDataItems(m_Command, null, DtAdapter);

                List<FieldAndRows> allListFields = new List<FieldAndRows> { };   //hold list fields ids
                List<CasMetadataItem> listImages = new List<CasMetadataItem> { };
                for (int i = 0; i < m_Table.Rows.Count; i++)
                {
                    DataRow dr = m_Table.Rows[i];
                    CasField field = null;
                    int fieldID = Convert.ToInt32(dr["FieldID"]);
                    // m_AllFields is shared across threads, so lookups take its lock. A cache miss
                    // falls back to FieldGet and then to a read-only String placeholder, so an
                    // unknown FieldID still yields an item instead of failing.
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
                    // List-field rows are not turned into items here. Each list field gets one
                    // FieldAndRows entry collecting its distinct RowIDs. For example, rows (1025,
                    // RowID 3), (1025, RowID 1), (1025, RowID 3) give one entry with RowIDs [3,
                    // 1].
                    if (field.Type == CasFieldType.List)
                    {
                        foreach (FieldAndRows fir in allListFields)
                        {
                            if (fir.ListField.ID == field.ID)
                            {
                                firstTime = false;
                                // RowIDs holds boxed values, and ArrayList.Contains compares with
                                // Equals, so the same RowID read from two rows counts as a
                                // duplicate.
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
                            // For RTF fields the formatted value from a separate query replaces
                            // the raw VALUE. When that query yields null, the raw value is kept.
                            object rtfmodel_Value = MetadataGetFormattedValue(int.Parse(dr["ObjectID"].ToString()), field.ID);
                            if (rtfmodel_Value != null)
                            {
                                value = rtfmodel_Value;
                            }
                        }
                        CasMetadataItem item = new CasMetadataItem(field, value);
                        item.ObjectID = obj.ObjectID;
                        item.LanguageIndex = OwnerProject.BaseLanguageIndex;
                        obj.Metadata.Items.Add(item);
                        // Cleared after the item is added so a freshly loaded value counts as
                        // unchanged.
                        item.IsDirty = false;
                        // Image items still hold an image ID at this point. They are collected and
                        // resolved after the loop by GetImageMetadata, and only for real objects.
                        if (field.Type == CasFieldType.ImageList)
                        {
                            OwnerProject.LoadImageListFromFieldPackage(field);
                        }
                        else if (field.Type == CasFieldType.Image)
                        {
                            listImages.Add(item);
                        }
                    }
                }                

                // Without loadListMetadata, list fields get no item in obj.Metadata at all.
                if (loadListMetadata)
                {
                    MetadataSetListMetadataValue(obj, m_Table, allListFields);
                }

                if (!forFakeObject)
                {
                    GetImageMetadata(obj, listImages);
                }

                // These two calls run only after every item, including list and image items, is in
                // place, so they see the complete collection.
                obj.Metadata.PutToTimeCode(true);
                obj.GetMetadataOnObject();

                m_Table.Dispose();
                // Paths are rewritten only for ARCHIVE and LIBRARY projects; other project types
                // keep the stored values.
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
                // Any other failure is reported only if an IApplicationInformer is registered. The
                // method never rethrows, so callers may receive a partly filled collection.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("metadataGetsParams: ", ex));
                }
            }
            finally
            {
                // The finally block runs on every path, including the early return for an empty
                // result.
                disposeDataItems(m_Command, m_Table, DtAdapter);
            }
        }
        /// <summary>
        /// Runs the named command with the object and field IDs and returns the first column of the
        /// first row. It returns null when there is no row or when any exception occurs, after
        /// reporting the exception if an informer is registered.
        /// </summary>
        public object MetadataGetFormattedValue(int objectID, int fieldID)
        {
            NpgsqlCommand cmd = SetCommand("metadatagetformattedvalue");
            cmd.Parameters.AddWithValue("p_pobjectid", objectID);
            cmd.Parameters.AddWithValue("p_pfieldid", fieldID);
            object value = null;
            
            try
            {
                using (NpgsqlDataAdapter DtAdapter = new NpgsqlDataAdapter(cmd))
                {
                    using (DataTable m_Table = new DataTable())
                    {
                        DtAdapter.Fill(m_Table);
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
        /// Replaces each image item's stored integer ID with the image object that ImageGet returns
        /// for obj. Items whose value is DBNull or whose Field is null are left as they are.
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
                    // The flags are reset so that swapping the ID for the loaded image is not seen
                    // as an edit.
                    item.IsAdded = false;
                    item.IsModified = false;
                }
            }
        }
        /// <summary>
        /// Builds one DataTable per list field from the grouped cells in dt and adds it to
        /// obj.Metadata as a single item. Rows follow ascending RowID and columns come from each
        /// cell's SubFieldID. The table is then aligned with the field's defined columns by
        /// checkListMetadata.
        /// </summary>
        private void MetadataSetListMetadataValue(CasObject obj, DataTable dt, List<FieldAndRows> allListFields)
        {
            Type colType = typeof(object);
            // Field 1932 is added as an extra column when the list field's ShowMarkerOutAsColumn
            // property is true.
            CasField orderAsColumnField = obj.OwnerProject.FindField(1932);
            foreach (FieldAndRows fir in allListFields)
            {
                DataTable listDataTable = MtsListFieldhelper.CreateDataTableFromListField(obj.OwnerProject, fir.ListField);
                // Sorting fixes the row order of the table. checkListMetadata depends on this,
                // because it pairs table row i with RowIDs[i]. The loop below unboxes each entry
                // to int, so RowID values must have been read as Int32.
                fir.RowIDs.Sort();
                CasMetadataItem item = null;
                if (fir.ListField.ID == 1025)
                {
                    // For field 1025 the properties are reloaded from the database before use, so
                    // the ShowMarkerOutAsColumn check below reads current values.
                    fir.ListField.Properties = FieldPropertiesGetAll(1025);
                }
                foreach (int rowID in fir.RowIDs)
                {
                    // Selects every cell of this list field and row from the already-loaded
                    // result, with one DataRow per SubFieldID. The IDs are integers formatted into
                    // the filter text.
                    DataRow[] rows = dt.Select("FieldID='" + fir.ListField.ID.ToString() + "' AND RowID='" + rowID.ToString() + "'");
                    DataRow newRow = listDataTable.NewRow();

                    CasField field = null;
                    MtsMetadataImageItem img = null;
                    foreach (DataRow row in rows)
                    {
                        string fieldID = row["SubFieldID"].ToString();
                        if (fir.ListField.ShowRowCount)
                        {
                            MtsDataColumn.AddColumn(listDataTable, OwnerProject, MtsDataColumn.OrderIDNameString, MtsDataColumn.OrderIDString, colType);
                        }

                        if (fir.ListField.Properties != null && fir.ListField.Properties.ContainsKey(MtsProjectPropertyKeys.ShowMarkerOutAsColumn) && Convert.ToBoolean(fir.ListField.Properties[MtsProjectPropertyKeys.ShowMarkerOutAsColumn]) == true)
                        {
                            MtsDataColumn.AddColumn(listDataTable, OwnerProject, orderAsColumnField.Name, orderAsColumnField.ID.ToString(), colType);
                        }

                        // The SubFieldID string serves as both caption and column name. The
                        // returned field decides how the cell value is converted.
                        field = MtsDataColumn.AddColumn(listDataTable, OwnerProject, fieldID, fieldID, colType);
                        
                        if (field.Type == CasFieldType.Image)
                        {
                            img = null;
                            // An image cell holds an image ID. Only the thumbnail is put in the
                            // table; a DBNull value or a missing image leaves the cell unset.
                            if (row["Value"] != DBNull.Value)
                            {
                                img = ImageGet(obj, Convert.ToInt32(row["Value"]));
                            }
                            
                            if (img != null) { newRow[fieldID] = img.Img.ThumbImage; }
                        }
                        else
                        {
                            item = new CasMetadataItem(field, row["Value"]);
                            // Other cells go through a CasMetadataItem so Date and Time ticks are
                            // converted. The display value is taken from element 1 of
                            // GetMetadataRow.
                            item.ConvertValueToTimeCodeOrDateTime(0);
                            object[] objs = item.GetMetadataRow(false);
                            newRow[fieldID] = objs[1];
                        }
                    }

                    MtsDataColumn.AddColumn(listDataTable, OwnerProject, MtsDataColumn.RowIDNameString, MtsDataColumn.RowIDIDString, colType);

                    // The RowID column lets each table row be traced back to its database row.
                    newRow[MtsDataColumn.RowIDIDString] = rowID;

                    if (fir.ListField.ShowRowCount)
                    {
                        // Rows.Count is read before the row is added, so numbering starts at 1.
                        // The third row added gets 2 + 1 = 3.
                        newRow[MtsDataColumn.OrderIDString] = listDataTable.Rows.Count + 1;
                    }

                    listDataTable.Rows.Add(newRow);
                }
                checkListMetadata(obj, fir.ListField, listDataTable, fir.RowIDs);
                // The existing comment below describes the sort. The rebuilt table replaces
                // listDataTable, so the new table is the one stored in the item.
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

                obj.Metadata.AddItem(new CasMetadataItem(fir.ListField, listDataTable));
            }
        }
        /// <summary>
        /// Aligns dt with listField.Columns in both directions. Defined columns missing from the
        /// table are added, and their default values are written to the database for every row.
        /// Table columns the field no longer defines, or marks invisible, are removed.
        /// ListColumnsChanged ends true when either step changed something.
        /// </summary>
        private void checkListMetadata(CasObject obj, CasField listField, DataTable dt, System.Collections.ArrayList rowIDs)
        {
            CasField field = null;
            listField.ListColumnsChanged = false;
            // When the field has no column definitions the table is left untouched and
            // ListColumnsChanged stays false.
            if (listField.Columns == null) { return; }
            foreach (CasFieldColumn c in listField.Columns.Values)
            {
                field = c.Field;
                if (!dt.Columns.Contains(field.ID.ToString()))
                {
                    MtsDataColumn.AddColumn(dt, OwnerProject, field.Name, field.ID.ToString(), typeof(object));
                    listField.ListColumnsChanged = true;
                    // Writes the default value for the new column into each existing row, both in
                    // the database and in the table. dt.Rows[i] matches rowIDs[i] only because
                    // rows were added in sorted RowID order.
                    for (int i = 0; i < rowIDs.Count; i++)
                    {
                        NpgsqlCommand cmd = SetCommand("metadataadd");
                        object value = CasField.GetDefaultValue(OwnerProject, listField, field, obj);
                        CasMetadataItem item = new CasMetadataItem(field, value);
                        // The list field and object ID are carried by fakeItem, and the cell value
                        // by item. The cell takes fakeItem's language index so both target the
                        // same language.
                        CasMetadataItem fakeItem = new CasMetadataItem(listField);
                        fakeItem.ObjectID = obj.ObjectID;
                        item.LanguageIndex = fakeItem.LanguageIndex;
                        metadataSetParams(cmd, fakeItem, item, (int)rowIDs[i]);
                        commandExecuteNonQuery(cmd);
                        dt.Rows[i][field.ID.ToString()] = value;
                    }
                }
            }
            MtsDataColumn column = null;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // The cast requires every column of the table to be an MtsDataColumn. Columns
                // without a Tag are skipped.
                column = (MtsDataColumn)dt.Columns[i];
                if (column.Tag != null)
                {
                    field = column.Tag as CasField;
                    // The order, RowID and field 1932 columns are never removed, even though they
                    // are not listed in listField.Columns.
                    if (field.ID != MtsDataColumn.OrderID && field.ID != MtsDataColumn.RowIDID && field.ID != 1932)
                    {
                        if (!listField.Columns.ContainsKey(field.ID))
                        {
                            listField.ListColumnsChanged = true;
                            dt.Columns.RemoveAt(i);
                            // RemoveAt shifts the following columns left, so the index steps back
                            // to look at the column that moved into position i.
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
        /// Maps one unit row to a CasUnit. Convert.ToByte throws if UnitCategory is outside 0 to
        /// 255, and a DBNull in any converted column throws as well.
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
        /// <summary>
        /// Same mapping as the DataRow overload, read from the reader's current row; the reader
        /// must already be positioned on a row.
        /// </summary>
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
        /// Deletes an item's stored value. Items with LanguageIndex -2, and items whose field type
        /// is numeric, image, boolean, date or time, are deleted for language indexes 0 through 5
        /// in turn, and the method then returns true whatever each call affected. Other items are
        /// deleted for one language only, and the result reports whether the scalar result was
        /// above 0.
        /// </summary>
        public bool MetadataDelete(CasMetadataItem item)
        {
            NpgsqlCommand cmd = null;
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
                    cmd = SetCommand("metadatadelete");
                    cmd.Parameters.Add("p_pobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
                    cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
                    cmd.Parameters.Add("p_planguageindex", NpgsqlTypes.NpgsqlDbType.Smallint);
                    cmd.Parameters["p_pobjectid"].Value = item.ObjectID;
                    cmd.Parameters["p_pfieldid"].Value = item.Field.ID;
                    cmd.Parameters["p_planguageindex"].Value = i;
                    commandExecuteNonQuery(cmd);
                }
                return true;
            }
            else
            {
                cmd = SetCommand("metadatadelete");
                cmd.Parameters.Add("p_pobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
                cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
                cmd.Parameters.Add("p_planguageindex", NpgsqlTypes.NpgsqlDbType.Smallint);

                cmd.Parameters["p_pobjectid"].Value = item.ObjectID;
                cmd.Parameters["p_pfieldid"].Value = item.Field.ID;
                // A LanguageIndex of -1 stands for the project's base language.
                cmd.Parameters["p_planguageindex"].Value = (item.LanguageIndex == -1 ? OwnerProject.BaseLanguageIndex : item.LanguageIndex);
                return (commandExecuteIntScalar(cmd) > 0);
            }
        }
        /// <summary>
        /// There is no object parameter, so the deletion is not limited to one object: it targets
        /// the cells of columnField inside listField. The method returns true when the scalar
        /// result is above 0.
        /// </summary>
        public bool MetadataDeleteAfterRemoveColumnFromListField(CasField listField, CasField columnField)
        {
            NpgsqlCommand cmd = SetCommand("metadatadeleteafterremovecolumnfromlistfield");
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_psubfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);

            cmd.Parameters["p_pfieldid"].Value = listField.ID;
            cmd.Parameters["p_psubfieldid"].Value = columnField.ID;

            return (commandExecuteIntScalar(cmd) > 0);
        }
        /// <summary>
        /// Removes one row, identified by rowID, of a list field for the item's object and
        /// language. As in MetadataDelete, a LanguageIndex of -1 maps to the base language.
        /// </summary>
        public bool MetadataListDelete(CasMetadataItem item, int rowID)
        {
            NpgsqlCommand cmd = SetCommand("metadatalistdelete");
            cmd.Parameters.Add("p_pobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_prowid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_planguageindex", NpgsqlTypes.NpgsqlDbType.Smallint);

            cmd.Parameters["p_pobjectid"].Value = item.ObjectID;
            cmd.Parameters["p_pfieldid"].Value = item.Field.ID;
            cmd.Parameters["p_prowid"].Value = rowID;
            cmd.Parameters["p_planguageindex"].Value = (item.LanguageIndex == -1 ? OwnerProject.BaseLanguageIndex : item.LanguageIndex);

            return (commandExecuteIntScalar(cmd) > 0);
        }
        /// <summary>
        /// Reads a row ID for the list field in the current language. A DBNull result gives 0, and
        /// so does a missing row, because Convert.ToInt32 of null returns 0.
        /// </summary>
        public int MetadataGetListFieldRowID(int objectID, CasField listField)
        {
            NpgsqlCommand cmd = SetCommand("metadatagetlistfieldrowid");
            cmd.Parameters.Add("p_pobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_planguageindex", NpgsqlTypes.NpgsqlDbType.Smallint);

            cmd.Parameters["p_pobjectid"].Value = objectID;
            cmd.Parameters["p_pfieldid"].Value = listField.ID;
            cmd.Parameters["p_planguageindex"].Value = OwnerProject.CurrentLanguageIndex;

            object value = cmd.ExecuteScalar();
            disposeDataItems(cmd, null, null);
            if (value == DBNull.Value)
            { return 0; }
            else
            { return Convert.ToInt32(value); }
        }
        public bool MetadataDeleteObjMetadata(int objectID)
        {
            NpgsqlCommand cmd = SetCommand("metadatadeleteobjmetadata");
            cmd.Parameters.Add("p_pobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pobjectid"].Value = objectID;
            int value = commandExecuteIntScalar(cmd);
            return (value > 0);
        }
        /// <summary>
        /// Unlike the other deletes, this returns true for a result of 0 too, so it is false only
        /// when the scalar result is negative.
        /// </summary>
        public bool MetadataOfThisFieldDelete(int fieldID)
        {
            NpgsqlCommand cmd = SetCommand("metadataofthisfielddelete");
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pfieldid"].Value = fieldID;
            return (commandExecuteIntScalar(cmd) >= 0);
        }
        #endregion

        #region > Field
        /// <summary>
        /// The result is whatever commandExecuteNonQuery reports for the command, not a count of
        /// rows.
        /// </summary>
        public bool MetadataHas(int fieldID)
        {
            NpgsqlCommand cmd = SetCommand("metadatahas");
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pfieldid"].Value = fieldID;
            return commandExecuteNonQuery(cmd);
        }
        /// <summary>
        /// Tries the current language first and falls back to the base language when no value
        /// exists there.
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
        /// Maps each child object of parentObjectId to its non-list value (RowID -1) of fieldID.
        /// DISTINCT applies to the ObjectID and value pair, so a child with two different values
        /// would make Dictionary.Add throw. Reader errors are not caught; they propagate after the
        /// command and reader are disposed.
        /// </summary>
        public Dictionary<int, CasMetadataItem> MetadataGetChildrenValuesDictionary(int parentObjectId, int fieldID)
        {
            string commandString = "select distinct \"ObjectID\", \"Value_String\" as \"VALUE\" from \"METADATA_0\"  where \"ObjectID\" in (select \"ObjectID\" from \"OBJECTS\" where \"ParentObjectID\" = (@p_pparentobjectid)) and \"FieldID\" = (@p_pfieldid) and \"RowID\"=-1";

            NpgsqlCommand cmd = SetCommand(commandString);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("p_pparentobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pparentobjectid"].Value = parentObjectId;
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pfieldid"].Value = fieldID;

            CasField field = OwnerProject.FindField(fieldID);

            Dictionary<int, CasMetadataItem> retDt = null;
            NpgsqlDataReader m_Reader = null;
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
                        // Date and Time values are stored as tick counts. DBNull is checked first
                        // because converting it to Int64 would throw.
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
        /// <summary>
        /// Like the dictionary variant, but it keeps duplicates, skips null values in SQL and
        /// returns a collection. The null filter is what lets the Date and Time conversion below
        /// run without a DBNull check. Errors propagate to the caller.
        /// </summary>
        public CasMetadataItemCollection MetadataGetChildrenValues(int parentObjectId, int fieldID)
        {

            string commandString = "select \"ObjectID\", \"Value_String\" as \"VALUE\" from \"METADATA_0\"  where \"ObjectID\" in (select \"ObjectID\" from \"OBJECTS\" where \"ParentObjectID\" = (@p_pparentobjectid)) and \"FieldID\" = (@p_pfieldid) and \"RowID\"=-1 AND \"Value_String\" is not null";
            NpgsqlCommand cmd = SetCommand(commandString);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("p_pparentobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pparentobjectid"].Value = parentObjectId;
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters["p_pfieldid"].Value = fieldID;

            CasField field = OwnerProject.FindField(fieldID);
            CasMetadataItemCollection metadataItems = new CasMetadataItemCollection(null);
            try
            {
                using (DataTable dt = new DataTable())
                {
                    using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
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
        /// Reads a single value for one object, field and language index. It returns null when
        /// there is no value or on an NpgsqlException. Other exceptions propagate. An unknown field
        /// becomes a plain String field so the raw value is still returned.
        /// </summary>
        public CasMetadataItem MetadataGet(int objectID, int fieldID, int laguageIndex)
        {
            CasMetadataItem value = null;
            NpgsqlCommand cmd = SetCommand("metadataget");
            cmd.Parameters.Add("p_pobjectid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_pfieldid", NpgsqlTypes.NpgsqlDbType.Integer, 4);
            cmd.Parameters.Add("p_planguageindex", NpgsqlTypes.NpgsqlDbType.Smallint);

            cmd.Parameters["p_pobjectid"].Value = objectID;
            cmd.Parameters["p_pfieldid"].Value = fieldID;
            cmd.Parameters["p_planguageindex"].Value = laguageIndex;

            NpgsqlDataReader dr = null;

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
            catch (NpgsqlException ex)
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
        #endregion

        #region > postgresql database methods
        /// <summary>
        /// The command has no connection or text; the caller must set both before running it.
        /// </summary>
        public DbCommand CreateDbCommand()
        {
            NpgsqlCommand retVal = new NpgsqlCommand();
            return retVal;
        }

        /// <summary>
        /// Runs each statement on one dedicated connection inside one transaction and commits only
        /// after all of them succeed. Progress advances once per entry, skipped ones included, so
        /// it reaches commands.Count.
        /// </summary>
        public bool RunInTranscation(List<string> commands, MtsProgressArg progress)
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            string cmdText = null;
            try
            {
                connection.Open();
                NpgsqlTransaction transaction = connection.BeginTransaction();
                progress.MaxValue = commands.Count;
                progress.Current = 0;
                for (int i = 0; i < commands.Count; i++)
                {
                    cmdText = commands[i];
                    progress.ObjectName = cmdText;
                    progress.Progress(1);
                    if (string.IsNullOrEmpty(cmdText) || cmdText == "\r\n") continue;
                    NpgsqlCommand cmd = new NpgsqlCommand(cmdText, connection, transaction);
                    // 60 * 60 * 24 = 86400 seconds, one day per statement.
                    cmd.CommandTimeout = 60 * 60 * 24;
                    cmd.CommandType = CommandType.Text;

                    // Statements run one after another in one transaction. On the first failure,
                    // the loop stops and false is returned, and closing the connection rolls back
                    // the statements already run. The failing text is logged.
                    int res = cmd.ExecuteNonQuery();
                    System.Threading.Thread.Sleep(100);
                }
                transaction.Commit();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("RunInTranscation:" + ex + "\r\n" + cmdText);
                return false;
            }
            finally
            {
                connection.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Runs raw SQL text and returns the affected-row count, or -1 after logging an
        /// NpgsqlException. Other exceptions propagate.
        /// </summary>
        public int ExecuteNonQuery(string queryString)
        {
            NpgsqlCommand cmd = SetCommand(queryString);
            cmd.CommandType = CommandType.Text;
            int retValue = -1;
            try
            {
                retValue = cmd.ExecuteNonQuery();
            }
            catch (NpgsqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("ExecuteNonQuery:\r" + e);
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return retValue;
        }
        /// <summary>
        /// Returns the first column of the first row. An NpgsqlException is swallowed and gives
        /// null, the same result as a query that returns nothing.
        /// </summary>
        public object ExecuteScalar(string queryString)
        {
            NpgsqlCommand cmd = SetCommand(queryString);
            cmd.CommandType = CommandType.Text;
            object retValue = null;
            try
            {
                retValue = cmd.ExecuteScalar();
            }
            catch (NpgsqlException)
            {
            }
            finally
            {
                disposeDataItems(cmd, null, null);
            }
            return retValue;
        }
        public string CreateConnectionString(string serverName, string databaseName, string userName, string password, AuthenticationMode mode)
        {
            return CreateConnectionStringEx(serverName, databaseName, userName, password, mode);
        }
        /// <summary>
        /// Lists every database on the server. A null connection gives an empty list, and any query
        /// error is swallowed, leaving the list empty or partly filled.
        /// </summary>
        static public IList<string> GetDatabaseNames(NpgsqlConnection connection)
        {
            List<string> names = new List<string>();
            if (connection == null)
                return names;
            using (NpgsqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT datname FROM pg_database;";
                using (NpgsqlDataAdapter DtAdapter = new NpgsqlDataAdapter(cmd))
                {
                    using (DataTable m_Table = new DataTable())
                    {
                        try
                        {
                            DtAdapter.Fill(m_Table);
                            for (int i = 0; i < m_Table.Rows.Count; i++)
                            {
                                names.Add(m_Table.Rows[i].ItemArray[0].ToString());
                            }
                        }
                        catch { }
                    }
                }
            }
            return names;
        }
        /// <summary>
        /// Builds a pooled connection string with at most 250 connections and an application name
        /// taken from the product name and version. SQLServer mode uses the given user name and
        /// password. Any other mode ignores them and uses integrated security with the current
        /// Windows user name.
        /// </summary>
        static public string CreateConnectionStringEx(string serverName, string databaseName, string userName, string password, AuthenticationMode mode)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.ApplicationName = Application.ProductName + " - Version :  " + Application.ProductVersion;
            builder.MaxPoolSize = 250;
            builder.Pooling = true;
            builder.Host = serverName;
            builder.Database = databaseName;
            if (mode == AuthenticationMode.SQLServer)
            {
                builder.IntegratedSecurity = false;
                builder.Username = userName;
                builder.Password = password;
            }
            else
            {
                builder.Username = Environment.UserName;
                builder.IntegratedSecurity = true;
            }
            return builder.ConnectionString;
        }
        #endregion

    }
}

namespace Elnenor.Library.Database.Postgres
{
    /// <summary>
    /// Types that map rows of the PostgreSQL metadata table to the project's types.
    /// </summary>
    public static class MTSTypesTableMapper
    {
        /// <summary>
        /// A list field found in a metadata result and the row IDs (boxed ints, from the "RowID"
        /// column) that hold its cells.
        /// </summary>
        public class FieldAndRows
        {
            /// <summary>
            /// The list field whose cells are grouped; compared by ID when new rows are sorted into
            /// entries.
            /// </summary>
            public CasField ListField;
            /// <summary>
            /// Boxed RowIDs in first-seen order. MetadataSetListMetadataValue sorts them in place,
            /// and checkListMetadata then pairs index i with table row i.
            /// </summary>
            public System.Collections.ArrayList RowIDs = new System.Collections.ArrayList();
        }
    }
}
