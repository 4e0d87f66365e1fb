/*
 * Plain classes map the conform XML documents to objects, with every value kept as text and no
 * parsing or format checks. MarquisEDL turns itself into an XML string that has no namespace
 * declarations and no byte-order mark. IndexerReport builds a new report object from an XML
 * string.
 */
using System;

namespace PridaRex.StorageManagement
{
    // Conform Clip ===========================
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Clip")]
    public class Clip
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UID")]
        public string UID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Title")]
        public string Title { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "File")]
        public string File { get; set; }
        /// <summary>
        /// Start and End are plain strings, so any timecode or frame format passes through
        /// unchecked.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Start")]
        public string Start { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "End")]
        public string End { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NumberVideoTracks")]
        public string NumberVideoTracks { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NumberAudioTracks")]
        public string NumberAudioTracks { get; set; }
    }
    // Conform ClipList =======================
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ClipList")]
    public class ClipList
    {
        /// <summary>
        /// A single Clip property means serializing writes at most one Clip element under ClipList.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Clip")]
        public Clip Clip { get; set; }
    }
    // Conform MARQUIS_EDL ===================
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "MarquisEDL")]
    public class MarquisEDL
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "FrameRate")]
        public string FrameRate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ClipList")]
        public ClipList ClipList { get; set; }
        /// <summary>
        /// Version is written as a version attribute on the MarquisEDL root element, not as a child
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "version")]
        public string Version { get; set; }

        public string ToXML()
        {
            System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding its
            // default xsi and xsd declarations to the root.
            ns.Add(string.Empty, string.Empty);
            System.Xml.Serialization.XmlSerializer xsSubmit = new System.Xml.Serialization.XmlSerializer(typeof(MarquisEDL));
            System.IO.MemoryStream m = new System.IO.MemoryStream();
            // UTF8Encoding(false) writes no byte-order mark, so the buffer starts straight with
            // the XML text.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(m, new System.Text.UTF8Encoding(false));
            xsSubmit.Serialize(sw, this, ns);
            var xml = m.ToArray();

            // Decoding with the same no-BOM encoding gives a string that has no leading BOM
            // character.
            return new System.Text.UTF8Encoding(false).GetString(xml); ;
        }
    }
    // Conform INDEXER_REPORT ================
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "IndexerReport")]
    public class IndexerReport
    {
        /// <summary>
        /// The report's values are read as attributes of the IndexerReport element, not as child
        /// elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "IndexResult")]
        public string IndexResult { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "IndexTime")]
        public string IndexTime { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "FileStartTC")]
        public string FileStartTC { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "FileDuration")]
        public string FileDuration { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "FileFrameRate")]
        public string FileFrameRate { get; set; }
        /// <summary>
        /// The method does not use or change the instance it is called on; it returns a new object,
        /// and malformed XML makes Deserialize throw InvalidOperationException.
        /// </summary>
        public IndexerReport ToObject(string xml)
        {
            System.Xml.Serialization.XmlSerializer xsSubmit = new System.Xml.Serialization.XmlSerializer(typeof(IndexerReport));
            IndexerReport returnObject = null;

            using (System.IO.TextReader reader = new System.IO.StringReader(xml))
            {
                returnObject = (IndexerReport)xsSubmit.Deserialize(reader);
            }

            return returnObject;
        }
    }
}
