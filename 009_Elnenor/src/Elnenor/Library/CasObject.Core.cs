using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.Library.Playlist;
using Elnenor.Library.Timeline;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Metadata;
using Elnenor.MAM.Services;
using Elnenor.Servers;
using Elnenor.StorageManagement;
using Elnenor.Utility;
using Elnenor.Media;
using PridaRex.AI;
using PridaRex.SpeechToText;
using FileInfo = System.IO.FileInfo;

namespace Elnenor.Library
{
    /// <summary>
    /// The core of CasObject: the state of a node of the project tree (identity, type, status,
    /// relations, metadata, rights, thumbnail and storyboard), how it is read from a database row
    /// and how it is loaded, saved, moved, copied and deleted through its project's database.
    /// The other pieces of the class hold the operations on top of it.
    /// </summary>
    [Serializable]
    public partial class CasObject
    {
        #region Property keys

        /// <summary>
        /// Object property keys under which a bin keeps the IDs of its templates.
        /// </summary>
        public const string BinTemplateForBin = "BIN_TEMPLATE";
        public const string AssetTemplateForBin = "ASSET_TEMPLATE";
        public const string VideoTemplateForBin = "VIDEO_TEMPLATE";
        public const string AudioTemplateForBin = "AUDIO_TEMPLATE";
        public const string ImageTemplateForBin = "IMAGE_TEMPLATE";
        public const string DocTemplateForBin = "DOCUMENT_TEMPLATE";
        public const string DataTemplateForBin = "DATA_TEMPLATE";
        public const string SequenceTemplateForBin = "SEQUENCE_TEMPLATE";

        /// <summary>
        /// Object property keys of the options a container keeps for the objects put in it.
        /// </summary>
        public const string LibraryOptionsKey = "LibraryOptions";
        public const string ArchiveSettingsKey = "ArchiveSettings";
        public const string StoryboardOptionsKey = "StoryboardOptions";
        public const string ProxySettingsKey = "ProxySettings";
        public const string WebProxySettingsKey = "WebProxySettings";
        public const string AISettingsKey = "AISettings";
        public const string SpeechToTextOptionsKey = "SpeechToTextOptions";

        #endregion

        #region Fields

        protected int m_intObjectID;
        protected string m_strGUID;
        protected string m_strObjectName;
        [NonSerialized]
        protected MLProject m_OwnProject;
        protected CasObjectStatus m_Status = CasObjectStatus.None;
        [NonSerialized]
        private CasObject m_ParentObject;
        [NonSerialized]
        private MtsObjectVersions m_Versions;
        private bool m_Disposed;

        #endregion

        #region Constructors

        public CasObject()
        {
            m_strGUID = System.Guid.NewGuid().ToString();
            ObjectType = CasObjectType.Asset;
            ObjectSubType = CasObjectType.Unknown;
            AssetType = CasObjectType.Asset;
            AssetFormat = CasFormat.Unknown;
            SubStatus = CasObjectSubStatus.None;
            IsAdded = true;
        }

        public CasObject(int objectID)
            : this()
        {
            m_intObjectID = objectID;
            IsAdded = false;
        }

        /// <summary>
        /// A new object of a project, added under the project itself unless another parent is
        /// given before it is saved.
        /// </summary>
        public CasObject(MLProject project)
            : this((CasObject)project)
        {
        }

        /// <summary>
        /// A new object to be added under a parent (a container or the project), in the
        /// parent's project.
        /// </summary>
        public CasObject(CasObject parent)
            : this()
        {
            m_ParentObject = parent;
            m_OwnProject = parent as MLProject ?? parent.OwnerProject;
            Metadata = new CasMetadata(this);
        }

        /// <summary>
        /// A virtual node that only has a name, such as a group in a tree of requests.
        /// </summary>
        public CasObject(string objectName)
            : this()
        {
            m_strObjectName = objectName;
            ObjectType = CasObjectType.VirtualItem;
        }

        /// <summary>
        /// A new object for a file: its name is the file name and the file is kept in Tag. With
        /// analyze set the file is read at once (types, paths, tags, file metadata and thumbnail);
        /// otherwise the caller analyzes it later.
        /// </summary>
        /// <summary>
        /// A new object for a file, without a parent yet.
        /// </summary>
        public CasObject(string filePath, bool analyze, MLProject project)
            : this(filePath, analyze, project, null)
        {
        }

        public CasObject(string filePath, bool analyze, MLProject project, CasObject parent)
            : this(project)
        {
            FileInfo file = new FileInfo(filePath);
            Tag = file;
            m_strObjectName = Path.GetFileNameWithoutExtension(file.Name);
            m_ParentObject = parent;
            ObjectType = CasObjectType.Asset;
            if (analyze)
                Analyze();
        }

        #endregion

        #region Identity

        public int ObjectID
        {
            get { return m_intObjectID; }
            set { m_intObjectID = value; }
        }

        public string GUID
        {
            get { return m_strGUID; }
            set { m_strGUID = value; }
        }

        /// <summary>
        /// The name of the object; it is stored as the name metadata field.
        /// </summary>
        public string ObjectName
        {
            get
            {
                if (m_strObjectName == null && Metadata != null)
                {
                    CasMetadataItem item = Metadata.Items.GetItem(CFields.Elnenor_Name);
                    if (item != null && item.Value != null)
                        m_strObjectName = item.Value.ToString();
                }
                return m_strObjectName;
            }
            set
            {
                m_strObjectName = value;
                if (Metadata != null && OwnerProject != null)
                    Metadata.AddItem(CFields.Elnenor_Name, value);
            }
        }

        public CasObjectType ObjectType { get; set; }

        public CasObjectType ObjectSubType { get; set; }

        public CasObjectType AssetType { get; set; }

        public CasFormat AssetFormat { get; set; }

        /// <summary>
        /// The status flags as the database stores them.
        /// </summary>
        public int Status
        {
            get { return (int)m_Status; }
            set { m_Status = (CasObjectStatus)value; }
        }

        public CasObjectSubStatus SubStatus { get; set; }

        /// <summary>
        /// The position among the siblings.
        /// </summary>
        public double Order { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// MD5 of the file followed by its size and dates, as the archive compares them.
        /// </summary>
        public string FileSignature { get; set; }

        public string OriginalFileSignature { get; set; }

        public long TotalFileLength { get; set; }

        #endregion

        #region State flags

        public bool IsAdded { get; set; }

        public bool IsLoaded { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsLocked { get; set; }

        public bool IsProtected { get; set; }

        public bool IsAnalyzed { get; set; }

        /// <summary>
        /// True when permissions are set on this object itself.
        /// </summary>
        public bool HasSecurity { get; set; }

        /// <summary>
        /// True when the object's permissions pass on to its children.
        /// </summary>
        public bool SecurityTFU { get; set; }

        public bool IsPreparedAsset { get; set; }

        public bool PreparedAssetChecked { get; set; }

        public MtsFileAccessType FileAccesType { get; set; }

        public MtsFileAccessType ProxyAccesType { get; set; }

        /// <summary>
        /// True when the source file of the asset can be reached.
        /// </summary>
        public bool SourceFileExists
        {
            get
            {
                string path = Metadata == null ? null : Metadata.GetFullPath();
                return !string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path));
            }
        }

        #endregion

        #region Relations and parts

        public MLProject OwnerProject
        {
            get { return m_OwnProject; }
            set { m_OwnProject = value; }
        }

        public CasObject ParentObject
        {
            get { return m_ParentObject; }
            set { m_ParentObject = value; }
        }

        public CasObjectCollection ChildObjects { get; set; }

        public CasMetadata Metadata { get; set; }

        public CasSecurity Security { get; set; }

        /// <summary>
        /// The categories assigned to the object (CasObjectCategory items).
        /// </summary>
        public ArrayList Categories { get; set; }

        /// <summary>
        /// The object's properties (key and value) as the database keeps them.
        /// </summary>
        public Hashtable Properties { get; set; }

        /// <summary>The object's attachments (LoadAttachments); a serialized copy goes without them.</summary>
        [field: NonSerialized]
        public MtsAttachmentList Attachments { get; set; }

        public CasThumbnail Thumbnail { get; set; }

        public CasStoryboard Storyboard { get; set; }

        public MtsObjectVersions Versions
        {
            get
            {
                if (m_Versions == null)
                    m_Versions = new MtsObjectVersions(this);
                return m_Versions;
            }
        }

        #endregion

        #region Container options

        // The options are read from the container's properties (LoadAllOptions); a serialized
        // copy of the object (the web service's, the metadata clone's) goes without them.

        [field: NonSerialized]
        public MtsLibraryOptions LibraryOptions { get; set; }

        [field: NonSerialized]
        public MtsArchiveParams ArchiveSettings { get; set; }

        [field: NonSerialized]
        public CasStoryboardOptions StoryboardOptions { get; set; }

        [field: NonSerialized]
        public MtsProxyOptions ProxySettings { get; set; }

        [field: NonSerialized]
        public MtsProxyOptions WebProxySettings { get; set; }

        [field: NonSerialized]
        public MtsAISettings AISettings { get; set; }

        [field: NonSerialized]
        public MtsSpeectToTextOptions SpeechToTextOptions { get; set; }

        /// <summary>
        /// Reads every option set of the container. With reload the options are read again even
        /// when they are loaded; a set not stored yet gets its defaults.
        /// </summary>
        public void LoadAllOptions(bool reload)
        {
            if (!reload && LibraryOptions != null)
                return;
            if (ownerDatabaseExist())
                Properties = OwnerProject.Database.ObjectPropertiesGetAll(GUID);
            LibraryOptions = loadOption<MtsLibraryOptions>(LibraryOptionsKey);
            ArchiveSettings = loadOption<MtsArchiveParams>(ArchiveSettingsKey);
            LoadStoryboardOptions();
            LoadProxySettings();
            LoadWebProxySettings();
            AISettings = loadOption<MtsAISettings>(AISettingsKey);
            SpeechToTextOptions = loadOption<MtsSpeectToTextOptions>(SpeechToTextOptionsKey);
        }

        public void LoadStoryboardOptions()
        {
            StoryboardOptions = loadOption<CasStoryboardOptions>(StoryboardOptionsKey);
        }

        public void LoadProxySettings()
        {
            ProxySettings = loadOption<MtsProxyOptions>(ProxySettingsKey);
        }

        public void LoadWebProxySettings()
        {
            WebProxySettings = loadOption<MtsProxyOptions>(WebProxySettingsKey);
        }

        /// <summary>
        /// Stores an option set of the container in its properties.
        /// </summary>
        public bool SaveOption(string key, object options)
        {
            if (!ownerDatabaseExist() || options == null)
                return false;
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(options.GetType()).Serialize(writer, options);
                return OwnerProject.Database.ObjectPropertiesSet(GUID, key, writer.ToString());
            }
        }

        private T loadOption<T>(string key) where T : new()
        {
            object value = null;
            if (Properties != null)
                value = Properties[key];
            else if (ownerDatabaseExist())
                value = OwnerProject.Database.ObjectPropertiesGet(GUID, key);
            string xml = value as string;
            if (string.IsNullOrEmpty(xml))
                return new T();
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return new T();
            }
        }

        #endregion

        #region Creating from the database

        /// <summary>
        /// Makes the object of an OBJECTS row: a playlist, playout server or timeline gets its own
        /// class, every other type a CasObject.
        /// </summary>
        public static CasObject CreateObject(IDataRecord record, MLProject project)
        {
            CasObject obj = newOfType((CasObjectType)Convert.ToInt32(record["ObjectType"]));
            Assign(obj, record);
            obj.m_OwnProject = project;
            return obj;
        }

        public static CasObject CreateObject(DataRow row, MLProject project)
        {
            CasObject obj = newOfType((CasObjectType)Convert.ToInt32(row["ObjectType"]));
            Assign(obj, row);
            obj.m_OwnProject = project;
            return obj;
        }

        /// <summary>
        /// Fills an object from an OBJECTS row (ObjectID, GUID, ObjectType, SubType, AssetType,
        /// AssetFormat, Status, SubStatus, IsLocked, IsProtected, IsDeleted, HasSecurity,
        /// SecurityTFU, FileSignature, OriginalFileSignature, ObjectOrder and, when the row has
        /// it, Name).
        /// </summary>
        public static void Assign(CasObject obj, IDataRecord record)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < record.FieldCount; i++)
                values[record.GetName(i)] = record.GetValue(i);
            assign(obj, values);
        }

        public static void Assign(CasObject obj, DataRow row)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn column in row.Table.Columns)
                values[column.ColumnName] = row[column];
            assign(obj, values);
        }

        private static void assign(CasObject obj, Dictionary<string, object> values)
        {
            Func<string, object> get = name =>
            {
                object value;
                return values.TryGetValue(name, out value) && value != DBNull.Value ? value : null;
            };
            obj.m_intObjectID = Convert.ToInt32(get("ObjectID") ?? obj.m_intObjectID);
            obj.m_strGUID = Convert.ToString(get("GUID") ?? obj.m_strGUID);
            obj.ObjectType = (CasObjectType)Convert.ToInt32(get("ObjectType") ?? (int)obj.ObjectType);
            obj.ObjectSubType = (CasObjectType)Convert.ToInt32(get("SubType") ?? get("ObjectSubType") ?? (int)obj.ObjectSubType);
            obj.AssetType = (CasObjectType)Convert.ToInt32(get("AssetType") ?? (int)obj.AssetType);
            obj.AssetFormat = (CasFormat)Convert.ToInt32(get("AssetFormat") ?? (int)obj.AssetFormat);
            if (get("Status") != null)
                obj.StatusSet(Convert.ToInt32(get("Status")));
            obj.SubStatus = (CasObjectSubStatus)Convert.ToInt32(get("SubStatus") ?? (int)obj.SubStatus);
            obj.IsLocked = Convert.ToBoolean(get("IsLocked") ?? obj.IsLocked);
            obj.IsProtected = Convert.ToBoolean(get("IsProtected") ?? obj.IsProtected);
            obj.IsDeleted = Convert.ToBoolean(get("IsDeleted") ?? obj.IsDeleted);
            obj.HasSecurity = Convert.ToBoolean(get("HasSecurity") ?? obj.HasSecurity);
            obj.SecurityTFU = Convert.ToBoolean(get("SecurityTFU") ?? obj.SecurityTFU);
            obj.FileSignature = Convert.ToString(get("FileSignature") ?? obj.FileSignature);
            obj.OriginalFileSignature = Convert.ToString(get("OriginalFileSignature") ?? obj.OriginalFileSignature);
            obj.Order = Convert.ToDouble(get("ObjectOrder") ?? get("Order") ?? obj.Order);
            if (get("Name") != null)
                obj.m_strObjectName = get("Name").ToString();
            obj.IsAdded = false;
            obj.IsLoaded = true;
        }

        private static CasObject newOfType(CasObjectType type)
        {
            switch (type)
            {
                case CasObjectType.Playlist:
                    return new MtsPlaylist();
                case CasObjectType.PlayoutServer:
                    return new MtsPlayoutServer();
                case CasObjectType.Timeline:
                    return new MtsTimeline();
                default:
                    return new CasObject();
            }
        }

        #endregion

        #region Loading

        protected bool ownerDatabaseExist()
        {
            return OwnerProject != null && OwnerProject.Database != null;
        }

        /// <summary>
        /// Reads the object's metadata in the project's current language.
        /// </summary>
        public void LoadMetadata()
        {
            if (!ownerDatabaseExist())
                return;
            if (Metadata == null)
                Metadata = new CasMetadata(this);
            OwnerProject.Database.MetadataGets(this);
            m_strObjectName = null;
        }

        /// <summary>
        /// Reads the direct children. With includeDeleted the ones in the recycle bin come too.
        /// </summary>
        public void LoadChildObjects(bool includeDeleted)
        {
            if (!ownerDatabaseExist())
                return;
            if (includeDeleted)
                OwnerProject.Database.ObjectGetChildObjectsIncludingDeleted(this);
            else
                OwnerProject.Database.ObjectGetChildObjects(this);
            if (ChildObjects == null)
                ChildObjects = new CasObjectCollection(this);
            foreach (CasObject child in ChildObjects)
            {
                child.ParentObject = this;
                child.OwnerProject = OwnerProject;
            }
        }

        /// <summary>
        /// Reads the whole subtree below the object, container by container.
        /// </summary>
        public void LoadAllChildObjects(bool loadMetadata)
        {
            LoadChildObjects(false);
            foreach (CasObject child in ChildObjects)
            {
                if (loadMetadata)
                    child.LoadMetadata();
                if (CheckIfContainerType(child.ObjectType))
                    child.LoadAllChildObjects(loadMetadata);
            }
        }

        /// <summary>
        /// Reads the permissions set on the object.
        /// </summary>
        public void LoadSecurity()
        {
            if (Security == null)
                Security = new CasSecurity(this);
            if (ownerDatabaseExist())
                OwnerProject.Database.GetPermissions(this);
        }

        public void LoadObjectCategories()
        {
            if (ownerDatabaseExist())
                OwnerProject.Database.CategoriedObjectsGetCategories(this, true);
        }

        public void LoadThumbnail()
        {
            if (ownerDatabaseExist())
                Thumbnail = OwnerProject.Database.ThumbRead(ObjectID);
        }

        public void LoadStoryboard()
        {
            if (!ownerDatabaseExist())
                return;
            Storyboard = OwnerProject.Database.StoryRead(ObjectID);
        }

        public void LoadAttachments()
        {
            Attachments = new MtsAttachmentList(this);
            if (ownerDatabaseExist())
                Attachments.AddRange(OwnerProject.Database.ObjectAttachmentGetAll(ObjectID));
        }

        /// <summary>
        /// Reads the object row, its metadata, rights, categories, properties, options and, when
        /// asked, its thumbnail and storyboard.
        /// </summary>
        public void LoadWithAllParts(bool loadImages)
        {
            LoadObjectWithAtributes(true, true, true, true, loadImages, loadImages);
            Properties = ownerDatabaseExist() ? OwnerProject.Database.ObjectPropertiesGetAll(GUID) : Properties;
            LoadAllOptions(true);
            LoadAttachments();
        }

        public void LoadObjectWithAtributes(bool loadObject, bool loadMetadata, bool loadSecurity, bool loadCategories, bool loadThumbnail, bool loadStoryboard)
        {
            if (!ownerDatabaseExist())
                return;
            if (loadObject)
                OwnerProject.Database.ObjectGet(this);
            if (loadMetadata)
                LoadMetadata();
            if (loadSecurity)
                LoadSecurity();
            if (loadCategories)
                LoadObjectCategories();
            if (loadThumbnail)
                LoadThumbnail();
            if (loadStoryboard)
                LoadStoryboard();
        }

        #endregion

        #region Saving, moving, copying and deleting

        /// <summary>
        /// Adds the object under its parent when it is new, otherwise writes its row; then its
        /// metadata, categories, thumbnail and storyboard are saved.
        /// </summary>
        public virtual bool Save()
        {
            if (!ownerDatabaseExist())
                return false;
            Database.ICasProjectDatabase db = OwnerProject.Database;
            bool result;
            if (IsAdded || ObjectID <= 0)
            {
                if (ParentObject == null)
                    return false;
                if (Metadata == null)
                    Metadata = new CasMetadata(this);
                if (m_strObjectName != null && Metadata.Items.GetItem(CFields.Elnenor_Name) == null)
                    Metadata.AddItem(CFields.Elnenor_Name, m_strObjectName);
                result = db.ObjectAdd(this, (OwnerProject.CurrentUser ?? CasStatics.AnonymousUser).UserID);
                if (!result)
                    return false;
                IsAdded = false;
                if (ParentObject.ChildObjects != null && !ParentObject.ChildObjects.Contains(this))
                    ParentObject.ChildObjects.Add(this);
            }
            else
            {
                result = db.ObjectUpdate(this);
            }
            if (Metadata != null)
                Metadata.Save(false);
            if (Categories != null)
                db.CategoriedObjectsAddCategories(this);
            SaveThumbnail();
            return result;
        }

        /// <summary>
        /// Moves the object under another parent. An object may not go under itself or one of
        /// its own descendants. A stored object is moved in the database first; one not stored
        /// yet (new, no ID) is only relinked in the tree.
        /// </summary>
        public virtual bool MoveTo(CasObject parent)
        {
            if (parent == null || parent == this || parent.IsDescendantOf(this))
                return false;
            bool stored = ObjectID > 0 && !IsAdded;
            if (stored)
            {
                if (!ownerDatabaseExist() || !OwnerProject.Database.ObjectMove(this, parent))
                    return false;
            }
            if (ParentObject != null)
                ParentObject.DetachChild(this);
            parent.AttachChild(this);
            return true;
        }

        /// <summary>
        /// Puts an object into this object's children in memory (the database is not touched):
        /// it leaves its former parent, takes this one, and joins this object's project.
        /// </summary>
        public void AttachChild(CasObject child)
        {
            if (child == null || child == this || IsDescendantOf(child))
                throw new ArgumentException("An object cannot hold itself or one of its ancestors.", "child");
            if (child.ParentObject != null && child.ParentObject != this)
                child.ParentObject.DetachChild(child);
            if (ChildObjects == null)
                ChildObjects = new CasObjectCollection(this);
            if (!ChildObjects.Contains(child))
                ChildObjects.Add(child);
            child.ParentObject = this;
            if (child.OwnerProject == null)
                child.OwnerProject = OwnerProject;
        }

        /// <summary>
        /// Takes an object out of this object's children in memory; false when it was not one.
        /// </summary>
        public bool DetachChild(CasObject child)
        {
            if (child == null || ChildObjects == null || !ChildObjects.Remove(child))
                return false;
            if (child.ParentObject == this)
                child.ParentObject = null;
            return true;
        }

        /// <summary>
        /// The object with this ID in this object's subtree (itself included), from the children
        /// in memory; null when there is none.
        /// </summary>
        public CasObject FindInTree(int objectID)
        {
            if (ObjectID == objectID)
                return this;
            if (ChildObjects == null)
                return null;
            foreach (CasObject child in ChildObjects)
            {
                CasObject found = child.FindInTree(objectID);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// True when the given object is above this one in the tree.
        /// </summary>
        public bool IsDescendantOf(CasObject ancestor)
        {
            for (CasObject current = ParentObject; current != null; current = current.ParentObject)
            {
                if (current == ancestor || (current.ObjectID != 0 && current.ObjectID == ancestor.ObjectID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The object takes the file at a new path as its file (see the five-argument form), with
        /// no Windows user or UNC path recorded.
        /// </summary>
        public static CasObject ChangeThumbnailAndBaseFileMetadata(CasObject obj, string newPath, string userID)
        {
            return ChangeThumbnailAndBaseFileMetadata(obj, newPath, userID, null, null);
        }

        /// <summary>
        /// The format of the object's file: its asset format, told apart by the file's extension
        /// where playout lists name finer formats (.mov is MOV beside QT; .m1v MPEG-1 and .m2v,
        /// .m2p, .m2t, .ts, .vob MPEG-2 beside MPG).
        /// </summary>
        public MtsFileFormat GetFileFormat()
        {
            MtsFileFormat format = (MtsFileFormat)(int)AssetFormat;
            string path = Metadata == null ? null : Metadata.GetFullPath();
            string ext = string.IsNullOrEmpty(path) ? "" : Path.GetExtension(path).ToLowerInvariant();
            if (format == MtsFileFormat.QT && ext == ".mov")
                return MtsFileFormat.MOV;
            if (format == MtsFileFormat.MPG)
            {
                if (ext == ".m1v")
                    return MtsFileFormat.MPG1;
                if (ext == ".m2v" || ext == ".m2p" || ext == ".m2t" || ext == ".ts" || ext == ".vob")
                    return MtsFileFormat.MPG2;
            }
            return format;
        }

        /// <summary>
        /// The formats listed in a metadata field (numbers or names, separated by ';' or ','),
        /// such as a playout server's supported video, audio and image formats.
        /// </summary>
        public List<MtsFileFormat> GetFormatList(int fieldID)
        {
            List<MtsFileFormat> list = new List<MtsFileFormat>();
            string value = Metadata == null ? null : Metadata.GetString(fieldID);
            if (string.IsNullOrEmpty(value))
                return list;
            foreach (string part in value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                MtsFileFormat format;
                if (Enum.TryParse(part.Trim(), true, out format) && !list.Contains(format))
                    list.Add(format);
            }
            return list;
        }

        /// <summary>
        /// Project setting: the extensions (";"-separated, e.g. ".txt;.srt") of text files beside an
        /// asset's file, with the same name, whose content goes into the asset's metadata.
        /// </summary>
        public const string AdjacentFileExtensionsKey = "AdjacentFileExtensions";

        /// <summary>Project setting: the field the adjacent file's content goes into.</summary>
        public const string AdjacentFileFieldKey = "AdjacentFileFieldID";

        /// <summary>Project setting: the field the speech-to-text transcript goes into.</summary>
        public const string SpeechToTextFieldKey = "SpeechToTextFieldID";

        /// <summary>
        /// Reads the first text file beside the object's file (same name, one of the extensions
        /// of the AdjacentFileExtensions setting) into the field of the AdjacentFileFieldID
        /// setting; false when nothing was read.
        /// </summary>
        public static bool GetAdjacentFileContents(CasObject obj)
        {
            if (obj == null || obj.OwnerProject == null || obj.OwnerProject.ProjectInfo == null)
                return false;
            string exts = obj.OwnerProject.ProjectInfo.GetStrValue(AdjacentFileExtensionsKey);
            int fieldID = obj.OwnerProject.ProjectInfo.GetIntValue(AdjacentFileFieldKey, 0);
            if (string.IsNullOrEmpty(exts) || fieldID <= 0)
                return false;
            if (obj.Metadata == null)
                obj.LoadMetadata();
            string path = obj.Metadata == null ? null : obj.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path))
                return false;
            string basePath = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path));
            foreach (string e in exts.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string ext = e.Trim();
                if (!ext.StartsWith("."))
                    ext = "." + ext;
                string adjacent = basePath + ext;
                if (!File.Exists(adjacent))
                    continue;
                obj.Metadata.AddItem(fieldID, File.ReadAllText(adjacent));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the transcript a speech-to-text run left beside the object's file
        /// ("&lt;file name&gt;.json": a "text" value, or the "text" values of a "segments" list)
        /// into the field of the SpeechToTextFieldID setting; false when there is none.
        /// </summary>
        public static bool GetSpeechesFromJSON(CasObject obj)
        {
            if (obj == null || obj.OwnerProject == null || obj.OwnerProject.ProjectInfo == null)
                return false;
            int fieldID = obj.OwnerProject.ProjectInfo.GetIntValue(SpeechToTextFieldKey, 0);
            if (fieldID <= 0)
                return false;
            if (obj.Metadata == null)
                obj.LoadMetadata();
            string path = obj.Metadata == null ? null : obj.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path))
                return false;
            string json = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path) + ".json");
            if (!File.Exists(json))
                return false;
            try
            {
                Newtonsoft.Json.Linq.JToken root = Newtonsoft.Json.Linq.JToken.Parse(File.ReadAllText(json));
                string text = null;
                if (root is Newtonsoft.Json.Linq.JObject o)
                {
                    if (o["text"] != null)
                        text = (string)o["text"];
                    else if (o["segments"] is Newtonsoft.Json.Linq.JArray segments)
                        text = string.Join(" ", segments.Select(s => (string)s["text"]).Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Trim()));
                }
                else if (root is Newtonsoft.Json.Linq.JArray list)
                    text = string.Join(" ", list.Select(s => s.Type == Newtonsoft.Json.Linq.JTokenType.Object ? (string)s["text"] : (string)s).Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Trim()));
                if (string.IsNullOrEmpty(text))
                    return false;
                obj.Metadata.AddItem(fieldID, text);
                return true;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// After an asset was deleted: its master asset (the object of type MasterAsset with the
        /// same file signature) is deleted too when no other asset refers to that file any more.
        /// </summary>
        public static void DeleteMasterIfNoRelated(CasObject obj)
        {
            if (obj == null || obj.OwnerProject == null || obj.OwnerProject.Database == null || string.IsNullOrEmpty(obj.FileSignature))
                return;
            ICasProjectDatabase db = obj.OwnerProject.Database;
            CasObject master = db.MasterAssetExists(obj.FileSignature);
            if (master == null || master.ObjectID == obj.ObjectID)
                return;
            CasObjectCollection related = db.ObjectGetRelatedAssets(obj.FileSignature);
            if (related != null)
                foreach (CasObject r in related)
                    if (r != null && r.ObjectID != obj.ObjectID && r.ObjectID != master.ObjectID && !r.IsDeleted)
                        return;
            master.OwnerProject = obj.OwnerProject;
            master.Delete(true);
        }

        /// <summary>
        /// Deletes the object. Without deleteForever it goes to the recycle bin.
        /// </summary>
        public bool Delete(bool deleteForever)
        {
            if (!ownerDatabaseExist())
                return false;
            IsDeleted = deleteForever;
            if (!OwnerProject.Database.ObjectDelete(this))
                return false;
            if (ParentObject != null && ParentObject.ChildObjects != null)
                ParentObject.ChildObjects.Remove(this);
            return true;
        }

        /// <summary>
        /// A new object with this object's state and a copy of its metadata. With newIdentity the
        /// copy gets a new GUID and no ID, so it is added as a new object when saved; with
        /// copyParts the rights, categories, thumbnail and storyboard are copied as well.
        /// </summary>
        public CasObject Copy(bool newIdentity, bool copyParts)
        {
            CasObject copy = newOfType(ObjectType);
            CopyObjectMembers(copy);
            copy.m_OwnProject = OwnerProject;
            copy.m_ParentObject = ParentObject;
            copy.m_strObjectName = ObjectName;
            if (newIdentity)
            {
                copy.m_intObjectID = 0;
                copy.m_strGUID = System.Guid.NewGuid().ToString();
                copy.IsAdded = true;
            }
            else
            {
                copy.m_intObjectID = ObjectID;
                copy.m_strGUID = GUID;
                copy.IsAdded = IsAdded;
            }
            if (Metadata != null)
            {
                copy.Metadata = new CasMetadata(copy);
                Metadata.Clone(copy, true);
            }
            if (copyParts)
            {
                copy.Categories = Categories == null ? null : new ArrayList(Categories);
                copy.Properties = Properties == null ? null : new Hashtable(Properties);
                copy.Thumbnail = Thumbnail;
                copy.Storyboard = Storyboard;
                copy.Security = Security;
            }
            return copy;
        }

        /// <summary>
        /// Copies this object's state and metadata into another object, which keeps its own ID
        /// and GUID.
        /// </summary>
        public void Copy(CasObject target, bool copyMetadata)
        {
            CopyObjectMembers(target);
            target.m_strObjectName = ObjectName;
            if (copyMetadata && Metadata != null)
            {
                if (target.Metadata == null)
                    target.Metadata = new CasMetadata(target);
                Metadata.Clone(target, true);
            }
        }

        /// <summary>
        /// Copies the stored state of this object (types, format, status, flags, signatures,
        /// order, tag and the options) into another object; identity, relations and metadata stay.
        /// </summary>
        public void CopyObjectMembers(CasObject target)
        {
            target.ObjectType = ObjectType;
            target.ObjectSubType = ObjectSubType;
            target.AssetType = AssetType;
            target.AssetFormat = AssetFormat;
            target.m_Status = m_Status;
            target.SubStatus = SubStatus;
            target.IsProtected = IsProtected;
            target.HasSecurity = HasSecurity;
            target.SecurityTFU = SecurityTFU;
            target.FileSignature = FileSignature;
            target.OriginalFileSignature = OriginalFileSignature;
            target.TotalFileLength = TotalFileLength;
            target.Order = Order;
            target.Tag = Tag;
            target.IsAnalyzed = IsAnalyzed;
            if (Thumbnail != null)
                target.Thumbnail = Thumbnail;
            target.LibraryOptions = LibraryOptions;
            target.ArchiveSettings = ArchiveSettings;
            target.StoryboardOptions = StoryboardOptions;
            target.ProxySettings = ProxySettings;
            target.WebProxySettings = WebProxySettings;
            target.AISettings = AISettings;
            target.SpeechToTextOptions = SpeechToTextOptions;
        }

        /// <summary>
        /// Writes the object over the stored one with the same ID: its row and all its metadata.
        /// </summary>
        public bool Overwrite()
        {
            if (!ownerDatabaseExist())
                return false;
            if (!OwnerProject.Database.ObjectUpdate(this))
                return false;
            OwnerProject.Database.MetadataDeleteObjMetadata(ObjectID);
            if (Metadata != null)
            {
                foreach (CasMetadataItem item in Metadata.Items)
                    item.IsAdded = true;
                Metadata.Save(false);
            }
            return true;
        }

        /// <summary>
        /// Deletes the object and everything below it, deepest first, counting each on the
        /// progress and stopping when it is cancelled.
        /// </summary>
        public bool DeleteMap(bool deleteForever, MtsProgressArg progress, bool childrenOnly)
        {
            if (ChildObjects == null)
                LoadChildObjects(true);
            if (ChildObjects != null)
            {
                foreach (CasObject child in ChildObjects.ToArray())
                {
                    if (progress != null && progress.IsCancelled)
                        return false;
                    child.OwnerProject = OwnerProject;
                    child.ParentObject = this;
                    if (!child.DeleteMap(deleteForever, progress, false))
                        return false;
                }
            }
            if (childrenOnly)
                return true;
            if (progress != null)
            {
                progress.ObjectName = ObjectName;
                progress.Progress(1);
            }
            return Delete(deleteForever);
        }

        /// <summary>
        /// The GUIDs of the protected objects in the subtree, separated by STRING_SEPERATOR_CHAR;
        /// null when there is none.
        /// </summary>
        public string LookupProtectedChildren()
        {
            StringBuilder guids = new StringBuilder();
            lookupProtected(this, guids);
            return guids.Length == 0 ? null : guids.ToString();
        }

        private static void lookupProtected(CasObject obj, StringBuilder guids)
        {
            if (obj.ChildObjects == null)
                obj.LoadChildObjects(false);
            if (obj.ChildObjects == null)
                return;
            foreach (CasObject child in obj.ChildObjects)
            {
                if (child.IsProtected)
                {
                    if (guids.Length > 0)
                        guids.Append(CasStatics.STRING_SEPERATOR_CHAR);
                    guids.Append(child.GUID);
                }
                if (CheckIfContainerType(child.ObjectType))
                    lookupProtected(child, guids);
            }
        }

        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the object's metadata, thumbnail and storyboard; its children are disposed
        /// too only with <paramref name="disposeChildren"/> (else the list is only let go).
        /// </summary>
        public void Dispose(bool disposeChildren)
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            if (ChildObjects != null && disposeChildren)
                ChildObjects.Dispose();
            if (Metadata != null)
                Metadata.Dispose();
            if (Thumbnail != null)
                Thumbnail.Dispose();
            if (Storyboard != null)
                Storyboard.Dispose();
            ChildObjects = null;
            Metadata = null;
            Thumbnail = null;
            Storyboard = null;
        }

        #endregion

        #region Counting

        /// <summary>
        /// The number of children; with recursive the whole subtree is counted.
        /// </summary>
        public int GetItemCount(bool recursive)
        {
            return GetItemCount(recursive, CasObjectType.Unknown, false);
        }

        /// <summary>
        /// The number of children of a type (Unknown counts every type, a media type counts the assets of that kind; Container counts every
        /// container type, Asset every asset); with recursive the subtree is counted, and
        /// containers are counted themselves only when countContainers is set or their type is
        /// asked for.
        /// </summary>
        public int GetItemCount(bool recursive, CasObjectType type, bool countContainers)
        {
            if (ChildObjects == null)
                LoadChildObjects(false);
            if (ChildObjects == null)
                return 0;
            int count = 0;
            foreach (CasObject child in ChildObjects)
            {
                bool container = CheckIfContainerType(child.ObjectType);
                if (type == CasObjectType.Unknown || child.ObjectType == type || (!container && child.AssetType == type)
                    || (type == CasObjectType.Container && container) || (countContainers && container))
                    count++;
                if (recursive && container)
                {
                    child.OwnerProject = OwnerProject;
                    count += child.GetItemCount(true, type, countContainers);
                }
            }
            return count;
        }

        /// <summary>
        /// The number of objects below an object, read from the database.
        /// </summary>
        public int GetTotalItemCount(int objectID)
        {
            if (!ownerDatabaseExist())
                return 0;
            int count = 0;
            DataTable children = OwnerProject.Database.ObjectGetChildObjectIDs(objectID);
            if (children == null)
                return 0;
            foreach (DataRow row in children.Rows)
            {
                count++;
                count += GetTotalItemCount(Convert.ToInt32(row["ObjectID"]));
            }
            return count;
        }

        #endregion

        #region Thumbnail and storyboard

        public void SaveThumbnail()
        {
            if (Thumbnail != null && ownerDatabaseExist() && ObjectID > 0)
                OwnerProject.Database.ThumbWrite(ObjectID, Thumbnail);
        }

        public void DeleteThumbnail()
        {
            if (ownerDatabaseExist())
                OwnerProject.Database.ThumbDelete(ObjectID);
            if (Thumbnail != null)
                Thumbnail.Dispose();
            Thumbnail = null;
        }

        /// <summary>
        /// Makes the thumbnail of a file.
        /// </summary>
        public void SetThumbnail(string filePath)
        {
            MtsThumbnailOptions options = OwnerProject == null ? null : OwnerProject.ThumbnailOptions;
            CasThumbnail thumbnail = MtsMediaFileOperations.GetThumbnail(filePath, AssetType, AssetFormat, options,
                Metadata != null && Metadata.GetBool(CFields.Elnenor_Media_IsEncrypted),
                Metadata == null ? null : Metadata.GetString(CFields.Elnenor_Media_EncryptionKey));
            if (thumbnail != null)
                Thumbnail = thumbnail;
        }

        public void SaveStoryboard(CasStoryboardType type)
        {
            if (Storyboard == null || !ownerDatabaseExist() || ObjectID <= 0)
                return;
            OwnerProject.Database.StoryWrite(ObjectID, Storyboard, true, type);
        }

        public void DeleteStoryboard()
        {
            if (ownerDatabaseExist())
                OwnerProject.Database.StoryDelete(ObjectID);
            if (Storyboard != null)
                Storyboard.Dispose();
            Storyboard = null;
        }

        /// <summary>
        /// Deletes the storyboard and the metadata that describes it.
        /// </summary>
        public void DeleteStoryboardAndSbMetadata()
        {
            DeleteStoryboard();
            if (Metadata == null)
                return;
            Metadata.AddItem(CFields.Elnenor_Media_HasStoryboard, false);
            Metadata.DeleteItem(CFields.Elnenor_Media_Storyboard_Count);
            Metadata.DeleteItem(CFields.Elnenor_Media_Storyboard_Type);
        }

        #endregion

        #region File signature and checksum

        /// <summary>
        /// Stores the MD5 of the source file. The first signature also becomes the original one.
        /// </summary>
        public void SaveFileSignature(string signature)
        {
            FileSignature = signature;
            if (string.IsNullOrEmpty(OriginalFileSignature))
                OriginalFileSignature = signature;
            if (ownerDatabaseExist())
                OwnerProject.Database.ObjectSetFileSignature(this);
        }

        /// <summary>
        /// Computes the checksum of the source file again and keeps it in the metadata; with save
        /// the metadata item is written at once.
        /// </summary>
        public void ResetChecksum(bool save)
        {
            if (Metadata == null)
                LoadMetadata();
            if (Metadata == null)
                return;
            string path = Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            CasMetadataItem item = Metadata.AddItem(CFields.Elnenor_File_CheckSum, ObmenoFileHasher.ComputeMD5Hash(path));
            if (save && item != null)
                Metadata.Save(item);
        }

        /// <summary>
        /// Reads the file's metadata again. Without keepUserMetadata only what comes from the file
        /// remains.
        /// </summary>
        public void RegenerateMetadata(bool keepUserMetadata)
        {
            if (Metadata == null)
                LoadMetadata();
            string path = Metadata == null ? null : Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            if (!keepUserMetadata)
            {
                foreach (CasMetadataItem item in Metadata.Items)
                {
                    if (item.Field != null && !item.Field.SystemField)
                        item.IsDeleted = true;
                }
            }
            Analyze(new FileInfo(path), false);
        }

        #endregion

        #region Archive state

        /// <summary>
        /// True when a library asset is still to be archived: its parent bin has archive places
        /// and the asset is not archived yet. With loadParent a missing parent is read first.
        /// </summary>
        public bool ShouldArchive(bool loadParent)
        {
            if (OwnerProject == null || OwnerProject.ProjectType != CasProjectType.LIBRARY || CheckIfContainerType(ObjectType))
                return false;
            if (IsOnLibrarArchive())
                return false;
            if (ParentObject == null && loadParent)
                LoadParent();
            if (ParentObject == null || OwnerProject.LibraryProject == null)
                return false;
            return OwnerProject.LibraryProject.GetArchivePlaces(ParentObject).Count > 0;
        }

        /// <summary>
        /// True when the source is stored on the library's own archive.
        /// </summary>
        public bool IsOnLibrarArchive()
        {
            return StatusContains(CasObjectStatus.Archived);
        }

        public bool IsPrimarySourceOnTape()
        {
            return Metadata != null && !string.IsNullOrEmpty(Metadata.GetString(CFields.Elnenor_Asset_OfflineCartridgeID));
        }

        public bool IsPrimarySourceOnTape(MtsArchiverServerInfo server)
        {
            return isOnTape(server, CFields.Elnenor_Archive_DiskSerialNumber);
        }

        public bool IsPrimaryProxyOnTape(MtsArchiverServerInfo server)
        {
            return isOnTape(server, CFields.Elnenor_Media_Proxy_DiskSerialNumber);
        }

        public bool IsSecondarySourceOnTape(MtsArchiverServerInfo server)
        {
            return isOnTape(server, CFields.Elnenor_Asset_DoubleDiskSerialNumber);
        }

        public bool IsSecondaryProxyOnTape(MtsArchiverServerInfo server)
        {
            return isOnTape(server, CFields.Elnenor_Asset_DoubleProxyDiskSerialNumber);
        }

        private bool isOnTape(MtsArchiverServerInfo server, int diskField)
        {
            if (server == null || server.DiskList == null || Metadata == null)
                return false;
            long serial = Metadata.GetLong(diskField);
            if (serial == 0)
                return false;
            MtsDisk disk = server.DiskList.GetDiskBySerialNumber(serial);
            return disk != null && disk.ControlByTapeLibrary;
        }

        #endregion

        #region Reading files

        /// <summary>
        /// The objects a file makes: one object for the file, read at once when asked.
        /// </summary>
        protected static CasObjectCollection createFromFile(FileInfo file, CasObject parent, bool analyze, MLProject project)
        {
            CasObjectCollection objects = new CasObjectCollection();
            if (file == null || !file.Exists)
                return objects;
            objects.Add(new CasObject(file.FullName, analyze, project, parent));
            return objects;
        }

        /// <summary>
        /// The asset type and format of a file, by the project's supported extensions; a file of
        /// an unknown extension is a plain asset.
        /// </summary>
        private void setFormatAndTypes(FileInfo file)
        {
            ObjectType = CasObjectType.Asset;
            CasExtension ext = OwnerProject == null || OwnerProject.ExtensionManager == null ? null : OwnerProject.ExtensionManager.FindExtension(file.Extension);
            AssetType = ext == null ? CasObjectType.Asset : ext.Type;
            AssetFormat = ext == null ? CasFormat.Unknown : ext.Format;
            ensureMetadata();
            Metadata.AddItem(CFields.Elnenor_Asset_Type, (int)AssetType);
            Metadata.AddItem(CFields.Elnenor_Asset_Format, (int)AssetFormat);
        }

        /// <summary>
        /// The name and paths of the file: its full (shared) path, its local path and folder.
        /// </summary>
        private void setPaths(FileInfo file)
        {
            ensureMetadata();
            if (string.IsNullOrEmpty(m_strObjectName))
                m_strObjectName = Path.GetFileNameWithoutExtension(file.Name);
            Metadata.AddItem(CFields.Elnenor_Name, m_strObjectName);
            Metadata.AddItem(CFields.Elnenor_File_Name, file.Name);
            Metadata.AddItem(CFields.Elnenor_File_Path, file.FullName);
            Metadata.AddItem(CFields.Elnenor_File_LocalPath, file.FullName);
            Metadata.AddItem(CFields.Elnenor_File_Type, file.Extension.TrimStart('.').ToUpperInvariant());
        }

        /// <summary>
        /// The tags stored in the file, read by the file format manager the application registers
        /// (the readers of 003's IFileFormatManager).
        /// </summary>
        private void setTags(FileInfo file)
        {
            IFileFormatManager formats = ServiceLocator.GetService<IFileFormatManager>();
            if (formats == null)
                return;
            IList<ObmenoFileMetadataItem> items = formats.ReadMetadata(file.FullName, (int)AssetFormat);
            if (items == null)
                return;
            ensureMetadata();
            foreach (ObmenoFileMetadataItem item in items)
            {
                if (item.FieldValue == null)
                    continue;
                if (item.FieldID > 0)
                    Metadata.AddItem(item.FieldID, item.FieldValue);
                else if (!string.IsNullOrEmpty(item.FieldGUID))
                    Metadata.AddItem(item.FieldGUID, item.FieldValue);
            }
        }

        /// <summary>
        /// The file system's facts about the file: size, dates, the computer and the user.
        /// </summary>
        private void setFileMetadata(FileInfo file)
        {
            ensureMetadata();
            Metadata.AddItem(CFields.Elnenor_File_Size, file.Length);
            Metadata.AddItem(CFields.Elnenor_File_CreatedDate, file.CreationTime);
            Metadata.AddItem(CFields.Elnenor_File_ModifiedDate, file.LastWriteTime);
            Metadata.AddItem(CFields.Elnenor_PCName, CasStatics.PC_FULLNAME);
            Metadata.AddItem(CFields.Elnenor_OSUser, Environment.UserName);
            TotalFileLength = file.Length;
        }

        /// <summary>
        /// The document properties of an Office Open XML file (title, subject, author, keywords,
        /// description).
        /// </summary>
        private void getMetadataFromFileSummary(FileInfo file)
        {
            string ext = file.Extension.ToLowerInvariant();
            if (ext != ".docx" && ext != ".xlsx" && ext != ".pptx")
                return;
            try
            {
                using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    System.IO.Packaging.PackageProperties props = package.PackageProperties;
                    ensureMetadata();
                    addText(CFields.Elnenor_Content_Title, props.Title);
                    addText(CFields.Elnenor_Content_Subject, props.Subject);
                    addText(CFields.Elnenor_File_Author, props.Creator);
                    addText(CFields.Elnenor_Content_Keywords, props.Keywords);
                    addText(CFields.Elnenor_File_Description, props.Description);
                    addText(CFields.Elnenor_Content_Category, props.Category);
                }
            }
            catch (IOException)
            {
            }
            catch (InvalidDataException)
            {
            }
        }

        /// <summary>
        /// The object property of a container naming the formatting template that reads metadata
        /// from the names of the files put in it.
        /// </summary>
        public const string FileNameTemplateKey = "FileNameFormattingTemplate";

        /// <summary>
        /// Reads metadata from the file name with the parent's file name template, if it has one.
        /// </summary>
        private void getMetadataFromFileName(FileInfo file)
        {
            if (ParentObject == null || !ownerDatabaseExist())
                return;
            object guid = ParentObject.Properties != null ? ParentObject.Properties[FileNameTemplateKey] : OwnerProject.Database.ObjectPropertiesGet(ParentObject.GUID, FileNameTemplateKey);
            if (guid == null)
                return;
            Elnenor.Library.Formatting.MtsFormattingTemplate template = Elnenor.Library.Formatting.ObmenoFormattingTemplateHelper.GetTemplate(OwnerProject, guid.ToString());
            if (template == null)
                return;
            ensureMetadata();
            foreach (CasMetadataItem item in template.ExtractData(Path.GetFileNameWithoutExtension(file.Name)))
                Metadata.AddItem(item);
        }

        /// <summary>
        /// Keeps the tag groups the options allow and removes the others' items.
        /// </summary>
        private void removeRestrictedTags(MetadataSaveOptions allowed)
        {
            if (Metadata == null)
                return;
            foreach (CasMetadataItem item in Metadata.Items.ToArray())
            {
                MetadataSaveOptions group = tagGroup(item.Field == null ? 0 : item.Field.ID);
                if (group != MetadataSaveOptions.None && (allowed & group) != group)
                    Metadata.Items.Remove(item);
            }
        }

        private static MetadataSaveOptions tagGroup(int fieldID)
        {
            if (fieldID >= CFields.Elnenor_Media_Audio_Channels && fieldID <= CFields.Elnenor_Media_Audio_SampleRate)
                return MetadataSaveOptions.Audio;
            if ((fieldID >= CFields.Elnenor_Media_Video_Width && fieldID <= CFields.Elnenor_Media_MPEG_Profile) || (fieldID >= CFields.Elnenor_Media_Video_Interlaced && fieldID <= CFields.Elnenor_Media_Video_DropFrame))
                return MetadataSaveOptions.Video;
            if ((fieldID >= CFields.Elnenor_MP3_Artist && fieldID <= CFields.Elnenor_MP3_Genre) || fieldID == CFields.Elnenor_MP3_Title)
                return MetadataSaveOptions.MP3;
            if (fieldID >= CFields.IPTC_Envelope_ModelVersion && fieldID <= CFields.IPTC_Application_LocalCaption)
                return MetadataSaveOptions.IPTC;
            if ((fieldID >= CFields.Elnenor_EXIF_ComponentConfig && fieldID <= CFields.Elnenor_EXIF_GPS_MapDatum) || fieldID == CFields.Elnenor_EXIF_Artist
                || (fieldID >= CFields.Elnenor_EXIF_DigitalZoomRatio && fieldID <= CFields.Elnenor_EXIF_ImageUniqueID))
                return MetadataSaveOptions.Exif;
            if (fieldID >= CFields.Elnenor_Content_Title && fieldID <= CFields.Elnenor_Content_Remarks)
                return MetadataSaveOptions.FileSummary;
            return MetadataSaveOptions.None;
        }

        private void addText(int fieldID, string value)
        {
            if (!string.IsNullOrEmpty(value))
                Metadata.AddItem(fieldID, value);
        }

        private void ensureMetadata()
        {
            if (Metadata == null)
                Metadata = new CasMetadata(this);
        }

        #endregion

        #region Check out

        /// <summary>
        /// Locks the object for a user; false when the user may not lock it or it is locked.
        /// </summary>
        public bool CheckOut(bool updateItem, CasUser user)
        {
            if (!ownerDatabaseExist() || !OwnerProject.Database.CheckAdd(this, user))
                return false;
            IsLocked = OwnerProject.Database.CheckOut(this);
            if (updateItem)
            {
                MtsExplorerUpdateParam explorerParams = new MtsExplorerUpdateParam();
                explorerParams.ItemsToUpdate = MtsExplorerUpdate.Status | explorerParams.ItemsToUpdate;
                OwnerProject.UpdateItem(this, explorerParams);
            }
            return IsLocked;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// True for the types that hold other objects rather than a file.
        /// </summary>
        public static bool CheckIfContainerType(CasObjectType type)
        {
            switch (type)
            {
                case CasObjectType.Root:
                case CasObjectType.Project:
                case CasObjectType.Bin:
                case CasObjectType.Container:
                case CasObjectType.Folder:
                case CasObjectType.Template:
                case CasObjectType.PlayoutServer:
                case CasObjectType.GenericBin:
                case CasObjectType.DynamicBin:
                case CasObjectType.FilterBin:
                case CasObjectType.TemplateBin:
                case CasObjectType.ArchivedPlaylistsBin:
                case CasObjectType.DevicesBin:
                case CasObjectType.SynchronizeBin:
                case CasObjectType.MasterAssetsBin:
                case CasObjectType.GenericContainer:
                case CasObjectType.SingleTypeContainer:
                case CasObjectType.ImageSequenceContainer:
                case CasObjectType.MedicalContainer:
                case CasObjectType.TrashBin:
                case CasObjectType.GeneratorSetsBin:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The template type that holds the defaults of an object or asset type.
        /// </summary>
        public static CasObjectType GetTemplateName(CasObjectType type)
        {
            switch (type)
            {
                case CasObjectType.Asset: return CasObjectType.AssetTemplate;
                case CasObjectType.Bin: return CasObjectType.BinTemplate;
                case CasObjectType.Container: return CasObjectType.ContainerTemplate;
                case CasObjectType.Movie: return CasObjectType.MovieTemplate;
                case CasObjectType.Audio: return CasObjectType.AudioTemplate;
                case CasObjectType.Video: return CasObjectType.VideoTemplate;
                case CasObjectType.Image: return CasObjectType.ImageTemplate;
                case CasObjectType.Document: return CasObjectType.DocumentTemplate;
                case CasObjectType.Interactive: return CasObjectType.InteractiveTemplate;
                case CasObjectType.Vector: return CasObjectType.VectorTemplate;
                case CasObjectType.Playlist: return CasObjectType.PlaylistTemplate;
                case CasObjectType.Timeline: return CasObjectType.TimelineTemplate;
                case CasObjectType.Data: return CasObjectType.DataTemplate;
                case CasObjectType.Sequence: return CasObjectType.SequenceTemplate;
                default: return CasObjectType.GenericTemplate;
            }
        }

        /// <summary>
        /// Marks the items of an object whose value differs from a base object's as changed, and
        /// adds the base's items it lacks, so that saving writes only the differences.
        /// </summary>
        public static void CompareMetadata(CasObject obj, CasObject baseObj)
        {
            if (obj.Metadata == null || baseObj == null || baseObj.Metadata == null)
                return;
            foreach (CasMetadataItem item in obj.Metadata.Items)
            {
                CasMetadataItem baseItem = baseObj.Metadata.Items.GetItem(item.Field.ID);
                bool same = baseItem != null && Equals(Convert.ToString(baseItem.Value), Convert.ToString(item.Value));
                item.IsDirty = !same;
                if (!same && baseItem == null)
                    item.IsAdded = true;
            }
        }

        /// <summary>
        /// The largest size of the source's aspect ratio that fits in a box.
        /// </summary>
        public static Size BestSize(Size box, Size source)
        {
            if (source.Width <= 0 || source.Height <= 0)
                return box;
            double scale = Math.Min((double)box.Width / source.Width, (double)box.Height / source.Height);
            return new Size(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale)));
        }

        /// <summary>
        /// Tells the application about an object: what was done and how it ended.
        /// </summary>
        public static void NotifyApp(string objectName, InfoMessage task, InfoMessage status)
        {
            NotifyApp(objectName, task, status, null);
        }

        public static void NotifyApp(string objectName, InfoMessage task, InfoMessage status, string message)
        {
            IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
            if (informer == null)
                return;
            MtsProgressArg arg = new MtsProgressArg();
            arg.ObjectName = objectName;
            arg.Task = task;
            arg.Status = status;
            if (message != null)
                arg.Message = new MtsInfoMessageArg(message);
            informer.CatchProgressEvent(null, arg);
        }

        /// <summary>
        /// The format of the object's archive proxy.
        /// </summary>
        public static CasFormat GetProxyAssetFormat(CasObject obj)
        {
            if (obj.Metadata == null)
                return CasFormat.Unknown;
            return (CasFormat)obj.Metadata.GetInt(CFields.Elnenor_Media_Proxy_Format);
        }

        /// <summary>
        /// The asset type of the object's archive proxy, by its file extension.
        /// </summary>
        public static CasObjectType GetProxyAssetType(CasObject obj)
        {
            string path = obj.Metadata == null ? null : obj.Metadata.GetString(CFields.Elnenor_Media_Proxy_Path);
            if (string.IsNullOrEmpty(path) || obj.OwnerProject == null || obj.OwnerProject.ExtensionManager == null)
                return obj.AssetType;
            CasExtension ext = obj.OwnerProject.ExtensionManager.FindExtension(Path.GetExtension(path));
            return ext == null ? obj.AssetType : ext.Type;
        }

        public static string ConstructProxyPath(CasObject obj, bool mustExist, bool isWebProxy)
        {
            return ConstructProxyPath(obj, mustExist, isWebProxy, false);
        }

        /// <summary>
        /// The path of the object's proxy beside its source, named with the prefix and suffix of
        /// the parent's (web) proxy options. An existing file of that name with any extension is
        /// returned; otherwise, unless mustExist, the name with the source's extension. With
        /// useLocalPath the path is built from the source's local path.
        /// </summary>
        public static string ConstructProxyPath(CasObject obj, bool mustExist, bool isWebProxy, bool useLocalPath)
        {
            if (obj.Metadata == null)
                obj.LoadMetadata();
            string source = obj.Metadata == null ? null : (useLocalPath ? obj.Metadata.GetFullLocalPath() : obj.Metadata.GetFullPath());
            if (string.IsNullOrEmpty(source))
                return null;
            MtsProxyOptions options = null;
            if (obj.ParentObject != null)
                options = isWebProxy ? obj.ParentObject.WebProxySettings : obj.ParentObject.ProxySettings;
            string folder = Path.GetDirectoryName(source) ?? string.Empty;
            string name = (options == null ? string.Empty : options.Prefix) + Path.GetFileNameWithoutExtension(source) + (options == null ? "_proxy" : options.Suffix);
            if (Directory.Exists(folder))
            {
                string existing = Directory.GetFiles(folder, name + ".*").FirstOrDefault();
                if (existing != null)
                    return existing;
            }
            return mustExist ? null : Path.Combine(folder, name + Path.GetExtension(source));
        }

        #endregion
    }
}
