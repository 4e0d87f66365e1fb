using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Elnenor.Library
{
    /// <summary>
    /// The table a list field's values are held in: a row ID column and one column (named by its
    /// field ID) for each column field of the list.
    /// </summary>
    public static class MtsListFieldhelper
    {
        /// <summary>
        /// An empty table for the list field's rows; its columns are read from the project first
        /// when the field has none yet. Null without a field.
        /// </summary>
        public static DataTable CreateDataTableFromListField(MLProject project, CasField listField)
        {
            if (listField == null)
                return null;
            if (listField.Columns == null && project != null)
                project.FieldLoadListColumns(listField);
            DataTable table = new DataTable(listField.ID.ToString());
            MtsDataColumn.AddColumn(table, project, MtsDataColumn.RowIDNameString, MtsDataColumn.RowIDIDString, typeof(object));
            if (listField.Columns != null)
            {
                foreach (DictionaryEntry entry in listField.Columns)
                {
                    CasFieldColumn column = (CasFieldColumn)entry.Value;
                    if (column.Field == null)
                        continue;
                    string name = column.Field.ID.ToString();
                    if (table.Columns.Contains(name))
                        continue;
                    MtsDataColumn dataColumn = new MtsDataColumn(name, typeof(object));
                    dataColumn.Caption = column.Field.Name;
                    dataColumn.Tag = column.Field;
                    table.Columns.Add(dataColumn);
                }
            }
            return table;
        }

        /// <summary>
        /// Joins the in and out markers of a marker list: of the rows sharing a pair ID, the
        /// earliest keeps its time code as the in point and gets the latest's time code as its
        /// out point; the other rows of the pair are removed.
        /// </summary>
        public static void JoinMarkerInOutPairs(CasField field, DataTable table)
        {
            string pairColumn = CFields.Elnenor_Media_MarkPairID.ToString();
            string timeColumn = CFields.Elnenor_Media_TimeCode.ToString();
            string outColumn = CFields.Elnenor_Media_MarkerTimeCodeOut.ToString();
            if (table == null || !table.Columns.Contains(pairColumn) || !table.Columns.Contains(timeColumn))
                return;
            if (!table.Columns.Contains(outColumn))
                table.Columns.Add(new MtsDataColumn(outColumn, typeof(object)));

            var pairs = table.Rows.Cast<DataRow>()
                .Where(r => r[pairColumn] != DBNull.Value && !string.IsNullOrEmpty(Convert.ToString(r[pairColumn])))
                .GroupBy(r => Convert.ToString(r[pairColumn]))
                .Where(g => g.Count() > 1)
                .ToList();
            foreach (var pair in pairs)
            {
                List<DataRow> rows = pair.OrderBy(r => timeOf(r[timeColumn])).ToList();
                rows[0][outColumn] = rows[rows.Count - 1][timeColumn];
                for (int i = 1; i < rows.Count; i++)
                    table.Rows.Remove(rows[i]);
            }
        }

        private static double timeOf(object value)
        {
            if (value is CasTimeCode)
                return ((CasTimeCode)value).TotalSeconds;
            double d;
            return double.TryParse(Convert.ToString(value), out d) ? d : 0;
        }
    }
}
