/*
 * Supplies typed integer and string lists and an abstract XML serializer base. Each list can be
 * filled from an ArrayList or from a collection of CasObject. The int list takes each object's
 * ObjectID, and the string list takes its GUID. The serializer writes an object with XmlSerializer
 * using its runtime type and reads it back with a given or runtime type. Derived settings classes
 * persist themselves this way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Library;
using System.EnterpriseServices;

namespace Elnenor.StorageManagement
{
    #region Collections

    /// <summary>
    /// Custom <see cref="ICollection"/> implementation for <see cref="int"/>s
    /// </summary>
    public class MtsIntList : List<int>
    {
        public void AddRange(ArrayList arl)
        {
            // Each element is unboxed to int, so a non-int item throws InvalidCastException
            // partway through and leaves earlier items added.
            foreach (int val in arl)
            {
                this.Add(val);
            }
        }

        public void AddRange(CasObjectCollection objColl)
        {
            foreach (CasObject val in objColl)
            {
                this.Add(val.ObjectID);
            }
        }

        public void AddRange(CollectionBase objColl)
        {
            // Every element of the CollectionBase is cast to CasObject, so a collection holding
            // anything else throws on that item.
            foreach (CasObject val in objColl)
            {
                this.Add(val.ObjectID);
            } 
        }

        public ArrayList GetArrayList()
        {
            // The capacity is preset to Count, so the copy does not grow while AddRange fills it.
            System.Collections.ArrayList returnList = new ArrayList(this.Count);
            returnList.AddRange(this);
            return returnList;
        }
    }

    /// <summary>
    /// Custom <see cref="ICollection"/> implementation for <see cref="String"/>s
    /// </summary>
    public class MtsStringList : List <string>
    {
        public void AddRange(ArrayList arl)
        {
            foreach (string val in arl)
            {
                this.Add(val);
            }
        }

        public void AddRange(CasObjectCollection objColl)
        {
            foreach(CasObject val in objColl)
            {
                this.Add(val.GUID);
            }
        }

        public void AddRange(CollectionBase objColl)
        {
            foreach (CasObject val in objColl)
            {
                this.Add(val.GUID);
            } 
        }

        /// <summary>
        /// This method is not virtual, so only calls made on an MtsStringList reference reach it; a
        /// List&lt;string&gt; reference uses the base Contains.
        /// </summary>
        public bool Contains(String str)
        {
            string _tmpString = string.Empty;

            for (int i = 0; i < this.Count; i++)
            {
                _tmpString = this[i];

                // String == compares ordinally, and a null argument matches a null entry.
                if (_tmpString == str)
                    return true;
            }
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Abstract base class for objects that are saved to and loaded from XML files.
    /// </summary>
    [Synchronization]
    public abstract class MtsXMLBaseSerializer
    {

        public void Save(string strFilePath)
        {
            // Create truncates any existing file before the XML is written; an exception here
            // also leaves the stream open.
            System.IO.FileStream fs = new System.IO.FileStream(strFilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

            // this.GetType() gives the derived type, so the derived class's public fields and
            // properties are serialised, not just the base's.
            System.Xml.Serialization.XmlSerializer serialier = new System.Xml.Serialization.XmlSerializer(this.GetType());
            serialier.Serialize(fs, this);

            fs.Close();
        }

        public static object Load(string strFilePath, Type type)
        {
            // A missing file yields null instead of an exception; Deserialize errors are not
            // caught here.
            if (!System.IO.File.Exists(strFilePath))
                return null;
            System.IO.FileStream fs = new System.IO.FileStream(strFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(type);
            object obj1 = serializer.Deserialize(fs);
            fs.Close();
            return obj1;
        }

        public object Load(string strFilePath)
        {
            if (!System.IO.File.Exists(strFilePath))
                return null;
            System.IO.FileStream fs = new System.IO.FileStream(strFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
            // Unlike the static overload, the type comes from the instance, and any
            // deserialisation error is turned into a null result.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());

            object obj = null;

            try
            {
                obj = serializer.Deserialize(fs);
            }
            catch { return null; }
            finally
            {
                // finally closes the stream on both the success and the catch path.
                fs.Close();
            }
            return obj;
        }
        /// <summary>
        /// Protected constructor for derived class only.
        /// </summary>
        protected MtsXMLBaseSerializer()
        {
        }
    }
}
