using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// A metadata field: a node of the project's field tree. Group fields hold child fields; the
    /// others describe one value of an object (type, control, default, unit, rights). Name and
    /// Description read and write the entry of the current language (CasStatics.LANGUAGE_INDEX)
    /// in Names and Descriptions. Changing a stored value marks the field dirty.
    /// </summary>
    [Serializable]
    public class CasField
    {
        private int m_ID;
        private string m_GUID;
        private string m_DisplayName;
        private CasFieldType m_Type = CasFieldType.String;
        private CasControlType m_ControlType = CasControlType.TextBox;
        private object m_SelectedValue;
        private CasField m_ParentField;
        private int m_ParentFieldID;

        #region Constructors

        public CasField()
        {
            Names = new Dictionary<int, string>();
            Descriptions = new Dictionary<int, string>();
            DefaultValues = new ArrayList();
            ObjectsApplied = new ArrayList();
            ChildFields = new CasFieldCollection();
            Visible = true;
            Copyable = true;
            CopyToArchive = true;
            ColumnCount = 1;
            Color = Color.Empty;
        }

        public CasField(int id)
            : this()
        {
            m_ID = id;
        }

        /// <summary>The field of an archive property (its ID is the property's value).</summary>
        public CasField(CasPropertyType property)
            : this((int)property)
        {
        }

        /// <summary>
        /// Reads a field row of an exported fields table or a query result.
        /// </summary>
        public CasField(DataRow row)
            : this()
        {
            readValues(name => row.Table.Columns.Contains(name) ? row[name] : null, row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        /// <summary>
        /// Reads the current row of a field query. The columns are those of a field row: ID,
        /// GUID, ParentID, Name, DisplayName, Description, Type, ControlType, Version, Visible,
        /// ReadOnly, IsDefault, Hidden, Copyable, ForFile, NotSaveable, CopyToArchive, IsForWeb,
        /// IsFavorite, IsSynchronized, Bold, ColumnCount, DecimalDigits, Color, Unit,
        /// DefinitionPackID, BoundParentFieldID, ShowRowCount, MaxLength, Order, SelectedValue,
        /// DefaultValues, ObjectsApplied and the per language Name_0..Name_5 and
        /// Description_0..Description_5; a column the row doesn't have keeps its default.
        /// </summary>
        public CasField(IDataRecord reader)
            : this()
        {
            Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
                ordinals[reader.GetName(i)] = i;
            readValues(name => ordinals.ContainsKey(name) ? reader.GetValue(ordinals[name]) : null, ordinals.Keys);
        }

        private void readValues(Func<string, object> get, IEnumerable<string> columns)
        {
            m_ID = toInt(get("ID"), 0);
            m_GUID = toText(get("GUID"));
            m_ParentFieldID = toInt(get("ParentID") ?? get("ParentFieldID"), 0);
            foreach (string column in columns.ToList())
            {
                object value = get(column);
                if (value == null || value == DBNull.Value)
                    continue;
                if (column.StartsWith("Name_", StringComparison.OrdinalIgnoreCase))
                    Names[toInt(column.Substring(5), 0)] = value.ToString();
                else if (column.StartsWith("Description_", StringComparison.OrdinalIgnoreCase))
                    Descriptions[toInt(column.Substring(12), 0)] = value.ToString();
            }
            if (get("Name") is string name && !Names.ContainsKey(CasStatics.LANGUAGE_INDEX))
                Names[CasStatics.LANGUAGE_INDEX] = name;
            if (get("Description") is string description && !Descriptions.ContainsKey(CasStatics.LANGUAGE_INDEX))
                Descriptions[CasStatics.LANGUAGE_INDEX] = description;
            m_DisplayName = toText(get("DisplayName"));
            m_Type = (CasFieldType)(byte)toInt(get("Type"), (int)CasFieldType.String);
            m_ControlType = (CasControlType)(byte)toInt(get("ControlType"), (int)CasControlType.TextBox);
            Version = toText(get("Version"));
            Visible = toBool(get("Visible"), true);
            ReadOnly = toBool(get("ReadOnly"), false);
            SystemField = toBool(get("IsDefault") ?? get("SystemField") ?? get("System"), false);
            Hidden = toBool(get("Hidden"), false);
            Copyable = toBool(get("Copyable"), true);
            ForFile = toBool(get("ForFile"), false);
            NotSaveable = toBool(get("NotSaveable"), false);
            CopyToArchive = toBool(get("CopyToArchive"), true);
            IsForWeb = toBool(get("IsForWeb"), false);
            IsFavorite = toBool(get("IsFavorite"), false);
            IsSynchronized = toBool(get("IsSynchronized"), false);
            BoldFont = toBool(get("Bold"), false);
            ColumnCount = toInt(get("ColumnCount"), 1);
            DecimalDigits = toInt(get("DecimalDigits"), 0);
            int color = toInt(get("Color"), 0);
            if (color != 0)
                Color = Color.FromArgb(color);
            UnitID = toInt(get("Unit") ?? get("UnitID"), 0);
            DefinitionPackageID = toInt(get("DefinitionPackID") ?? get("DefinitionPackageID"), 0);
            BoundParentFieldID = toInt(get("BoundParentFieldID"), 0);
            ShowRowCount = toBool(get("ShowRowCount"), false);
            MaxLength = toInt(get("MaxLength"), 0);
            Order = toInt(get("Order"), m_ID);
            object selected = get("SelectedValue");
            m_SelectedValue = selected == DBNull.Value ? null : selected;
            FillMultiValueList(toText(get("DefaultValues")), DefaultValues);
            FillMultiValueList(toText(get("ObjectsApplied")), ObjectsApplied);
            IsDirty = false;
        }

        #endregion

        #region Identity and names

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; IsDirty = true; }
        }

        public string GUID
        {
            get { return m_GUID; }
            set { m_GUID = value; IsDirty = true; }
        }

        public string Name
        {
            get { return getText(Names); }
            set { Names[CasStatics.LANGUAGE_INDEX] = value; IsDirty = true; }
        }

        /// <summary>
        /// The name shown to users; the name when none is set.
        /// </summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(m_DisplayName) ? Name : m_DisplayName; }
            set { m_DisplayName = value; IsDirty = true; }
        }

        public string Description
        {
            get { return getText(Descriptions); }
            set { Descriptions[CasStatics.LANGUAGE_INDEX] = value; IsDirty = true; }
        }

        public Dictionary<int, string> Names { get; set; }

        public Dictionary<int, string> Descriptions { get; set; }

        public string Version { get; set; }

        #endregion

        #region Tree

        public CasField ParentField
        {
            get { return m_ParentField; }
            set
            {
                m_ParentField = value;
                if (value != null && value.ID != 0)
                    m_ParentFieldID = value.ID;
                IsDirty = true;
            }
        }

        public int ParentFieldID
        {
            get { return m_ParentField != null && m_ParentField.ID != 0 ? m_ParentField.ID : m_ParentFieldID; }
            set { m_ParentFieldID = value; IsDirty = true; }
        }

        public CasFieldCollection ChildFields { get; set; }

        /// <summary>
        /// The fields bound to this one (their value follows this field's value).
        /// </summary>
        public CasFieldCollection BoundFields { get; set; }

        public int BoundParentFieldID { get; set; }

        /// <summary>
        /// The column fields of a list field, by field ID (CasFieldColumn values).
        /// </summary>
        public Hashtable Columns { get; set; }

        public bool ListColumnsChanged { get; set; }

        public int Order { get; set; }

        #endregion

        #region Value description

        public CasFieldType Type
        {
            get { return m_Type; }
            set { m_Type = value; IsDirty = true; }
        }

        public CasControlType ControlType
        {
            get { return m_ControlType; }
            set { m_ControlType = value; IsDirty = true; }
        }

        /// <summary>
        /// The value a new object gets; text starting with '=' is an expression over other
        /// fields.
        /// </summary>
        public object SelectedValue
        {
            get { return m_SelectedValue; }
            set { m_SelectedValue = value; IsDirty = true; }
        }

        /// <summary>
        /// The values a drop down or checked list offers.
        /// </summary>
        public ArrayList DefaultValues { get; set; }

        /// <summary>
        /// The object and asset type names the field is applied to.
        /// </summary>
        public ArrayList ObjectsApplied { get; set; }

        public int UnitID { get; set; }

        /// <summary>The field's unit; a field without one has the empty unit (ID 0).</summary>
        public CasUnit Unit { get; set; } = new CasUnit();

        public int DefinitionPackageID { get; set; }

        /// <summary>
        /// The package the field's values come from; not carried by a serialized copy (the
        /// metadata clone), which keeps DefinitionPackageID.
        /// </summary>
        [field: NonSerialized]
        public MtsFieldDefinitionPackage DefinitionPackage { get; set; }

        public int DecimalDigits { get; set; }

        public int MaxLength { get; set; }

        public int ColumnCount { get; set; }

        public bool ShowRowCount { get; set; }

        public Hashtable Properties { get; set; }

        #endregion

        #region Flags

        public bool SystemField { get; set; }

        public bool Visible { get; set; }

        public bool ReadOnly { get; set; }

        public bool Hidden { get; set; }

        public bool Copyable { get; set; }

        public bool ForFile { get; set; }

        public bool NotSaveable { get; set; }

        public bool CopyToArchive { get; set; }

        public bool IsForWeb { get; set; }

        public bool IsFavorite { get; set; }

        public bool IsSynchronized { get; set; }

        public bool BoldFont { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// True for a field made up while reading metadata whose field isn't in the project.
        /// </summary>
        public bool IsFake { get; set; }

        public bool IsDirty { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the content of a list with the comma separated values of a text.
        /// </summary>
        public void FillMultiValueList(string values, ArrayList list)
        {
            list.Clear();
            if (string.IsNullOrEmpty(values))
                return;
            foreach (string value in values.Split(','))
            {
                if (value.Length > 0)
                    list.Add(value);
            }
        }

        public string CreateCommaSeperatedString(ArrayList list)
        {
            if (list == null)
                return string.Empty;
            return string.Join(",", list.Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The stored form of a list field's columns: the column field IDs, comma separated.
        /// </summary>
        public static string CreateListColumnsString(CasField listField, List<CasField> columns)
        {
            return string.Join(",", columns.Select(c => c.ID.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The value a new object gets for a field: the next number of an auto number field, the
        /// expression result of a constructed default ('=' followed by a naming format), or the
        /// field's selected value.
        /// </summary>
        public static object GetDefaultValue(MLProject project, CasField listField, CasField field, CasObject obj)
        {
            if (field.Type == CasFieldType.AutoNumber && project != null && project.Database != null)
                return project.Database.AutoNumberNext(field.ID);
            if (field.SelectedValue == null)
                return null;
            string text = Convert.ToString(field.SelectedValue, CultureInfo.InvariantCulture);
            if (text.StartsWith("=") && obj != null)
            {
                MtsCustomNameFormatter formatter = new MtsCustomNameFormatter();
                formatter.NamingFormat = text.Substring(1);
                return formatter.GetCustomName(obj);
            }
            return field.SelectedValue;
        }

        /// <summary>
        /// A comparer of this field's values, by the field type.
        /// </summary>
        public IComparer GetComparer()
        {
            switch (Type)
            {
                case CasFieldType.Boolean:
                    return new MtsBooleanComparer();
                case CasFieldType.Date:
                case CasFieldType.Time:
                    return new MtsDateTimeComparer();
                case CasFieldType.Number:
                case CasFieldType.AutoNumber:
                    return new MtsNumberComparer();
                case CasFieldType.Decimal:
                    return new MtsDecimalComparer();
                default:
                    return new MtsStringComparer();
            }
        }

        /// <summary>
        /// Copies this field's definition (not its ID, place in the tree or children) onto
        /// another field.
        /// </summary>
        public void Copy(CasField target)
        {
            target.GUID = GUID;
            target.Names = new Dictionary<int, string>(Names);
            target.Descriptions = new Dictionary<int, string>(Descriptions);
            target.m_DisplayName = m_DisplayName;
            target.Version = Version;
            target.Type = Type;
            target.ControlType = ControlType;
            target.SelectedValue = SelectedValue;
            target.DefaultValues = new ArrayList(DefaultValues);
            target.ObjectsApplied = new ArrayList(ObjectsApplied);
            target.UnitID = UnitID;
            target.Unit = Unit;
            target.DefinitionPackageID = DefinitionPackageID;
            target.DefinitionPackage = DefinitionPackage;
            target.DecimalDigits = DecimalDigits;
            target.MaxLength = MaxLength;
            target.ColumnCount = ColumnCount;
            target.ShowRowCount = ShowRowCount;
            target.SystemField = SystemField;
            target.Visible = Visible;
            target.ReadOnly = ReadOnly;
            target.Hidden = Hidden;
            target.Copyable = Copyable;
            target.ForFile = ForFile;
            target.NotSaveable = NotSaveable;
            target.CopyToArchive = CopyToArchive;
            target.IsForWeb = IsForWeb;
            target.IsFavorite = IsFavorite;
            target.IsSynchronized = IsSynchronized;
            target.BoldFont = BoldFont;
            target.Color = Color;
            target.IsDirty = true;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        #endregion

        #region Helpers

        private static string getText(Dictionary<int, string> texts)
        {
            string text;
            if (texts.TryGetValue(CasStatics.LANGUAGE_INDEX, out text))
                return text;
            return texts.Values.FirstOrDefault();
        }

        private static string toText(object value)
        {
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        private static int toInt(object value, int defaultValue)
        {
            if (value == null || value == DBNull.Value || value.ToString().Length == 0)
                return defaultValue;
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static bool toBool(object value, bool defaultValue)
        {
            if (value == null || value == DBNull.Value || value.ToString().Length == 0)
                return defaultValue;
            if (value is string text && int.TryParse(text, out int number))
                return number != 0;
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
