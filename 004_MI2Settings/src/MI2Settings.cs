/*
 * Two small settings types with copy and equality helpers: muxer settings that write and read
 * their own XML form through IXmlSerializable, and audio gain settings compared element by
 * element.
 */
using System;
using System.Xml.Serialization;

namespace MI2Settings
{
    public class MI2MuxerSettings : IXmlSerializable
    {
        [XmlAttribute]
        public Int32 Type;

        [XmlAttribute]
        public Int32 OP;

        public void CopyTo(MI2MuxerSettings dest)
        {
            dest.Type = this.Type;
            dest.OP = this.OP;
        }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema() { return null; }

        /// <summary>
        /// The Type attribute is required, since a missing one passes null to Int32.Parse, which
        /// throws. OP is optional and keeps its current value when absent, which is 0 on a new
        /// instance; this matches WriteXml, which omits OP when it is 0. Skip then moves the reader
        /// past the element so the caller continues at the next node.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            string strType = reader.GetAttribute("Type");
            this.Type = Int32.Parse(strType);

            string strOP = reader.GetAttribute("OP");
            if (!String.IsNullOrEmpty(strOP))
                this.OP = Int32.Parse(strOP);

            reader.Skip();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteAttributeString("Type", this.Type.ToString());
            // Only when OP is specified
            if (this.OP != 0)
                writer.WriteAttributeString("OP", this.OP.ToString());
        }

        #endregion

        /// <summary>
        /// Check if settings are the same
        /// </summary>
        /// <param name="set1"></param>
        /// <param name="set2"></param>
        /// <returns></returns>
        public static bool CheckSame(MI2MuxerSettings set1, MI2MuxerSettings set2)
        {
            // Both arguments must be non-null, since their fields are read with no null test.
            if (set1.Type != set2.Type) return false;
            if (set1.OP != set2.OP) return false;
            return true;
        }
    }

    public class MI2AudioGainSettings
    {
        public MI2AudioGainSettings Clone()
        {
            return (MI2AudioGainSettings)this.MemberwiseClone();
        }

        /// <summary>
        /// Gains is assigned by reference, so dest and this share one array afterwards, just as
        /// Clone's memberwise copy does; changing an element through one is seen through the other.
        /// </summary>
        public void CopyTo(MI2AudioGainSettings dest)
        {
            dest.AllowClipping = this.AllowClipping;
            dest.Gains = this.Gains;
        }

        [XmlAttribute]
        public Boolean AllowClipping;

        public Int32[] Gains;

        /// <summary>
        /// Check if settings are the same
        /// </summary>
        /// <param name="set1"></param>
        /// <param name="set2"></param>
        /// <returns></returns>
        public static bool CheckSame(MI2AudioGainSettings set1, MI2AudioGainSettings set2)
        {
            if (set1 == null && set2 == null)
                return true;
            if (set1 == null || set2 == null)
                return false;
            if (set1.AllowClipping != set2.AllowClipping) return false;
            // Gains are reached only after AllowClipping matches; two null arrays are equal, while
            // null against an empty array is not.
            if (set1.Gains == null && set2.Gains == null) return true;
            if (set1.Gains == null || set2.Gains == null) return false;
            if (set1.Gains.Length != set2.Gains.Length) return false;
            for (int i = 0; i < set1.Gains.Length; ++i)
            {
                if (set1.Gains[i] != set2.Gains[i]) return false;
            }
            return true;
        }
    }
}
