/*
 * Holds one metadata value bound to a CasField, tracks its change state through the added,
 * modified, deleted and dirty flags, and formats or converts the value according to the field
 * type. Assigning Value drives those flags, so the order in which IsAdded and Value are set
 * changes the outcome. CasMetadataItemCollection is a list of these items, looked up by field ID
 * or GUID. Its Add methods mark items as added and stamp them with the owner object's ID, while
 * AddSimple and AddRangebyKeepingState leave the flags alone. Value conversion goes through the
 * MtsMetadataValueType helpers, and GetMetadataRow pairs each field with its parsed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Imaging;
using System.Data;
using System.Drawing;

using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Summary description for CasMetadataItem
    /// </summary>
    [Serializable]
    public class CasMetadataItem
    {
        #region Member variables definition
        private object m_objValue;
        /// <summary>
        /// Change-state flags; they are written only inside the IsAdded, IsModified, IsDeleted and
        /// IsDirty setters, which keep them consistent with one another.
        /// </summary>
        private bool m_blnIsAdded;
        private bool m_blnIsModified;
        private bool m_blnIsDeleted;
        private bool m_blnIsDirty;
        /// <summary>
        /// Stays -1 until a caller assigns a language index; nothing else in this class reads it.
        /// </summary>
        private int m_LanguageIndex = -1;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with an empty CasField so that members reading Field, such as the Value setter,
        /// have an object to use.
        /// </summary>
        public CasMetadataItem()
        {
            this.Field = new CasField();
        }

        public CasMetadataItem(CasField field)
        {
            this.Field = field;
        }

        /// <summary>
        /// Stores the value directly in the backing field and bypasses the Value setter, so a
        /// freshly constructed item carries its value with every change flag false.
        /// </summary>
        public CasMetadataItem(CasField field, object Value)
        {
            this.Field = field;
            m_objValue = Value;
        }
        #endregion

        #region public methods implementation


        /// <summary>
        /// Formats the value for display. Number fields are rounded to the field's DecimalDigits
        /// only when they have a fractional part, other types use the value's own ToString, and the
        /// unit name is appended when the field's unit has a positive ID. When there is a field but
        /// no value, it falls through to the default object text.
        /// </summary>
        public override string ToString()
        {
            if (this.Field != null)
            {
                CasUnit unit = this.Field.Unit;
                string unitStr = null;

                // unitStr stays null when the unit ID is zero or negative, and concatenating null
                // adds nothing, so no suffix appears.
                if (unit.ID> 0)
                {
                    unitStr = " " + unit.Name;
                }

                if (this.Value != null)
                {
                    string sVal = this.Value.ToString();

                    if (this.Field.Type == CasFieldType.Number)
                    {
                        int decimalDigits = this.Field.DecimalDigits;

                        // Text in exponent form such as 1.5E-07 is returned as it is, without the
                        // unit.
                        if (sVal.Contains("E"))
                        {
                            return sVal;
                        }

                        decimal dVal = 0.0M;

                        // An empty or whitespace string leaves dVal at zero, so such a number
                        // shows as 0 plus the unit.
                        if (!string.IsNullOrWhiteSpace(sVal))
                            dVal = Convert.ToDecimal(this.Value);

                        // With DecimalDigits 2, 3.14159 has a fraction and becomes 3.14, while
                        // 5.00 equals its truncation and prints as 5. The N format also adds the
                        // current culture's group separators, so 1234.5 becomes 1,234.50 under an
                        // English culture.
                        if (decimal.Truncate(dVal) != dVal)
                        {
                            return dVal.ToString("N" + decimalDigits.ToString()) + unitStr;
                        }
                        else
                        {
                            return dVal.ToString("N" + "0") + unitStr;
                        }
                    }
                    else
                    {
                        return sVal + unitStr;
                    }
                }


            }
            else if (this.Value != null)
            {
                return this.Value.ToString();
            }
            return base.ToString();
        }

        /// <summary>
        /// Returns true only for the two field GUIDs tested below; Field is read without a null
        /// check.
        /// </summary>
        public bool IsSpecialMetadata()
        {
            if (this.Field.GUID == "Elnenor.Name")
                return true;

            if (this.Field.GUID == "Elnenor.Rating")
                return true;

            return false;
        }

        /// <summary>
        /// Runs the zero-fill before the conversion. A null Time value first becomes a zero time
        /// code, which the conversion then leaves untouched because it is already a CasTimeCode;
        /// null Date values stay null.
        /// </summary>
        public void ConverToValidDateOrTime(double frameRate)
        {
             AssingZeroValueToTimeCodeOrDateTime();
             ConvertValueToTimeCodeOrDateTime(frameRate);
        }


        /// <summary>
        /// Acts only when the value is null or DBNull and the field is a Time field; assigning
        /// through Value also updates the change flags.
        /// </summary>
        public void AssingZeroValueToTimeCodeOrDateTime()
        {
            if (!IsMetadataValueNullOrDbNull())
                return;

            if (Field.Type == CasFieldType.Time)
            {
                var timeCode = new CasTimeCode(0,0);
                this.Value = timeCode;
            }
        }

        /// <summary>
        /// The conversion below with no frame rate known (0): time codes keep the frame rate of
        /// the stored value.
        /// </summary>
        public void ConvertValueToTimeCodeOrDateTime()
        {
            ConvertValueToTimeCodeOrDateTime(0);
        }

        /// <summary>
        /// Leaves null values and values already of the target type alone, and replaces anything
        /// else through the Value setter, so a conversion also updates the change flags. If
        /// GetDateTime cannot parse a Date value it returns null, and assigning that null marks the
        /// item deleted. For Time fields, frameRate is handed to the new time code.
        /// </summary>
        public void ConvertValueToTimeCodeOrDateTime(double frameRate)
        {
            if (IsMetadataValueNullOrDbNull())
                return;

            if (Field.Type == CasFieldType.Time)
            {
                if (Value is CasTimeCode)
                {
                    return;
                }
                else
                {
                    this.Value = MtsMetadataValueType.TimeType.GetTimeCode(this.Value, frameRate);
                }
            }

            if (Field.Type == CasFieldType.Date)
            {
                if (Value is DateTime)
                    return;
                else
                    this.Value = MtsMetadataValueType.DateType.GetDateTime(this.Value);
            }
        }

        public bool IsMetadataValueNullOrDbNull()
        {
            return Value == null || Value == DBNull.Value;
        }

        /// <summary>
        /// Static form of the check above for values not held by an item; DBNull.Value is a
        /// distinct object, so comparing with null alone would miss it.
        /// </summary>
        public static bool IsMetadataValueNullOrDbNull(object val)
        {
            return val == null || val == DBNull.Value;
        }

        #endregion

        #region public properties implementation
        public int LanguageIndex
        {
            get { return m_LanguageIndex; }
            set { m_LanguageIndex = value; }
        }

        /// <summary>
        /// Flag for separating fake metadata items (used for quick-editors)
        /// </summary>
        public bool IsFake
        {
            get;
            set;
        }

        /// <summary>
        /// Indicate if the metadata item is applied by our algorithm.
        /// </summary>
        public bool IsAutoApplied
        {
            get;
            set;
        }

        public CasField Field { get; set; }

        /// <summary>
        /// Assigning a value updates the change state. A null replacing a non-null value marks the
        /// item deleted, and a null replacing null changes nothing. A non-null value marks the item
        /// modified when it is auto-applied or not flagged as added, so an item added through the
        /// collection's Add keeps its added state while it is filled in, unless it is auto-applied.
        /// </summary>
        public object Value
        {
            get { return m_objValue; }
            set
            {
                if (Field.ID == 1011)
                    this.IsDeleted = IsDeleted;

                if (value == null)
                {
                    if (m_objValue != null)
                        IsDeleted = true;
                }
                else
                {
                    if (IsAutoApplied)
                    {
                        IsModified = true;
                    }
                    
                    if (!IsAdded)
                    {
                        IsModified = true;
                    }
                }

                // The old value must still be in place for the null check above, so the store
                // comes last.
                m_objValue = value;
            }
        }

        public object Tag{ get; set;}

        public int ObjectID { get; set;}

        /// <summary>
        /// Clearing IsDirty resets all three change flags and returns the item to the unchanged
        /// state; setting it true leaves them as they are.
        /// </summary>
        public bool IsDirty
        {
            get { return m_blnIsDirty; }
            set
            {
                m_blnIsDirty = value;
                if (!value)
                    m_blnIsAdded = m_blnIsDeleted = m_blnIsModified = false;
            }
        }

        /// <summary>
        /// Setting true marks the item dirty but does not clear modified or deleted; setting false
        /// clears dirty only when neither modified nor deleted is still set.
        /// </summary>
        public bool IsAdded
        {
            get { return m_blnIsAdded; }
            set
            {
                m_blnIsAdded = value;
                if (value)
                    m_blnIsDirty = true;
                else if (!(m_blnIsAdded || m_blnIsDeleted || m_blnIsModified))
                    m_blnIsDirty = false;
            }
        }

        /// <summary>
        /// Modified excludes added and deleted: setting it true clears both and marks the item
        /// dirty, and setting it false clears dirty only when no other flag remains.
        /// </summary>
        public bool IsModified
        {
            get { return m_blnIsModified; }
            set
            {
                m_blnIsModified = value;
                if (value)
                {
                    m_blnIsAdded = m_blnIsDeleted = false;
                    m_blnIsDirty = true;
                }
                else if (!(m_blnIsAdded || m_blnIsDeleted || m_blnIsModified))
                    m_blnIsDirty = false;
            }
        }

        /// <summary>
        /// Deleted excludes added and modified: setting it true clears both and marks the item
        /// dirty, and setting it false clears dirty only when no other flag remains.
        /// </summary>
        public bool IsDeleted
        {
            get { return m_blnIsDeleted; }
            set
            {
                m_blnIsDeleted = value;
                if (value)
                {
                    m_blnIsAdded = m_blnIsModified = false;
                    m_blnIsDirty = true;
                }
                else if (!(m_blnIsAdded || m_blnIsDeleted || m_blnIsModified))
                    m_blnIsDirty = false;
            }
        }

        public bool IsValueClipped { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns -1 without changes when there is no value. Otherwise the value is read as a
        /// double, converted from the field's current unit into target, and stored back through the
        /// Value setter, which updates the change flags. The field's unit is then switched so that
        /// value and unit agree.
        /// </summary>
        public double ConvertUnit(CasUnit target)
        {
            if (Value == null)
                return -1;

            double newValue = Field.Unit.Convert(MtsMetadataValueType.NumberType.GetDouble(Value), target);

            Value = newValue;
            Field.Unit = target;

            return newValue;
        }

        /// <summary>
        /// Builds a two-element row of the field and its parsed value. Time values are included
        /// only when they are DateTime, CasTimeCode or string, and image values only when
        /// clearImage is false and the value is neither null, DBNull nor empty text. In those
        /// excluded cases, and for unlisted field types such as List or RTF, the row holds the
        /// field and null.
        /// </summary>
        public object[] GetMetadataRow(bool clearImage)
        {
            object[] row = null;
            switch (Field.Type)
            {
                case CasFieldType.String:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Number:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Boolean:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Time:
                    if ((this.Value is DateTime) || (this.Value is CasTimeCode) || (this.Value is string))
                    {
                        row = new object[] { Field, ParseValue(Field, this.Value) };
                    }
                    break;
                case CasFieldType.AutoNumber:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Date:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Text:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.ImageList:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Decimal:
                    row = new object[] { Field, ParseValue(Field, this.Value) };
                    break;
                case CasFieldType.Image:
                    if (!clearImage && !this.IsMetadataValueNullOrDbNull() && this.Value.ToString() != "")
                    {
                        row = new object[] { Field, ParseValue(Field, this.Value) };
                    }
                    break;
                default:
                    break;
            }

            if (row == null)
                return new object[] { Field, null };

            return row;
        }

        /// <summary>
        /// Converts a raw value to the form used in metadata rows, which per type differs from
        /// MtsMetadataValueType.ParseValue: Number gives a long, float or enum, Date passes the
        /// value through, Time gives a DateTime, and ImageList gives an int.
        /// </summary>
        public static object ParseValue(CasField field, object val)
        {
            object retVal = null;
            switch (field.Type)
            {
                case CasFieldType.Boolean: retVal = MtsMetadataValueType.BoolType.ParseValue(val); break;
                case CasFieldType.Date: retVal = IsMetadataValueNullOrDbNull(val) ? null : val; break;
                case CasFieldType.Number:
                    if (field.ControlType == CasControlType.ColorBox)
                    {
                        //check for null or dbnull since the DBNull.Value is different than null.
                        
                        retVal = IsMetadataValueNullOrDbNull(val) ? 0 : (int)Math.Floor(Convert.ToDouble((val as string) == "" ? "0" : val));
                    }
                    else
                        if (!IsMetadataValueNullOrDbNull(val))
                        {
                            // Integer text for the field IDs below is returned as an enum value
                            // rather than a number; integer text for any other field, and all
                            // non-text values, fall through to GetLongOrFloat.
                            if (val is string && int.TryParse(val.ToString(), out int i))
                            {
                                if (field.ID == 2021 || field.ID == 4004 || field.ID == 2308)
                                {
                                    CasFormat iParse = (CasFormat)Convert.ToInt32(val);
                                    retVal = iParse;
                                    break;
                                }
                                else if (field.ID == 2020)
                                {
                                    CasObjectType iParse = (CasObjectType)Convert.ToInt32(val);
                                    retVal = iParse;
                                    break;
                                }
                            }

                            // Yields a long when the value parses as one, such as 42, a float for
                            // text like 1.5, and null if neither parse succeeds.
                            retVal = MtsMetadataValueType.NumberType.GetLongOrFloat(val);
                        }
                        else
                        {
                            retVal = null;
                        }
                    break;
                case CasFieldType.Decimal:
                    if (!IsMetadataValueNullOrDbNull(val))
                    {
                        retVal = MtsMetadataValueType.NumberType.GetDecimal(val);
                    }
                    else
                    {
                        retVal = null;
                    }
                    break;
                case CasFieldType.AutoNumber: retVal = MtsMetadataValueType.NumberType.ParseValue(val); break;
                case CasFieldType.String: retVal = IsMetadataValueNullOrDbNull(val) ? null : val.ToString(); break;
                // TimeType.GetDateTime gives a DateTime of zero ticks for null.
                case CasFieldType.Time: retVal = MtsMetadataValueType.TimeType.GetDateTime(val); break;
                case CasFieldType.Text:
                    // Text is capped at 60000 characters; longer text keeps only its first 60000.
                    retVal = IsMetadataValueNullOrDbNull(val) ? null : val.ToString().Length > 60000 ? val.ToString().Substring(0, 60000) : val.ToString();                    
                    break;
                case CasFieldType.Image:
                    if (!IsMetadataValueNullOrDbNull(val) && val.ToString() != "")
                    {
                        if (val.ToString() != "")
                        {
                            // The value has to be an MtsMetadataImageItem here, or the cast throws
                            // InvalidCastException; the row receives its thumbnail image.
                            retVal = ((MtsMetadataImageItem)val).Img.ThumbImage;
                        }
                    }
                    break;
                case CasFieldType.ImageList:
                    // Null, DBNull and empty text map to 0; other text has to be an integer, since
                    // int.Parse throws on anything else.
                    retVal = IsMetadataValueNullOrDbNull(val) ? 0 : int.Parse(val.ToString() != "" ? val.ToString() : "0");
                    break;
                default:
                    break;
            }

            return retVal;
        }
        #endregion
    }

    /// <summary>
    /// Summary description for CasMetadataItemCollection
    /// </summary>
    [Serializable]
    public class CasMetadataItemCollection : List<CasMetadataItem>, IDisposable
    {
        /// <summary>
        /// Not serialized, so after deserialization the owner is null until OwnerMetadata is
        /// assigned, and the Add methods then stamp no ObjectID.
        /// </summary>
        [NonSerialized]
        private CasMetadata m_ownerMetadata;

        /// <summary>
        /// Reserves room for 128 items up front.
        /// </summary>
        public CasMetadataItemCollection(CasMetadata ownerMetadata)
            : base(128)
        {
            m_ownerMetadata = ownerMetadata;
        }

        public CasMetadata OwnerMetadata { get { return m_ownerMetadata; } set { m_ownerMetadata = value; } }

        /// <summary>
        /// Linear search returning the first item whose field has the given ID, skipping null items
        /// and items without a field; returns null when none match.
        /// </summary>
        public CasMetadataItem GetItem(int fieldID)
        {
            int l = Count;
            for (int i = 0; i < l; i++)
            {
                CasMetadataItem mdItem = this[i];
                if (mdItem != null && mdItem.Field != null && mdItem.Field.ID == fieldID)
                    return mdItem;
            }
            return null;
        }

        /// <summary>
        /// Same first-match search as GetItem, keyed by field GUID.
        /// </summary>
        public CasMetadataItem this[string fieldGUID]
        {
            get
            {
                int l = Count;
                for (int i = 0; i < l; i++)
                {
                    CasMetadataItem mdItem = this[i];
                    if (mdItem != null && mdItem.Field != null && mdItem.Field.GUID == fieldGUID)
                        return mdItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Appends without touching the change flags or ObjectID, unlike Add.
        /// </summary>
        internal void AddSimple(CasMetadataItem item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Hides List.Add, so it runs only when called through this type. Marking the item added
        /// also sets it dirty, and the owner object's ID is copied onto the item when an owner
        /// object is known.
        /// </summary>
        public new void Add(CasMetadataItem item)
        {
            base.Add(item);
            item.IsAdded = true;
            if (OwnerMetadata != null && OwnerMetadata.OwnerObject != null)
                item.ObjectID = OwnerMetadata.OwnerObject.ObjectID;
        }

        /// <summary>
        /// Appends each item with its change flags as they are, but still stamps the owner's
        /// ObjectID.
        /// </summary>
        public void AddRangebyKeepingState(CasMetadataItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                CasMetadataItem item = items[i];
                base.Add(item);
                if (OwnerMetadata != null && OwnerMetadata.OwnerObject != null)
                    item.ObjectID = OwnerMetadata.OwnerObject.ObjectID;
            }
        }

        /// <summary>
        /// Behaves like calling Add for each item, so every item is flagged as added.
        /// </summary>
        public new void AddRange(CasMetadataItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                CasMetadataItem item = items[i];
                base.Add(item);
                item.IsAdded = true;
                if (OwnerMetadata != null && OwnerMetadata.OwnerObject != null)
                    item.ObjectID = OwnerMetadata.OwnerObject.ObjectID;
            }
        }

        /// <summary>
        /// Flags the item deleted but leaves it in the list; items not in the collection are
        /// ignored.
        /// </summary>
        public void MarkAsRemoved(CasMetadataItem item)
        {
            if (Contains(item))
                item.IsDeleted = true;
        }

        /// <summary>
        /// Drops the item from the list without setting its deleted flag; if no item has the GUID,
        /// List.Remove receives null and removes nothing.
        /// </summary>
        public new void Remove(string FieldGUID)
        {
            Remove(this[FieldGUID]);
        }

        public new void Remove(int fieldID)
        {
            Remove(GetItem(fieldID));
        }

        /// <summary>
        /// True when any item's field has the given GUID; only the Field is null-checked.
        /// </summary>
        public bool Contains(string fieldGUID)
        {
            return this.Where(m => (m.Field != null) && (m.Field.GUID == fieldGUID)).Count() > 0;
        }

        public bool Contains(int fieldID)
        {
            return this.Where(m => (m.Field != null) && (m.Field.ID == fieldID)).Count() > 0;
        }

        /// <summary>
        /// Finds the item matching both the object ID and the field ID and removes it from the
        /// collection before returning it, so a second call with the same IDs returns null unless
        /// another match exists.
        /// </summary>
        public CasMetadataItem GetItemByID(int objectID, int fieldID)
        {
            int l = this.Count;
            for (int i = 0; i < l; i++)
            {
                CasMetadataItem item = this[i];
                if (item.ObjectID == objectID && item.Field.ID == fieldID)
                {
                    this.RemoveAt(i);
                    return item;
                }
            }
            return null;
        }




        /// <summary>
        /// Image item values are disposed and then cleared, DataTable and List&lt;DataRow&gt;
        /// values are skipped and keep their value, and all other values are set to null. Clearing
        /// goes through the Value setter, so items that had a value are flagged deleted before the
        /// list is emptied.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < Count; i++)
            {
                var mdItem = this[i];

                if (mdItem.Value is MtsMetadataImageItem)
                    (mdItem.Value as MtsMetadataImageItem).Dispose();
                else if (mdItem.Value is DataTable || mdItem.Value is List<DataRow>)
                    continue;

                mdItem.Value = null;
            }

            this.Clear();
        }
    }
}
