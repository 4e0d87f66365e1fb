/*
 * Holds translation packs read from XML files, plus a small property store kept in a DataSet. A
 * pack is first created with only its Code and Name, read from the root element's attributes.
 * Prepare then deserializes the full file into a separate instance and builds a dictionary from
 * group name to group. Each group turns its items into a dictionary from item name to text, and
 * GetStatement looks statements up there. CasObjectProperties keeps rows of ID, key and value in
 * an "option" table and writes them to a plain or encrypted XML file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Elnenor.Utility;

namespace Elnenor.Library
{
    /// <summary>
    /// The serialized form looks like &lt;Language Code="en"
    /// Name="English"&gt;&lt;Groups&gt;&lt;Group Name="Main"&gt;&lt;Item Name="Ok"
    /// Value="OK"/&gt;&lt;/Group&gt;&lt;/Groups&gt;&lt;/Language&gt;, with groups inside a Groups
    /// element and items directly inside their group.
    /// </summary>
    [XmlRoot("Language")]
    public class MtsLanguagePack
    {
        #region Xml Serialized Members
        [XmlAttribute]
        public string Code { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Group")]
        public List<MtsTranslationGroup> Groups { get; set; }

        #endregion
        #region Members
        private Dictionary<string, MtsTranslationGroup> m_GroupsCache;
        private string m_SourceFilePath;
        #endregion

        #region Constructors
        public MtsLanguagePack()
        {
        }

        /// <summary>
        /// The source path is kept so Prepare can read the whole file later; packs built with the
        /// parameterless constructor have no path.
        /// </summary>
        internal MtsLanguagePack(string sourceFilePath, string languageCode, string languageName)
        {
            m_SourceFilePath = sourceFilePath;
            Code = languageCode;
            Name = languageName;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Prepares the objects for faster access
        /// </summary>
        internal void Prepare()
        {
            // Prepare must run before GetStatement, which otherwise fails on the null cache. The
            // full data goes into a new instance read from the source file, and this pack's own
            // Groups are left as they were. The loaded lists are cleared once their contents are
            // in the dictionaries, and two groups with the same name make Add throw.
            var lang = loadFullData();
            m_GroupsCache = new Dictionary<string, MtsTranslationGroup>(lang.Groups.Count);
            var langGroups = lang.Groups;
            for (int i = 0; i < langGroups.Count; i++)
            {
                var current = langGroups[i];
                current.Prepare();
                m_GroupsCache.Add(current.Name, current);
            }
            lang.Groups.Clear();
            lang.Groups = null;
        }

        /// <summary>
        /// Returns null when the group or the statement is unknown.
        /// </summary>
        internal string GetStatement(string groupName, string name)
        {
            if (m_GroupsCache.ContainsKey(groupName))
            {
                return m_GroupsCache[groupName].GetStatement(name);
            }

            return null;
        }



        /// <summary>
        /// Writes the Groups currently on this instance, which Prepare does not change.
        /// </summary>
        public void Save(string filePath)
        {
            MtsConverter.SerializeToXML_File(filePath, this, false);
        }

        /// <summary>
        /// Reads only the root element's Code and Name attributes without deserializing the groups.
        /// Any failure, such as a missing file or malformed XML, gives null; an absent attribute
        /// gives a null Code or Name.
        /// </summary>
        internal static MtsLanguagePack LoadOnlyWithNameAndCodeFromFile(string filePath)
        {
            try
            {
                using (XmlReader xread = XmlReader.Create(filePath))
                {
                    xread.MoveToContent();
                    return new MtsLanguagePack(filePath, xread.GetAttribute("Code"), xread.GetAttribute("Name"));
                }
            }
            catch
            {
                return null;
            }
        }



        private MtsLanguagePack loadFullData()
        {
            return (MtsLanguagePack)MtsConverter.DeserializeXML_File(m_SourceFilePath, typeof(MtsLanguagePack), false);
        }

        #endregion


        public override string ToString()
        {
            return Name;
        }
    }

    public class MtsTranslationGroup
    {
        #region Xml Serializable Members

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlElement("Item")]
        public List<MtsTranslationItem> Items { get; set; }

        #endregion

        #region Members
        private Dictionary<string, string> m_FastCache;
        #endregion

        #region Constructors
        public MtsTranslationGroup()
        {
        }

        public MtsTranslationGroup(string name, string description)
        {
            Name = name;
            Description = description;
            Items = new List<MtsTranslationItem>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepares the objects for faster access
        /// </summary>
        internal void Prepare()
        {
            // When item names repeat, the first value is kept. Items is cleared and set to null
            // afterwards, so a second Prepare on the same group throws.
            var translations = Items;
            m_FastCache = new Dictionary<string, string>(translations.Count);
            for (int i = 0; i < translations.Count; i++)
            {
                var current = translations[i];
                if (m_FastCache.ContainsKey(current.Name) == false)
                    m_FastCache.Add(current.Name, current.Value);
            }

            translations.Clear();
            Items = null;
        }

        /// <summary>
        /// Returns null for unknown names; Prepare must have run first.
        /// </summary>
        internal string GetStatement(string name)
        {
            if (m_FastCache.ContainsKey(name))
                return m_FastCache[name];

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Name and Value are written as attributes of each Item element.
    /// </summary>
    public struct MtsTranslationItem
    {
        public MtsTranslationItem(string name, string val)
        {
            Name = name;
            Value = val;
        }
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Value;
    }

    /// <summary>
    /// Each option row is identified by its ID and key together; many keys can share one ID, and
    /// GetAllValues and DeleteValue act on all keys of an ID. Changes stay in memory until Save,
    /// SaveAs or SaveAsEncrypted, and DeleteValue is the only call that saves by itself.
    /// </summary>
    public sealed class CasObjectProperties : IDisposable
    {
        private System.Data.DataSet m_dsOptions;
        private string m_path;

        /// <summary>
        /// The three columns are created without an explicit data type.
        /// </summary>
        private void createOptionsTable()
        {
            DataTable tblOptions = new DataTable("option");
            m_dsOptions.Tables.Add(tblOptions);

            DataColumn clmID = new DataColumn("ID");
            DataColumn clmKey = new DataColumn("key");
            DataColumn clmValue = new DataColumn("value");

            tblOptions.Columns.Add(clmID);
            tblOptions.Columns.Add(clmKey);
            tblOptions.Columns.Add(clmValue);
        }

        public CasObjectProperties()
        {
            m_dsOptions = new DataSet();
            createOptionsTable();
        }

        /// <summary>
        /// A load failure is swallowed, which leaves an empty DataSet with an empty "option" table.
        /// </summary>
        public CasObjectProperties(string path)
        {
            m_path = path;
            m_dsOptions = new DataSet();
            loadData(path);
        }

        public string Path { get { return m_path; } set { m_path = value; } }
        internal DataTable OptionsTable
        {
            get
            {
                return m_dsOptions.Tables["option"];
            }
        }

        /// <summary>
        /// A successful read replaces the DataSet with whatever tables the file holds. If the file
        /// has no option table, OptionsTable stays null, lookups return null and additions are
        /// refused.
        /// </summary>
        private bool loadData(string path)
        {
            try
            {
                m_dsOptions = new DataSet("ElnenorLibrary");
                m_dsOptions.ReadXml(path);
            }
            catch
            {
                if (OptionsTable == null)
                    createOptionsTable();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a DataTable.Select filter with single quotes doubled, so key O'Neil becomes
        /// key='O''Neil'. A null ID or key compares against an empty string, and only the first
        /// matching row is returned.
        /// </summary>
        private DataRow find(object ID, object key)
        {
            if (m_dsOptions == null) return null;
            if (OptionsTable == null) return null;

            // define the where end order by predicats
            DataRow[] foundRows = OptionsTable.Select("ID= '" + (ID == null ? null : ID.ToString().Replace("'", "''")) + "' AND key='" + (key == null ? null : key.ToString().Replace("'", "''")) + "'");

            if (foundRows.Length == 0)
                return null;

            return foundRows[0];
        }

        /// <summary>
        /// Returns null, not an empty array, when no row has the ID.
        /// </summary>
        private DataRow[] findAll(object ID)
        {
            if (m_dsOptions == null) return null;
            if (OptionsTable == null) return null;

            // define the where end order by predicats
            DataRow[] foundRows = OptionsTable.Select("ID= '" + (ID == null ? null : ID.ToString().Replace("'", "''")) + "'");

            if (foundRows.Length == 0)
                return null;

            return foundRows;
        }

        /// <summary>
        /// Updates the value of an existing ID and key pair or adds a new row; a null key is not
        /// stored and no error is raised.
        /// </summary>
        public void SetValue(object ID, object key, object value)
        {
            DataRow row = find(ID, key);
            if (row == null)
                addOption(ID, key, value);
            else
                row["value"] = value;
        }

        /// <summary>
        /// Rows are marked deleted and the file is written at once through Save, which also commits
        /// every other pending change.
        /// </summary>
        public void DeleteValue(object ID)
        {
            DataRow[] findRes = findAll(ID);

            if (findRes == null || findRes.Length == 0) return;

            for (int i = 0; i < findRes.Length; i++)
            {
                findRes[i].Delete();
            }

            Save();
        }

        /// <summary>
        /// Returns null only when no row matches; otherwise the stored column value is returned as
        /// it is.
        /// </summary>
        public object GetValue(object ID, object key)
        {
            DataRow row = find(ID, key);

            if (row == null)
                return null;

            return row["value"];
        }

        /// <summary>
        /// Builds a Hashtable from key to value for one ID, or returns null when the ID has no
        /// rows. Hashtable.Add throws if two rows of the ID share a key, which only a loaded file
        /// can cause because addOption refuses duplicates.
        /// </summary>
        public System.Collections.Hashtable GetAllValues(object ID)
        {
            DataRow[] res = findAll(ID);

            if (res == null)
                return null;

            if (res.Length == 0)
                return null;

            System.Collections.Hashtable allValues = new System.Collections.Hashtable(res.Length);

            for (int i = 0; i < res.Length; i++)
            {
                DataRow current = res[i];
                allValues.Add(current["key"], current["value"]);
            }



            return allValues;
        }

        /// <summary>
        /// Refuses a null key, a missing option table or an ID and key pair that already exists.
        /// The new row stays uncommitted until a save.
        /// </summary>
        private bool addOption(object ID, object key, object value)
        {
            if (key == null) return false;
            if (OptionsTable == null) return false;

            if (find(ID, key) != null) return false;

            DataRow option = OptionsTable.NewRow();
            option["ID"] = ID;
            option["key"] = key;
            option["value"] = value;
            OptionsTable.Rows.Add(option);

            return true;
        }

        /// <summary>
        /// Rows.Remove takes the row out of the table entirely, so Cancel cannot restore it.
        /// </summary>
        public bool RemoveOption(object ID, object key)
        {
            if (key == null) return false;
            if (OptionsTable == null) return false;

            DataRow option = find(ID, key);
            if (option == null) return false;

            OptionsTable.Rows.Remove(option);

            return true;
        }

        /// <summary>
        /// The path is recorded before reading, so a later Save writes there even when the file did
        /// not exist. Clear empties the rows of the existing tables, and ReadXml reads into the
        /// same DataSet.
        /// </summary>
        public bool Load(string path)
        {
            try
            {
                m_path = path;
                m_dsOptions.Clear();

                if (System.IO.File.Exists(path))
                    m_dsOptions.ReadXml(path);
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Decrypts the file to an XmlDocument and reads it through an XmlNodeReader. A missing
        /// file still counts as success, with the data cleared. The path is remembered only when no
        /// exception occurred.
        /// </summary>
        public bool LoadEncrypted(string path)
        {
            try
            {
                m_dsOptions.Clear();

                XmlDocument decryptedProp;
                if (System.IO.File.Exists(path))
                {
                    decryptedProp = CasEncryption.DecryptXMLFile(path);
                    m_dsOptions.ReadXml(new XmlNodeReader(decryptedProp));
                }
                m_path = path;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// AcceptChanges runs before the write. After Save the pending changes are committed and
        /// Cancel has nothing left to revert, even when the write fails and false is returned.
        /// </summary>
        public bool Save()
        {
            try
            {
                m_dsOptions.AcceptChanges();
                m_dsOptions.WriteXml(m_path);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Writes to Path and commits changes only after the encryption call has succeeded.
        /// </summary>
        public bool SaveAsEncrypted()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(m_dsOptions.GetXml());
                CasEncryption.EncryptXMLFile(xmlDoc, Path);
                m_dsOptions.AcceptChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Reverts all changes since the last AcceptChanges, which Save, SaveAsEncrypted and
        /// DeleteValue call.
        /// </summary>
        public void Cancel()
        {
            m_dsOptions.RejectChanges();
        }

        /// <summary>
        /// Writes a copy to another path without changing Path or committing pending changes.
        /// </summary>
        public bool SaveAs(string path)
        {
            try
            {
                m_dsOptions.WriteXml(path);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After disposal the DataSet reference is null and the instance must not be used again.
        /// </summary>
        public void Dispose()
        {
            if (m_dsOptions != null)
                m_dsOptions.Dispose();
            m_dsOptions = null;
        }
    }
}
