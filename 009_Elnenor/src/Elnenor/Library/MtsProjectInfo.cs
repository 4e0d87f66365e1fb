using System;
using System.Collections;
using System.Data;

namespace Elnenor.Library
{
    /// <summary>
    /// The options of a project (MLProject.ProjectInfo): a property bag kept in the project's
    /// database as the properties of the project object, and the project file the project was
    /// opened from (ProjectFileInfo). Values are read from the database when the bag is made;
    /// SetValue changes them in memory until SaveToDatabase writes them.
    /// </summary>
    public class MtsProjectInfo : CasAppOptions
    {
        private readonly MLProject m_Project;

        public MtsProjectInfo(MLProject project)
        {
            m_Project = project;
            ProjectFileInfo = new CasAppOptions();
            LoadFromDatabase();
        }

        /// <summary>
        /// The options of the project file.
        /// </summary>
        public CasAppOptions ProjectFileInfo { get; set; }

        /// <summary>
        /// Reads the stored options again; values not saved yet are dropped.
        /// </summary>
        public void LoadFromDatabase()
        {
            OptionsTable.Rows.Clear();
            Hashtable values = readDatabase();
            if (values == null)
                return;
            foreach (DictionaryEntry entry in values)
                SetValue(entry.Key.ToString(), entry.Value);
            m_dsOptions.AcceptChanges();
        }

        /// <summary>
        /// Writes the options changed since they were read or saved.
        /// </summary>
        public bool SaveToDatabase()
        {
            if (m_Project.Database == null || string.IsNullOrEmpty(m_Project.GUID))
                return false;
            bool result = true;
            foreach (DataRow row in OptionsTable.Rows)
            {
                if (row.RowState == DataRowState.Unchanged)
                    continue;
                object value = row[ValueColumn] == DBNull.Value ? null : row[ValueColumn];
                result &= m_Project.Database.ObjectPropertiesSet(m_Project.GUID, row[KeyColumn].ToString(), value);
            }
            if (result)
                m_dsOptions.AcceptChanges();
            return result;
        }

        /// <summary>
        /// The options as stored in the database, as an options DataSet.
        /// </summary>
        public DataSet ExportOptionsFromDB()
        {
            CasAppOptions stored = new CasAppOptions();
            Hashtable values = readDatabase();
            if (values != null)
            {
                foreach (DictionaryEntry entry in values)
                    stored.SetValue(entry.Key.ToString(), entry.Value);
            }
            return stored.ExportOptions();
        }

        private Hashtable readDatabase()
        {
            if (m_Project.Database == null || string.IsNullOrEmpty(m_Project.GUID))
                return null;
            return m_Project.Database.ObjectPropertiesGetAll(m_Project.GUID);
        }
    }
}
