/*
 * Copies one project into another, with one override per transfer step of MtsProjectImporter:
 * users and groups, fields, search criteria, profile files, categories, supported files, project
 * options, item tree and transcode profiles. The source project is either loaded here from a path,
 * in which case this importer owns it and disposes it, or passed in already open. Item transfer
 * first walks the source tree to count objects for progress. It then copies the tree top-down with
 * addObject, which saves each target object, writes its properties and releases its images, then
 * recurses into containers through addChilds. m_TotalItemCount and m_CurrentItemNo are shared
 * across that recursion to drive calculatePercent.
 */
using System;
using System.IO;
using System.Collections;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.OleDb;


namespace Elnenor.Library
{
    internal class MtsProjectImporter3To3 : MtsProjectImporter
    {
        /// <summary>
        /// Project that data is read from; item transfer loads its child lists and then clears them
        /// again.
        /// </summary>
        private MLProject m_SourceProject;
        /// <summary>
        /// True only when the path-based constructor loaded the source, which tells Dispose to
        /// dispose it.
        /// </summary>
        private bool m_OwnsSourceProject;

        /// <summary>
        /// Project that receives every transferred piece; both constructors require it to be
        /// non-null.
        /// </summary>
        private MLProject m_TargetProject;

        /// <summary>
        /// Number of objects expected in the item copy, filled by TransferProjectItems and
        /// childAssetCount, and used as the divisor in calculatePercent.
        /// </summary>
        private int m_TotalItemCount;
        /// <summary>
        /// Running count of objects handled by addObject, whether or not each save succeeded.
        /// </summary>
        private int m_CurrentItemNo;

        /// <summary>
        /// Opens the source from ImportProjectParams.SourceProjectPath; a load exception is
        /// wrapped, and a null result is also reported as LoadProjectFailedException.
        /// </summary>
        internal MtsProjectImporter3To3(ImportProjectParams importParams)
            : base(importParams)
        {
            if (importParams.TargetProject == null)
            {
                throw new ArgumentNullException("Target project cannot be null.");
            }
            this.m_TargetProject = importParams.TargetProject;

            try
            {
                this.m_SourceProject = MLProject.LoadFromFile(importParams.SourceProjectPath);
                this.m_OwnsSourceProject = true;
            }
            catch (Exception exc)
            {
                throw new LoadProjectFailedException("Cannot load source project. Path=" + importParams.SourceProjectPath, exc);
            }
            if (this.m_SourceProject == null)
            {
                throw new LoadProjectFailedException("Cannot load source project. Path=" + importParams.SourceProjectPath);
            }
        }

        /// <summary>
        /// Uses an already open source project; m_OwnsSourceProject stays false, so Dispose leaves
        /// that project open for its caller.
        /// </summary>
        public MtsProjectImporter3To3(ImportProjectParams importParams, bool loadSourceProject)
            : base(importParams)
        {
            if (importParams.SourceProject == null)
            {
                throw new LoadProjectFailedException("Cannot load source project. Path=" + importParams.SourceProjectPath);
            }
            if (importParams.TargetProject == null)
            {
                throw new ArgumentNullException("Target project cannot be null.");
            }

            this.m_SourceProject = importParams.SourceProject;
            this.m_TargetProject = importParams.TargetProject;            
        }

        #region Transfer Project Users and Groups
        /// <summary>
        /// Users are added only when the target has neither the same ID nor the same username,
        /// which keeps a rerun from duplicating accounts; the anonymous user and the Everyone group
        /// are skipped because they are built-in.
        /// </summary>
        protected override bool TransferUsersAndGroups()
        {
            CasUserCollection targetUsers = new CasUserCollection();
            this.m_SourceProject.Database.UsersGetAll(targetUsers);
            for (int i = 0; i < targetUsers.Count; i++)
            {
                CasUser user = targetUsers[i];
                if (user.UserID == CasStatics.AnonymousUser.UserID)
                {
                    continue;
                }
                if (!this.m_TargetProject.Database.UserIsIDExists(user.UserID) && !this.m_TargetProject.Database.UserIsNameExists(user.Username))
                {
                    this.m_TargetProject.Database.UserAdd(user);
                }
            }

            CasGroupCollection targetGroups = new CasGroupCollection();
            this.m_SourceProject.Database.GroupsGetAll(targetGroups);
            if (targetGroups.Count > 0)
            {
                // Each remaining group is added together with its member list, with no existence
                // check on the target side.
                foreach (CasGroup group in targetGroups)
                {
                    if (group.GroupID != CasStatics.Everyone.GroupID)
                    {
                        this.m_TargetProject.Database.GroupAddWithUsers(group);
                    }
                }
            }
            return true;
        }
        #endregion

        #region Transfer Project Fields
        /// <summary>
        /// Fails only when the source has no field tree; after copying from the root, the target's
        /// fields are reloaded so its in-memory field list reflects what was written.
        /// </summary>
        protected override bool TransferFields()
        {
            this.m_SourceProject.LoadProjectFields();
            if (this.m_SourceProject.RootField == null)
            {
                return false;
            }

            CasFCHelper.FieldGetFromTemplate(this.m_SourceProject, this.m_TargetProject, this.m_SourceProject.RootField);
            this.m_TargetProject.LoadProjectFields();
            return true;
        }
        #endregion

        #region Transfer project search criterias
        /// <summary>
        /// A null criteria list means there is nothing to copy, which still counts as success.
        /// </summary>
        protected override bool TransferSearchCriterias()
        {
            if (this.m_SourceProject.SelectedCriteriaList == null)
            {
                return true;
            }
            this.m_SourceProject.Database.CriteriaFieldsGetAll(this.m_SourceProject.SelectedCriteriaList);
            foreach (CasField criteriaField in this.m_SourceProject.SelectedCriteriaList)
            {
                // Criteria are matched by field GUID, so a field already selected in the target is
                // not added twice.
                if (this.m_TargetProject.SelectedCriteriaList[criteriaField.GUID] == null)
                {
                    this.m_TargetProject.SelectedCriteriaList.Add(criteriaField);
                }
            }
            // The merged list is checked against target fields before the whole list is written to
            // the target database.
            CasFCHelper.FieldCheckForImport(this.m_SourceProject, this.m_TargetProject, this.m_TargetProject.SelectedCriteriaList);
            this.m_TargetProject.Database.CriteriaFieldsAdd(this.m_TargetProject.SelectedCriteriaList);
            return true;
        }
        #endregion

        #region Transfer Project Field Viewer Properties
        /// <summary>
        /// Copies every file in the source project's Settings\Profiles folder into the same folder
        /// of the target, overwriting files with the same name; ProjectFolder is concatenated
        /// directly, so it must end with a path separator.
        /// </summary>
        protected override bool TransferFieldViewerProperties()
        {
            string projectProfilesFolder = this.m_SourceProject.ProjectFolder + "Settings\\Profiles\\";
            try
            {
                if (Directory.Exists(projectProfilesFolder))
                {
                    string[] profileFiles = Directory.GetFiles(projectProfilesFolder);
                    if (profileFiles.Length == 0)
                    {
                        // A missing or empty profiles folder counts as success.
                        return true;
                    }

                    string targetProjectProfilesFolder = this.m_TargetProject.ProjectFolder + "Settings\\Profiles\\";
                    if (!Directory.Exists(targetProjectProfilesFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(targetProjectProfilesFolder);
                        }
                        catch
                        {
                            // A folder that cannot be created, or any file that cannot be copied,
                            // ends the step with false and leaves the remaining files uncopied.
                            return false;
                        }
                    }
                    foreach (string profileFile in profileFiles)
                    {
                        string targetProfileFile = targetProjectProfilesFolder + Path.GetFileName(profileFile);
                        try
                        {
                            File.Copy(profileFile, targetProfileFile, true);;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Unexpected errors, such as an unreadable source folder, are reported through
                // IApplicationInformer, and the step still returns true.
                Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exc));
            }
            return true;
        }
        #endregion

        #region Transfer Project Categories
        /// <summary>
        /// Categories are loaded only if not already in memory; the step fails only when the source
        /// has no category tree even after loading.
        /// </summary>
        protected override bool TransferCategories()
        {
            if (this.m_SourceProject.RootCategory == null)
            {
                this.m_SourceProject.LoadProjectCategories();
            }
            if (this.m_SourceProject.RootCategory == null)
            {
                return false;
            }
            CasFCHelper.CategoryGetFromTemplate(this.m_SourceProject, this.m_TargetProject);
            return true;
        }
        #endregion

        #region Transfer Supported Files
        /// <summary>
        /// Copies the source's supported-file table into the target, then reloads the target's
        /// extension list so the imported file types take effect.
        /// </summary>
        protected override bool TransferSupportedFiles()
        {
            System.Data.DataSet dsSupportedFiles = new DataSet();
            dsSupportedFiles = this.m_SourceProject.ReturnSupportedFiles();
            if (dsSupportedFiles.Tables[0] != null)
            {
                this.m_TargetProject.ImportSupportedFiles(dsSupportedFiles.Tables[0]);
            }

            this.m_TargetProject.ExtensionManager.ReloadExtensions();
            return true;
        }
        #endregion

        #region Transfer Project Properties
        /// <summary>
        /// Imports all source options into the target, keeps the target's own identity, path,
        /// database connection and template link, then copies archive settings and raw project
        /// properties. Every error is swallowed, so this step always returns true.
        /// </summary>
        protected override bool TransferProjectProperties()
        {
            // Backup target project properties first. 

            try
            {
                // The source options are exported before the import below, which overwrites the
                // target's values, including those backed up next.
                DataSet dsOptionsTable = this.m_SourceProject.ProjectInfo.ExportOptionsFromDB();
                // Backup target project properties first. 
                object targetProjectVersion = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Version);
                object targetProjectID = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.ID);
                object targetProjectGUID = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.GUID);
                object targetProjectName = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Name);
                object targetProjectType = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Type);
                object targetProjectPath = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Path);
                object targetProjectOwner = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.WindowsOwner);
                object targetProjectCreatedDate = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.CreatedDate);
                object targetProjectAdmin = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.ProjectAdmin);
                object targetProjectDbType = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbType);
                object targetProjectDbLocation = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbLocation);
                object targetProjectDbUser = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbUsername);
                object targetProjectDbPassword = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbPassword);
                object targetProjectDbConn = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbConnStr);
                object targetTemplateGuid = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplateGuid);
                object targetTemplateLastSynchDate = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplateLastSynchDate);
                object targetTemplatePath = this.m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplatePath);
                // This import replaces the target values read above; the SetValue calls below put
                // back the saved values so that, for example, the target keeps its own GUID and
                // database connection.
                this.m_TargetProject.ProjectInfo.ImportOptions(dsOptionsTable);
                // Restore target project properties
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Version, targetProjectVersion);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.ID, targetProjectID);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.GUID, targetProjectGUID);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Name, targetProjectName);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Type, targetProjectType);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Path, targetProjectPath);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.WindowsOwner, targetProjectOwner);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.CreatedDate, targetProjectCreatedDate);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.ProjectAdmin, targetProjectAdmin);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbType, targetProjectDbType);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbLocation, targetProjectDbLocation);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbUsername, targetProjectDbUser);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbPassword, targetProjectDbPassword);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbConnStr, targetProjectDbConn);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplatePath, targetTemplatePath);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplateGuid, targetTemplateGuid);
                this.m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplateLastSynchDate, targetTemplateLastSynchDate);
                // Nothing restored above is persisted until this save.
                this.m_TargetProject.ProjectInfo.SaveToDatabase();

                // Copy archive servers, disksets and other archive related options
                object pcsValue = this.m_SourceProject.Database.ObjectPropertiesGet(this.m_SourceProject.GUID, CasStatics.PROCESS_SERVER_NAMES);
                if (pcsValue != null)
                {
                    this.m_TargetProject.Database.ObjectPropertiesSet(this.m_TargetProject.GUID, CasStatics.PROCESS_SERVER_NAMES, pcsValue);
                }
           
                // Archive servers, storage usage, disk sets and ILM settings are copied only when
                // the target is an archive or template project.
                if (this.m_TargetProject.ProjectType == CasProjectType.ARCHIVE || this.m_TargetProject.ProjectType == CasProjectType.TEMPLATE)
                {
                    this.m_TargetProject.ArchiveProject.ArchiveServerList = this.m_SourceProject.ArchiveProject.ArchiveServerList;
                    this.m_TargetProject.ArchiveProject.SaveArchiveServers(true);

                    this.m_TargetProject.ArchiveProject.StorageUsageType = this.m_SourceProject.ArchiveProject.StorageUsageType;
                    // The storage usage type is also stored as an integer object property of the
                    // target project under UsageOfStorage.
                    this.m_TargetProject.Database.ObjectPropertiesSet(this.m_TargetProject.GUID, MtsStorageManagementKeys.UsageOfStorage, (int)this.m_TargetProject.ArchiveProject.StorageUsageType);
                    
                    this.m_TargetProject.ArchiveProject.DiskSetList = this.m_SourceProject.ArchiveProject.DiskSetList;
                    this.m_TargetProject.ArchiveProject.SaveDiskSets(true);

                    this.m_TargetProject.ArchiveProject.ILMOptions = this.m_SourceProject.ArchiveProject.ILMOptions;
                    this.m_TargetProject.ArchiveProject.ILMRuleList = this.m_SourceProject.ArchiveProject.ILMRuleList;
                    this.m_TargetProject.ArchiveProject.SaveILMOptions();
                    this.m_TargetProject.ArchiveProject.SaveILMRules(true);

                    // After saving, the archive and ILM settings are reloaded from the target
                    // database so the target's in-memory values match what was stored.
                    this.m_TargetProject.ArchiveProject.LoadArchiveServerAndDiskSets();
                    this.m_TargetProject.ArchiveProject.LoadILM();
                }

                // Copy other object properties from source to target project object.
                this.m_SourceProject.Properties = this.m_SourceProject.Database.ObjectPropertiesGetAll(this.m_SourceProject.GUID);
                if (this.m_SourceProject.Properties != null && this.m_SourceProject.Properties.Count > 0)
                {
                    this.m_TargetProject.Properties = this.m_SourceProject.Properties;
                    // Every object property of the source project is written under the target
                    // project's GUID, so properties the target already has with the same key are
                    // overwritten.
                    foreach (string propKey in this.m_TargetProject.Properties.Keys)
                    {
                        this.m_TargetProject.Database.ObjectPropertiesSet(this.m_TargetProject.GUID, propKey, this.m_TargetProject.Properties[propKey]);
                    }
                }
                this.m_TargetProject.PutProjectValues(true);
            }
            catch
            { }

            return true;
        }
        #endregion

        /// <summary>
        /// Copies the whole object tree in two passes. The first counts every object for progress
        /// and pairs each top-level source object with a new target object by index. The second
        /// copies each pair with addObject, which recurses through containers.
        /// </summary>
        protected override bool TransferProjectItems()
        {
            // A source project without an owner is made its own owner before its child objects are
            // loaded.
            if (m_SourceProject.OwnerProject == null)
                m_SourceProject.OwnerProject = m_SourceProject;

            m_SourceProject.Database.ObjectGetChildObjects(m_SourceProject);

            m_TotalItemCount = 0;

            //Project Level From
            CasObjectCollection _projObjList = m_SourceProject.ChildObjects;

            //Project Level To
            CasObjectCollection _toProjObjList = new CasObjectCollection();

            foreach(CasObject fromObj in _projObjList)
            {
                CasObject _toObj = new CasObject(m_TargetProject);
                _toObj.OwnerProject = m_TargetProject;

                // Counts the top-level object itself; childAssetCount then adds all objects
                // beneath it.
                m_TotalItemCount++;

                this.childAssetCount(fromObj, ref m_TotalItemCount);

                // The bin and container children loaded only for counting are dropped here;
                // addChilds loads each child list again when it copies that container.
                if (fromObj.ChildObjects != null && fromObj.ChildObjects.Count > 0)
                {
                    fromObj.ChildObjects.Clear();
                }

                // Keeps _toProjObjList in step with _projObjList, so index i in both lists refers
                // to the same top-level object in the second loop.
                _toProjObjList.Add(_toObj);
            }

            System.GC.Collect();

            CasSQLDatabase db = m_TargetProject.Database as CasSQLDatabase;

            if (db != null)
            {
                // Full-text updating is switched on only for an SQL database, only while items are
                // written, and switched off again afterwards.
                db.EnableFullTextUpdate = true;
            }

            for (int i = 0; i < _projObjList.Count; i++)
            {
                CasObject fromObj = _projObjList[i];
                CasObject toObj = _toProjObjList[i];
                this.addObject(fromObj, toObj);
            }

            if (db != null)
            {
                db.EnableFullTextUpdate = false;
            }

            // Progress is forced to 100 at the end, since calculatePercent's integer percentages
            // can stop below it.
            m_ImportParameters.Progress.Current = 100;

            return true;
        }

        /// <summary>
        /// Adds the database child count of a container to _assetCount, then recurses into its
        /// sub-containers. For example, a top-level R with 4 children, one of them a generic bin
        /// holding 2 items, gives 1 + 4 + 2 = 7.
        /// </summary>
        private void childAssetCount(CasObject _containerObj, ref int _assetCount)
        {
            _assetCount += m_SourceProject.Database.ObjectGetChildCount(_containerObj.ObjectID);

            m_SourceProject.Database.ObjectGetChildObjects(_containerObj, CasObjectType.Bin);
            m_SourceProject.Database.ObjectGetChildObjects(_containerObj, CasObjectType.Container);

            // Only generic, template and dynamic bins and generic containers are kept for
            // recursion, since items are already counted by ObjectGetChildCount.
            for (int i = 0; i < _containerObj.ChildObjects.Count; i++)
            {
                CasObject childObj = _containerObj.ChildObjects[i];
                if (childObj.ObjectSubType != CasObjectType.GenericBin && childObj.ObjectSubType != CasObjectType.TemplateBin &&
                    childObj.ObjectSubType != CasObjectType.DynamicBin && childObj.ObjectSubType != CasObjectType.GenericContainer)
                {
                    _containerObj.ChildObjects.Remove(childObj);
                    // Stepping back after Remove keeps the index on the element that has just
                    // shifted into position i.
                    --i;
                }
            }
            
            foreach (CasObject childObj in _containerObj.ChildObjects)
            {
                childAssetCount(childObj, ref _assetCount);
            }
        }

        /// <summary>
        /// Sets the header to "current / total" and advances the progress bar by the difference
        /// from the value already shown. For example, item 3 of 7 gives 300 / 7 = 42 by integer
        /// division; if 28 is shown, it advances by 14.
        /// </summary>
        private void calculatePercent()
        {
            m_ImportParameters.Progress.Header = m_CurrentItemNo.ToString() + " / " + m_TotalItemCount.ToString();

            int _percentTotal = (m_CurrentItemNo * 100) / m_TotalItemCount;

            int _progressUntilNow = (int)m_ImportParameters.Progress.Current;
            if (_percentTotal > _progressUntilNow)
            {
                m_ImportParameters.Progress.Progress(_percentTotal - _progressUntilNow);
            }
            else
            {
                // When the integer percentage has not grown, only the status text is refreshed.
                m_ImportParameters.Progress.Status = InfoMessage.ImportingItems;
            }
        }
                
        /// <summary>
        /// Copies one source object into targetObj, saves it, writes its properties, frees its
        /// images and then recurses into its children if it is a container. A false result means
        /// the save failed, and that object's children are not copied.
        /// </summary>
        private bool addObject(CasObject sourceObj, CasObject targetObj)
        {
            // Cancellation is checked before each object, so a cancel takes effect between objects
            // rather than in the middle of one.
            CheckCancelStatus();
            
            this.copySourceObject(sourceObj, targetObj);
            
            bool result;
            bool isContainer = CasObject.CheckIfContainerType(sourceObj.ObjectType);
            // A template bin is not saved again if the target already has one; addTemplateBin may
            // swap targetObj for the existing bin.
            if (isContainer && sourceObj.ObjectSubType == CasObjectType.TemplateBin)
            {
                result = this.addTemplateBin(sourceObj, ref targetObj);
            }
            else
            {
                result = targetObj.Save();
            }

            // The counter advances before the result check, so failed objects still move progress
            // forward.
            m_CurrentItemNo++;

            this.calculatePercent();

            if (result)
            {               
                if (targetObj.Properties != null)
                {
                    foreach (string propkey in targetObj.Properties.Keys)
                    {
                        // Properties are written after Save, under the target object's GUID, which
                        // copySourceObject set to the source GUID.
                        this.m_TargetProject.Database.ObjectPropertiesSet(targetObj.GUID, propkey, targetObj.Properties[propkey]);
                    }
                }
            }
            else
            {
                return false;
            }
            
            // Images and metadata of both objects are released before the recursion, so a deep
            // tree does not keep them all alive at once.
            this.releaseResources(sourceObj);
            this.releaseResources(targetObj);

            if (!isContainer)
            {
                return true;
            }
            
            this.addChilds(sourceObj, targetObj);

            return true;
        }

        /// <summary>
        /// Prepares targetObj as an insertable copy of sourceObj inside the target project, with
        /// the same GUID, properties and metadata, and with fields and categories mapped to the
        /// target.
        /// </summary>
        private void copySourceObject(CasObject sourceObj, CasObject targetObj)
        {
            // Get attributes to this object
            sourceObj.LoadObjectWithAtributes(false,true,true,true,true,true);

            // Object properties are read for containers only; other objects keep whatever
            // Properties they already have.
            if (CasObject.CheckIfContainerType(sourceObj.ObjectType))
            {
                sourceObj.Properties = this.m_SourceProject.Database.ObjectPropertiesGetAll(sourceObj.GUID);
            }

            // Copy may replace ParentObject, so the parent chosen by the caller is saved here and
            // restored after the copy.
            CasObject tempParent = targetObj.ParentObject;

            // Copy the object from source
            sourceObj.Copy(targetObj, true);

            // Restore the parent object
            targetObj.ParentObject = tempParent;

            // Ensure that object is known to be added and project is target
            targetObj.OwnerProject = this.m_TargetProject;

            // Preserve the source guid
            targetObj.GUID = sourceObj.GUID;
            // Marking the object as added makes Save insert it as a new row in the target.
            targetObj.IsAdded = true;

            // Copy properties if any
            targetObj.Properties = sourceObj.Properties;

            // Make sure all metadata added will be inserted
            convertMetadata(targetObj.Metadata.Items);

            // Validate the fields that will be inserted against target project fields
            CasFCHelper.FieldCheckForImport(this.m_SourceProject, this.m_TargetProject, targetObj.Metadata.Items);
            CasFCHelper.CategoryCheckForImport(this.m_SourceProject, this.m_TargetProject, targetObj.Categories);
        }

        /// <summary>
        /// Sets the metadata to added so that the targeted save will force
        /// save for all of the field content. This is needed because a
        /// targeted save ignores item that are not flagged that they are
        /// changed or added.
        /// </summary>
        /// <param name="metadataItems">The metadata collection to be iterated</param>
        private void convertMetadata(CasMetadataItemCollection metadataItems)
        {
            if (metadataItems == null)
            {
                return;
            }

            foreach (CasMetadataItem item in metadataItems)
            {
                item.IsAdded = true;
            }
        }

        /// <summary>
        /// Loads all children of a container, of every type, and copies each one under targetObj; a
        /// failed child does not stop its siblings.
        /// </summary>
        private void addChilds(CasObject sourceObj, CasObject targetObj)
        {
            // Verify if theres object to copy childs
            this.m_SourceProject.Database.ObjectGetChildObjects(sourceObj);
            if (sourceObj.ChildObjects == null || sourceObj.ChildObjects.Count == 0)
            {
                return;
            }
            // Copy childs foreach
            for (int i = 0; i < sourceObj.ChildObjects.Count; i++)
            {
                CasObject srcChild = sourceObj.ChildObjects[i];
                // The new target child is built with targetObj, which becomes the default parent
                // that copySourceObject restores after the copy.
                CasObject trgChild = new CasObject(targetObj);
                bool result = this.addObject(srcChild, trgChild);
            }
        }

        /// <summary>
        /// Saves the copied template bin only when the target has none; otherwise targetObj is
        /// replaced with the existing bin, so properties and children go into that bin.
        /// </summary>
        private bool addTemplateBin(CasObject sourceTemplateBin, ref CasObject targetObj)
        {
            CasObject trgTemplateBin = this.findTemplateBin(this.m_TargetProject);

            bool result;
            if (trgTemplateBin == null)
            {
                result = targetObj.Save();
            }
            else
            {
                targetObj = trgTemplateBin;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns the first template bin stored in the project, or null if there is none.
        /// </summary>
        private CasObject findTemplateBin(MLProject proj)
        {
            CasObjectCollection objs = proj.Database.ObjectGets(CasObjectType.TemplateBin);

            if (objs == null || objs.Count == 0)
            {
                return null;
            }
            return objs[0];
        }

        /// <summary>
        /// Disposes and clears the thumbnail, storyboard and metadata, so a released object holds
        /// no disposed references.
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
                // Let this dispose item's image
                obj.Metadata.Dispose();
                obj.Metadata = null;
            }
        }

        /// <summary>
        /// Copies every key of the AV and image transcode profile property sets, which are stored
        /// under fixed object identifiers rather than the project GUID. Keys already in the target
        /// are overwritten.
        /// </summary>
        protected override bool TransferTranscodeProfiles()
        {
            Hashtable avProperties = this.m_SourceProject.Database.ObjectPropertiesGetAll(CasStatics.AV_TRANSCODE_PROFILE);
            if (avProperties != null && avProperties.Count > 0)
            {
                foreach (string keyName in avProperties.Keys)
                {
                    this.m_TargetProject.Database.ObjectPropertiesSet(CasStatics.AV_TRANSCODE_PROFILE, keyName, avProperties[keyName]);
                }
                // Clear only empties the local table after the copy; the target values are already
                // written.
                avProperties.Clear();
            }
            Hashtable imageProperties = this.m_SourceProject.Database.ObjectPropertiesGetAll(CasStatics.IMAGE_TRANSCODE_PROFILE);
            if (imageProperties != null && imageProperties.Count > 0)
            {
                foreach (string keyName in imageProperties.Keys)
                {
                    this.m_TargetProject.Database.ObjectPropertiesSet(CasStatics.IMAGE_TRANSCODE_PROFILE, keyName, imageProperties[keyName]);
                }
                imageProperties.Clear();
            }
            return true;
        }

        /// <summary>
        /// Only a source project loaded by this importer is disposed here, and any error while doing so is ignored.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (this.m_OwnsSourceProject)
                {
                    this.m_SourceProject.Dispose();
                }
            }
            catch
            {
            }
        }
    }
}
