using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elnenor.Library;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
    /// <summary>
    /// Per-project choice of which fields a simple search covers, stored as a project property.
    /// </summary>
    public class MtsSimpleSearchSettings
    {
        /// <summary>
        /// Marker token stored in the same semicolon list as the field IDs to record the Ignored
        /// flag.
        /// </summary>
        private const string IGNORED = "IGNORED";   // special key

        private MLProject m_Project;
        private List<CasField> m_SearchFields = null;

        public bool AlwaysForceFullTextSearch { get; set; } // forces the search engine to use full text search only and ignore settings

        // --------------------------------------------------------------------
        // --- Constructor
        // --------------------------------------------------------------------

        public MtsSimpleSearchSettings(MLProject project)
        {
            // Load runs in the constructor, so building this object reads the database.
            m_Project = project;
            m_SearchFields = new List<CasField>();
            Load();
        }

        // --------------------------------------------------------------------
        // --- Public Properties
        // --------------------------------------------------------------------
        
        /// <summary>
        /// The MLProject object
        /// </summary>
        public MLProject Project
        {
            get { return m_Project; }
        }

        /// <summary>
        /// Returns true when configuration contains at least one RTF field
        /// </summary>
        public bool HasRTFFields
        {
            get
            {
                // With no usable field list every field is searched, so RTF fields are assumed to
                // be included.
                if (!HaveSearchFields)   // no setting
                {
                    return true;
                }
                    return SearchFields.Any(f => f.Type == Enums.CasFieldType.RTF) ;
            }
        }


        /// <summary>
        /// True if the search field list contains at least one value and search is not ignored
        /// </summary>
        public bool HaveSearchFields
        {
            // A non-empty list still counts as no configuration while Ignored is set.
            get { return m_SearchFields.Count > 0 && !Ignored; }
        }

        /// <summary>
        /// The list of CasFields that must be considered during simpla search. If none, all fields are taken into consideration
        /// </summary>
        public List<CasField> SearchFields
        {
            get { return m_SearchFields; }
        }


        /// <summary>
        /// Gets the value whether the search should completely ignore the field configuration and simply take into account all fields
        /// </summary>
        public bool Ignored { get; set; }

        // --------------------------------------------------------------------
        // --- Public Methods
        // --------------------------------------------------------------------
      
        /// <summary>
        /// Loads the configuration from the database
        /// </summary>
        public void Load()
        {
            // Clearing first means a missing property leaves an empty list; Ignored and
            // AlwaysForceFullTextSearch then keep their previous values because of the early
            // return.
            SearchFields.Clear();

            object value = m_Project.Database.ObjectPropertiesGet(m_Project.GUID, "SimpleSearchFields");
            if (value == null)
            {
                return;
            }

            string text = Convert.ToString(value);

            // Format is IDs separated by semicolons, with an optional IGNORED token, for example
            // "IGNORED;12;40;". Empty parts are skipped.
            string[] values = text.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            Ignored = false;
            foreach (string id in values)
            {
                if (id == IGNORED)
                {
                    Ignored = true;
                    continue;
                }
                // int.Parse throws on any non-numeric token other than IGNORED. IDs with no
                // matching field are dropped silently.
                CasField field = m_Project.FindField(int.Parse(id));
                if (field != null)
                {
                    SearchFields.Add(field);
                }
            }

            value = m_Project.Database.ObjectPropertiesGet(m_Project.GUID, MtsProjectPropertyKeys.AlwaysForceFullTextSearch);
            // The flag is saved as the integer 1 or 0; this compares against the string "1", so it
            // holds only if the database returns the value as a string.
            AlwaysForceFullTextSearch = "1".Equals(value);
        }

        public void Save()
        {
            StringBuilder text = new StringBuilder();
            if (Ignored)
            {
                // The trailing semicolon is harmless because Load removes empty entries.
                text.Append(IGNORED + ";");
            }
            foreach (CasField field in SearchFields)
            {
                text.Append(field.ID.ToString() + ";");
            }
            m_Project.Database.ObjectPropertiesSet(m_Project.GUID, "SimpleSearchFields", text.ToString());
            m_Project.Database.ObjectPropertiesSet(m_Project.GUID, MtsProjectPropertyKeys.AlwaysForceFullTextSearch, Convert.ToInt32(AlwaysForceFullTextSearch));
        }

        /// <summary>
        /// Gets the textual representation of the filter to be embedded in an SQL statement
        /// </summary>
        /// <returns></returns>
        public string GetFieldFilterForSQL()
        {
            // An empty result means no field restriction; callers must not add a connecting AND
            // when it is empty.
            if (Ignored || !HaveSearchFields)
            {
                return string.Empty;
            }
            
            // Produces, for example, " [FieldID] in (12,40) " with bracket quoting for SQL Server.
            var fieldIDs = SearchFields.Where(f => f != null).ToList().ConvertAll(f => Convert.ToString(f.ID)).ToArray();
            return string.Format(" [FieldID] in ({0}) ", string.Join(",", fieldIDs));
        }

        public string GetFieldFilterForPostgreSQL()
        {
            if (Ignored || !HaveSearchFields)
            {
                return string.Empty;
            }

            var fieldIDs = SearchFields.Where(f => f != null).ToList().ConvertAll(f => Convert.ToString(f.ID)).ToArray();
            // Same filter with double-quoted identifiers for PostgreSQL.
            return string.Format(" \"FieldID\" in ({0}) ", string.Join(",", fieldIDs));
        }
    }
}
