/*
 * An overlay preset is a named list of overlay items with a generated GUID, written as an XML
 * "Filter" element, with helpers to clone, compare and scan it. MtsSerializer does the XML work
 * for it and for any other type, running XmlSerializer over a memory stream and optionally
 * base64-encoding the result. Its methods return null instead of throwing when serialization or
 * parsing fails, so FromXML yields null for bad input.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;

namespace MI2Settings
{
    [Serializable]
    [XmlRoot("Filter")]
    public class MtsOverlaySettings
    {
        /// <summary>
        /// Each new instance gets a fresh GUID; XmlSerializer also uses this constructor and then
        /// overwrites GUID, Name and Type with any attributes present in the XML.
        /// </summary>
        public MtsOverlaySettings()
        {
            m_OverlayItems = new List<OverlayFilterItem>();
            this.GUID = "{" + Guid.NewGuid().ToString() + "}";
            this.Name = "Overlay Preset";
            this.Type = "Overlay";
        }

        #region Props & Fields

        [XmlAttribute]
        public String Type
        {
            get;
            set;
        }

        [XmlAttribute]
        public String GUID
        {
            get;
            set;
        }
        [XmlAttribute]
        public String Name
        {
            get;
            set;
        }

        private List<OverlayFilterItem> m_OverlayItems;

        [XmlArrayItem(typeof(OverlayFilterItem))]
        public List<OverlayFilterItem> OverlayItems
        {
            get { return m_OverlayItems; }
            set { m_OverlayItems = value; }
        }

        /// <summary>
        /// IsSaved is excluded from binary serialization by NonSerialized and from XML by
        /// XmlIgnore, so a preset loaded from XML starts with false.
        /// </summary>
        [NonSerialized]
        private Boolean m_IsSaved;

        [XmlIgnore]
        public Boolean IsSaved
        {
            get { return m_IsSaved; }
            set { m_IsSaved = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// With copyIdentity false the clone keeps the fresh GUID from its constructor, giving a
        /// separate preset with equal content; Type is not copied and keeps the constructor value.
        /// Items are cloned, not shared.
        /// </summary>
        public MtsOverlaySettings Clone(Boolean copyIdentity)
        {
            MtsOverlaySettings ret = new MtsOverlaySettings();
            ret.Name = this.Name;
            ret.IsSaved = this.IsSaved;
            if (copyIdentity)
                ret.GUID = this.GUID;

            foreach (OverlayFilterItem item in this.OverlayItems)
            {
                ret.OverlayItems.Add(item.Clone());
            }

            return ret;
        }

        /// <summary>
        /// Compares Name and the items in order; GUID, Type and IsSaved are ignored, so a clone
        /// made without identity still counts as the same. other must be non-null.
        /// </summary>
        public Boolean IsSame(MtsOverlaySettings other)
        {
            if (this.Name != other.Name)
                return false;

            if (this.OverlayItems.Count != other.OverlayItems.Count)
                return false;
            for (int i = 0; i < this.m_OverlayItems.Count; ++i)
            {
                if (!this.m_OverlayItems[i].IsSame(other.OverlayItems[i]))
                    return false;
            }
            return true;
        }

        public Boolean ContainsFieldBoundItem()
        {
            OverlayFilterItem ofi;
            for (int i = 0; i < this.m_OverlayItems.Count; ++i)
            {
                ofi = m_OverlayItems[i];

                // An item with ItemType Text is cast to TextOverlayItem, so such an item must be
                // that type or the cast throws. It counts as field-bound when FieldID is set, or
                // when TextOverlayItem.IsCustomTCFormat accepts its Content and UseFileTC is set.
                if (ofi.ItemType == OverlayFilterItem.OverlayItemType.Text)
                {
                    TextOverlayItem ti = (TextOverlayItem)ofi;
                    if (ti.FieldID != null) return true;
                    if (TextOverlayItem.IsCustomTCFormat(ti.Content) && ti.UseFileTC) return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return this.Name;
        }

        #endregion

        #region Serialization Methods

        public String ToXML()
        {
            return MtsSerializer.SerializeToXML(this, false);
        }

        public static MtsOverlaySettings FromXML(string strXML)
        {
            object obj = MtsSerializer.DeserializeXML(strXML, typeof(MtsOverlaySettings), false);
            if (obj == null) return null;
            return (MtsOverlaySettings)obj;
        }

        #endregion
    }

    /// <summary>
    /// Provides methods for XML serialization & deserialization through a memory stream.
    /// </summary>
    public static class MtsSerializer
    {

        #region Serialization/Deserialization Methods

        /// <summary>
        /// With base64 false the bytes are decoded as UTF-8 text. Any exception yields null, so a
        /// null return does not tell a null input apart from a type XmlSerializer cannot handle.
        /// </summary>
        public static String SerializeToXML(Object obj, Boolean base64)
        {
            if (obj == null) return null;

            try
            {
                XmlSerializer xs = new XmlSerializer(obj.GetType());
                System.IO.MemoryStream stm = new System.IO.MemoryStream(1024);

                xs.Serialize(stm, obj);

                string ret = null;

                if (base64)
                {
                    ret = System.Convert.ToBase64String(stm.ToArray());
                }
                else
                {
                    // without base64 encoding.
                    ret = Encoding.UTF8.GetString(stm.ToArray());
                }
                stm.Dispose();

                return ret;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Returns the raw serialized bytes with no text conversion; the stream is disposed on both
        /// the success and failure paths, and failure returns null.
        /// </summary>
        public static byte[] SerializeToXML_Bytes(Object obj)
        {
            if (obj == null) return null;

            MemoryStream ms = null;

            try
            {
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(obj.GetType());

                ms = new MemoryStream(4096);

                xs.Serialize(ms, obj);

                byte[] ret = ms.ToArray();
                ms.Dispose();

                return ret;
            }
            catch
            {
                if (ms != null)
                    ms.Dispose();
            }

            return null;
        }


        /// <summary>
        /// The base64 flag must match the one used to serialize: true decodes the string from
        /// base64 first, false takes it as UTF-8 text. Null or empty input, invalid base64 and
        /// malformed XML all return null, and callers cast the result to typ.
        /// </summary>
        public static Object DeserializeXML(string strXml, Type typ, Boolean base64)
        {
            if (String.IsNullOrEmpty(strXml)) return null;

            try
            {
                MemoryStream ms = null;

                if (base64)
                {
                    ms = new MemoryStream(System.Convert.FromBase64String(strXml));
                }
                else
                {
                    ms = new MemoryStream(Encoding.UTF8.GetBytes(strXml));
                }
                ms.Position = 0;

                XmlSerializer xs = new XmlSerializer(typ);

                Object ret = xs.Deserialize(ms);
                ms.Dispose();

                return ret;
            }
            catch (Exception) { return null; }
        }
        #endregion

    }
}
