using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Utility;

namespace Elnenor.Library
{
    /// <summary>
    /// An open project: the root object of the project tree together with its database, its
    /// options, the user working in it, and the field and category trees every object of the
    /// project uses.
    /// </summary>
    public partial class MLProject : CasObject
    {
        private MtsProjectInfo m_ProjectInfo;
        private string m_ConnectionString;

        public MLProject()
        {
            ObjectType = CasObjectType.Project;
            AssetType = CasObjectType.Project;
            ProjectType = CasProjectType.LIBRARY;
            OwnerProject = this;
            FieldsWithSelectedValue = new CasFieldCollection();
            SelectedCriteriaList = new CasFieldCollection();
            ObjectAppliedFields = new Hashtable();
            ProcessServerNames = new List<string>();
            ProjectLanguages = new List<MtsLanguageIndexPair>();
            ExtensionManager = new CasExtensionManager(this);
        }

        #region Database

        public ICasProjectDatabase Database { get; set; }

        public CasDatabaseType DatabaseType { get; set; }

        public CasDatabaseType GetDbType()
        {
            return DatabaseType;
        }

        /// <summary>
        /// The connection string of the project database.
        /// </summary>
        public string ConnectionString
        {
            get { return m_ConnectionString ?? (Database == null ? null : Database.ConnectionString); }
            set { m_ConnectionString = value; }
        }

        #endregion

        #region Project

        public CasProjectType ProjectType { get; set; }

        /// <summary>
        /// The project's options; read from the database the first time they are asked for.
        /// </summary>
        public MtsProjectInfo ProjectInfo
        {
            get
            {
                if (m_ProjectInfo == null)
                    m_ProjectInfo = new MtsProjectInfo(this);
                return m_ProjectInfo;
            }
        }

        /// <summary>
        /// The project file the project was opened from.
        /// </summary>
        public string ProjectFilePath { get; set; }

        /// <summary>
        /// The folder of the project file, ending with a separator.
        /// </summary>
        public string ProjectFolder
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectFilePath))
                    return string.Empty;
                return Path.GetDirectoryName(Path.GetFullPath(ProjectFilePath)) + Path.DirectorySeparatorChar;
            }
        }

        public int BaseLanguageIndex { get; set; }

        public int CurrentLanguageIndex { get; set; }

        public List<MtsLanguageIndexPair> ProjectLanguages { get; set; }

        public List<string> ProcessServerNames { get; set; }

        public CasExtensionManager ExtensionManager { get; set; }

        /// <summary>
        /// The archive side of the project: archive servers, disk sets, storage rules.
        /// </summary>
        public CasArchiveProject ArchiveProject
        {
            get
            {
                if (m_ArchiveProject == null)
                    m_ArchiveProject = new CasArchiveProject(this);
                return m_ArchiveProject;
            }
            set
            {
                m_ArchiveProject = value;
            }
        }

        private CasArchiveProject m_ArchiveProject;
        private CasLibraryProject m_LibraryProject;
        private MtsRequestManager m_RequestManager;

        /// <summary>
        /// The library side of the project: archive places of the bins, attachments.
        /// </summary>
        public CasLibraryProject LibraryProject
        {
            get
            {
                if (m_LibraryProject == null)
                    m_LibraryProject = new CasLibraryProject(this);
                return m_LibraryProject;
            }
            set
            {
                m_LibraryProject = value;
            }
        }

        /// <summary>
        /// The project's requests (asked-for deletes, archives...).
        /// </summary>
        public MtsRequestManager RequestManager
        {
            get
            {
                if (m_RequestManager == null)
                    m_RequestManager = new MtsRequestManager(this);
                return m_RequestManager;
            }
        }

        /// <summary>
        /// The application's connection hub to the servers (archive, process, MSS); null when
        /// no application informer is registered.
        /// </summary>
        public Elnenor.Servers.CasTalker Talker
        {
            get
            {
                IApplicationInformer informer = Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>();
                return informer == null ? null : informer.Talker;
            }
        }

        /// <summary>
        /// How thumbnails of the project's files are made.
        /// </summary>
        public MtsThumbnailOptions ThumbnailOptions { get; set; } = new MtsThumbnailOptions();

        /// <summary>
        /// Writes the project's own values into its options and, with save, stores them.
        /// </summary>
        public void PutProjectValues(bool save)
        {
            ProjectInfo.SetValue(MtsProjectPropertyKeys.ID, ObjectID);
            ProjectInfo.SetValue(MtsProjectPropertyKeys.GUID, GUID);
            ProjectInfo.SetValue(MtsProjectPropertyKeys.Name, ObjectName);
            ProjectInfo.SetValue(MtsProjectPropertyKeys.Type, (int)ProjectType);
            ProjectInfo.SetValue(MtsProjectPropertyKeys.DbType, (int)DatabaseType);
            if (Database != null)
            {
                ProjectInfo.SetValue(MtsProjectPropertyKeys.DbConnStr, Database.ConnectionString);
                ProjectInfo.SetValue(MtsProjectPropertyKeys.DbLocation, Database.DbLocation);
            }
            if (save)
                ProjectInfo.SaveToDatabase();
        }

        #endregion

        #region Users

        public CasUser CurrentUser { get; set; }

        private CasGroupCollection m_Groups;

        /// <summary>
        /// The project's groups with their members, read from the database on first use; set it
        /// to give the groups directly. Permissions of a group listed here are decided by its
        /// members here.
        /// </summary>
        public CasGroupCollection Groups
        {
            get
            {
                if (m_Groups == null && Database != null)
                {
                    CasGroupCollection groups = new CasGroupCollection();
                    Database.GroupsGetAll(groups, true);
                    m_Groups = groups;
                }
                return m_Groups;
            }
            set
            {
                m_Groups = value;
            }
        }

        /// <summary>
        /// True when the user working in the project administers it: an administrator, or the
        /// user named as the project's admin.
        /// </summary>
        public bool CurrentUserIsProjectAdmin
        {
            get
            {
                if (CurrentUser == null)
                    return false;
                if (CurrentUser.SecurityLevel == CasSecurityLevel.Administrator)
                    return true;
                string admin = ProjectInfo.GetStrValue(MtsProjectPropertyKeys.ProjectAdmin);
                return !string.IsNullOrEmpty(admin) && (admin == CurrentUser.UserID || string.Equals(admin, CurrentUser.Username, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Decides whether the user (the current one unless the parameter names one) has a right
        /// on an object: 1 when granted, 0 when not. The object's permissions are read first when
        /// asked or not loaded; when the right is missing and a login may be shown, the
        /// application is asked to log in.
        /// </summary>
        public int Authenticate(CasAuthenticateParam param)
        {
            if (param == null || param.obj == null)
                return 0;
            CasUser user = param.User ?? CurrentUser;
            CasObject obj = param.obj;
            if (param.blnReloadSecurity || obj.Security == null)
            {
                if (obj.OwnerProject == null)
                    obj.OwnerProject = this;
                obj.LoadSecurity();
            }
            if (obj.Security.HasPermission(user, param.permissionType))
                return 1;
            if (param.blnShowLoginForm && !param.blnSilentAuthenticate)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                {
                    CasPermission permission = new CasPermission();
                    permission.ObjectID = obj.ObjectID;
                    informer.Login(obj, permission, user);
                }
            }
            return 0;
        }

        #endregion

        #region Fields

        public CasField RootField { get; set; }

        /// <summary>
        /// The group of the fields imported from other projects.
        /// </summary>
        public CasField ImportedRootField { get; set; }

        /// <summary>
        /// The fields whose value a new object gets by default.
        /// </summary>
        public CasFieldCollection FieldsWithSelectedValue { get; set; }

        /// <summary>
        /// The fields applied to each object or asset type, by the type's name
        /// (CasFieldCollection values).
        /// </summary>
        public Hashtable ObjectAppliedFields { get; set; }

        /// <summary>
        /// The fields offered as search criteria.
        /// </summary>
        public CasFieldCollection SelectedCriteriaList { get; set; }

        public bool AutoAddImportedFields
        {
            get { return ProjectInfo.GetBooleanValue("AutoAddImportedFields", true); }
        }

        public bool AutoAddImportedCategories
        {
            get { return ProjectInfo.GetBooleanValue("AutoAddImportedCategories", true); }
        }

        /// <summary>
        /// Reads the field tree and the lists made from it (defaults, applied fields, criteria).
        /// </summary>
        public void LoadProjectFields()
        {
            if (Database == null)
                return;
            RootField = Database.FieldGet(CasStatics.ROOT_FIELD_ID);
            if (RootField == null)
                return;
            Database.FieldsGetAll(RootField);
            ImportedRootField = FindField(CFields.ImportedFields);
            FieldsWithSelectedValue.Clear();
            ObjectAppliedFields.Clear();
            foreach (CasField field in AllFields(RootField))
            {
                if (field.SelectedValue != null && field.Type != CasFieldType.Group)
                    FieldsWithSelectedValue.Add(field);
                foreach (object type in field.ObjectsApplied)
                {
                    string key = type.ToString();
                    CasFieldCollection applied = ObjectAppliedFields[key] as CasFieldCollection;
                    if (applied == null)
                        ObjectAppliedFields[key] = applied = new CasFieldCollection();
                    applied.Add(field);
                }
            }
            SelectedCriteriaList.Clear();
            Database.CriteriaFieldsGetAll(SelectedCriteriaList);
        }

        /// <summary>
        /// The field with an ID in the loaded field tree, or from the database when the tree
        /// doesn't have it.
        /// </summary>
        public CasField FindField(int fieldID)
        {
            CasField field = RootField == null ? null : AllFields(RootField).FirstOrDefault(f => f.ID == fieldID);
            if (field == null && Database != null)
                field = Database.FieldGet(fieldID, true);
            return field;
        }

        /// <summary>
        /// The field with a GUID in the loaded field tree, or from the database.
        /// </summary>
        public CasField FindField(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return null;
            CasField field = RootField == null ? null : AllFields(RootField).FirstOrDefault(f => f.GUID == guid);
            if (field == null && Database != null)
                field = Database.FieldGet(guid);
            return field;
        }

        /// <summary>
        /// A field and every field below it, parents before children.
        /// </summary>
        public static IEnumerable<CasField> AllFields(CasField root)
        {
            if (root == null)
                yield break;
            yield return root;
            if (root.ChildFields == null)
                yield break;
            foreach (CasField child in root.ChildFields)
            {
                foreach (CasField field in AllFields(child))
                    yield return field;
            }
        }

        /// <summary>
        /// Reads the columns of a list field from its stored column list.
        /// </summary>
        public void FieldLoadListColumns(CasField listField)
        {
            if (listField == null || Database == null)
                return;
            object value = Database.FieldPropertiesGet(listField.ID, MtsProjectPropertyKeys.ListTypeFieldColums);
            listField.Columns = new Hashtable();
            if (value == null)
                return;
            foreach (string id in value.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CasField column = FindField(Convert.ToInt32(id));
                if (column != null && !listField.Columns.ContainsKey(column.ID))
                    listField.Columns.Add(column.ID, new CasFieldColumn(column, null, column.ReadOnly, column.Visible));
            }
        }

        /// <summary>
        /// Puts the values of a field's definition package into its default values, so an image
        /// list field offers the package's images.
        /// </summary>
        public void LoadImageListFromFieldPackage(CasField field)
        {
            if (field == null || Database == null || field.DefinitionPackageID <= 0)
                return;
            if (field.DefinitionPackage == null)
                field.DefinitionPackage = Database.FieldDefPackagesGet(field.DefinitionPackageID);
            if (field.DefinitionPackage == null)
                return;
            Database.FieldDefinitionsGet(field.DefinitionPackage);
        }

        #endregion

        #region Categories

        public CasCategory RootCategory { get; set; }

        /// <summary>
        /// The category tree of the project's own categories.
        /// </summary>
        public CasCategory ProjectRootCategory { get; set; }

        /// <summary>
        /// The category tree of the categories imported from other projects.
        /// </summary>
        public CasCategory ImportedRootCategory { get; set; }

        /// <summary>
        /// Reads the category trees.
        /// </summary>
        public void LoadProjectCategories()
        {
            if (Database == null)
                return;
            RootCategory = Database.CategoryGet(CasStatics.ROOT_CAT_ID);
            ProjectRootCategory = Database.CategoryGet(CasStatics.ROOT_PRJCAT_ID);
            ImportedRootCategory = Database.CategoryGet(CasStatics.ROOT_IMPCAT_ID, true);
            if (ProjectRootCategory != null)
                Database.CategoriesGetAll(ProjectRootCategory);
            if (ImportedRootCategory != null)
                Database.CategoriesGetAll(ImportedRootCategory);
            if (RootCategory != null)
            {
                RootCategory.ChildCategories = new CasCategoryCollection();
                foreach (CasCategory root in new[] { ProjectRootCategory, ImportedRootCategory })
                {
                    if (root == null)
                        continue;
                    root.ParentCategory = RootCategory;
                    root.IsDirty = false;
                    RootCategory.ChildCategories.Add(root);
                }
            }
        }

        #endregion

        #region Objects

        /// <summary>
        /// Adds an object of another project (or a new one) to this project, under the parent it
        /// is given, with all its metadata.
        /// </summary>
        public bool AddNewObject(CasObject obj)
        {
            if (Database == null || obj == null)
                return false;
            obj.OwnerProject = this;
            if (obj.ParentObject == null)
                obj.ParentObject = this;
            obj.IsAdded = true;
            return Database.AddObjectWithMetadata(obj);
        }

        /// <summary>
        /// Sets the values computed for an object by the project: the defaults of the fields it
        /// gets, its auto numbers and the fields computed from others.
        /// </summary>
        public void SetDynamicAttributes(CasObject obj)
        {
            if (obj == null)
                return;
            if (obj.Metadata == null)
                obj.Metadata = new CasMetadata(obj);
            obj.Metadata.AddAllDefaultValuedMetadata();
            obj.Metadata.AddAutoNumberAppliedFields();
            obj.Metadata.UpdateDynamicFieldValues();
        }

        /// <summary>
        /// The supported file extensions of the project as a DataSet (for import elsewhere).
        /// </summary>
        public DataSet ReturnSupportedFiles()
        {
            DataSet ds = new DataSet("SupportedFiles");
            DataTable table = ds.Tables.Add("SupportedFiles");
            table.Columns.Add("Extension", typeof(string));
            table.Columns.Add("Type", typeof(int));
            table.Columns.Add("Format", typeof(int));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("System", typeof(bool));
            table.Columns.Add("OpenWithExternal", typeof(bool));
            if (ExtensionManager.ExtensionList == null)
                ExtensionManager.ReloadExtensions();
            foreach (CasExtension ext in ExtensionManager.ExtensionList)
                table.Rows.Add(ext.Extension, (int)ext.Type, (int)ext.Format, ext.Description, ext.System, ext.OpenWithExternal);
            return ds;
        }

        /// <summary>
        /// Replaces the project's supported file extensions with those of a table.
        /// </summary>
        public void ImportSupportedFiles(DataTable table)
        {
            if (Database == null || table == null)
                return;
            Database.SupportedFilesDeleteAll();
            Database.AddExtension(table);
            ExtensionManager.ReloadExtensions();
        }

        #endregion

        #region Opening

        /// <summary>
        /// Opens a project from its database: the project object with the ID (GUID) given, or the
        /// only project of the database when none is given. A PostgreSQL connection string (one
        /// with a Host) opens a CasPostgresqlDatabase. Null when the database can't be reached or
        /// holds no such project.
        /// </summary>
        public static MLProject LoadByConnectionString(string connectionString, string dbLocation, string projectID)
        {
            if (string.IsNullOrEmpty(connectionString))
                return null;
            MLProject project = new MLProject();
            ICasProjectDatabase database = CreateDatabase(connectionString, project);
            if (database == null)
                return null;
            database.DbLocation = dbLocation;
            project.Database = database;
            if (!database.Connect())
            {
                project.Database = null;
                database.Dispose();
                return null;
            }
            if (!project.loadProjectObject(projectID))
            {
                database.Dispose();
                return null;
            }
            project.Load();
            return project;
        }

        /// <summary>
        /// Opens the project a project file points to.
        /// </summary>
        public static MLProject LoadFromFile(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            CasAppOptions file = new CasAppOptions(filePath);
            MLProject project = LoadByConnectionString(file.GetStrValue(MtsProjectPropertyKeys.DbConnStr), file.GetStrValue(MtsProjectPropertyKeys.DbLocation), file.GetStrValue(MtsProjectPropertyKeys.GUID));
            if (project == null)
                return null;
            project.ProjectFilePath = filePath;
            project.ProjectInfo.ProjectFileInfo = file;
            return project;
        }

        /// <summary>
        /// Reads an older (version 2) project file: the project's identity (ID, GUID, name, type)
        /// and connection string.
        /// Its database is read by the importer.
        /// </summary>
        public static MLProject LoadML2Project(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            CasAppOptions file = new CasAppOptions(filePath);
            MLProject project = new MLProject();
            project.ProjectFilePath = filePath;
            project.ConnectionString = file.GetStrValue(MtsProjectPropertyKeys.DbConnStr);
            project.GUID = file.GetStrValue(MtsProjectPropertyKeys.GUID) ?? project.GUID;
            // The importer reads the project object, and then its items, by this ID.
            project.ObjectID = file.GetIntValue(MtsProjectPropertyKeys.ID, project.ObjectID);
            project.ObjectName = file.GetStrValue(MtsProjectPropertyKeys.Name);
            project.ProjectType = (CasProjectType)file.GetIntValue(MtsProjectPropertyKeys.Type, (int)CasProjectType.LIBRARY);
            project.DatabaseType = (CasDatabaseType)file.GetIntValue(MtsProjectPropertyKeys.DbType, (int)CasDatabaseType.SQL);
            project.ProjectInfo.ProjectFileInfo = file;
            return project;
        }

        /// <summary>
        /// The version a project file was written by, or null when the file can't be read.
        /// </summary>
        public static string GetProjectVersion(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            try
            {
                return new CasAppOptions(filePath).GetStrValue(MtsProjectPropertyKeys.Version);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// The database class for a connection string: PostgreSQL for an Npgsql one (Host=...),
        /// SQL Server for any other.
        /// </summary>
        public static ICasProjectDatabase CreateDatabase(string connectionString, MLProject project)
        {
            if (connectionString.IndexOf("Host=", StringComparison.OrdinalIgnoreCase) < 0)
            {
                project.DatabaseType = CasDatabaseType.SQL;
                CasSQLDatabase sqlDatabase = new CasSQLDatabase(connectionString);
                sqlDatabase.OwnerProject = project;
                return sqlDatabase;
            }
            project.DatabaseType = CasDatabaseType.PostgreSQL;
            CasPostgresqlDatabase database = new CasPostgresqlDatabase(connectionString);
            database.OwnerProject = project;
            return database;
        }

        private bool loadProjectObject(string projectID)
        {
            CasObject root = null;
            if (!string.IsNullOrEmpty(projectID))
            {
                int id;
                root = int.TryParse(projectID, out id) ? Database.ObjectGet(id) : Database.ObjectGet(projectID);
            }
            else
            {
                CasObjectCollection projects = Database.ObjectGetByType(CasObjectType.Project);
                if (projects != null && projects.Count > 0)
                    root = projects[0];
            }
            if (root == null || root.ObjectType != CasObjectType.Project)
                return false;
            ObjectID = root.ObjectID;
            GUID = root.GUID;
            root.CopyObjectMembers(this);
            IsAdded = false;
            return true;
        }

        /// <summary>
        /// Reads what an open project keeps in memory: its options and name, its fields,
        /// categories and supported files.
        /// </summary>
        public void Load()
        {
            m_ProjectInfo = null;
            ProjectType = (CasProjectType)ProjectInfo.GetIntValue(MtsProjectPropertyKeys.Type, (int)ProjectType);
            LoadMetadata();
            LoadProjectFields();
            LoadProjectCategories();
            ExtensionManager.ReloadExtensions();
            lock (CasStatics.OpenProjects)
                CasStatics.OpenProjects[GUID] = this;
        }

        #endregion

        public override void Dispose()
        {
            lock (CasStatics.OpenProjects)
                if (GUID != null && CasStatics.OpenProjects[GUID] == this)
                    CasStatics.OpenProjects.Remove(GUID);
            base.Dispose();
            if (Database != null)
                Database.Dispose();
            Database = null;
        }
    }
}
