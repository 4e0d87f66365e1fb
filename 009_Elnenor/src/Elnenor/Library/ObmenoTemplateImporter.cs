/*
 * Copies chosen parts of a source project, used as a template, into a target project.
 * TransferFromTemplate first loads the source's categories and fields. It then runs, in this fixed
 * order, each section whose flag is set in ImportSections: users and groups, fields, categories,
 * supported files, transcode profiles, search criteria, field viewer profiles, properties and
 * project items. Finally it calls Progress.Finish. Each section sets a status message and reports
 * progress through the shared Progress object, and the amounts on its normal path add up to 10.
 * The sections read the source and write the target through the projects' Database objects,
 * CasFCHelper and the projects' own save methods.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime;
using System.Data;
using System.Data.SqlClient;
using System.Windows;

using Elnenor.Servers;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
    public class ObmenoTemplateImporter : IDisposable
    {
        #region member field
        /// <summary>
        /// Supplies the section flags, the two projects and the Progress reporter that every
        /// Transfer method and Cancel use. Progress must not be null.
        /// </summary>
        private ImportProjectParams m_ImportParameters;

        private MLProject m_TargetProject;
        private MLProject m_SourceProject;

        #endregion

        #region constructor
        /// <summary>
        /// The projects are read from importPrm once, here, so replacing them on importPrm later
        /// has no effect on this importer.
        /// </summary>
        public ObmenoTemplateImporter(ImportProjectParams importPrm)
        {
            m_ImportParameters = importPrm;
            m_SourceProject = importPrm.SourceProject;
            m_TargetProject = importPrm.TargetProject;
        }
        #endregion

        #region public properties

        public ImportProjectParams ImportParameters
        {
            get
            {
                return m_ImportParameters;
            }
        }

        #endregion

        #region public methods

        public void TransferFromTemplate()
        {
            // Loaded up front, so TransferCategories finds the source's category tree already
            // present and does not reload it.
            m_SourceProject.LoadProjectCategories();
            m_SourceProject.LoadProjectFields();

            // A section runs only when its flag is set in ImportSections. Fields and categories
            // are called with false, so they are merged into the target's existing ones. Field
            // viewer profiles are called with true, so they overwrite files of the same name.
            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.UsersAndGroups) == Library.Enums.ImportableProjectSections.UsersAndGroups)
            {
                TransferUsersAndGroups();
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.Fields) == Library.Enums.ImportableProjectSections.Fields)
            {
                TransferFields(false);
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.Categories) == Library.Enums.ImportableProjectSections.Categories)
            {
                TransferCategories(false);
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.SupportedFiles) == Library.Enums.ImportableProjectSections.SupportedFiles)
            {
                TransferSupportedFiles();
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.TranscodeProfiles) == Library.Enums.ImportableProjectSections.TranscodeProfiles)
            {
                TransferTranscodeProfiles();
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.SearchCriteriaFields) == Library.Enums.ImportableProjectSections.SearchCriteriaFields)
            {
                TransferSearchCriteria();
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.FieldViewerProperties) == Library.Enums.ImportableProjectSections.FieldViewerProperties)
            {
                TransferFieldViewer(true);
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.Properties) == Library.Enums.ImportableProjectSections.Properties)
            {
                TransferProperties();
            }

            if ((m_ImportParameters.ImportSections & Library.Enums.ImportableProjectSections.ProjectItems) == Library.Enums.ImportableProjectSections.ProjectItems)
            {
                TransferProjectItems();
            }

            m_ImportParameters.Progress.Finish();
        }

        public void TransferUsersAndGroups()
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingUsersAndGroups;
            m_ImportParameters.Progress.Progress(3);
            CasUserCollection users = new CasUserCollection();
            m_SourceProject.Database.UsersGetAll(users);

            for (int i = 0; i < users.Count; i++)
            {
                CasUser user = users[i];

                // The anonymous user is skipped. Any other user is added only when the target has
                // neither its ID nor its username, so a clash on either one keeps the target's
                // user.
                if (user.UserID == CasStatics.AnonymousUser.UserID)
                    continue;

                if (!m_TargetProject.Database.UserIsIDExists(user.UserID) && !m_TargetProject.Database.UserIsNameExists(user.Username))
                {
                    m_TargetProject.Database.UserAdd(user); 
				}
            }

            CasGroupCollection groups = new CasGroupCollection();
            m_SourceProject.Database.GroupsGetAll(groups);

            m_ImportParameters.Progress.Progress(3);
            // Every group except Everyone is written together with its members through
            // GroupAddWithUsers; no existence check is made here.
            if (groups.Count > 0)
            {
                foreach (CasGroup group in groups)
                {
                    if (group.GroupID != CasStatics.Everyone.GroupID)
                    {
                        m_TargetProject.Database.GroupAddWithUsers(group);
                    }
                }
            }
            m_ImportParameters.Progress.Progress(4);
        }

        /// <summary>
        /// Copying or moving source fields into target fields.
        /// </summary>
        /// <param name="forProjectCreation">If the parameter is true, then we are creating a project
        /// via template project. If it set to false (which means we are not creating a new project) 
        /// we are merging fields of two exsisting projects.
        /// </param>
        public void TransferFields(bool forProjectCreation)
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingFields;
            m_ImportParameters.Progress.Progress(5);

            m_SourceProject.LoadProjectFields();

            // A source without fields ends the section after only 5 of its 10 progress units.
            if (m_SourceProject.RootField == null)
                return;

            // For a new project, the source field tree is written as it is, IDs included.
            // Otherwise CasFCHelper merges it into the target's existing fields.
            if (forProjectCreation)
                saveField(m_SourceProject.RootField);
            else
                CasFCHelper.FieldGetFromTemplate(m_SourceProject, m_TargetProject, m_SourceProject.RootField);


            m_ImportParameters.Progress.Progress(5);
        }

        /// <summary>
        /// Writes a field with its ID and then its children, depth first, so each parent is stored
        /// before any of its children.
        /// </summary>
        private void saveField(CasField field)
        {
            m_TargetProject.Database.FieldAddWithID(field);

            if (field.ChildFields != null && field.ChildFields.Count > 0)

            {
                for (int i = 0; i < field.ChildFields.Count; i++)

                    saveField(field.ChildFields[i]);
            }
        }
        public void TransferSearchCriteria()
        {

            m_ImportParameters.Progress.Status = InfoMessage.ImportingSearchCriteria;

            // With no criteria list, all 10 progress units are reported at once.
            if (m_SourceProject.SelectedCriteriaList == null)
            {
                m_ImportParameters.Progress.Progress(10);
                return;
            }

            m_SourceProject.Database.CriteriaFieldsGetAll(m_SourceProject.SelectedCriteriaList);
            m_ImportParameters.Progress.Progress(3);

            // Adds only those source criteria whose GUID the target list lacks, so entries already
            // in the target win. The target's SelectedCriteriaList must not be null.
            foreach (CasField fld in m_SourceProject.SelectedCriteriaList)
            {
                if (m_TargetProject.SelectedCriteriaList[fld.GUID] == null)
                    m_TargetProject.SelectedCriteriaList.Add(fld);
            }

            // The merged list is checked against both projects, and then the whole target list is
            // written to the target database.
            CasFCHelper.FieldCheckForImport(m_SourceProject, m_TargetProject, m_TargetProject.SelectedCriteriaList);
            m_ImportParameters.Progress.Progress(4);

            m_TargetProject.Database.CriteriaFieldsAdd(m_TargetProject.SelectedCriteriaList);
            m_ImportParameters.Progress.Progress(3);

        }
        public void TransferFieldViewer(bool overwrite)
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingFieldViewer;

            // Profiles live in each project's ProjectFolder followed by Settings\Profiles\, so
            // ProjectFolder must end with a path separator.
            string srcFolder = m_SourceProject.ProjectFolder + "Settings\\Profiles\\"; ;
            try
            {
                if (System.IO.Directory.Exists(srcFolder))
                {
                    string[] profileNames = System.IO.Directory.GetFiles(srcFolder);

                    // An empty profiles folder returns without reporting any progress.
                    if (profileNames.Length == 0)
                        return;

                    m_ImportParameters.Progress.Progress(2);
                    string targetFolder = m_TargetProject.ProjectFolder + "Settings\\Profiles\\";

                    if (!System.IO.Directory.Exists(targetFolder))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(targetFolder);
                        }
                        catch
                        {
                            // A failure to create the target folder, or to copy any single
                            // profile, ends the section silently. Profiles copied before the
                            // failure stay in place.
                            return;
                        }
                    }
                    m_ImportParameters.Progress.Progress(2);

                    foreach (string profile in profileNames)
                    {
                        string destFileName = targetFolder + System.IO.Path.GetFileName(profile);
                        try
                        {
                            System.IO.File.Copy(profile, destFileName, overwrite);
                        }
                        catch
                        {
                            return;
                        }
                    }

                    m_ImportParameters.Progress.Progress(6);
                }
                else
                    m_ImportParameters.Progress.Progress(10);
            }
            catch (Exception ex)
            {
                // Other errors, such as a failure to list the source folder, are passed to the
                // application informer.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
            }
        }
        public void TransferCategories(bool forProjectCreation)
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingCategories;

            // Categories are loaded only if they are absent. If the root is still null after
            // loading, the section ends at 3 progress units.
            if (m_SourceProject.RootCategory == null)
                m_SourceProject.LoadProjectCategories();

            m_ImportParameters.Progress.Progress(3);
            if (m_SourceProject.RootCategory == null)
                return;

            // As with fields, true writes the source's category map for a new project, while false
            // merges the categories through CasFCHelper.
            if (forProjectCreation)
                m_SourceProject.RootCategory.SaveMap(m_TargetProject, forProjectCreation);
            else
                CasFCHelper.CategoryGetFromTemplate(m_SourceProject, m_TargetProject);
            m_ImportParameters.Progress.Progress(7);
        }
    
        public void TransferSupportedFiles()
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingExtensions;

            DataSet ds = new DataSet();
            ds = m_SourceProject.ReturnSupportedFiles();
            m_ImportParameters.Progress.Progress(3);

            // Only the first table of the returned DataSet is imported. The target's extension
            // list is then reloaded so that it reflects the imported rows.
            if (ds.Tables[0] != null)
                m_TargetProject.ImportSupportedFiles(ds.Tables[0]);
            m_ImportParameters.Progress.Progress(4);
            m_TargetProject.ExtensionManager.ReloadExtensions();
            m_ImportParameters.Progress.Progress(3);
        }

        /// <summary>
        /// Always throws ArgumentException, and TransferFromTemplate never calls it.
        /// </summary>
        public void TransferDefinitionPackages()
        {
            throw new ArgumentException("Method boş....");
        }

        /// <summary>
        /// Replaces the target's options with the source's while keeping the target's identity,
        /// database connection and template link values. Any exception ends the import of this
        /// section and is reported through the application informer.
        /// </summary>
        public void TransferProperties()
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingProjectProperties;

            try
            {
                DataSet ds = m_SourceProject.ProjectInfo.ExportOptionsFromDB();
                m_ImportParameters.Progress.Progress(2);

                // Order matters here. These 17 target values must be captured before ImportOptions
                // runs and restored before SaveToDatabase; otherwise the source's values would be
                // saved.
                object version = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Version);
                object id = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.ID);
                object guid = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.GUID);
                object name = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Name);
                object type = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Type);
                object path = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.Path);
                object winOwner = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.WindowsOwner);
                object date = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.CreatedDate);
                object adminId = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.ProjectAdmin);
                object dbType = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbType);
                object dbLoc = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbLocation);
                object dbUser = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbUsername);
                object dbPass = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbPassword);
                object connStr = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.DbConnStr);
                object templateGuid = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplateGuid);
                object templateDate = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplateLastSynchDate);
                object templatePath = m_TargetProject.ProjectInfo.GetValue(MtsProjectPropertyKeys.TemplatePath);


                m_TargetProject.ProjectInfo.ImportOptions(ds);
                m_ImportParameters.Progress.Progress(2);

                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Version, version);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.ID, id);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.GUID, guid);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Name, name);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Type, type);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.Path, path);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.WindowsOwner, winOwner);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.CreatedDate, date);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.ProjectAdmin, adminId);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbType, dbType);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbLocation, dbLoc);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbUsername, dbUser);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbPassword, dbPass);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.DbConnStr, connStr);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplatePath, templatePath);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplateGuid, templateGuid);
                m_TargetProject.ProjectInfo.SetValue(MtsProjectPropertyKeys.TemplateLastSynchDate, templateDate);
                m_TargetProject.ProjectInfo.SaveToDatabase();
                m_ImportParameters.Progress.Progress(2);

                // Process server names are copied only when the source has them; otherwise the
                // target keeps its own.
                object value = m_SourceProject.Database.ObjectPropertiesGet(m_SourceProject.GUID, CasStatics.PROCESS_SERVER_NAMES);
                if (value != null)
                    m_TargetProject.Database.ObjectPropertiesSet(m_TargetProject.GUID, CasStatics.PROCESS_SERVER_NAMES, value);

                // Archive and template targets also take the source's archive servers, storage
                // usage, disk sets, ILM options and ILM rules. Each is saved, and then the archive
                // data is reloaded for the target.
                if (m_TargetProject.ProjectType == CasProjectType.ARCHIVE || m_TargetProject.ProjectType == CasProjectType.TEMPLATE)
                {
                    m_TargetProject.ArchiveProject.ArchiveServerList = m_SourceProject.ArchiveProject.ArchiveServerList;
                    m_TargetProject.ArchiveProject.SaveArchiveServers(true);
                    m_TargetProject.ArchiveProject.StorageUsageType = m_SourceProject.ArchiveProject.StorageUsageType;
                    m_TargetProject.Database.ObjectPropertiesSet(m_TargetProject.GUID, MtsStorageManagementKeys.UsageOfStorage, (int)m_TargetProject.ArchiveProject.StorageUsageType);
                    m_TargetProject.ArchiveProject.DiskSetList = m_SourceProject.ArchiveProject.DiskSetList;
                    m_TargetProject.ArchiveProject.SaveDiskSets(true);
                    m_TargetProject.ArchiveProject.ILMOptions = m_SourceProject.ArchiveProject.ILMOptions;
                    m_TargetProject.ArchiveProject.ILMRuleList = m_SourceProject.ArchiveProject.ILMRuleList;
                    m_TargetProject.ArchiveProject.SaveILMOptions();
                    m_TargetProject.ArchiveProject.SaveILMRules(true);
                    m_TargetProject.ArchiveProject.LoadArchiveServerAndDiskSets();
                    m_TargetProject.ArchiveProject.LoadILM();
                }


                // The target's Properties is set to the source's Hashtable itself. Every key is
                // written to the target database, overwriting target properties with the same
                // name.
                m_SourceProject.Properties = m_SourceProject.Database.ObjectPropertiesGetAll(m_SourceProject.GUID);
                if (m_SourceProject.Properties != null && m_SourceProject.Properties.Count > 0)
                {
                    m_TargetProject.Properties = m_SourceProject.Properties;
                    foreach (string key in m_TargetProject.Properties.Keys)
                    {
                        m_TargetProject.Database.ObjectPropertiesSet(m_TargetProject.GUID, key, m_TargetProject.Properties[key]);
                    }
                }

                m_TargetProject.PutProjectValues(true);
                m_ImportParameters.Progress.Progress(4);
            }
            catch (Exception ex)
            {
                // Any exception stops the section partway, so values already saved remain, and the
                // error is reported through the informer.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
            }
        }

        public void TransferProjectItems()
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingItems;
            // A source without an owner is made its own owner before its children are loaded.
            if (m_SourceProject.OwnerProject == null)
                m_SourceProject.OwnerProject = m_SourceProject;

            m_SourceProject.LoadAllChildObjects(true);
            m_ImportParameters.Progress.Progress(4);
            // A target without children takes the source's whole collection. Each top-level object
            // is reparented, every object in the tree is reset to belong to the target, and
            // SaveMap stores them. Afterwards the source's ChildObjects is the same collection.
            if (m_TargetProject.ChildObjects == null)
            {
                m_TargetProject.ChildObjects = m_SourceProject.ChildObjects;
                foreach (CasObject obj in m_TargetProject.ChildObjects)
                    obj.ParentObject = m_TargetProject;

                ResetObjects(m_TargetProject.ChildObjects, true);

                m_TargetProject.SaveMap();
            }
            else
            {
                // Otherwise the source tree is merged object by object, and templates are placed
                // in the target's template bin when one exists.
                CasObject templateBinObj = findTemplateBin(m_TargetProject);
                AddAll(m_SourceProject.ChildObjects, templateBinObj);
            }
            m_ImportParameters.Progress.Progress(6);
        }
        
        /// <summary>
        /// Walks each top-level source object with the target project as its parent.
        /// </summary>
        private void AddAll(CasObjectCollection coll, CasObject templateBinInTarget)
        {
            foreach (CasObject obj in coll)
            {
                AddRecursive(obj, m_TargetProject, templateBinInTarget);
            }
        }

        /// <summary>
        /// Copying objects from the source to the target project.
        /// If an object in source project does not exist in the target project
        /// then it is copied to the target project, too. 
        /// If the target project has an object with the same GUID
        /// then its children are copied into that object.
        /// </summary>
        /// <param name="templateObje"></param>
        /// <param name="parent"></param>
        /// <param name="templateBinInTarget"></param>
        private void AddRecursive(CasObject templateObje, CasObject parent, CasObject templateBinInTarget)
        {
            // Example: the source has a TemplateBin, Bin, holding template T with child C, and the
            // target has its own bin, B. Bin itself is skipped, and T is visited with the project
            // as parent. T is new, so it is added under B. C is then added under T, unless the
            // target already has C's GUID; in that case the existing object becomes the parent of
            // C's children.
            CasObject nextParent = parent;
            CasObject existingObjectInTarget = m_TargetProject.Database.ObjectGet(templateObje.GUID);
            if (templateObje.ObjectSubType != CasObjectType.TemplateBin || templateBinInTarget == null)
            {
                if (existingObjectInTarget == null)
                {
                    // Only objects of type Template are redirected into the bin. Other new objects
                    // keep the parent passed in.
                    if (templateObje.ObjectType == CasObjectType.Template && templateBinInTarget != null)
                        parent = templateBinInTarget;

                    templateObje.ParentObject = parent;

                    // Metadata items are flagged IsAdded, as ResetObjects does for a full copy.
                    foreach (CasMetadataItem item in templateObje.Metadata.Items)
                        item.IsAdded = true;

                    m_TargetProject.AddNewObject(templateObje);
                    nextParent = templateObje;
                }
                else
                    nextParent = existingObjectInTarget;
            }

            if (templateObje.ChildObjects == null)
                return;

            foreach (CasObject child in templateObje.ChildObjects)
                AddRecursive(child, nextParent, templateBinInTarget);
        }

        /// <summary>
        /// Returns the first TemplateBin object found in m_TargetProject's database, or null when
        /// there is none.
        /// </summary>
        private CasObject findTemplateBin(CasObject obj)
        {
            CasObjectCollection templateBins = m_TargetProject.Database.ObjectGets(CasObjectType.TemplateBin);
            if (templateBins == null || templateBins.Count == 0)
                return null;
            return templateBins[0];
        }
        /// <summary>
        /// Prepares a copied tree for the target, depth first. With isSetOwner true, every object
        /// is marked new and owned by the target. In all cases, permissions are cleared and
        /// metadata items are marked added and tied to their object.
        /// </summary>
        private void ResetObjects(CasObjectCollection objColl, bool isSetOwner)
        {
            foreach (CasObject obj in objColl)
            {
                if (isSetOwner)
                {
                    // A new object of the target: SaveMap adds it instead of updating a row of
                    // the source's ID.
                    obj.OwnerProject = m_TargetProject;
                    obj.IsAdded = true;
                }

                // Permissions are emptied, so none of the source's access entries come along with
                // the copied objects.
                if (obj.Security != null && obj.Security.Permissions != null)
                {
                    obj.Security.Permissions.Clear();
                }

                if (obj.Metadata != null && obj.Metadata.Items != null)
                {
                    obj.Metadata.OwnerObject = obj;
                    foreach (CasMetadataItem item in obj.Metadata.Items)
                        item.IsAdded = true;
                }

                if (obj.ChildObjects != null)
                    ResetObjects(obj.ChildObjects, isSetOwner);
            }
        }

        public void TransferTranscodeProfiles()
        {
            m_ImportParameters.Progress.Status = InfoMessage.ImportingTranscodeProfiles;

            // Copies every key stored under AV_TRANSCODE_PROFILE, and then every key under
            // IMAGE_TRANSCODE_PROFILE, to the same owner keys in the target. Target profiles with
            // the same key are overwritten, and others are kept.
            Hashtable profs = m_SourceProject.Database.ObjectPropertiesGetAll(CasStatics.AV_TRANSCODE_PROFILE);
            if (profs != null && profs.Count > 0)
            {
                foreach (string key in profs.Keys)
                    m_TargetProject.Database.ObjectPropertiesSet(CasStatics.AV_TRANSCODE_PROFILE, key, profs[key]);

                profs.Clear();
            }
            m_ImportParameters.Progress.Progress(5);

            profs = m_SourceProject.Database.ObjectPropertiesGetAll(CasStatics.IMAGE_TRANSCODE_PROFILE);
            if (profs != null && profs.Count > 0)
            {
                foreach (string key in profs.Keys)
                    m_TargetProject.Database.ObjectPropertiesSet(CasStatics.IMAGE_TRANSCODE_PROFILE, key, profs[key]);

                profs.Clear();
            }
            m_ImportParameters.Progress.Progress(5);
        }

        #endregion

        #region Idisposeable Impl
        /// <summary>
        /// There is nothing to release; the method exists only to satisfy IDisposable.
        /// </summary>
        public void Dispose()
        {
            return;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Forwards cancellation to the shared Progress object.
        /// </summary>
        public void Cancel()
        {
            m_ImportParameters.Progress.Cancel();
        }
        #endregion
    }
}
