using System;
using System.Data;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// A column of a list field's table: its name is the field ID (as text), its caption the
    /// field's name, and Tag the field itself. Two columns stand for no field: the row order
    /// and the row ID.
    /// </summary>
    public class MtsDataColumn : DataColumn
    {
        /// <summary>The pseudo field ID of the row order column.</summary>
        public const int OrderID = -10;
        /// <summary>The pseudo field ID of the row ID column.</summary>
        public const int RowIDID = -11;
        public const string OrderIDString = "-10";
        public const string OrderIDNameString = "#";
        public const string RowIDIDString = "-11";
        public const string RowIDNameString = "RowID";

        public MtsDataColumn()
        {
        }

        public MtsDataColumn(string columnName, Type dataType)
            : base(columnName, dataType)
        {
        }

        /// <summary>The field of the column.</summary>
        public object Tag { get; set; }

        /// <summary>
        /// Adds the column of a field to the table unless it has one by that name, and gives the
        /// column's field: the project's field with that ID, or a placeholder field (not stored)
        /// for the order and row ID columns and for IDs the project does not know.
        /// </summary>
        public static CasField AddColumn(DataTable table, MLProject project, string caption, string columnName, Type dataType)
        {
            if (table.Columns.Contains(columnName))
            {
                MtsDataColumn existing = table.Columns[columnName] as MtsDataColumn;
                if (existing != null && existing.Tag is CasField)
                    return (CasField)existing.Tag;
            }
            int id;
            CasField field = null;
            if (int.TryParse(columnName, out id) && project != null && id != OrderID && id != RowIDID)
                field = project.FindField(id);
            if (field == null)
            {
                field = new CasField(int.TryParse(columnName, out id) ? id : 0);
                field.Name = caption;
                field.Type = CasFieldType.String;
                field.IsFake = true;
            }
            if (!table.Columns.Contains(columnName))
            {
                MtsDataColumn column = new MtsDataColumn(columnName, dataType ?? typeof(object));
                column.Caption = caption;
                column.Tag = field;
                table.Columns.Add(column);
            }
            return field;
        }
    }
}
