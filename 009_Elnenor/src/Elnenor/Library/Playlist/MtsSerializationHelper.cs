using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// These methods return null or false on failure instead of throwing, so a null result can mean
    /// bad input as well as an empty source.
    /// </summary>
    public static class MtsSerializationHelper
    {
        /// <summary>
        /// Serializes the object as Xml text
        /// </summary>
        /// <param name="obj">Object to be serialized</param>
        /// <param name="base64">Whether or not the serialized output will be encoded as base64</param>
        /// <returns>Serialized Xml text</returns>
        public static string SerializeToXML(object obj, bool base64)
        {

            if (obj == null)
                return null;

            try
            {

                XmlSerializer xs = new XmlSerializer(obj.GetType());
                MemoryStream ms = new MemoryStream(4096);

                // hack...
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping an empty prefix to an empty namespace stops XmlSerializer from writing
                // the xsi and xsd declarations on the root element.
                ns.Add("", "");
                xs.Serialize(ms, obj, ns);
                string xml;
                // base64 encodes the raw serialized bytes, not the decoded string.
                if (base64)
                    xml = Convert.ToBase64String(ms.ToArray());
                else
                    xml = Encoding.UTF8.GetString(ms.ToArray());

                ms.Dispose();

                return xml;
            }
            catch (Exception)
            { }

            return null;
        }



        /// <summary>
        /// Unlike SerializeToXML, this keeps the default xsi and xsd declarations, so the two
        /// outputs differ for the same object.
        /// </summary>
        public static byte[] SerializeToXML_Bytes(object obj)
        {
            if (obj == null)
                return null;

            MemoryStream ms = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(obj.GetType());
                ms = new MemoryStream(4096);
                xs.Serialize(ms, obj);
                byte[] retBin = ms.ToArray();
                ms.Dispose();
                return retBin;
            }
            catch { if (ms != null) ms.Dispose(); }
            return null;
        }

        /// <summary>
        /// Deserializes the specified string as an object
        /// </summary>
        /// <param name="strXml">String representation of the object</param>
        /// <param name="typ">Type of the object that is to be restored from the xml data</param>
        /// <param name="base64">Whether or not the serialized data is encoded as base-64</param>
        /// <returns>Instance of the object that is deserialized</returns>
        public static object DeserializeXML(string strXml, Type typ, bool base64)
        {

            // Null or empty input gives null. Bad base64 or bad XML also gives null, through the
            // catch.
            if (String.IsNullOrEmpty(strXml))
                return null;

            try
            {

                // create the stream to be deserialized

                MemoryStream ms;
                // base64 must match the flag used when the text was written.
                if (base64)
                    ms = new MemoryStream(Convert.FromBase64String(strXml));
                else
                    ms = new MemoryStream(Encoding.UTF8.GetBytes(strXml));

                ms.Position = 0;

                // create the xml serializer for the given type and deserialize it
                XmlSerializer xs = new XmlSerializer(typ);
                object retObj = xs.Deserialize(ms);

                // dont forget to dispose the stream after you are done
                ms.Dispose();

                return retObj;
            }
            catch (Exception)
            { }

            return null;
        }

        /// <summary>
        /// The byte counterpart of DeserializeXML. Null or unreadable data gives null.
        /// </summary>
        public static object DeserializeXML(byte[] data, Type typ)
        {
            if (data == null)
                return null;
            try
            {
                MemoryStream ms = new MemoryStream(data);
                ms.Position = 0;
                XmlSerializer xs = new XmlSerializer(typ);
                object retObj = xs.Deserialize(ms);
                ms.Dispose();

                return retObj;
            }
            catch { }
            return null;
        }


        /// <summary>
        /// Serializes the given object to a file as xml
        /// </summary>
        /// <param name="filePath">Path of the xml file</param>
        /// <param name="obj">Object to be serialized</param>
        /// <param name="base64">Whether or not the serialized output will be encoded as base64</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public static bool SerializeToXML_File(string filePath, object obj, bool base64)
        {

            StreamWriter sw = null;

            try
            {
                // When serialization yields null or empty, this returns false before the file is
                // opened, so an existing file is left as it was.
                string xmlData = SerializeToXML(obj, base64);
                if (String.IsNullOrEmpty(xmlData))
                    return false;

                // when writing the file, we dont want BOM at the beginning, code below takes care of it
                // http://stackoverflow.com/questions/3058152/removing-byte-order-mark-when-converting-from-a-byte-array-to-string
                sw = new StreamWriter(filePath, false);
                // The writer was opened with append set to false, so any earlier content is
                // replaced.
                sw.Write(xmlData);
                sw.Close();
                // Clearing sw keeps the catch from disposing a writer that is already closed.
                sw = null;

                return true;
            }
            catch
            {
                if (sw != null)
                    sw.Dispose();
            }

            return false;
        }


        /// <summary>
        /// Deserializes the given file into an object. File may also contain base64 encoded xml.
        /// </summary>
        /// <param name="filePath">Path of the the file with serialized object as xml</param>
        /// <param name="typ">Type of the object that is to be restored from the xml data</param>
        /// <param name="base64">Whether or not the serialized output will be encoded as base64</param>
        /// <returns>Instance of the object that is deserialized</returns>
        public static object DeserializeXML_File(string filePath, Type typ, bool base64)
        {


            // A missing file returns null without throwing.
            if (!File.Exists(filePath))
                return null;


            StreamReader sr = null;
            try
            {
                // StreamReader takes the encoding from a byte order mark and falls back to UTF-8.
                sr = new StreamReader(filePath);
                string xmlData = sr.ReadToEnd();
                sr.Close();
                sr = null;

                return DeserializeXML(xmlData, typ, base64);
            }
            catch (Exception)
            {
                if (sr != null)
                    sr.Dispose();
            }

            return null;
        }



        /// <summary>
        /// Reports every node as having no namespace, so XML written with a namespace still matches
        /// types declared without one.
        /// </summary>
        public class NamespaceIgnorantXmlTextReader : XmlTextReader
        {
            public NamespaceIgnorantXmlTextReader(string url)
                :base(url)
            {
                // External resources such as DTDs are not resolved while reading.
                XmlResolver = null;
            }

            public override string NamespaceURI
            {
                get { return ""; }
            }
        }


        public static object DeserializeXML_FileIgnoreNameSpaces(string filePath, Type typ)
        {
            if (!File.Exists(filePath))
                return null;

            NamespaceIgnorantXmlTextReader reader = null;
            try
            {
                reader = new NamespaceIgnorantXmlTextReader(filePath);
                XmlSerializer xs = new XmlSerializer(typ);
                return xs.Deserialize(reader);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The reader is closed on success and on failure alike.
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
