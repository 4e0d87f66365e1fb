using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;

namespace Elnenor.Library.Playlist
{
    ///<summary>
    ///<para>Metadata tag group settings for the playlist</para>
    ///</summary>
    public class MtsPlaylistMetadataTemplate
    {
        private string m_Name;
        private List<KeyValuePair<string, CasField>> m_Items;

        /// <summary>
        /// A template starts as new and only leaves that state through a successful SaveTemplate or
        /// GetTemplate.
        /// </summary>
        private bool m_IsNew = true;

        ///<summary>
        ///<para>Default ctor</para>
        ///</summary>
        public MtsPlaylistMetadataTemplate()
        {
            m_Items = new List<KeyValuePair<string, CasField>>();
        }

        ///<summary>
        ///<para>Gets or set the name of the template</para>
        ///</summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        ///<summary>
        ///<para>Indicates is the template is new or previously saved</para>
        ///</summary>
        public bool IsNew
        {
            get { return m_IsNew; }
            set { m_IsNew = value; }
        }

        ///<summary>
        ///<para>Gets the metadata fields defined for template</para>
        ///</summary>
        public List<KeyValuePair<string, CasField>> Items
        {
            get { return m_Items; }
        }

        ///<summary>
        ///<para>Gets the template as XML string</para>
        ///</summary>
        ///<returns>String</returns>
        public string GetXMLString()
        {
            MemoryStream memStr = new MemoryStream(1024);
            XmlTextWriter writer = new XmlTextWriter(memStr, Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.WriteStartDocument(true);
            writer.WriteStartElement("Root");

            for (int i = 0; i < m_Items.Count; i++)
            {
                writer.WriteStartElement("MetadataField");
                writer.WriteAttributeString("Name", m_Items[i].Key);
                // Only the field ID identifies the field when loading; Name is a display label
                // that can differ from the field's own name.
                writer.WriteAttributeString("FieldID", m_Items[i].Value.ID.ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            //convert to string
            byte[] tempBytes = new byte[memStr.Length];
            memStr.Position = 0;
            memStr.Read(tempBytes, 0, (int)memStr.Length);
            memStr.Dispose();
            string xmlString = Encoding.UTF8.GetString(tempBytes);
            
            //remove BOM
            return xmlString.Remove(0,1);
        }

        ///<summary>
        ///<para>Create Template from xmlstring</para>
        ///</summary>
        ///<param name="xmlString">The string</param>
        ///<param name="project">The project</param>
        ///<returns>True successfull, otherwize false</returns>
        public bool LoadFromXML(string xmlString, MLProject project)
        {
            m_Items.Clear();

            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver means no external DTDs or entities are fetched while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(xmlString);
                XmlNodeList nodes = doc.SelectNodes("Root/MetadataField");
                for (int i = 0; i < nodes.Count; i++)
                {
                    XmlNode node = nodes[i];
                    // A missing attribute or a non-numeric FieldID throws here, which the catch
                    // turns into false with the items read so far kept.
                    string name = node.Attributes["Name"].Value;
                    int fieldID = int.Parse(node.Attributes["FieldID"].Value);
                    CasField field = project.Database.FieldGet(fieldID);
                    // Field IDs no longer in the database are dropped without notice, so saving
                    // again loses them.
                    if (field != null)
                    {
                        KeyValuePair<string, CasField> item =
                            new KeyValuePair<string, CasField>(name, field);
                        m_Items.Add(item);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        ///<summary>
        ///<para>Gets metadata values for current items from the given asset</para>
        ///</summary>
        ///<param name="asset">Mlasset</param>
        ///<returns>List</returns>
        public List<KeyValuePair<string, string>> GetMetadataValues(CasObject asset)
        {
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            if (Items == null || Items.Count == 0 )
                return values;

            //get the values from asset
            for (int i = 0; i < m_Items.Count; i++)
            {
                KeyValuePair<string, CasField> item = m_Items[i];
                if (item.Value != null && !string.IsNullOrEmpty(item.Key))
                {
                    CasMetadataItem casItem = asset.Metadata.Items.GetItem(item.Value.ID);
                    if (casItem != null && casItem.Value != null)
                    {
                        // Items without a value are left out, so the list can be shorter than
                        // Items and only keeps their order.
                        values.Add(new KeyValuePair<string, string>(item.Key, casItem.ToString()));
                    }
                }
            }

            return values;
        }
    }
}
