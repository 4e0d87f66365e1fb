/*
 * Imports a version-2 project into an existing target project by overriding the transfer steps of
 * MtsProjectImporter. The constructor loads the source project and opens its database, and every
 * later step reads through m_SourceProject and m_SourceDB and writes into m_TargetProject and its
 * database. Steps copy users and groups, fields, search criteria, profile files, categories,
 * supported files, project options and the object tree. The item transfer first counts objects for
 * progress reporting, then copies each object depth-first, saving its metadata and properties and
 * freeing its images before it descends into its children. Archive projects adopt the source
 * project's GUID instead of only copying its properties.
 */
using System;
using System.IO;
using System.Data;
using System.IO.Compression;
using Elnenor.MAM.Services;
using Elnenor.Library;
using Elnenor.Library.Enums;


namespace Elnenor.Library
{
    /// Responsible of importing projects of version 2.x
    public sealed class MtsProjectImporter2To3 : MtsProjectImporter
    {
        /// <summary>
        /// Source database, opened by loadSourceDatabase during construction and disposed in
        /// Dispose.
        /// </summary>
        private Elnenor.Library.Database.ICasML2Database m_SourceDB;
        /// <summary>
        /// Assigned inside loadSourceProject before the database is opened, because
        /// loadSourceDatabase reads its connection string.
        /// </summary>
        private MLProject m_SourceProject;
        private MLProject m_TargetProject;
        /// <summary>
        /// Built once in TransferProjectItems from target field 2009; the same instance is appended
        /// by convertMetadata to the metadata of every non-container object.
        /// </summary>
        private CasMetadataItem m_DiskSerialNumItem;

        //used for determining percent
        private int m_TotalItemCount;
        /// <summary>
        /// Incremented once per addObject call, whether or not the save succeeds, and divided by
        /// m_TotalItemCount in calculatePercent.
        /// </summary>
        private int m_CurrentItemNo;

        /// <summary>
        /// Validates the target, then loads the source; exceptions from opening the source database
        /// propagate, and a null result from loadSourceProject becomes a
        /// LoadProjectFailedException.
        /// </summary>
        internal MtsProjectImporter2To3(ImportProjectParams importParams)
            : base(importParams)
        {
            if (importParams.TargetProject == null)
                throw new System.ArgumentNullException("Target project cannot be null.");
            m_TargetProject = importParams.TargetProject;


            //load MtsMediaLibrary instance
            m_SourceProject = loadSourceProject();
            if (m_SourceProject == null)
                throw new LoadProjectFailedException("Cannot load source project. Path=" + importParams.SourceProjectPath);
        }

        /// <summary>
        /// Precondition: m_SourceProject is set. A connection string containing "Host=" anywhere,
        /// in any case, e.g. "host=srv;Database=x", selects the PostgreSQL class; any other string,
        /// or null, selects CasML2Database.
        /// </summary>
        private Elnenor.Library.Database.ICasML2Database loadSourceDatabase()
        {
            Elnenor.Library.Database.ICasML2Database db = null;
            string connstr = null;

            connstr = m_SourceProject.ConnectionString;

            // As MLProject.CreateDatabase: an Npgsql connection string (Host=...) is PostgreSQL's.
            if (connstr != null && connstr.IndexOf("Host=", StringComparison.OrdinalIgnoreCase) >= 0)
                db = new Elnenor.Library.Database.CasML2PostgresqlDatabase(connstr);
            else
                db = new Elnenor.Library.Database.CasML2Database(connstr);
            // A failed connect disposes the half-built database before throwing, so no connection
            // object is returned.
            if (db.Connect() == false)
            {
                db.Dispose();
                throw new InitiProjectDatabaseFailed("Project database cannot be loaded. Path=" + m_ImportParameters.SourceProjectPath);
            }
            return db;
        }

        /// <summary>
        /// Returns null when the project file cannot be loaded or when no root field exists after
        /// the fields are loaded; the field loading below must finish before that check.
        /// </summary>
        private MLProject loadSourceProject()
        {
            MLProject proj = MLProject.LoadML2Project(m_ImportParameters.SourceProjectPath);

            if (proj == null)
                return null;
            // Needed before loadSourceDatabase, which reads m_SourceProject.ConnectionString.
            m_SourceProject = proj;

            m_SourceDB = loadSourceDatabase();
            // The owner project is set before the object, permission and field loads that follow.
            m_SourceDB.OwnerProject = proj;
            m_SourceDB.ML2_ObjectGet(proj);
            m_SourceDB.GetPermissions(proj);
            m_SourceDB.LoadProjectFieldsForML2();
            if (proj.RootField == null)
            {
                proj.Dispose();
                return null;
            }
            return proj;
        }

        /// <summary>
        /// For archive projects only the GUID swap runs; otherwise each project-level property of
        /// the source is written to the target database under the target's GUID.
        /// </summary>
        protected override void PrepareForImport()
        {
            if (m_SourceProject.ProjectType == Elnenor.Library.Enums.CasProjectType.ARCHIVE)
            {
                changeProjectGUID();
                return;
            }

            //************** transfer project properties ******

            m_SourceProject.Properties = m_SourceDB.ObjectPropertiesGetAll(m_SourceProject.GUID);
            //assign received properties to current project
            if (m_SourceProject.Properties != null)
            {
                foreach (string key in m_SourceProject.Properties.Keys)
                {
                    m_TargetProject.Database.ObjectPropertiesSet(m_TargetProject.GUID, key, m_SourceProject.Properties[key]);
                }
            }
            //************** end: transfer project properties ******
        }

        /// <summary>
        /// The target takes the source GUID and keeps a merged property set. Example: target {A:1,
        /// B:2} and source {B:3, C:4} give {A:1, B:3, C:4}. The properties stored under the old
        /// GUID are deleted and the merged set is rewritten under the new one; then the OBJECTS
        /// row, the project info and the project file are updated.
        /// </summary>
        private void changeProjectGUID()
        {
            string srcGuid = m_SourceProject.GUID;
            string targetGuid = m_TargetProject.GUID;
            m_TargetProject.GUID = srcGuid;
            m_TargetProject.Properties = m_TargetProject.Database.ObjectPropertiesGetAll(targetGuid);
            m_SourceProject.Properties = m_SourceDB.ObjectPropertiesGetAll(m_SourceProject.GUID);

            if (m_SourceProject.Properties != null)
            {
                if (m_TargetProject.Properties == null)
                    m_TargetProject.Properties = new System.Collections.Hashtable();

                foreach (string key in m_SourceProject.Properties.Keys)
                {
                    // A source property whose key already exists on the target replaces the
                    // target's value.
                    m_TargetProject.Properties[key] = m_SourceProject.Properties[key];
                }
            }

            // Removes every property row under the old GUID before the merged set is written under
            // the new GUID.
            m_TargetProject.Database.ObjectPropertiesDelete(targetGuid);

            if (m_TargetProject.Properties != null)
            {
                foreach (string key in m_TargetProject.Properties.Keys)
                {
                    m_TargetProject.Database.ObjectPropertiesSet(m_TargetProject.GUID, key, m_TargetProject.Properties[key]);
                }
            }

            // Single quotes are doubled so the GUIDs form valid SQL string literals; a null GUID
            // becomes an empty string.
            int effected = m_TargetProject.Database.ExecuteNonQuery("UPDATE OBJECTS SET GUID='" + (m_TargetProject.GUID ?? "").Replace("'", "''") + "' WHERE GUID='" + (targetGuid ?? "").Replace("'", "''") + "'");

            m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.GUID, m_TargetProject.GUID);
            m_TargetProject.ProjectInfo.ProjectFileInfo.SetValue(MtsProjectPropertyKeys.GUID, m_TargetProject.GUID);
            
            // Both the database copy and the encrypted project file are saved so the two agree on
            // the new GUID.
            m_TargetProject.ProjectInfo.SaveToDatabase();
            m_TargetProject.ProjectInfo.ProjectFileInfo.SaveAsEncrypted();
        }
    

        /// <summary>
        /// Users are skipped when they are the anonymous user or when their ID or username already
        /// exists in the target; groups are added with their members except for Everyone. Returns
        /// true in every case that does not throw.
        /// </summary>
        protected override bool TransferUsersAndGroups()
        {
            CasUserCollection users = new CasUserCollection();
            m_SourceDB.ML2_UsersGetAll(users);
            CasGroupCollection groups;

            for (int i = 0; i < users.Count; i++)
            {
                CasUser user = users[i];
                if ((user.UserID == CasStatics.AnonymousUser.UserID) ||
                    (m_TargetProject.Database.UserIsIDExists(user.UserID)) ||
                    (m_TargetProject.Database.UserIsNameExists(user.Username)))
                    continue;
                m_TargetProject.Database.UserAdd(user);
            }

            groups = new CasGroupCollection();
            m_SourceDB.ML2_GroupsGetAll(groups);
            if (groups.Count > 0)
            {
                foreach (CasGroup group in groups)
                {
                    if (group.GroupID == CasStatics.Everyone.GroupID)
                        continue;
                    m_TargetProject.Database.GroupAddWithUsers(group);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the source root field still cannot be loaded. The target reloads
        /// its fields afterwards so that its in-memory field set includes what the field importer
        /// created.
        /// </summary>
        protected override bool TransferFields()
        {
            //** Fields **
            if (m_SourceProject.RootField == null)
                m_SourceDB.LoadProjectFieldsForML2();
            //root field was not loaded
            if (m_SourceProject.RootField == null)
                return false;

            //create field importer
            MtsFCImporter2To3 fieldImporter = new MtsFCImporter2To3(m_SourceProject, m_TargetProject, m_SourceDB);

            //generate fields. it will also generate fields for predefined profile.
            fieldImporter.FieldGetFromTemplate(m_SourceProject, m_TargetProject, m_SourceProject.RootField);
            m_TargetProject.LoadProjectFields();

            return true;
        }        

        /// <summary>
        /// Source criteria fields are looked up by GUID in the target; those with no target field
        /// are dropped silently, and found ones are added only when the selected list lacks that
        /// GUID. The whole list is then checked and written.
        /// </summary>
        protected override bool TransferSearchCriterias()
        {
            CasFieldCollection criteriaFields = new CasFieldCollection();
            CasFieldCollection tempCriteriaFields = new CasFieldCollection();
            m_SourceDB.ML2_CriteriaFieldsGetAll(criteriaFields);
            for (int i = 0; i < criteriaFields.Count; i++)
            {
                CasField field = criteriaFields[i];
                // The target's own field instance is used, not the source one.
                CasField result = m_TargetProject.Database.FieldGet(field.GUID);

                if (result != null)
                    tempCriteriaFields.Add(result);
            }

            foreach (CasField field in tempCriteriaFields)
            {
                if (m_TargetProject.SelectedCriteriaList[field.GUID] == null)
                    m_TargetProject.SelectedCriteriaList.Add(field);
            }

            CasFCHelper.FieldCheckForImport(m_SourceProject, m_TargetProject, m_TargetProject.SelectedCriteriaList);

            m_TargetProject.Database.CriteriaFieldsAdd(m_TargetProject.SelectedCriteriaList);

            return true;
        }           

        /// <summary>
        /// Copies the top-level files of the source Settings\Profiles folder into the target's,
        /// overwriting files with the same name. Paths are joined by plain concatenation, so
        /// ProjectFolder must end with a separator. A missing or empty source folder counts as
        /// success.
        /// </summary>
        protected override bool TransferFieldViewerProperties()
        {
            String source_profileFolder = m_SourceProject.ProjectFolder + "Settings\\Profiles\\";
            try
            {
                if (Directory.Exists(source_profileFolder))
                {
                    String[] files = Directory.GetFiles(source_profileFolder);
                    if (files.Length == 0)
                        return true;

                    String target_profileFolder = m_TargetProject.ProjectFolder + "Settings\\Profiles\\";
                    if (!Directory.Exists(target_profileFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(target_profileFolder);
                        }
                        catch
                        {
                            // Failing to create the target folder aborts the step with false.
                            return false;
                        }
                    }

                    foreach (string file in files)
                    {
                        string targetFile = target_profileFolder + Path.GetFileName(file);
                        try
                        {
                            File.Copy(file, targetFile, true);
                        }
                        catch
                        {
                            // The first failed copy stops the loop; files copied before it remain.
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Other exceptions, such as from listing the folder, are reported through the
                // application informer, and the step still returns true.
                MtsExceptionArg arg = new MtsExceptionArg(ex);
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
            }

            return true;
        }

        /// <summary>
        /// Returns false when the source categories cannot be loaded. Only the children of
        /// ProjectRootCategory and their descendants are added; that root itself is not.
        /// </summary>
        protected override bool TransferCategories()
        {
            if (m_SourceProject.RootCategory == null)
                m_SourceDB.LoadProjectCategories();
            //categories were not loaded
            if (m_SourceProject.RootCategory == null)
                return false;

            for (int i = 0; i < m_SourceProject.ProjectRootCategory.ChildCategories.Count; i++)
            {
                addCategories(m_SourceProject.ProjectRootCategory.ChildCategories[i]);
            }

            return true;
        }

        /// <summary>
        /// Pre-order recursion: each category is added before its children, so a child is never
        /// written before its parent.
        /// </summary>
        private void addCategories(CasCategory cat)
        {
            m_TargetProject.Database.CategoryAddWithID(cat);
            if (cat.ChildCategories != null)
            {
                for (int i = 0; i < cat.ChildCategories.Count; i++)
                {
                    addCategories(cat.ChildCategories[i]);
                }
            }
        }

        /// <summary>
        /// The first table of the "SupportedFilesGetAll" export is imported, then the extension
        /// manager reloads so the target sees the imported list.
        /// </summary>
        protected override bool TransferSupportedFiles()
        {
            DataSet data = new DataSet();
            data = m_SourceDB.ExportTable("SupportedFilesGetAll");

            if (data.Tables[0] != null)
            {
                m_TargetProject.ImportSupportedFiles(data.Tables[0]);
            }

            m_TargetProject.ExtensionManager.ReloadExtensions();
            return true;
        }

        /// <summary>
        /// Snapshots the target's identity, path, owner, admin, template and database settings,
        /// imports every option from the source's encrypted project file, then writes the snapshot
        /// back so those keys keep their target values. Exceptions are reported and return false.
        /// </summary>
        protected override bool TransferProjectProperties()
        {
            try
            {
                DataSet proj = CasAppOptions.ExportOptionsFromEncryptedFile(m_SourceProject.ProjectFilePath);
                DataSet targetprojInfo = m_TargetProject.ProjectInfo.ExportOptionsFromDB();
                object version = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Version);
                object id = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.ID);
                object guid = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.GUID);
                object name = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Name);
                object type = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Type);
                object path = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Path);
                object winOwner = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.WindowsOwner);
                object cd = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.CreatedDate);
                object admin = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.ProjectAdmin);
                object dbtype = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbType);
                object dblocation = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbLocation);
                object dbuser = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbUsername);
                object dbpass = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbPassword);
                object dbConnStr = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbConnStr);
                object templateGuid = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplateGuid);
                object templateLastSynchDate = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplateLastSynchDate);

                object templatePath = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplatePath);
                //update all properties to what is in imported project

                //ML2 project values projectguid, projectid, and version MUST RETAIN!
                //ML3 values e.g DBConnStr MUST RETAIN!
                m_TargetProject.ProjectInfo.ImportOptions(proj);

                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Version, version);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.ID, id);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.GUID, guid);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Name, name);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Type, type);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Path, path);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.WindowsOwner, winOwner);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.CreatedDate, cd);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.ProjectAdmin, admin);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbType, dbtype);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbLocation, dblocation);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbUsername, dbuser);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbPassword, dbpass);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbConnStr, dbConnStr);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplatePath, templatePath);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplateGuid, templateGuid);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplateLastSynchDate, templateLastSynchDate);

                // Saved only after the restore, so the database never holds the source's values
                // for the kept keys.
                m_TargetProject.ProjectInfo.SaveToDatabase();

                if (m_SourceProject.ProjectType == Elnenor.Library.Enums.CasProjectType.ARCHIVE)
                {
                    // For archives, the source's archive server is stored with a leading ";", e.g.
                    // "srv1" becomes ";srv1".
                    string archiveServer = m_SourceProject.ProjectInfo.ProjectFileInfo.GetStrValue("ArchiveServer");
                    m_TargetProject.Database.ObjectPropertiesSet(m_TargetProject.GUID,
                        MtsStorageManagementKeys.ArchiveServers, ";" + archiveServer);
                }
            }
            catch (Exception ex)
            {
                MtsExceptionArg arg = new MtsExceptionArg(ex);
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Progress runs from 0 to 100. A first pass counts all objects and creates one empty
        /// target object per top-level source child, in the same order. A second pass copies each
        /// pair recursively. Throws when target field 2009 is missing.
        /// </summary>
        protected override bool TransferProjectItems()
        {
            //progress variables
            m_ImportParameters.Progress.Current = 0;
            m_ImportParameters.Progress.MaxValue = 100;

            if (m_SourceProject.OwnerProject == null)
                m_SourceProject.OwnerProject = m_SourceProject;

            // Loads the top-level children that both passes iterate.
            m_SourceDB.ML2_ObjectGetChildObjects(m_SourceProject);

            m_TotalItemCount = 0;
            CasObjectCollection srcch = m_SourceProject.ChildObjects;
            CasObjectCollection trgch = new CasObjectCollection();

            for (int i = 0; i < srcch.Count; i++)
            {
                CasObject srcObj = srcch[i];
                CasObject targetObj = new CasObject(m_TargetProject);
                targetObj.OwnerProject = m_TargetProject;

                // Each top-level object counts 1, and childAssetCount adds the nested counts.
                m_TotalItemCount++;
                childAssetCount(srcObj, ref m_TotalItemCount);
                // The child lists loaded for counting are cleared to free memory; addChilds
                // reloads them later.
                if (srcObj.ChildObjects != null)
                    srcObj.ChildObjects.Clear();
                // trgch keeps the index order of srcch, so srcch[i] pairs with trgch[i] in the
                // second loop.
                trgch.Add(targetObj);
            }
            System.GC.Collect(); //collect unused memory
            CasField fld = m_TargetProject.Database.FieldGet(2009);
            // Per the message below, 2009 is the Disk Serial Number field.
            if (fld == null) //applies for create profile as well, if user unselect "Disk Serial Num" field in advanced mode
                throw new System.ArgumentNullException("'Disk Serial Number' field cannot be found.");

            m_DiskSerialNumItem = new CasMetadataItem(fld, null);
            // The target database must be a CasSQLDatabase, or this cast throws
            // InvalidCastException.
            Elnenor.Library.Database.CasSQLDatabase db = (Elnenor.Library.Database.CasSQLDatabase)m_TargetProject.Database;
            // Full-text updating is switched on only for the duration of the object copy.
            db.EnableFullTextUpdate = true;

            for (int i = 0; i < srcch.Count; i++)
            {
                addObject(srcch[i], trgch[i]);
            }
            db.EnableFullTextUpdate = false;

            m_ImportParameters.Progress.Current = 100;
            return true;
        }

        private void childAssetCount(CasObject _containerObj, ref int _assetCount)
        {
            _assetCount = _assetCount + m_SourceDB.ObjectGetChildCount(_containerObj.ObjectID);

            m_SourceDB.ObjectGetChildObjects(_containerObj, 5);
            m_SourceDB.ObjectGetChildObjects(_containerObj, 7);
            for (int i = 0; i < _containerObj.ChildObjects.Count; i++)
            {
                CasObject obj = _containerObj.ChildObjects[i];
                if (obj.ObjectSubType != CasObjectType.GenericBin &&
                    obj.ObjectSubType != CasObjectType.TemplateBin &&
                    obj.ObjectSubType != CasObjectType.DynamicBin &&
                    obj.ObjectSubType != CasObjectType.GenericContainer)
                {
                    _containerObj.ChildObjects.Remove(obj);
                    // After Remove the next element shifts into index i, so i is decremented to
                    // avoid skipping it.
                    i--;
                    continue;
                }
            }

            foreach (CasObject obj in _containerObj.ChildObjects)
            {
                childAssetCount(obj, ref _assetCount);
            }
        }

        /// <summary>
        /// Integer percent, e.g. 3 of 8 items gives 300 / 8 = 37; with Current at 30, Progress
        /// receives 7. When the percent has not grown, only the status message is set. The header
        /// reads "3 / 8".
        /// </summary>
        private void calculatePercent()
        {
            m_ImportParameters.Progress.Header = m_CurrentItemNo.ToString() + " / " + m_TotalItemCount.ToString();
            int percent = ((m_CurrentItemNo * 100) / m_TotalItemCount);
            int prevPercent = (int)m_ImportParameters.Progress.Current;
            if (percent > prevPercent)
                m_ImportParameters.Progress.Progress(percent - prevPercent);
            else
                m_ImportParameters.Progress.Status = Enums.InfoMessage.ImportingItems;
        }

        /// <summary>
        /// Checks cancellation, loads the source with its attributes, copies it into the target and
        /// saves. A failed save returns false at once: no properties are written, no resources are
        /// released and no children are visited. Containers recurse through addChilds, so recursion
        /// depth equals nesting depth.
        /// </summary>
        private bool addObject(CasObject sourceObj, CasObject targetObj)
        {
            CheckCancelStatus();
            m_SourceDB.ML2_LoadObjectWithAtributes(sourceObj, false, true, true, true, true);
            //do some pre actions
            CasObject tempParent = targetObj.ParentObject;
            sourceObj.Copy(targetObj, true);
            targetObj.ParentObject = tempParent;
            targetObj.OwnerProject = m_TargetProject;
            // The GUID is kept so that object properties written below and later lookups use the
            // same identifier as the source.
            targetObj.GUID = sourceObj.GUID;
            targetObj.IsAdded = true;
            targetObj.Properties = sourceObj.Properties;
            bool isContainer = CasObject.CheckIfContainerType(sourceObj.ObjectType);
            // Remaps and marks the metadata before FieldCheckForImport and Save see it.
            convertMetadata(targetObj.Metadata.Items, isContainer);
            CasFCHelper.FieldCheckForImport(m_SourceProject, m_TargetProject, targetObj.Metadata.Items);

            bool isAdded = targetObj.Save();
            // Counted before the success check, so failed objects still advance the progress.
            m_CurrentItemNo++;
            calculatePercent();
            if (isAdded)
            {
                //save properties
                if (targetObj.Properties != null)
                {
                    foreach (string key in targetObj.Properties.Keys)
                    {
                        m_TargetProject.Database.ObjectPropertiesSet(targetObj.GUID, key, targetObj.Properties[key]);
                    }
                }
            }
            else
                return false;
            //release memory for next object
            releaseResources(sourceObj);
            // Thumbnail, storyboard and metadata are freed after the save, before descending into
            // children, to limit memory during deep trees.
            releaseResources(targetObj);

            if (!isContainer)
                return true;

            addChilds(sourceObj, targetObj);
            return true;
        }

        /// <summary>
        /// Marks every item as added and remaps field ID 2000 to 2001. Non-container objects also
        /// receive the shared disk serial number item; a null collection is left unchanged.
        /// </summary>
        private void convertMetadata(CasMetadataItemCollection metadataItems, bool isContainer)
        {
            if (metadataItems == null)
                return;        
            
            for (int i = 0; i < metadataItems.Count; i++)
            {
                CasMetadataItem mt = metadataItems[i];
                mt.IsAdded = true;
                if (mt.Field.ID == 2000)
                    mt.Field.ID = 2001;
            }
            m_DiskSerialNumItem.IsAdded = true;

            if (!isContainer)
                metadataItems.Add(m_DiskSerialNumItem);
        }

        /// <summary>
        /// Reloads the source children from the database, which the counting pass had cleared. Each
        /// target child is created with targetObj as its constructor argument; a child whose save
        /// fails is skipped and its siblings continue.
        /// </summary>
        private void addChilds(CasObject sourceObj, CasObject targetObj)
        {
            m_SourceDB.ML2_ObjectGetChildObjects(sourceObj);
            if ((sourceObj.ChildObjects == null) || (sourceObj.ChildObjects.Count == 0))
                return;

            for (int i = 0; i < sourceObj.ChildObjects.Count; i++)
            {
                CasObject child = (CasObject)sourceObj.ChildObjects[i];
                CasObject newChild = new CasObject(targetObj);
                bool isAdded = addObject(child, newChild);
            }
        }

        /// <summary>
        /// Each resource is disposed and set to null, so a later call does not dispose it again.
        /// </summary>
        private void releaseResources(CasObject obj)
        {
            if (obj.Thumbnail != null)
            {
                obj.Thumbnail.Dispose();
                obj.Thumbnail = null;
            }
            if (obj.Storyboard != null)
            {
                obj.Storyboard.Dispose();
                obj.Storyboard = null;
            }
            if (obj.Metadata != null)
            {
                obj.Metadata.Dispose();
                obj.Metadata = null;
            }
        }

        /// <summary>
        /// Nothing is transferred for this version; the step reports success.
        /// </summary>
        protected override bool TransferTranscodeProfiles()
        {
            return true;
        }

        /// <summary>
        /// Disposes the source database, then the source project. An exception from the first call
        /// skips the second and is swallowed. The target project, supplied through the import
        /// parameters, is not disposed here.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                m_SourceDB.Dispose();
                m_SourceProject.Dispose();
            }
            catch { }
        }
    }    
}
