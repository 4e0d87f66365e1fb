using System;
using System.Data;

namespace Elnenor.Extensions
{
    /// <summary>
    /// Provides extension methods to data readers.
    /// </summary>
    public static class DataReaderExtensions
    {
        /// <summary>
        /// Checks the specified field name exists in a data reader.
        /// </summary>
        /// <param name="reader">The data reader instance.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns><c>true</c> if <paramref name="fieldName"/> exists in the data reader; otherwise <c>false</c>.</returns>
        public static bool FieldExists(this IDataReader reader, string fieldName)
        {
            // Single quotes are doubled so the name stays a valid literal in the RowFilter
            // expression; null is treated as an empty name.
            DataView view = reader.GetSchemaTable().DefaultView;
            view.RowFilter = string.Format("ColumnName= '{0}'", (fieldName ?? string.Empty).Replace("'", "''"));
            return (view.Count > 0);
        }
    }
}
