using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// Binary serialization keeps system type, category, name and identity only; the inner profile,
    /// Format and FormatCategory are NonSerialized and come back null. ToXML and FromXML carry the
    /// inner profile as base64 ProfileData instead.
    /// </summary>
    [Serializable]
    public abstract class MtsTranscodeProfile
    {
        /// <summary>
        /// Profile inner data depending depending on system type
        /// </summary>
        [NonSerialized]
        private object m_Profile;

        private MtsTranscodeSystemType m_SystemType;
        private MtsTranscodeProfileCategory m_ProfileCategory;
        private string m_Name;
        private string m_ProfileIdentity;

        [NonSerialized]
        private string m_Format;
        [NonSerialized]
        private string m_FormatCategory;

        /// <summary>
        /// Profile Name or identity has been changed.
        /// </summary>
        public EventHandler ProfileChanged;

        // Virtual functions **************************************************
        /// <summary>
        /// Append additional profile properties in xml format
        /// </summary>
        protected abstract void WriteAdditionalProperties(XmlTextWriter writer);
        /// <summary>
        /// Read additional profile properties from the xml document.
        /// Additional prosperties must be read with the following path;
        /// "MtsTranscodeProfile/YOUR_PROFILE_TAG"
        /// </summary>
        protected abstract void ReadAdditionalProperties(XmlDocument doc);

        /// <summary>
        /// Check if preset is valid and can be set to the profile
        /// </summary>
        protected abstract bool CheckValidProfile(Object prof);
        /// <summary>
        /// Preset is changed. Extract and set additional properties.
        /// </summary>
        protected abstract void DoProfileChange(Object prof);

        /// <summary>
        /// Returning null makes ToXML omit the ProfileData element; DeserializeProfileData receives
        /// the decoded bytes and its result goes through SetProfile.
        /// </summary>
        protected abstract byte[] SerializeInnerProfile();
        protected abstract object DeserializeProfileData(byte[] profData);
        // End of virtual functions *******************************************

        public MtsTranscodeProfile(MtsTranscodeSystemType profType)
        {
            // Category is set by the derived constructors.
            m_SystemType = profType;
        }

        // Properties *********************************************************

        /// <summary>
        /// Profile system type
        /// </summary>
        public MtsTranscodeSystemType SystemType
        {
            get
            {
                return m_SystemType;
            }
        }

        public MtsTranscodeProfileCategory Category
        {
            get
            {
                return m_ProfileCategory;
            }
            protected set
            {
                m_ProfileCategory = value;
            }
        }

        /// <summary>
        /// Profile inner data depending depending on system type
        /// </summary>
        public object Profile
        {
            get
            {
                return m_Profile;
            }
            private set
            {
                m_Profile = value;
                // Raised on every assignment, even of the same object; the Name and
                // ProfileIdentity setters raise nothing.
                OnProfileChanged();
            }
        }

        /// <summary>
        /// Media format name of the profile [i.e. Windows Media].
        /// </summary>
        [XmlIgnore]
        public string Format
        {
            get
            {
                return m_Format;
            }
            protected set
            {
                m_Format = value;
            }
        }

        /// <summary>
        /// Media format category of the profile [i.e. MPEG2.Video]. This property is
        /// only set in ElnenorLibrary profiles.
        /// </summary>
        [XmlIgnore]
        public string FormatCategory
        {
            get
            {
                return m_FormatCategory;
            }
            protected set
            {
                m_FormatCategory = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            protected set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Profile unique ID depending on the system type.
        /// </summary>
        public string ProfileIdentity
        {
            get
            {
                return m_ProfileIdentity;
            }
            protected set
            {
                m_ProfileIdentity = value;
            }
        }
        // End of properties **************************************************

        protected void OnProfileChanged()
        {
            if (ProfileChanged != null)
                ProfileChanged(this, EventArgs.Empty);            
        }

        /// <summary>
        /// Set the profile
        /// </summary>
        /// <exception cref="InvalidProfileObject"></exception>
        public virtual bool SetProfile(Object prof)
        {
            // A rejected object leaves every property unchanged and raises no event.
            if (CheckValidProfile(prof) == false)
                return false;

            DoProfileChange(prof);
            //ensure that profile is set at the end of DoProfileChange so ProfileChange event is called once
            Profile = prof;
            return true;
        }

        // Serialization target functions *************************************
        /// <summary>
        /// Serialize the profile to XML string
        /// </summary>
        public string ToXML(bool includeProfile)
        {
            MemoryStream memInMemoryStream = new MemoryStream(1024);
            XmlTextWriter writer = new XmlTextWriter(memInMemoryStream, Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;

            writer.WriteStartDocument(true); // writes <?xml version="1.0" encoding="UTF-8"?>

            writer.WriteStartElement("MtsTranscodeProfile");  // writes <MtsTranscodeProfile>
            writer.WriteAttributeString("Version", "1.0");    // writes Version = '1.0'
            
            // Headers
            writer.WriteElementString("SystemType", ((int)this.SystemType).ToString());
            // Enums are stored as their integer values, so renumbering or reordering
            // MtsTranscodeSystemType or MtsTranscodeProfileCategory changes how saved profiles are
            // read back.
            writer.WriteElementString("ProfileCategory", ((int)this.Category).ToString());
            // WriteElementString writes an empty element for a null value, so a null Identity,
            // Name or Format reads back as an empty string.
            writer.WriteElementString("Identity", this.ProfileIdentity);
            writer.WriteElementString("Name", this.Name);
            writer.WriteElementString("Format", this.Format);

            // ProfileData is written only when requested, an inner object exists and the subclass
            // returns bytes for it.
            if (includeProfile && Profile != null)
            {
                // Inner object may be null for the first time, transcode dialog's profile
                // Do not add inner object to the xml
                byte[] profData = SerializeInnerProfile();
                if (profData != null)
                {
                    writer.WriteStartElement("ProfileData");
                    writer.WriteValue(Convert.ToBase64String(profData));
                    writer.WriteEndElement();
                }
            }

            WriteAdditionalProperties(writer);            

            // Write the Document End
            writer.WriteEndElement();
            writer.WriteEndDocument();

            // Buffered output must reach the stream before its Length is taken.
            writer.Flush();

            // Write the XML Buffer to actual byte buffer stream!
            byte[] outBuffer = new byte[memInMemoryStream.Length];

            // After flushing, the position sits at the end of the data; without rewinding, Read
            // would copy nothing.
            memInMemoryStream.Position = 0;
            memInMemoryStream.Read(outBuffer, 0, (int)memInMemoryStream.Length);
            // Closing the writer also closes the memory stream, so the buffer must be copied out
            // before this line.
            writer.Close();

            memInMemoryStream.Dispose();

            // The writer was created with Encoding.UTF8, which emits a byte order mark; GetString
            // keeps it as a leading U+FEFF character, and that is the character removed below, so
            // the result starts at "<?xml".
            string outXMLString = System.Text.Encoding.UTF8.GetString(outBuffer);

            // Eat up the first '/n' at the first row
            return outXMLString.Remove(0, 1);
        }

        /// <summary>
        /// Serialize the profile to binary XML
        /// </summary>
        public byte[] ToXML_Bytes(bool includeProfile)
        {
            string strXML = ToXML(includeProfile);
            if (string.IsNullOrEmpty(strXML))
                return null;

            // GetBytes writes no byte order mark, so these bytes hold exactly the text ToXML
            // returned.
            return Encoding.UTF8.GetBytes(strXML);
        }

        /// <summary>
        /// Display name which is consist of format name and profile name
        /// </summary>
        public string GetDisplayName()
        {
            // Example: Format "Windows Media" and Name "HD" give "[Windows Media] HD".
            if (string.IsNullOrEmpty(m_Format) == false)
                return "[" + this.Format + "] " + this.Name;
            return this.Name;
        }

        /// <summary>
        /// Deserialize the profile from XML string
        /// </summary>
        public static MtsTranscodeProfile FromXML(string strXML)
        {
            if (string.IsNullOrEmpty(strXML))
                return null;

            // Any failure, such as a missing root, SystemType, ProfileCategory, Identity or Name
            // element, a non-integer value, bad base64 or a throwing DeserializeProfileData, is
            // swallowed and the caller gets null.
            try
            {
                XmlDocument profDoc = new XmlDocument();
                profDoc.LoadXml(strXML);

                // The root element must be named MtsTranscodeProfile; otherwise this is null and
                // the next lookup throws, ending in a null result.
                XmlNode mtsProfNode = profDoc.SelectSingleNode("MtsTranscodeProfile");
                
                // Create the correct profile type
                XmlNode node = mtsProfNode.SelectSingleNode("SystemType");
                // The cast accepts integers that match no enum member; no range check is made.
                MtsTranscodeSystemType sysType = (MtsTranscodeSystemType)int.Parse(node.InnerText);

                node = mtsProfNode.SelectSingleNode("ProfileCategory");
                MtsTranscodeProfileCategory cat = (MtsTranscodeProfileCategory)int.Parse(node.InnerText);

                MtsTranscodeProfile mtsProf = MtsTranscodeProfile.Create(sysType, cat);

                // Then read additional members
                // ProfileIdentity is required!
                node = mtsProfNode.SelectSingleNode("Identity");
                mtsProf.ProfileIdentity = node.InnerText;

                node = mtsProfNode.SelectSingleNode("Name");
                mtsProf.Name = node.InnerText;

                node = mtsProfNode.SelectSingleNode("Format");
                if (node != null)
                    mtsProf.Format = node.InnerText;

                // Lastly, Profile object, let derived class read the profile data
                node = mtsProfNode.SelectSingleNode("ProfileData");
                if (node != null && string.IsNullOrEmpty(node.InnerText) == false)
                {
                    byte[] profBin = Convert.FromBase64String(node.InnerText);
                    object profObj = mtsProf.DeserializeProfileData(profBin);
                    // DoProfileChange overwrites the Name, Identity and Format just read with
                    // values from the inner object. If the object is rejected, the profile is
                    // still returned with Profile null.
                    mtsProf.SetProfile(profObj);
                }

                // Runs after SetProfile, so ModuleGUID, PresetGUID and FilePath from the XML
                // replace those the inner profile set; the ProfileIdentity built in
                // DoProfileChange is not rebuilt from them.
                mtsProf.ReadAdditionalProperties(profDoc);

                return mtsProf;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Deserialize the profile from binary XML
        /// </summary>
        public static MtsTranscodeProfile FromXML_Bytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;

            string strXML = Encoding.UTF8.GetString(bytes);
            return FromXML(strXML);
        }
        // End of serialization ***********************************************

        // Static functions ***************************************************
        /// <summary>
        /// Create a new transcode profile. When transcode system type is CarbonCoder,
        /// parameter 'cat' will be ignored!
        /// </summary>
        public static MtsTranscodeProfile Create(MtsTranscodeSystemType profType, MtsTranscodeProfileCategory cat)
        {
            // Every system type other than ElnenorLibrary, including integers that match no enum
            // member, yields a CarbonCoder profile.
            if (profType == MtsTranscodeSystemType.ElnenorLibrary)
            {
                MtsMLProfile mlProf = new MtsMLProfile(cat);
                return mlProf;
            }

            MtsCarbonCoderProfile ccProf = new MtsCarbonCoderProfile(cat);
            return ccProf;
        }

        /// <summary>
        /// Creates a new profile with the specified identity. Profile identity
        /// must be a valid identity!
        /// </summary>
        public static MtsTranscodeProfile Create(MtsTranscodeSystemType profType, MtsTranscodeProfileCategory cat, string identity)
        {
            MtsTranscodeProfile prof = MtsTranscodeProfile.Create(profType, cat);
            // SetProfile later replaces this identity with one derived from the inner object.
            // Setting the field raises no ProfileChanged.
            prof.m_ProfileIdentity = identity;

            return prof;
        }
        // End of static functions ********************************************
    }

    /// <summary>
    /// CarbonCoder profile. This profile contains only the preset GUIDs to be
    /// used in CarbonCoder. CarbonCoderAVProfile is the actual preset object!
    /// </summary>
    [Serializable]
    public class MtsCarbonCoderProfile : MtsTranscodeProfile
    {
        private string m_ModuleGUID;
        private string m_PresetGUID;
        private string m_FilePath;

        public MtsCarbonCoderProfile(MtsTranscodeProfileCategory cat)
            : base(MtsTranscodeSystemType.CarbonCoder)
        { 
            // Set category
            Category = cat;
        }

        public string ModuleGUID
        {
            get
            {
                return m_ModuleGUID;
            }
            set
            {
                m_ModuleGUID = value;
            }
        }

        public string PresetGUID
        {
            get
            {
                return m_PresetGUID;
            }
            set
            {
                m_PresetGUID = value;
            }
        }

        public string FilePath
        {
            get
            {
                return m_FilePath;
            }
            set
            {
                m_FilePath = value;
            }
        }

        protected override bool CheckValidProfile(object prof)
        {
            if (prof == null)
                return false;

            MtsCarbonCoderAVProfile ccProfile = prof as MtsCarbonCoderAVProfile;
            if (ccProfile == null)
                return false;

            return true;
        }

        protected override void DoProfileChange(object prof)
        {
            if (prof == null)
            {
                Name = null;
                ProfileIdentity = null;
                ModuleGUID = null;
                PresetGUID = null;
                FilePath = null;

                Format = null;
                FormatCategory = null;

                return;
            }

            MtsCarbonCoderAVProfile ccProfile = prof as MtsCarbonCoderAVProfile;
            if (ccProfile == null)
                throw new InvalidProfileObject();
            
            Name = ccProfile.Name;
            ModuleGUID = ccProfile.ModuleGUID;
            PresetGUID = ccProfile.PresetGUID;
            FilePath = ccProfile.FilePath;

            // With Format null, GetDisplayName returns the bare Name for CarbonCoder profiles.
            Format = null;
            // Example: ModuleGUID "A", PresetGUID "B" and FilePath "c.prs" give
            // "Module=A;Preset=B;File=c.prs"; a null part adds nothing after its "=".
            ProfileIdentity = "Module=" + ModuleGUID + ";Preset=" + PresetGUID + ";File=" + FilePath;
        }

        protected override void WriteAdditionalProperties(XmlTextWriter writer)
        {
            writer.WriteElementString("ModuleGUID", ModuleGUID);
            writer.WriteElementString("PresetGUID", PresetGUID);
            writer.WriteElementString("FilePath", FilePath);
        }

        /// <summary>
        /// Each element is optional; a missing one keeps the current value.
        /// </summary>
        protected override void ReadAdditionalProperties(XmlDocument doc)
        {
            XmlNode propNode = doc.SelectSingleNode("MtsTranscodeProfile/ModuleGUID");
            if (propNode != null)
                ModuleGUID = propNode.InnerText;

            propNode = doc.SelectSingleNode("MtsTranscodeProfile/PresetGUID");
            if (propNode != null)
                PresetGUID = propNode.InnerText;

            propNode = doc.SelectSingleNode("MtsTranscodeProfile/FilePath");
            if (propNode != null)
                FilePath = propNode.InnerText;
        }

        protected override byte[] SerializeInnerProfile()
        {
            if (Profile == null)
                return null;

            // Read back with MtsConverter.ToObject in DeserializeProfileData.
            byte[] buff = Elnenor.Utility.MtsConverter.ToByteArray(Profile);                        
            return buff;
        }

        protected override object DeserializeProfileData(byte[] profData)
        {
            if (profData == null || profData.Length == 0)
                return null;

            // Deserialize profile
            return Elnenor.Utility.MtsConverter.ToObject(profData);
        }
    }

    /// <summary>
    /// Elnenor Library profile. This profile contains all the required attributes by ElnenorLibrary
    /// transcode operation. 
    /// </summary>
    [Serializable]
    public class MtsMLProfile : MtsTranscodeProfile
    {
        public MtsMLProfile(MtsTranscodeProfileCategory cat)
            : base(MtsTranscodeSystemType.ElnenorLibrary)
        {
            Category = cat;
        }

        protected override bool CheckValidProfile(object prof)
        {
            if (prof == null)
                return false;

            // Check depending on the category
            if( Category == MtsTranscodeProfileCategory.Image)
            { 
                // Check image profile
                MtsImageTranscodeProfile imProf = prof as MtsImageTranscodeProfile;
                if (imProf == null)
                    return false;
            }
            else if (Category == MtsTranscodeProfileCategory.Video || Category == MtsTranscodeProfileCategory.Undefined)
            {
                // Check video profile
                MI2Settings.MI2EncoderCompressionSettings vidProf = prof as MI2Settings.MI2EncoderCompressionSettings;
                if (vidProf == null)
                    return false;
            }

            // Categories other than Image, Video and Undefined accept any non-null object;
            // DoProfileChange then leaves Name, Identity and Format unchanged.
            return true;
        }

        protected override void DoProfileChange(object prof)
        {
            if (prof == null)
                return;

            // Check depending on the category
            if (Category == MtsTranscodeProfileCategory.Image)
            {
                // Check image profile
                MtsImageTranscodeProfile imProf = prof as MtsImageTranscodeProfile;
                if (imProf == null)
                    throw new InvalidProfileObject();

                Name = imProf.Name;
                ProfileIdentity = imProf.GUID;

                // Image profiles use the same category string for both Format and FormatCategory.
                Format = imProf.Category;
                FormatCategory = imProf.Category;                
            }
            else if (Category == MtsTranscodeProfileCategory.Video || Category == MtsTranscodeProfileCategory.Undefined)
            {
                // Check video profile
                MI2Settings.MI2EncoderCompressionSettings vidProf = prof as MI2Settings.MI2EncoderCompressionSettings;
                if (vidProf == null)
                    throw new InvalidProfileObject();

                Name = vidProf.Name;
                ProfileIdentity = vidProf.GUID;
                // Format is the text before the first dot, e.g. "MPEG2.Video" gives "MPEG2"; a
                // name without a dot is used whole, and a null CategoryName throws.
                Format = vidProf.CategoryName.Split(new char[] { '.' })[0];
                FormatCategory = vidProf.CategoryName;
            }
        }

        protected override void WriteAdditionalProperties(XmlTextWriter writer)
        {
            // No additional property for MLProfile
        }

        protected override void ReadAdditionalProperties(XmlDocument doc)
        {
            // No additional property for MLProfile
        }

        protected override byte[] SerializeInnerProfile()
        {
            if (Profile == null)
                return null;

            byte[] profData = null;
            // The format is chosen by runtime type here but by Category in DeserializeProfileData;
            // CheckValidProfile ties Image to MtsImageTranscodeProfile and Video or Undefined to
            // MI2EncoderCompressionSettings, which keeps the two in step.
            if (Profile is MI2Settings.MI2EncoderCompressionSettings)
            {
                // Serialize video profile as XML!
                MI2Settings.MI2EncoderCompressionSettings vidProf = (MI2Settings.MI2EncoderCompressionSettings)Profile;
                string encStrXML = vidProf.ToXML();
                // Video settings are stored as UTF-8 XML text and read back with
                // MI2EncoderCompressionSettings.FromXML.
                profData = Encoding.UTF8.GetBytes(encStrXML);
            }
            else if (Profile is MtsImageTranscodeProfile)
            {
                // Serialize image profile as binary data!
                profData = Elnenor.Utility.MtsConverter.ToByteArray(Profile);
            }

            // Null for any other type, which makes ToXML omit ProfileData.
            return profData;
        }

        protected override object DeserializeProfileData(byte[] profData)
        {
            if (profData == null || profData.Length == 0)
                return null;

            if (Category == MtsTranscodeProfileCategory.Video || Category == MtsTranscodeProfileCategory.Undefined)
            {
                // Deserialize video profile
                return MI2Settings.MI2EncoderCompressionSettings.FromXML(Encoding.UTF8.GetString(profData));
            }
            else if (Category == MtsTranscodeProfileCategory.Image)
            {
                // Deserialize image profile
                return Elnenor.Utility.MtsConverter.ToObject(profData);
            }

            // Data stored for any other category is dropped; SetProfile then rejects the null and
            // the profile has no inner object.
            return null;
        }
    }
}
