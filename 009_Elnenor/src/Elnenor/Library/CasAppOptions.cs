using System;
using System.Data;
using System.IO;
using System.Xml;

namespace Elnenor.Library
{
    /// <summary>
    /// A set of named options kept in an XML file: a DataSet with one table "option" of key and
    /// value columns. The file may be plain or encrypted with CasEncryption; both read.
    /// </summary>
    [Serializable]
    public class CasAppOptions
    {
        public const string TableName = "option";
        public const string KeyColumn = "key";
        public const string ValueColumn = "value";

        protected DataSet m_dsOptions;

        public CasAppOptions()
        {
            m_dsOptions = createDataSet();
        }

        /// <summary>
        /// Reads the options of a file; a missing file gives an empty set that saves to it.
        /// </summary>
        public CasAppOptions(string path)
            : this()
        {
            Path = path;
            if (File.Exists(path))
                ImportOptions(readFile(path));
        }

        public string Path { get; set; }

        /// <summary>
        /// The value of an option, or null when it is not set.
        /// </summary>
        public object this[string key]
        {
            get { return GetValue(key); }
            set { SetValue(key, value); }
        }

        public virtual object GetValue(string key)
        {
            DataRow row = find(key);
            if (row == null || row[ValueColumn] == DBNull.Value)
                return null;
            return row[ValueColumn];
        }

        public virtual void SetValue(string key, object value)
        {
            DataRow row = find(key);
            if (row == null)
            {
                row = OptionsTable.NewRow();
                row[KeyColumn] = key;
                OptionsTable.Rows.Add(row);
            }
            row[ValueColumn] = value == null ? (object)DBNull.Value : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetStrValue(string key)
        {
            return GetStrValue(key, null);
        }

        public string GetStrValue(string key, string defaultValue)
        {
            object value = GetValue(key);
            return value == null ? defaultValue : value.ToString();
        }

        public bool GetBooleanValue(string key)
        {
            return GetBooleanValue(key, false);
        }

        public bool GetBooleanValue(string key, bool defaultValue)
        {
            bool result;
            string value = GetStrValue(key);
            if (value == null)
                return defaultValue;
            if (bool.TryParse(value, out result))
                return result;
            return value == "1";
        }

        public int GetIntValue(string key)
        {
            return GetIntValue(key, 0);
        }

        public int GetIntValue(string key, int defaultValue)
        {
            int result;
            string value = GetStrValue(key);
            return value != null && int.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Copies the option rows of another set into this one; existing keys take the new value.
        /// </summary>
        public void ImportOptions(DataSet options)
        {
            if (options == null || !options.Tables.Contains(TableName))
                return;
            foreach (DataRow row in options.Tables[TableName].Rows)
            {
                if (row.RowState != DataRowState.Deleted && row[KeyColumn] != DBNull.Value)
                    SetValue(row[KeyColumn].ToString(), row[ValueColumn] == DBNull.Value ? null : row[ValueColumn]);
            }
        }

        /// <summary>
        /// A copy of the options as a DataSet.
        /// </summary>
        public DataSet ExportOptions()
        {
            return m_dsOptions.Copy();
        }

        public bool Save()
        {
            try
            {
                m_dsOptions.AcceptChanges();
                m_dsOptions.WriteXml(Path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public bool SaveAsEncrypted()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(m_dsOptions.GetXml());
            if (!CasEncryption.EncryptXMLFile(document, Path))
                return false;
            m_dsOptions.AcceptChanges();
            return true;
        }

        /// <summary>
        /// Reads the options of an encrypted (or plain) options file.
        /// </summary>
        public static DataSet ExportOptionsFromEncryptedFile(string path)
        {
            return readFile(path);
        }

        protected DataTable OptionsTable
        {
            get { return m_dsOptions.Tables[TableName]; }
        }

        private DataRow find(string key)
        {
            foreach (DataRow row in OptionsTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted && string.Equals(row[KeyColumn] as string, key, StringComparison.OrdinalIgnoreCase))
                    return row;
            }
            return null;
        }

        private static DataSet createDataSet()
        {
            DataSet ds = new DataSet("Options");
            DataTable table = ds.Tables.Add(TableName);
            table.Columns.Add(KeyColumn, typeof(string));
            table.Columns.Add(ValueColumn, typeof(string));
            return ds;
        }

        private static DataSet readFile(string path)
        {
            DataSet ds = createDataSet();
            ds.ReadXml(new XmlNodeReader(CasEncryption.DecryptXMLFile(path)));
            return ds;
        }
    }
}
