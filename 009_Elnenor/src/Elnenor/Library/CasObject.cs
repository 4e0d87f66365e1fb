using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Elnenor.StorageManagement;

using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Media;
using Elnenor.Utility;
using Elnenor.Library.Database;
using Elnenor.Servers;
using Elnenor.Servers.MPS;
using Elnenor.MAM.QC;
using PridaRex.AI;
using PridaRex.SpeechToText;

namespace Elnenor.Library
{
	/// <summary>
	/// Summary description for CasObject.
	/// </summary>
	public partial class CasObject: IDisposable
	{
		#region Library Options
		/// <summary>
		/// Runs only for library projects and never for container objects. The order matters:
		/// attachments first, then either archiving (which ends the method) or a file signature
		/// job, then transcoding or storyboard and proxy, then QC and transcript for video and
		/// audio, then AI analysis for video and images.
		/// </summary>
		public void DoLibraryOptionsAfterSave()
		{
			if (OwnerProject.ProjectType != Enums.CasProjectType.LIBRARY) return;

			if (CheckIfContainerType(this.ObjectType)) return;

			this.DoAttachmentOptions(this.Metadata.GetFullPath());

			// An archived asset gets its status and source machine stored right away, and none of
			// the later steps run for it.
			if (ShouldArchive(true))
			{
				this.StatusAdd(Elnenor.Library.Enums.CasObjectStatus.Archived);
				OwnerProject.Database.ObjectPropertiesSet(this.GUID, "SourceArchiveMachine", Environment.MachineName);
				this.OwnerProject.Database.ObjectUpdateStatus(this, this.Status); 
				return;
			}
			else if (OwnerProject != null)
			{   // !ShouldArchive
				// A file signature job is only queued when the object is not on the library
				// archive.
				if (!IsOnLibrarArchive())
				{
					OwnerProject.FileSignatureWorker.AddJob(new MtsFileSignatureJob(ObjectID, this.Metadata.GetFullPath(), OwnerProject, ObjectName));
				}
			}

			// Transcoding and proxy settings come from the parent's library options, so
			// ParentObject must be loaded before this method is called.
			if (this.IsTranscodable())
			{
                MtsLibraryOptions options = this.ParentObject.LibraryOptions;
				if (options.IsTranscode)
				{
                    MtsMediaFileOperations.Transcode(this);

					// With transcoding on, the storyboard is only saved when a new asset is
					// created and the source is kept. Otherwise the source this object points to
					// may be replaced or removed.
					if ((options.SaveStoryboard) && (options.AssetCreation == AssetCreationMode.CreateNew) && (!options.DeleteSourceAsset))
					{
						SetAndSaveStoryBoard();
					}
				}
				else
				{
					if (options.SaveStoryboard)
					{
						this.SetAndSaveStoryBoard();
					}
					if (options.SaveProxy)
					{
						// CreateIfNotExist skips assets whose HasArchiveProxy flag is already set.
						// AlwaysCreate makes a new proxy every time.
						if (options.ProxySettings == MtsArchiveProxySettings.AlwaysCreate || (options.ProxySettings == MtsArchiveProxySettings.CreateIfNotExist && !this.Metadata.GetBool((int)FieldID.HasArchiveProxy)))
						{
							MtsMediaFileOperations.CreateProxy(this);
						}
					}
				}
			}

			if (this.AssetType == CasObjectType.Video || this.AssetType == CasObjectType.Audio)
			{
				// If no QC manager is registered, QC is skipped without any error, and the
				// transcript step below still runs.
				IQCManager qcManager = Elnenor.MAM.Services.ServiceLocator.GetService<IQCManager>();
				if (qcManager != null)
				{
					ObmenoQCSettings qcSettings = qcManager.GetSettings(OwnerProject);
					// QC is queued only when it is enabled and verification is on for this asset's
					// own type.
					if (qcSettings.EnableQC && ((this.AssetType == CasObjectType.Video && qcSettings.VerifyVideoFiles)  ||
						(this.AssetType == CasObjectType.Audio && qcSettings.VerifyAudioFiles)))
					{
						qcManager.AddTask(new QCTaskParams() { AssetID = ObjectID, ProjectGUID = OwnerProject.GUID, FilePath = Metadata.GetFullPath() });
					}
				}

				MtsSpeectToTextOptions options = SpeechToTextOptions;
				if (options != null && options.AutoCreateTranscript)
				{
					m_OwnProject.AddSpeechToTextTask(m_intObjectID, SpeechToTextOptions.DefaultLanguage, SpeechToTextOptions.OutputFormats);
				}
			}

			if (this.AssetType == CasObjectType.Video || this.AssetType == CasObjectType.Image)
			{
				MtsAISettings options = AISettings;
				if (options != null)
				{
					// An AI task is added only when at least one kind of analysis is switched on.
					if(options.AnalyzeForVisualConcepts || options.AnalyzeForFace || options.AnalyzeForOCR)
					{
						PridaRex.Utilities.AIUtility.AddAITask(this.OwnerProject.GetAIClient(this.OwnerProject), this, options);
					}
				}
			}
		}
		
		/// <summary>
		/// Any failure here is passed to the application informer, if there is one, and is never
		/// thrown. A failed attachment step does not stop the save.
		/// </summary>
		public void DoAttachmentOptions(string path)
		{
            try
            {
                // The file path is matched against the project's attachment options to get the
                // categories. Archive projects and library projects store these through different
                // calls.
                List<string> categories = OwnerProject.AttachmentOptions.Match(path);
                if (OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                {
                        OwnerProject.ArchiveProject.AddAttachmet(this, categories.ToArray());
                }
                else
                {
                    OwnerProject.LibraryProject.AddAttachment(this, categories.ToArray(), null, 0);
                }
            }
            catch(Exception exception)
            {
                if ( Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>() != null )
                {
                    Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exception));
                }
            }
		}

		/// <summary>
		/// Metadata, the parent and its options are loaded again first, because the storyboard and
		/// proxy steps below read both of them.
		/// </summary>
		public void DoOperationsAfterChangeFileCompleted()
		{
			//reload metadata 
			this.LoadMetadata();
			this.LoadParent();
			this.ParentObject.LoadAllOptions(true);
			bool metadataChanged = false;

			/* storyboard  */
			if (Metadata.GetBool((int)FieldID.NeedStoryboard))
			{
				// The old storyboard and its metadata are removed before the new one is built, so
				// no frames from the old file are left behind.
				DeleteStoryboardAndSbMetadata();
				SetStoryboard();
				SaveStoryboard(ParentObject.StoryboardOptions.SnapshotType);
				metadataChanged = true;
			}

			/* proxy */
			if (Metadata.GetBool((int)FieldID.HasArchiveProxy))
			{
                // The old proxy is deleted before its metadata is cleared and a new proxy is made
                // from the new file.
                OwnerProject.DeleteProxyOfObj(this);
                System.Threading.Thread.Sleep(500);
                RemoveProxyMetadata(this, false);
                MtsMediaFileOperations.CreateProxy(this);
                metadataChanged = true;
			}

			// Metadata is only saved when a storyboard or proxy step has changed it.
			if (metadataChanged)
			{
				Metadata.Save(false);
			}
			// Runs every time, because the file content has changed even when no metadata did.
			ResetChecksum(true);
		}
		#endregion

		#region Storyboard
		public void SetStoryboard()
		{
			MLProject project = OwnerProject;
			project.CreateStoryboard(this);
			PutStoryboardMetadata(this);
		}

		/// <summary>
		/// Metadata is saved and the item is updated after the storyboard is saved, so the
		/// storyboard count and flags written by PutStoryboardMetadata are stored too.
		/// </summary>
		public void SetAndSaveStoryBoard()
		{
			SetStoryboard();
			SaveStoryboard(ParentObject.StoryboardOptions.SnapshotType);
			Metadata.Save(false);
			OwnerProject.UpdateItem(this);
		}
		#endregion

        /// <summary>
        /// reurn if object is transcodable
        /// </summary>
        /// <returns></returns>
        public bool IsTranscodable()
        {
            // Only assets and files of type image, audio, video or sequence count as transcodable.
            // Bins and other object types return false.
            if (this.ObjectType == CasObjectType.Asset || this.ObjectType == CasObjectType.File)
			{         
				if (this.AssetType == CasObjectType.Image   ||
					this.AssetType == CasObjectType.Audio	||
					this.AssetType == CasObjectType.Video   ||
					this.AssetType == CasObjectType.Sequence)
				{  
                    return true;
				}
			}
			return false;
        }

        #region Archive Map Information

        /// <summary>
        /// used on archive operations 
        /// </summary>
		public void SaveMap()
		{
			// Children are only saved when the parent saved successfully. The whole tree is walked
			// depth first.
			if (this.Save())
			{
                if (this.ChildObjects != null)
                {
                    if (this.ChildObjects.Count > 0)
                    {
                        foreach (CasObject obj in this.ChildObjects)
                        {
                            obj.SaveMap();
                        }
                    }
                }
			}
		}
        #endregion

        #region BIN_TEMPLATE

        /// <summary>
        /// adds the Bin templates applicable to this object
        /// </summary>
        public void AddBinTemplateMetadata()
        {
            // Without a parent no templates are applied. The parent's properties are always read
            // again from the database here.
            if (ParentObject == null) return;
            ParentObject.Properties = OwnerProject.Database.ObjectPropertiesGetAll(ParentObject.GUID);

            // A bin gets only the bin template. Any other object gets the general asset template
            // first and then the template for its own asset type.
            if (ObjectType == CasObjectType.Bin)
            {
                findAndAddBinTemplate(BinTemplateForBin);
            }
            else
            {
                findAndAddBinTemplate(AssetTemplateForBin);
                switch (AssetType)
                {
                    case CasObjectType.Video:
                        findAndAddBinTemplate(VideoTemplateForBin);
                        break;
                    case CasObjectType.Audio:
                        findAndAddBinTemplate(AudioTemplateForBin);
                        break;
                    case CasObjectType.Image:
                        findAndAddBinTemplate(ImageTemplateForBin);
                        break;
                    case CasObjectType.Document:
                        findAndAddBinTemplate(DocTemplateForBin);
                        break;
                    case CasObjectType.Data:
                        findAndAddBinTemplate(DataTemplateForBin);
                        break;
                    case CasObjectType.Sequence:
                        findAndAddBinTemplate(SequenceTemplateForBin);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// finds and applies Bin|Asset|Video|Audio|etc template applicable to this asset
        /// </summary>
        private void findAndAddBinTemplate(string templateName)
        {
            // at this point OwnerProject.Database connection must be still open

            CasObject templateObj = FindTemplateObject(templateName);

            // ApplyTemplate returns at once when no template is found.
            ApplyTemplate(templateObj);
        }

        /// <summary>
        /// starting with obj itself, up to root - finds BIN_TEMPLATE property 
        /// 
        /// if obj is loaded through library, its full with all properties
        /// otherwise, Properties will be null and them it will be retrieved from database
        /// </summary>
        /// <returns>template object</returns>
        public CasObject FindTemplateObject(string templateName)
        {
            // Walks from this object up to the root and returns the first template ID found. A
            // value on a nearer bin wins over one on a parent.
            object objTemplate = null;
            CasObject obj = this;
            while (obj != null)
            {
                // Properties that are missing or empty are loaded from the database. A null result
                // moves on to the parent.
                if (obj.Properties == null || obj.Properties.Count == 0)
                {
                    obj.Properties = OwnerProject.Database.ObjectPropertiesGetAll(obj.GUID);
                }
                if (obj.Properties == null)
                {
                    obj = obj.ParentObject;
                    continue;
                }
                objTemplate = obj.Properties[templateName];

                if (objTemplate != null)
                {
                    break;
                }
                else
                {
                    obj = obj.ParentObject;
                }
            }

            if (objTemplate == null)
            {
                return null;
            }
            else
            {
                CasObject template = OwnerProject.Database.ObjectGet(System.Convert.ToInt32(objTemplate));
                // A missing or deleted template gives null, so ApplyTemplate applies nothing.
                if (template == null || template.IsDeleted)
                {
                    return null;
                }

                // The template takes this object's project so it can load all its parts from the
                // same database.
                template.OwnerProject = OwnerProject;

                template.LoadWithAllParts(false);

                return template;
            }
        }

        /// <summary>
        /// adding first bj's template set to this template set
        /// </summary>
        public void CopyBinTemplatesTo(CasObject otherObj)
        {
            // Fewer than 5 properties is taken as a partial load, so the target's full set is read
            // again.
            if (otherObj.Properties == null || otherObj.Properties.Count < 5)
            {
                otherObj.Properties = otherObj.OwnerProject.Database.ObjectPropertiesGetAll(otherObj.GUID);
            }
            if (Properties == null)
            {
                Properties = OwnerProject.Database.ObjectPropertiesGetAll(GUID);
            }
            string[] templatePropertyNames = new string[]
            {
                BinTemplateForBin, 
                AssetTemplateForBin, 
                VideoTemplateForBin, 
                AudioTemplateForBin, 
                ImageTemplateForBin, 
                DocTemplateForBin, 
                DataTemplateForBin, 
                SequenceTemplateForBin
            };
            foreach (string templatePropertyName in templatePropertyNames)
            {
                object templateValue = Properties[templatePropertyName];
                // Values already set on the target are kept. Only template names it does not yet
                // have are copied.
                if ( templateValue!= null && !otherObj.Properties.ContainsKey(templatePropertyName))
                {
                    otherObj.Properties.Add(templatePropertyName, templateValue);
                }
            }
        }

        #endregion BIN_TEMPLATES

		#region Template Functions

		/// <summary>
		/// gets matching template for this element and element's type,
		/// and applies these templates to the element
		/// </summary>
		public void AddTemplateMetadata()
		{
            // The template for the object type is applied first and the one for the asset type
            // after it, so the asset type template can overwrite shared fields.
            CasObject template = OwnerProject.Database.TemplateGet(GetTemplateName(this.ObjectType));
            if (template != null && !template.IsDeleted)
            {
                OwnerProject.Database.CategoriedObjectsGetCategories(template, true);
                ApplyTemplate(template);
            }
            // Plain assets have no extra asset type template.
            if (this.AssetType != CasObjectType.Asset)
            {
                template = OwnerProject.Database.TemplateGet(GetTemplateName(this.AssetType));
                if (template != null && !template.IsDeleted)
                {
                    OwnerProject.Database.CategoriedObjectsGetCategories(template, true);
                    ApplyTemplate(template);
                }
            }
		}

		/// <summary>
		/// applies a template to this element, 
		/// e.g. adds template metadata to the element
		/// </summary>
		/// <param name="template"></param>
		public void ApplyTemplate(CasObject template)
		{
  		    if (template == null) return;
			// Versioning follows the template's own setting unless a caller passes one in.
			ApplyTemplate(template, template.Versions.IsMetadataVersioned);
		}

		public void ApplyTemplate(CasObject template, bool isVersioned)
		{
            ApplyTemplate(template, isVersioned, false);
		}

        public void ApplyTemplate(CasObject template, bool isVersioned, bool keepExistingValue)
        {
            if (template == null) return;
            // Metadata versioning is set before any item is added, so the added items follow it.
            Versions.SetMetadataVersioning(isVersioned);
            if (template.Metadata != null)
            {
                if (this.Metadata == null)
                {
                    this.Metadata = new CasMetadata(this);
                }
                foreach (CasMetadataItem item in template.Metadata.Items)
                {
                    if (item.Value == null)
                    {
                        continue;
                    }
                    // Read-only fields are skipped except auto numbers. Their template value is
                    // cleared below so a new number is made.
                    if (item.Field.ReadOnly && item.Field.Type != CasFieldType.AutoNumber)
                    {
                        continue;
                    }
                    // Do not overwrite existing metadata which have been modified already in library for item count.
                    // Only add metadata which has been not modified before or are added in the template now.
                    CasMetadataItem currentItem = Metadata.Items.GetItem(item.Field.ID);
                    // The item count is never taken from a template, so counts already in the
                    // library are not overwritten.
                    if (item.Field.ID == (int)FieldID.ItemCount)
                    {
                        continue;
                    }
                    bool fieldIsNew = true;
                    if (item.Field.Type == CasFieldType.AutoNumber)
                    {
                        item.Value = null;
                        fieldIsNew = false;
                    }
                    else
                    {
                        // A field counts as new when it is not on the object yet or was not added
                        // in this session.
                        fieldIsNew = (currentItem == null || !currentItem.IsAdded);
                    }
                    if (item.Field.Type == CasFieldType.Image)
                    {
                        // Image values are cloned with this object's ID instead of sharing the
                        // template's image item.
                        this.Metadata.AddItem(item.Field.ID, ((MtsMetadataImageItem)item.Value).Clone(this.ObjectID));
                    }
                    else
                    {
                        // do not add a new metadata with value Nill to an existing metadata if keepExistingValue ist true
                        if (keepExistingValue && currentItem != null && currentItem.Value != null && !string.IsNullOrEmpty(currentItem.Value.ToString()))
                        {
                            if (currentItem.IsModified || currentItem.IsAdded)// do not add existing metadata (to keep the dirty flag if letsabe check)
                            {
                                this.Metadata.AddItem(item.Field.ID, item.Value, fieldIsNew);
                            }
                        }
                        else
                        {
                            this.Metadata.AddItem(item.Field.ID, item.Value, fieldIsNew);
                        }
                    }
                }
            }
            if (template.Categories != null && template.Categories.Count > 0)
            {
                if (this.Categories == null)
                {
                    this.Categories = new System.Collections.ArrayList();
                }
                foreach (CasObjectCategory cat in template.Categories)
                {
                    // Categories the object already has are not added twice.
                    if (!this.Categories.Contains(cat))
                    {
                        this.Categories.Add(cat);
                    }
                }
            }
        }
  		#endregion

		#region Status

		/// <summary>
		/// None is only kept when no other flag is set. It is dropped before the first real flag is
		/// added.
		/// </summary>
		public void StatusAdd(CasObjectStatus status)
		{
			if (this.StatusContains(CasObjectStatus.None))
			{
				this.StatusRemove(CasObjectStatus.None);
			}
			this.m_Status |= status;
		}

		/// <summary>
		/// Clearing the last real flag brings back None, so the status never stays at zero.
		/// </summary>
		public void StatusRemove(CasObjectStatus status)
		{
			this.m_Status = (CasObjectStatus)((long)this.m_Status & ~((long)status));
			if ((long)this.m_Status == 0)
			{
				this.StatusAdd(CasObjectStatus.None);
			}
		}

		public void StatusClear()
		{
			this.m_Status = CasObjectStatus.None;
		}

		public bool StatusContains(CasObjectStatus status)
		{
			// True only when every bit of status is set. Passing a combined value tests all of its
			// flags.
			return ((m_Status & status) == (status));
		}

		public void StatusClone(CasObject obj)
		{
			obj.m_Status = this.m_Status;
		}

		/// <summary>
		/// Takes the raw stored value as it is. It does not go through the None handling of
		/// StatusAdd and StatusRemove.
		/// </summary>
		public void StatusSet(int statusValue)
		{
			m_Status = (CasObjectStatus)statusValue;
		}
		#endregion

		#region Export

		/// <summary>
		/// loads the storyboard sets the storyboard.
		/// exports the storyboard to xml file.
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="extension"></param>
		public void ExportStoryBoard(string folder, string extension)
		{
			// The storyboard is loaded when it is missing or empty. Nothing is exported when it is
			// still empty after loading.
			if (this.Storyboard == null || this.Storyboard.Count == 0)
			{
				this.LoadStoryboard();
                if (this.Storyboard == null || this.Storyboard.Count == 0)
                {
                    return;
                }
			}
			this.Storyboard.Export(folder, this.ObjectName, extension);
		}
	#endregion
		#region Change File of asset

		/// <summary>
		/// Change the master asset, delete old proxies, Delete Old Thumbnail, Add new thumbnail, new number of tiem code are added.
		/// If metadata are new then they are added to the library object
		/// </summary>
		/// <param name="obj">CasObject, Asset</param>
		/// <param name="_newPath">string, whole filename with path </param>
		/// <param name="userID">string, user id </param>
		/// <returns></returns>
        public static bool ResetSource(CasObject obj, string _newPath, string userID)
        {
            // With no new path the asset's current path is used. The method returns false when
            // there is no path at all.
            if (_newPath == null)
                _newPath = obj.Metadata.GetFullPath();
            if (_newPath == null)
                return false;

            string stringName = obj.ObjectName;
            CasObject newobj = new CasObject(_newPath, true, obj.OwnerProject, obj.ParentObject);
            if (obj.Metadata == null)
            {
                obj.LoadMetadata();

            }
            // Only copyable fields are moved to the new object before the old metadata is deleted
            // from the database.
            foreach (CasMetadataItem item in obj.Metadata.Items)
            {
                if (!item.Field.Copyable)
                    continue;
                newobj.Metadata.AddItem(item);

            }
            obj.OwnerProject.Database.MetadataDeleteObjMetadata(obj.ObjectID);
            obj.DeleteThumbnail();

            newobj.Metadata.Clone(obj, true);
            
            MasterAssetHelper.ChangeMasterAsset(obj, userID);
            newobj.CopyObjectMembers(obj);
            // The name is put back after the members are copied, so the asset keeps its name and
            // does not take the new file's name.
            obj.ObjectName = stringName;
            return obj.Update();

        }
		/// <summary>
		/// Transfer custom metadata from sourceObj to targetObj.
		/// </summary>
		/// <param name="sourceObj">CasObject, user object with new value.</param>
		/// <param name="targetObj">CasObject, library object, which metadata are updated.</param>
        public static void TransferRealCustomMetadata(CasObject sourceObj, CasObject targetObj, bool transferFileCreationInfo = false)
        {
            CasMetadataItem item;
            int i;

            // Only fields that are both copyable and writable are moved, each as a new item built
            // from field and value.
            for (i = 0; i < sourceObj.Metadata.Items.Count; i++)
            {
                item = sourceObj.Metadata.Items[i];
                if (item.Field.Copyable && !item.Field.ReadOnly)
                {              
                    CasMetadataItem newitemMetadata = new CasMetadataItem(item.Field, item.Value);
                    targetObj.Metadata.AddItem(newitemMetadata);
                }
            }
            if (transferFileCreationInfo)
            {
                targetObj.Metadata.AddItem(1030, sourceObj.Metadata.GetObject((int)FieldID.FileCreationTime));
                targetObj.Metadata.AddItem(1031, sourceObj.Metadata.GetObject((int)FieldID.FileLastWriteTime));                
            }
        }
        /// <summary>
		/// Transfer archive metadata from sourceObj to targetObj.
		/// </summary>
		/// <param name="sourceObj">CasObject, user object with new value.</param>
		/// <param name="targetObj">CasObject, library object, which metadata are updated.</param>
		public static void TransferArchiveMetadata(CasObject sourceObj, CasObject targetObj)
		{
		   	// Archive date and user are only copied when the source belongs to an archive project.
		   	if (sourceObj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
			{
				targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.ArchiveDate));
				targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.ArchiveUser));
			}
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.FullPath));
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem(CFields.Elnenor_File_LocalPath));
			
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.FileName));
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.AssetType));
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.FileCreationTime));
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.FileLastWriteTime));
			// copy asset type and format to new object
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem((int)FieldID.FileSize));
			targetObj.Metadata.AddItem(sourceObj.Metadata.Items.GetItem(CFields.Elnenor_File_CheckSum));
            targetObj.AssetFormat = sourceObj.AssetFormat;
            targetObj.AssetType = sourceObj.AssetType;
            CasMetadataItem item = targetObj.Metadata.Items.GetItem((int)FieldID.IsCheckedOut);
            // The checked-out flag and user are deleted in the database and marked as added, so
            // empty values are still written on save.
            targetObj.OwnerProject.Database.MetadataDelete(item);
			item.IsAdded = true;	// force adding metadata even when it has value Nill
			CasMetadataItem checkedOutByItem = targetObj.Metadata.Items.GetItem((int)FieldID.CheckedoutBy);
			targetObj.OwnerProject.Database.MetadataDelete(checkedOutByItem);
			checkedOutByItem.IsAdded = true;	// force adding metadata even when it has value Nill
		}
	   
		/// <summary>
		/// Transfer custom metadata from sourceObj to targetObj.
		/// </summary>
		/// <param name="sourceObj">CasObject, user object with new value.</param>
		/// <param name="targetObj">CasObject, library object, which metadata are updated.</param>
		/// <param name="transferDirtyMetadata">bool, true if all custom metadata should be transferred. False, if only custom metadata transferred if that metadata are not jet dirty.</param>
		public static void TransferCustomMetadata(CasObject sourceObj, CasObject targetObj, bool transferDirtyMetadata)
		{
			CasMetadataItem item = null;
			for (int i = 0; i < sourceObj.Metadata.Items.Count; i++)
			{
				item = sourceObj.Metadata.Items[i];
                if (item.Field.Copyable)
					{
						if (transferDirtyMetadata)
						{
                            CasMetadataItem newitemMetadata = new CasMetadataItem(item.Field, item.Value);
                            targetObj.Metadata.AddItem(newitemMetadata);
						}
						else
						{
                            CasMetadataItem existingItem = targetObj.Metadata.Items.GetItem(item.Field.ID);
                            // Target values that are already dirty are kept unless
                            // transferDirtyMetadata is set.
                            if (existingItem == null || !existingItem.IsDirty)
                            {
                                CasMetadataItem newItem = new CasMetadataItem(item.Field, item.Value);
                                targetObj.Metadata.AddItem(newItem); 
                            }
						}
					}
			}
            targetObj.Metadata.AddItem(1030, sourceObj.Metadata.GetObject((int)FieldID.FileCreationTime));
            targetObj.Metadata.AddItem(1031, sourceObj.Metadata.GetObject((int)FieldID.FileLastWriteTime));	
			
		}
		/// <summary>
		/// Transfer custom metadata from sourceObj to targetObj.
		/// </summary>
		/// <param name="sourceObj">CasObject, user object with new value.</param>
		/// <param name="targetObj">CasObject, library object, which metadata are updated.</param>
		public static void TransferCustomMetadata(CasObject sourceObj, CasObject targetObj)
        {
			// This overload also takes the source name and copies every copyable field, including
			// read-only ones.
			targetObj.ObjectName = sourceObj.ObjectName;  
			CasMetadataItem item = null;
			for (int i = 0; i < sourceObj.Metadata.Items.Count; i++)
			{
				item = sourceObj.Metadata.Items[i];
                if (item.Field.Copyable)
				{
                    CasMetadataItem newitemMetadata = new CasMetadataItem(item.Field, item.Value);
                    targetObj.Metadata.AddItem(newitemMetadata);
				}
			}
            targetObj.Metadata.AddItem(1030, sourceObj.Metadata.GetObject((int)FieldID.FileCreationTime));
            targetObj.Metadata.AddItem(1031, sourceObj.Metadata.GetObject((int)FieldID.FileLastWriteTime));	
			
		}
		/// <summary>
		/// Change the master asset, delete old proxies, Delete Old Thumbnail, Add new thumbnail, new number of tiem code are added.
		/// If metadata are new then they are added to the library object
		/// </summary>
		/// <param name="obj">CasObject, Asset</param>
		/// <param name="_newPath">string, whole filename with path </param>
		/// <param name="userID">string, user id </param>
		/// <returns></returns>
		public static CasObject ChangeThumbnailAndBaseFileMetadata(CasObject obj, string _newPath, string userID, string windowsUserName, string UNC)
		{
			return ChangeThumbnailAndBaseFileMetadata(obj, _newPath, userID, windowsUserName, UNC, true);
		}

		
		/// <summary>
		/// Same as ChangeThumbnailAndBaseFileMetadata but keeps the thumbnail and does not give
		/// DocumentCreator special treatment. Returns the new master, or null when createMaster is
		/// false or there is no path.
		/// </summary>
		public static CasObject ChangeFileBaseMetadata(CasObject obj, string _newPath, string userID, string windowsUserName, string UNC, bool createMaster)
		{
			if (_newPath == null)
				_newPath = obj.Metadata.GetFullPath();
			if(_newPath == null)
				return null;

			CasObject newobj = new CasObject(_newPath, false, obj.OwnerProject, obj.ParentObject);
			// The parent and its options are loaded when missing, because Analyze on the new
			// object needs them.
			if (obj.ParentObject == null)
			{
				obj.LoadParent();
				obj.LoadAllOptions(true);
			}
			newobj.ParentObject = obj.ParentObject;
			newobj.ObjectName = obj.ObjectName;
			newobj.Analyze();
			// Fewer than 5 items is taken as a partial load, so all metadata is loaded again.
			if (obj.Metadata == null || obj.Metadata.Items.Count < 5)
			{
				obj.LoadMetadata();
			}
			CasMetadataItem item = null;
			for (int j = 0; j < obj.Metadata.Items.Count; j++)
			{
				item = obj.Metadata.Items[j];

				// File-specific fields of the old file are marked deleted. Volume and drive fields
				// and auto numbers are kept, along with anything copyable.
				if (!item.Field.Copyable && 
					item.Field.ID != (int)FieldID.VolumeUsageCount &&
					item.Field.ID != (int)FieldID.VolumeName &&
					item.Field.ID != (int)FieldID.VolumeLabel &&
					item.Field.ID != (int)FieldID.DriveSerialNumber &&
					item.Field.ID != (int)FieldID.DriveSize && 
					item.Field.ID != (int)FieldID.DriveFreeSpace &&
					item.Field.ID != (int)FieldID.DriveUsedSpace &&
					item.Field.Type != CasFieldType.AutoNumber)
					item.IsDeleted = true;
			}

			for (int i = 0; i < newobj.Metadata.Items.Count; i++)
			{
                
				item = newobj.Metadata.Items[i];
				if (item.Field.ForFile)
				{
					obj.Metadata.EnsureAddItem(item.Field.ID,item.Value);
				}
                    
			}		
			// A UNC path, when given, is stored instead of the path the new object found.
			if (UNC != null)
			{
				obj.Metadata.EnsureAddItem((int)FieldID.FullPath, UNC);
				obj.Metadata.EnsureAddItem((int)FieldID.FileName, Path.GetFileName(_newPath));
			}
			else
			{
				obj.Metadata.EnsureAddItem((int)FieldID.FullPath, newobj.Metadata.GetFullPath());
				obj.Metadata.EnsureAddItem((int)FieldID.FileName, Path.GetFileName(_newPath));
			}

			obj.Metadata.EnsureAddItem((int)FieldID.FileSize, newobj.Metadata.GetString((int)FieldID.FileSize));
			obj.Metadata.EnsureAddItem((int)FieldID.AssetType, newobj.Metadata.GetObject((int)FieldID.AssetType));
			obj.Metadata.EnsureAddItem((int)FieldID.FileCreationTime, newobj.Metadata.GetObject((int)FieldID.FileCreationTime));
			obj.Metadata.EnsureAddItem((int)FieldID.FileLastWriteTime, newobj.Metadata.GetObject((int)FieldID.FileLastWriteTime));

			CasObject masterobj = null;
            // The master is changed before the members are copied, so it still refers to the old
            // state of the asset.
            if (createMaster)
            {
                //create new Master
                masterobj = MasterAssetHelper.ChangeMasterAsset(obj, userID);
            }

			newobj.Thumbnail = null;

			/* Copy object members */
			newobj.CopyObjectMembers(obj);
			obj.AssetFormat = newobj.AssetFormat;
			obj.AssetType = newobj.AssetType;
			/* Reset some metadata */
			item = obj.Metadata.Items.GetItem((int)FieldID.IsCheckedOut);
			// The checked-out flag and user are removed from the database and then marked as
			// added, so the cleared values are written on update even when they are empty.
			obj.OwnerProject.Database.MetadataDelete(item);
			item.IsAdded = true;	// force adding metadata even when it has value Nill
			item = obj.Metadata.Items.GetItem((int)FieldID.CheckedoutBy);
			obj.OwnerProject.Database.MetadataDelete(item);
			item.IsAdded = true;	// force adding metadata even when it has value Nill
			CasUser user = obj.OwnerProject.Database.UserGet(userID);
			obj.Update(true, user, windowsUserName);

			return masterobj;


		}

       public static CasObject ChangeThumbnailAndBaseFileMetadata(CasObject obj, string _newPath, string userID, string windowsUserName, string UNC, bool createMaster)
		{
			if (_newPath == null)
				_newPath = obj.Metadata.GetFullPath();
			if(_newPath == null)
				return null;

			CasObject newobj = new CasObject(_newPath, false, obj.OwnerProject, obj.ParentObject);
			if (obj.ParentObject == null)
			{
				obj.LoadParent();
				obj.LoadAllOptions(true);
			}
			newobj.ParentObject = obj.ParentObject;
			newobj.ObjectName = obj.ObjectName;
			newobj.Analyze();
			// The old thumbnail is deleted before the new file's metadata is merged in. The
			// Thumbnail field itself is kept out of the removal below.
			obj.DeleteThumbnail();
			if (obj.Metadata == null || obj.Metadata.Items.Count < 5)
			{
				obj.LoadMetadata();
			}
			CasMetadataItem item = null;
			for (int j = 0; j < obj.Metadata.Items.Count; j++)
			{
				item = obj.Metadata.Items[j];

				if (!item.Field.Copyable && 
					item.Field.ID != (int)FieldID.Thumbnail && 
					item.Field.ID != (int)FieldID.VolumeUsageCount &&
					item.Field.ID != (int)FieldID.VolumeName &&
					item.Field.ID != (int)FieldID.VolumeLabel &&
					item.Field.ID != (int)FieldID.DriveSerialNumber &&
					item.Field.ID != (int)FieldID.DriveSize && 
					item.Field.ID != (int)FieldID.DriveFreeSpace &&
					item.Field.ID != (int)FieldID.DriveUsedSpace &&
                    item.Field.ID != (int)FieldID.DocumentCreator &&
					item.Field.Type != CasFieldType.AutoNumber)
					item.IsDeleted = true;
			}

			for (int i = 0; i < newobj.Metadata.Items.Count; i++)
			{
                
				item = newobj.Metadata.Items[i];
				if (item.Field.ForFile)
				{
					obj.Metadata.EnsureAddItem(item.Field.ID,item.Value);
				}
                    
			}		
			if (UNC != null)
			{
				obj.Metadata.EnsureAddItem((int)FieldID.FullPath, UNC);
				obj.Metadata.EnsureAddItem((int)FieldID.FileName, Path.GetFileName(_newPath));
			}
			else
			{
				obj.Metadata.EnsureAddItem((int)FieldID.FullPath, newobj.Metadata.GetFullPath());
				obj.Metadata.EnsureAddItem((int)FieldID.FileName, Path.GetFileName(_newPath));
			}

			obj.Metadata.EnsureAddItem((int)FieldID.FileSize, newobj.Metadata.GetString((int)FieldID.FileSize));
			obj.Metadata.EnsureAddItem((int)FieldID.AssetType, newobj.Metadata.GetObject((int)FieldID.AssetType));
			obj.Metadata.EnsureAddItem((int)FieldID.FileCreationTime, newobj.Metadata.GetObject((int)FieldID.FileCreationTime));
			obj.Metadata.EnsureAddItem((int)FieldID.FileLastWriteTime, newobj.Metadata.GetObject((int)FieldID.FileLastWriteTime));

			CasObject masterobj = null;
            if (createMaster)
            {
                //create new Master
                masterobj = MasterAssetHelper.ChangeMasterAsset(obj, userID);
            }
			
			/* Copy object members */
			newobj.CopyObjectMembers(obj);
			obj.AssetFormat = newobj.AssetFormat;
			obj.AssetType = newobj.AssetType;
			/* Reset some metadata */
			item = obj.Metadata.Items.GetItem((int)FieldID.IsCheckedOut);
			obj.OwnerProject.Database.MetadataDelete(item);
			item.IsAdded = true;	// force adding metadata even when it has value Nill
			item = obj.Metadata.Items.GetItem((int)FieldID.CheckedoutBy);
			obj.OwnerProject.Database.MetadataDelete(item);
			item.IsAdded = true;	// force adding metadata even when it has value Nill
			CasUser user = obj.OwnerProject.Database.UserGet(userID);
			obj.Update(true, user, windowsUserName);

			return masterobj;


		}
		/// <summary>
		/// Add storyboard metadata 
		/// </summary>
		/// <param name="obj">CasObject Master Asset</param>
		public static void PutStoryboardMetadata(CasObject obj)
		{
			// With no frames, NeedStoryboard is set to false and the count is removed, so no stale
			// count remains.
			if (obj.Storyboard == null || obj.Storyboard.Count == 0)
			{
				obj.Metadata.EnsureAddItem((int)FieldID.NeedStoryboard, false);
				obj.Metadata.DeleteItem((int)FieldID.StoryboardCount);
				return;
			}
			obj.Metadata.EnsureAddItem((int)FieldID.NeedStoryboard, true);
			obj.Metadata.EnsureAddItem((int)FieldID.StoryboardCount, obj.Storyboard.Count);
            obj.Metadata.AddModificationMetadata();
		}

		#endregion

		#region Archive Metadata Functions
		/// <summary>
		/// Removes the double copy metadata.
		/// which = 2 or 3 removes the first double copy
		/// (HasDoubleCopy flag, level, date, user, machine, machine type),
		/// which = 1 or 3 removes the second double copy
		/// (HasDoubleCopy2 flag, date, user).
		/// </summary>
		/// <param name="obj"></param>
		public static void RemoveDoubleCopyMetadata(CasObject obj, int which)
		{
            // which is a two-bit mask. 2 clears the first double copy, 1 the second, and 3 both. 2
            // is subtracted once the first is handled, so only bit 1 is left for the test below.
            if (which-2 >= 0 )
            {
                which -= 2; // use values 0 or 1 from now on

                // The flag is written as false rather than deleted so the asset keeps an explicit
                // "no copy" value.
                obj.Metadata.AddItem((int)FieldID.HasDoubleCopy, false);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyLevel);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyDate);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyUser);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyMachine);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyMachineType);
            }
            if (which - 1 >= 0)
            {
                obj.Metadata.AddItem((int)FieldID.HasDoubleCopy2, false);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyDate2);
                obj.Metadata.DeleteItem((int)FieldID.DoubleCopyUser2);
            }			
		}

		/// <summary>
		/// Remove, OfflineFlag, OfflinePath , OfflineLabel
		/// </summary>
		/// <param name="obj"></param>
		public static void RemoveOfflineMetadata(CasObject obj)
		{
			// IsOffline is written as false, not deleted, and the path, label and availability
			// fields are removed.
			obj.Metadata.AddItem((int)FieldID.IsOffline, false);
			obj.Metadata.DeleteItem((int)FieldID.OfflinePath);
			obj.Metadata.DeleteItem((int)FieldID.OfflineLabel);
			obj.Metadata.DeleteItem((int)FieldID.TGroup1Availability);
			obj.Metadata.DeleteItem((int)FieldID.TGroup2Availability);
		}

		/// <summary>
		/// Removes the OFFLINE metadata from obj if its primary source is not on tape.
		/// </summary>
		/// <param name="obj"></param>
        public static void CheckOfflineStateAndRemoveOfflineMetadata(CasObject obj)
        {
            // Offline metadata is only removed when the primary source is not on tape.
            if (!obj.IsPrimarySourceOnTape())
            {
                RemoveOfflineMetadata(obj);
            }
        }

		/// <summary>
		/// Assign masterinout or markerinout to the timecode of the trimmedObject
		/// </summary>
		/// <param name="trimmedObj">CasObject, trimmed version of an asset</param>
		/// <param name="Job">CasArchiveJob, Archive job, where archive settings are determined.</param>
		public static void ResetTrimmedObjectMetadata(CasObject trimmedObj, CasArchiveJob Job)
		{
			// Runs before the timecodes are read so that the mark points used below are already
			// adjusted for the chosen trim mode.
			trimmedObj.Metadata.AdjustMarkPoints(Job.Trim == MtsTrimMode.MasterInOut);

			// read duration of trimmed file and update metadata
		    double startIn = 0.0;
            bool startInIsEmpty = false;
		    CasTimeCode timeCode;
		    if (Job.Trim == MtsTrimMode.MarkInOut)
		    {
		        timeCode = trimmedObj.Metadata.GetTimeCode((int) FieldID.MARKIN);
            }
		    else
		    {
                trimmedObj.Metadata.AddItem((int) FieldID.IsMarkAdjusted, false);
                timeCode = trimmedObj.Metadata.GetTimeCode((int) FieldID.StartIn);
                startInIsEmpty = (timeCode == null);
            }
            if (timeCode != null) startIn = timeCode.TotalSeconds;

            double startOut = 0.0;
            if (Job.Trim == MtsTrimMode.MarkInOut)
            {
                timeCode = trimmedObj.Metadata.GetTimeCode((int) FieldID.MARKOUT);
            }
            else
            {
                timeCode = trimmedObj.Metadata.GetTimeCode((int) FieldID.StartOut);
            }
            if (timeCode != null) startOut = timeCode.TotalSeconds;
		    double frameRate = trimmedObj.Metadata.GetDouble((int)FieldID.FrameRate);
		    // A missing or zero frame rate falls back to 100 so the timecodes built below always
		    // get a non-zero rate.
		    if (frameRate == 0.0) frameRate = 100.0;
		    // Span of the kept section in seconds, e.g. an in point of 70 s and an out point of 10
		    // s give 60 s.
		    double duration = (startIn - startOut);
            // Only in MasterInOut mode with no StartIn at all does the stored file duration
            // replace a zero span. In MarkInOut mode a zero span is kept.
            if (duration == 0.0 && startInIsEmpty)
            {
                // If Markers are empty, take the duration from the file to fill MARKIN and MARKOUT, too
                duration = trimmedObj.Metadata.GetDouble((int)FieldID.Duration);
            }

            trimmedObj.Metadata.AddItem((int)FieldID.Duration, new CasTimeCode(duration, frameRate));
            // reset start in and out. In the trimmed file they have to be 0 thus start and out point are at the beginning
            trimmedObj.Metadata.AddItem((int)FieldID.StartIn, new CasTimeCode(duration, frameRate));
            trimmedObj.Metadata.AddItem((int)FieldID.StartOut, new CasTimeCode(0, 0.0));
		    
            // update marker in and marker out. Set it to the previously determined duration
		    trimmedObj.Metadata.AddItem((int) FieldID.MARKIN, new CasTimeCode(duration, frameRate));
		    trimmedObj.Metadata.AddItem((int) FieldID.MARKOUT, new CasTimeCode(0, frameRate));

            // finally try to read the metadata from the file
            try
            {
                // The trimmed file is read again so that its own start timecode and length can
                // replace the values taken over from the source. Any failure here leaves the
                // values set above in place.
                CasObjectCollection objs = createFromFile(new FileInfo(trimmedObj.Metadata.GetFullPath()), trimmedObj.ParentObject, false, trimmedObj.OwnerProject);
                if (objs != null && objs.Count > 0)
                {
                    CasObject trimmedDecoObj = objs[0];
                    trimmedDecoObj.Analyze();
                        
                    // test Time Code metadata of file-object 
                    CasTimeCode tcTRimInfoOrg = trimmedDecoObj.Metadata.GetTimeCode((int)FieldID.CU_TSTARTTIMECODE);
                    CasTimeCode tcTRimInfoCopy = trimmedDecoObj.Metadata.GetTimeCode((int)FieldID.Duration);
                    if ((tcTRimInfoOrg != null) && (tcTRimInfoCopy != null))
                    {
                        double frameRateOrg = trimmedDecoObj.Metadata.GetDouble((int)FieldID.FrameRate);
                        // End timecode is the start plus the length, e.g. a start of 3600 s and a
                        // length of 60 s give 3660 s. Both use the file's own frame rate.
                        CasTimeCode tcTRimInfoOut = new CasTimeCode(tcTRimInfoOrg.TotalSeconds + tcTRimInfoCopy.TotalSeconds, frameRateOrg);
                        tcTRimInfoOrg = new CasTimeCode(tcTRimInfoOrg.TotalSeconds, frameRateOrg);
                        trimmedObj.Metadata.AddItem((int)FieldID.CU_TSTARTTIMECODE, tcTRimInfoOrg);
                        trimmedObj.Metadata.AddItem((int)FieldID.CU_TENDTIMECODE, tcTRimInfoOut);
                    }
                }
            }
            catch(Exception) { /* nothing to do */ }
		}
		/// <summary>
		/// Put proxy metadata
		/// </summary>
		/// <param name="obj">CasObject, Master asset</param>
		/// <param name="Job">CasArchiveJob, archive job</param>
		public static void PutProxyMetadata(CasObject obj, CasArchiveJob Job, bool isWebProxy)
		{
			// An empty archive proxy path in the job means no proxy, so the proxy metadata is
			// removed.
			if (!string.IsNullOrEmpty(Job.ArchiveProxyPath))
			{
				PutProxyMetadata(obj, Job.ArchiveProxyPath, Job.LocalArchiveProxyPath, Job.DiskSerialNumber, isWebProxy);
			}
			else
				RemoveProxyMetadata(obj, isWebProxy);


		}
		/// <summary>
		/// Put proxy metadata, overrides the other putproxy metadata
		/// </summary>
		/// <param name="obj">CasObject, Master asset</param>
		/// <param name="strPath">string, shared path of proxy</param>
		/// <param name="localPath">string, local path of proxy.</param>
		/// <param name="diskSerialNumber">long, disk serial number where proxy are stored. It is necessary to check existence of proxy if disk are mounted on drive letter</param>
		public static void PutProxyMetadata(CasObject obj, string strPath, string localPath, long diskSerialNumber, bool isWebProxy)
		{
			FileInfo fileinf = new FileInfo(strPath);
			if (!isWebProxy)
			{
				obj.Metadata.EnsureAddItem((int)FieldID.HasArchiveProxy, true);
				obj.Metadata.EnsureAddItem((int)FieldID.ArchiveProxyPath, strPath);
				obj.Metadata.EnsureAddItem((int)FieldID.ArchiveProxyFileName, Path.GetFileName(strPath));
				obj.Metadata.EnsureAddItem((int)FieldID.ArchiveProxyLocalPath, localPath);
				// The serial number is only stored when it is positive.
				if (diskSerialNumber > 0)
					obj.Metadata.EnsureAddItem((int)FieldID.ArchiveProxySerialNumber, diskSerialNumber);
				// Size and format are only stored when the proxy file exists at the shared path.
				// The format depends on the extension manager knowing the file extension.
				if (fileinf.Exists)
				{
					obj.Metadata.EnsureAddItem((int)FieldID.ArchiveProxyByteSize, fileinf.Length);
					CasExtension ext = obj.OwnerProject.ExtensionManager.FindExtension(Path.GetExtension(strPath));
					obj.Metadata.EnsureAddItem((int)FieldID.ArchiveProxyFormat, (int)ext.Format);
				}
			}
			else
			{
				obj.Metadata.EnsureAddItem((int)FieldID.HasWebProxy, true);
				obj.Metadata.EnsureAddItem((int)FieldID.WebProxyPath, strPath);
				obj.Metadata.EnsureAddItem((int)FieldID.WebProxyFileName, Path.GetFileName(strPath));
				obj.Metadata.EnsureAddItem((int)FieldID.WebProxyLocalPath, localPath);
				if (fileinf.Exists)
				{
					obj.Metadata.EnsureAddItem((int)FieldID.WebProxyByteSize, fileinf.Length);
					CasExtension ext = obj.OwnerProject.ExtensionManager.FindExtension(Path.GetExtension(strPath));
					obj.Metadata.EnsureAddItem((int)FieldID.WebProxyFormat, (int)ext.Format);
				}
			}
		}
		/// <summary>
		/// Remove proxy metadata
		/// </summary>
		/// <param name="obj">CasObject, proxy are removed Metadata</param>
		public static void RemoveProxyMetadata(CasObject obj, bool isWebProxy)
		{
			if (obj == null)
                return;

			if(obj.Metadata == null)
				return;
			if (!isWebProxy)
			{
				// The flag is kept as false and every other field of that proxy kind is deleted.
				// Archive proxies also drop their serial number.
				obj.Metadata.AddItem((int)FieldID.HasArchiveProxy, false);
				obj.Metadata.DeleteItem((int)FieldID.ArchiveProxyPath);
				obj.Metadata.DeleteItem((int)FieldID.ArchiveProxyFileName);
				obj.Metadata.DeleteItem((int)FieldID.ArchiveProxyLocalPath);
				obj.Metadata.DeleteItem((int)FieldID.ArchiveProxyByteSize);
				obj.Metadata.DeleteItem((int)FieldID.ArchiveProxyFormat);
				obj.Metadata.DeleteItem((int)FieldID.ArchiveProxySerialNumber);
			}
			else
			{
				obj.Metadata.AddItem((int)FieldID.HasWebProxy, false);
				obj.Metadata.DeleteItem((int)FieldID.WebProxyPath);
				obj.Metadata.DeleteItem((int)FieldID.WebProxyFileName);
				obj.Metadata.DeleteItem((int)FieldID.WebProxyLocalPath);
				obj.Metadata.DeleteItem((int)FieldID.WebProxyByteSize);
				obj.Metadata.DeleteItem((int)FieldID.WebProxyFormat);
			}
		}
		#endregion 
	}
}
