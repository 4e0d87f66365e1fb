using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Text;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.MAM.UI;
using Elnenor.Utility;
using Elnenor.Library.Database;
using Elnenor.Media;
using PridaRex;
using PridaRex.Classes.Utilities;

namespace Elnenor.Library
{
    /// <summary>
    /// An object that represents the metadata of a CasObject instance.
    /// </summary>
    [Serializable]
    public class CasMetadata : IDisposable
	{
		#region Class Members

		//an enumeration containing all CasMetadataItems of this instance
		private CasMetadataItemCollection m_Items;

		//the object this metadata belongs to
		[NonSerialized]
		private CasObject m_OwnerObject;

        private static HashSet<int> s_TCFields = new HashSet<int>{
								1081,
                                1926,  
                                1079,  
                                1080, 
								1077,  
                                1078, 
								8080, 
								8081 };

        public static Func<object, object> CreateFormattedTextPair = CreateRTFTextPair;
		#endregion

		#region Constructor & Destructor
		/// <summary>
		/// Initializes a new empty instance of the CasMetadata class.
		/// </summary>
		public CasMetadata()
		{			
			m_Items = new CasMetadataItemCollection(this);
		}
		/// <summary>
		/// Initializes a new empty instance of the CasMetadata class.
		/// </summary>
		/// <param name="owner">The CasObject instance that will be the owner of this CasMetadata instance.</param>
		public CasMetadata(CasObject owner):this()
		{
			m_OwnerObject  = owner;
		}

        public override string ToString()
        {
            if (m_Items != null) //newly created, nothing added yet.
                return "Metadata Count= " + m_Items.Count.ToString();
            return base.ToString();
        }
		/// <summary>
		/// Added a few generic metadata about the CasObject that this instance belongs to.
		/// </summary>
		public void AddCreationMetadata()
		{
			CasObject obj = OwnerObject;
			if (obj == null)
				return;

			// get the UTC date time now
            DateTime now = OwnerObject.OwnerProject.Database.GetServerDateTime();
            // If the server time cannot be read, local time is used so that the stamps are still
            // set.
            if (now == DateTime.MinValue)   // something seriously wrong 
                now = DateTime.Now;

            // The timecode keeps only the time of day, with the second argument set to 0.
            var time = new CasTimeCode(now.TimeOfDay.Ticks, 0);

            AddItem(1009, obj.ObjectName);
            AddItem(1010, now);
			AddItem(1011, now);
			AddItem(2100, time);
            AddItem(2101, time);

            // add the date and time that the media file was created, which is 
            // same time as to when the object was created.
            if (obj.AssetType == CasObjectType.Audio ||
                obj.AssetType == CasObjectType.Video)
            {
                // The media creation date is set only if it is missing, so a value already present
                // is kept.
                if (GetObject(3100) == null)
                    AddItem(3100, now);
            }

			// MasterAsset is tested inside, but the outer test only admits Asset or File. That
			// inner test is therefore true only for Asset.
			if (obj.ObjectType == CasObjectType.Asset ||
                obj.ObjectType == CasObjectType.File)
			{
                AddItem(1014, false, false);
				if (obj.ObjectType == CasObjectType.Asset || obj.ObjectType == CasObjectType.MasterAsset)
				{
					AddItem(2007, " "); // added to avoid error in searching
					AddItem(2010, false);
					AddItem(2023, false);
					AddItem(1072, false, false);
					AddItem(1073, false, false);
					AddItem(1075, false, false);
					AddItem(1076, false, false);
					AddItem(1074, false, false);
					AddItem(1195, 0);
                    AddItem(1018, 0);
                    AddItem(2041, 0);
                    AddItem(1934, false);
                    AddItem(3928, false);
                    AddItem(3950, false);
                    AddItem(3951, false);
                    AddItem(3952, false);
                    AddItem(3953, false);
				}
                AddItem(1020, System.Environment.UserDomainName+"\\"+System.Environment.UserName);
				if (obj.OwnerProject.CurrentUser != null)
				{
					string username = obj.OwnerProject.CurrentUser.Username;
					AddItem(1012, username);
					AddItem(1013, username);
				}
			}
			else
			{
				if (obj.ObjectType == CasObjectType.Bin && obj.ObjectSubType == CasObjectType.GenericBin)
				{
					AddItem(2007 , " "); // added to avoid error in the searching, 
				}
			}
		}

        public void AddMetadataAfterTranscode()
        {
            CasObject obj = OwnerObject;
            if (obj == null)
                return;

            // get the UTC date time now
            DateTime now = OwnerObject.OwnerProject.Database.GetServerDateTime();
            if (now == DateTime.MinValue)   // something seriously wrong 
                now = DateTime.Now;

            var time = new CasTimeCode(now.TimeOfDay.Ticks, 0);

            AddItem(1010, now);
            AddItem(1011, now);
            AddItem(2100, time);
            AddItem(2101, time);
        }
        
        public void AddModificationMetadata()
		{
            AddModificationMetadata(null, null);
		}
        public void AddModificationMetadata(CasUser user, string windowsUserName)
        {
            // This overload assumes that OwnerObject and OwnerProject are set. Null here throws.
            DateTime now = OwnerObject.OwnerProject.Database.GetServerDateTime();
            if (now == DateTime.MinValue)   // something seriously wrong 
                now = DateTime.Now;
            AddItem(1011, now);
            AddItem(2101, now);
            AddItem(1014, true);

            AddItem(4601, CasStatics.PC_FULLNAME);
            if (string.IsNullOrEmpty(windowsUserName))
                AddItem(4600, System.Environment.UserDomainName + "\\" + System.Environment.UserName);
            else
                AddItem(4600, windowsUserName);

            // The explicit user wins over the project's current user.
            CasUser currentUser = user ?? OwnerObject.OwnerProject.CurrentUser;
            if (currentUser != null)
                AddItem(1013, currentUser.Username);
        }

		/// <summary>
		/// Deletes a CasMetadataItem from this instance.
		/// </summary>
		/// <param name="fieldID">The fieldID of the CasMetadataItem that will be deleted.</param>
		/// <returns>True if the metadata item is deleted successfully. False otherwise.</returns>
		public bool DeleteItem(int fieldID)
		{
			CasMetadataItem m = Items.GetItem(fieldID);
			if (m == null)
			{
				// An item that is not cached is still deleted from the database, using a temporary
				// item for this object.
				m = new CasMetadataItem(new CasField(fieldID), null); 
				m.ObjectID = OwnerObject.ObjectID;
			}else
			{
				Items.Remove(m);
			}
			return OwnerObject.OwnerProject.Database.MetadataDelete(m);
		}

		/// <summary>
		/// Marks the CasmetadataItem for deletion only.
		/// </summary>
		/// <param name="FieldID">The ID of the field that will be removed(Marked for deletion). </param>
		public void MarkRemoved(int FieldID)
		{
			CasMetadataItem item = Items.GetItem(FieldID);
			if (item != null)
				item.IsDeleted = true;
		}

        /// <summary>
        /// Marks the CasmetadataItem for deletion only.
        /// </summary>
        /// <param name="FieldID">The ID of the field that will be removed(Marked for deletion). </param>
        public void MarkRemoved(int FieldID, int langIndex)
        {
            CasMetadataItem item = Items.GetItem(FieldID);
            if (item != null)
            {
                item.LanguageIndex = langIndex;
                item.IsDeleted = true;
            }
        }


        public CasMetadataItem EnsureAddItem(int fieldID, object value)
        {
            CasMetadataItem item = Items.GetItem(fieldID);
            if (item == null)
            {
                item = OwnerObject.OwnerProject.Database.MetadataGet(OwnerObject.ObjectID, fieldID);
                if (item != null)
                {
                    Items.Add(item);
                    item.IsDirty = false;
                    // Reference comparison again: an item read from the database is returned
                    // unchanged only when the very same object is passed in. Otherwise setItem
                    // overwrites its value.
                    if (item.Value == value)
                        return item;
                }
            }
            return setItem(fieldID, value, true);
        }

        internal void AddItemWithoutCheck(CasMetadataItem item)
        {
            Items.AddSimple(item);
        }

        public void AddItem(CasMetadataItem item)
        {
            if (item == null)
                return;

            CasMetadataItem newItem = Items[item.Field.GUID];
            if (newItem == null)
            {
                Items.Add(item);
                return;
            }
            newItem.Value = item.Value;
            newItem.LanguageIndex = item.LanguageIndex;
            // A fake field that receives a real value becomes an added item, so Save inserts it.
            if (newItem.Field.IsFake)
            {
                newItem.Field.IsFake = false;
                newItem.IsAdded = true;
            }
        }
		/// <summary>
		/// Addes a new CasMetadataItem to this instance only.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that this CasMetadataItem will be about.</param>
		/// <param name="value">The new value of the CasMetadataItem that belongs to the field defined by the fieldID.
		/// if a CasMetadataItem of the given field already exists in this CasMetadata instance, it's value will be overwritten.
		/// </param>
		public CasMetadataItem AddItem(int fieldID, object value)
        {
            return setItem(fieldID, value, true);
		}

        public CasMetadataItem AddItem(int fieldID, object value, bool blnOverwrite)
        {
            return setItem(fieldID, value, blnOverwrite);
        }

		/// <summary>
		/// Addes a new CasMetadataItem to this instance only.
		/// </summary>
		/// <param name="fieldGUID">The GUID  of the field that this CasMetadataItem will be about.</param>
		/// <param name="value">The new value of the CasMetadataItem that belongs to the field defined by the fieldGUID.
		/// if a CasMetadataItem of the given field already exists in this CasMetadata instance, it's value will be overwritten.
		/// </param>
		/// <returns></returns>
		public CasMetadataItem AddItem(string fieldGUID, object value)
		{
			return AddItem(fieldGUID, value, true);
		}


		/// <summary>
		/// Addes a new CasMetadataItem to this instance only.
		/// </summary>
		/// <param name="fieldGUID">The GUID  of the field that this CasMetadataItem will be about.</param>
		/// <param name="value">The new value of the CasMetadataItem that belongs to the field defined by the fieldGUID.
		/// if a CasMetadataItem of the given field already exists in this CasMetadata instance, it's value will be overwritten.
		/// </param>
        /// <param name="blnOverwrite">Whether to overwrite an existing value
        /// </param>
		/// <returns></returns>
		public CasMetadataItem AddItem(string fieldGUID, object value, bool blnOverwrite)
		{
            CasField field = null;
            if (OwnerObject.OwnerProject != null)
                field = OwnerObject.OwnerProject.FindField(fieldGUID) ?? OwnerObject.OwnerProject.Database.FieldGet(fieldGUID);
			if (field == null)
 				return null;

			return AddItem(field.ID, value, blnOverwrite);
		}

        /// <summary>
        /// Here a new item is created and added with its value. With overWrite false, an existing
        /// item is returned unchanged.
        /// </summary>
        private CasMetadataItem setItem(int fieldID, object value, bool overWrite)
        { 
			CasMetadataItem item = Items.GetItem(fieldID);
			if (item == null)
			{
                CasField field = null;
                if (OwnerObject.OwnerProject != null)
                    field = OwnerObject.OwnerProject.FindField(fieldID) ?? OwnerObject.OwnerProject.Database.FieldGet(fieldID);
                // When the field is unknown, a read-only placeholder is made: 1010 and 1011 become
                // Date, 2100 and 2101 become Time, and everything else becomes String.
                if (field == null)
                {
                    field = new CasField() { ID = fieldID};
                    if (field.ID == 1010 || field.ID == 1011)
                        field.Type = CasFieldType.Date;
                    else if (field.ID == 2100 || field.ID == 2101)
                        field.Type = CasFieldType.Time;
                    else
                        field.Type = CasFieldType.String;
                    field.ReadOnly = true;
                }
				item = new CasMetadataItem(field, value);
				Items.Add(item);
			}
			else
			{
                if (!overWrite)
                    return item;

				// This compares references. A boxed value that is equal but separately created is
				// still assigned.
				if (item.Value == value)
					return item;
				item.Value = value;
			}
            if (OwnerObject != null)
                item.ObjectID = OwnerObject.ObjectID;

			return item;
        }

        /// <summary>
        /// AddAllDefaultValuedMetadata
        /// </summary>
        public int AddAllDefaultValuedMetadata()
        {
            // The count starts at -1 and is incremented once per applied field. A return of -1
            // therefore means either no owner or project, or no fields applied; with one field
            // applied it returns 0.
            int count = -1;

            CasObject obj = OwnerObject;
            if (obj == null)
                return count;

            MLProject proj = OwnerObject.OwnerProject;
            if (proj == null)
                return count;
            for (int i = 0; i < proj.FieldsWithSelectedValue.Count; i++)
            {
                CasField field = proj.FieldsWithSelectedValue[i];
                if (field.SelectedValue != null)
                {
                    string selectedValueString = field.SelectedValue.ToString();
                    if (selectedValueString.StartsWith("="))  // constructed default
                    {
                        CasFieldCollection dependentFields = MtsCustomNameFormatter.GetDependentFieldsFromExpression(selectedValueString, proj);

                        int lastIndex = i;
                        foreach (CasField dependentField in dependentFields)
                        {
                            // The swap loop reorders FieldsWithSelectedValue so that each field
                            // whose default is an "=" expression comes after the fields it depends
                            // on. The list is cast to List<CasField>, so it must really be one at
                            // runtime or the cast throws.
                            int dependentFieldIndex = proj.FieldsWithSelectedValue.IndexOf(dependentField);
                            if (dependentFieldIndex > lastIndex)
                            {
                                ((List<CasField>)proj.FieldsWithSelectedValue)[dependentFieldIndex] = field;
                                ((List<CasField>)proj.FieldsWithSelectedValue)[lastIndex] = dependentField;
                                lastIndex = dependentFieldIndex;
                            }
                        }

                        // back up one if we're swapping
                        if (lastIndex != i)
                            i--;
                    }
                }
            }

            // Defaults are applied in the reordered sequence, so a constructed value sees the
            // fields it depends on already added.
            foreach (CasField field in proj.FieldsWithSelectedValue)
                if (field.ObjectsApplied.Count >= 1)
                    if (field.ObjectsApplied.Contains(obj.ObjectType) || field.ObjectsApplied.Contains(obj.AssetType.ToString()))
                    {
                        AddItemWithDefaultValue(field);
                        count++;
                    }
            return count;
        }

        public CasMetadataItem AddItemWithDefaultValue(CasField field)
        {
            CasObject obj = OwnerObject;
            if (obj == null)
                return null;

            MLProject proj = obj.OwnerProject;
            object defaultValue = CasField.GetDefaultValue(proj, null, field, obj);

            // Defaults never overwrite an existing item, whether it is found by ID or by GUID.
            if (Items.GetItem(field.ID) != null || Items[field.GUID] != null)
                return null;

            CasMetadataItem mdi = AddItem(field.ID, defaultValue);
            bool isAdded = mdi.IsAdded;
            // Date and time conversion may change IsAdded, so the flag is saved first and restored
            // afterwards.
            mdi.ConverToValidDateOrTime(0);
            mdi.IsAdded = isAdded;

            return mdi;
        }

		public void RemoveMarkedItems()
		{
			for (int i = 0; i<m_Items.Count; i++)
			{
				if (m_Items[i].IsDeleted)
				{
					m_Items.RemoveAt(i);
					i--;
				}
			}
		}

        /// <summary>
        /// Removes the system metadata items before synchronization
        /// </summary>
        public void RemoveBeforeSynchronization()
        {
            CasObject obj = OwnerObject;
            if (obj == null)
                return;

            // Duplicate ids in this list are harmless, because it is only used for Contains.
            ArrayList removeFields = new ArrayList(40) {
                1010, 
                1010, 
                1011, 
                2100, 
                2101, 
                2007,
                2010, 
                2023, 
				1072, 
				1073, 
				1075, 
				1076,
				1074, 
                1012, 
                1013, 
				1011, 
                2101, 
				1014, 
				1013,
				1034,
				1029,
				1034,
                1029,
                2027,
                2028,
				1017, 
                1018, 
                1023,
                1020,
                2004,
                1059,
                2031,
                2032
                };
			// The items removed are the ones in obj.Metadata, which may be a different instance
			// from this one.
			for ( int i = 0; i < obj.Metadata.Items.Count; i++ )
			{
				int rememberID = obj.Metadata.Items[i].Field.ID;
				if (removeFields.Contains(rememberID))
				{
					obj.Metadata.Items.RemoveAt(i);
					i--;
				}
			}
        }

		/// <summary>
		/// Deletes the editable metadata items of this instance from the database.
		/// </summary>
		/// <param name="showConfirmDialog">Shows CasConfirmationDlg to confirm deletion if set true, otherwise not even show CasConfirmationDlg.</param>
        public int Delete(bool showConfirmDialog)
		{
			if (OwnerObject == null) //never loaded;
				return 0;
			CasAuthenticateParam aParam = new 	CasAuthenticateParam(OwnerObject, CasPermissionType.Delete , 
				false,
				false, 
				true); // Users will get a warning box
			int permission = OwnerObject.OwnerProject.Authenticate(aParam);
			if (permission  < 1) 
				return 0;
			if (showConfirmDialog)
			{
                System.Windows.Forms.DialogResult dlgResult = ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(
                    CasLang.PredefinedLang.strConfirmDel,
					CasLang.PredefinedLang.strConfirmDelCaption,  
                    System.Windows.Forms.MessageBoxButtons.YesNo, 
					System.Windows.Forms.MessageBoxIcon.Warning, 
                    System.Windows.Forms.MessageBoxDefaultButton.Button2);
				// A cancelled confirmation returns -5, which is different from 0 for no
				// permission.
				if( dlgResult != System.Windows.Forms.DialogResult.Yes )
					return -5;
			}

			//Remove the Object from the Database and delete 
			//the object which is related to it
			CasObject obj = OwnerObject;
			if (obj == null)
				return -1; 
			if (obj.OwnerProject == null)
				return -2; //has not been loaded from any database, can't be deleted
			int deletedCount = 0;
			for (int i = 0; i < Items.Count; i++)
			{
				CasMetadataItem item = Items[i];
				
				// Read-only or hidden fields and field 1009 are kept. Only editable fields are
				// deleted.
				if (item.Field != null) // should always be true unless project is corrupted.
				{
					if (item.Field.ID != 1009)
					{
						//do not delete if it's the system field and read-only.
						if (item.Field.ReadOnly || item.Field.Hidden )
						{
							item.Field.IsDirty = false;
							continue;
						}
						obj.OwnerProject.Database.MetadataDelete(item);
						this.Items.Remove(item);
						i--;
						deletedCount++;
					}
				}
			}
			
			return deletedCount;
		}

        /// <summary>
        /// metadata items to dictionary
        /// </summary>
        public Dictionary<string, object> ConvertToDictionary()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            for (int i = 0; i < Items.Count; i++)
            {
                // can't add an item twice
                if (!dict.ContainsKey(Items[i].Field.ID.ToString()))
                    dict.Add(Items[i].Field.ID.ToString(), Items[i].Value);
            }
            return dict;
        }

		/// <summary>
		/// Makes a deep copy of this CasMetadataInstance
		/// </summary>
		/// <returns>The cloned instance of this CasMetadataInstance.</returns>
        public CasMetadata Clone()
        {
            // The deep copy goes through serialization. OwnerObject is NonSerialized, so the clone
            // comes back without an owner.
            byte[] buffer = MtsConverter.ToByteArray(this);
            CasMetadata clone = (CasMetadata)MtsConverter.ToObject(buffer);
            if (clone == null || clone.Items == null)
                return null;
            // Every cloned item is marked added so that a later Save inserts it.
            foreach (CasMetadataItem item in clone.Items)
                item.IsAdded = true;
            return clone;
        }

        /// <summary>
        /// Copies this instance of the CasMetadata class to the target object.
		/// do two extra steps:
		///		1- move any image that is part of clone metadata to the new instance.
		///			clone image so it doesn't conflict with the old one while saving
		///		2- mark all the cloned metadata items as added so it can be added correctly when SaveMetadata is called on the target object. 
        /// </summary>
		/// <param name="targetObj">the CasObject instance this instance will be copied into.</param>
        public void Clone(CasObject targetObj, bool addNew)
        {
            if (targetObj == null)
                return;
			// Image and List items are taken out of this instance before serializing, so the clone
			// does not carry them. They are put back into this instance right after serialization,
			// and they are rebuilt on the clone further down.
			var imageMetadata = removeImageAndListMetadata(this);

			byte[] buffer = MtsConverter.ToByteArray(this);
			CasMetadata clone = (CasMetadata)MtsConverter.ToObject(buffer);

			// The target's previous metadata is disposed before being replaced by the clone at the
			// end.
			if (targetObj.Metadata != null)
				targetObj.Metadata.Dispose();
			
			// This restores the removed Image and List items to the source while keeping their
			// state flags. Without it, cloning would strip them from the source object.
			Items.AddRangebyKeepingState(imageMetadata);

			if (clone == null || clone.Items == null)
				return;
			if (addNew)
			{
				foreach (CasMetadataItem item in clone.Items)
				{
					item.ObjectID = targetObj.ObjectID;
					item.IsAdded = true;

                    // RTF values are turned into a pair of RTF and plain text through
                    // CreateFormattedTextPair for the new copy. Values that are not strings pass
                    // through unchanged.
                    if (item.Field.Type == CasFieldType.RTF)
                        item.Value = CreateFormattedTextPair(item.Value);
				}
			}

			clone.removeSynchMetadata();

			clone.OwnerObject = targetObj;
			clone.Items.OwnerMetadata = clone;

			// remove the AutoNumber field, otherwise sequential name generation
			// will not work in copy/paste
			clone.Items.RemoveAll(
				delegate (CasMetadataItem m)
				{
					return (m.Field != null && m.Field.Type.Equals(CasFieldType.AutoNumber));
				});

			// then, add the AutoAppliedFields so AutoSequential names works
			clone.AddAutoNumberAppliedFields();

            foreach (CasMetadataItem oldItem in imageMetadata)
            {
                if (oldItem.Field.Type == CasFieldType.Image)
                {
                    // image IDs could have changed due to a cross-project paste - need to update
                    // Image metadata value with image ID from new image
                    if (!oldItem.IsMetadataValueNullOrDbNull() && oldItem.Value.ToString() != "")
                    {
                        // The image is cloned under the target ObjectID. The flags are cleared so
                        // that Save does not insert it a second time.
                        var tempMdItem = clone.AddItem(oldItem.Field.ID, ((MtsMetadataImageItem)oldItem.Value).Clone(targetObj.ObjectID));
                        tempMdItem.IsAdded = false;
                        tempMdItem.IsModified = false;
                        tempMdItem.IsDirty = false;
                    }
                }
                else if (oldItem.Field.Type == CasFieldType.List)
                {
                    if (!oldItem.IsMetadataValueNullOrDbNull() && oldItem.Value is DataTable)
                    {
                        // The DataTable is copied so that the source and the clone do not share
                        // rows.
                        DataTable dt = ((DataTable)oldItem.Value).Copy();
                        clone.Items.Add(new CasMetadataItem(oldItem.Field, dt));
                    }
                }
            }

            targetObj.Metadata = clone;	      
        }

        /// <summary>
        /// This returns object[] { rtf, plainText } for string input. It needs a WinForms
        /// RichTextBox, so it has to run where creating that control is allowed.
        /// </summary>
        public static object CreateRTFTextPair(object value)
        {
            if (!(value is string))
                return value;

            using (System.Windows.Forms.RichTextBox textBox =
                new System.Windows.Forms.RichTextBox())
            {
                // Assigning Rtf and reading it back normalizes the markup. Text gives the
                // plain-text form.
                textBox.Rtf = value.ToString();
                return new object[] { textBox.Rtf, textBox.Text };
            }
        }

        private CasMetadataItemCollection removeImageAndListMetadata(CasMetadata metadata)
		{
			CasMetadataItemCollection imageMetadata = new CasMetadataItemCollection(metadata);

			for (int i = 0; i < metadata.Items.Count; i++)
			{
				CasMetadataItem item = metadata.Items[i];
                if (item.Field.Type == CasFieldType.Image ||
                    item.Field.Type == CasFieldType.List)
                {
                    imageMetadata.Add(item);
					metadata.Items.RemoveAt(i);
					i--;
				}
			}
			
			return imageMetadata;
        }

        private void removeSynchMetadata()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                CasMetadataItem item = Items[i];
                // Fields 4100 through 4111 are dropped from copies.
                if (item.Field.ID >= 4100 &&
                    item.Field.ID <= 4111)
                {
                    Items.RemoveAt(i);
                    i--;
                }
            }
        }
		#endregion
        #region Save methods
		/// <summary>
		/// Saves the added, modified or deleted CasMetadataItems to this instance and database.
		/// </summary>
		/// <returns>-1 if the saving process failed, otherwise the number of objects that were affected by the saving process.</returns>
		public int Save( bool giveInfoMsg, bool deleteOldMetadata, double applyMode)
		{
			if (OwnerObject == null) // not added to the project.
				return -1;
			if (OwnerObject.OwnerProject == null)
				return -1; // metadata can't be saved, no connection to the MLProject
			MLProject ownerProj = OwnerObject.OwnerProject;


			if (giveInfoMsg)
                ServiceLocator.GetService<IApplicationInformer>().InfoMessage(this, new MtsInfoMessageArg(InfoMessage.SavingObjMetadata, OwnerObject.ObjectName));

			int affectedObjectCount = 0;
			CasMetadataItem item;
			CasObject theOldObject = null;
			// When old metadata is to be replaced, the stored object is loaded so that deleteImage
			// can find the previous image id. ObjectGet returning null would throw on
			// LoadMetadata.
			if (deleteOldMetadata)
			{
                theOldObject = OwnerObject.OwnerProject.Database.ObjectGet(OwnerObject.ObjectID);
                theOldObject.LoadMetadata();
			}

            // Synchronized fields are pushed to the media file before the database loop runs.
            // Auto-number and expression values are then filled in, so they are saved in this same
            // pass.
            commitSynchronizedMetadataChange();
            UpdateDynamicFieldValues();
			for (int i = 0; i < Items.Count; i++)
			{
				item = Items[i];
				if (item.IsDirty && !item.Field.NotSaveable)
				{
					// Auto-applied items that the user never modified are skipped, so an
					// auto-number placeholder is not written until it has been changed.
					if (!item.IsAutoApplied || item.IsModified)
					{	
						item.ObjectID = OwnerObject.ObjectID;
						
						if (item.IsAdded || item.IsAutoApplied)
						{
							// applyMode is treated as a product of MetadataSaveMode values. An
							// action runs when its mode value divides applyMode evenly.
							if (applyMode % (int)MetadataSaveMode.Insert == 0)
							{
								if (deleteOldMetadata)
                                    deleteImage(item, theOldObject);
								try
								{
                                    if (ownerProj.Database.MetadataAdd(item))
                                    {
                                        SaveBoundMetadata(item);
                                        item.IsDirty = false;
                                        item.IsAutoApplied = false;
                                        affectedObjectCount++;
                                    }
								}catch (Exception exc)
								{
                                    ServiceLocator.GetService<IApplicationInformer>().WriteLog(
                                        string.Format("MetadatSave: {0}-{1}-\nMessage:{2}", item.Field.Name, item.Value,
                                        exc.Message));
								}
								// An added item never falls through to the update or delete
								// branch, even when MetadataAdd fails or throws. Without this
								// continue, an add would also be tried as an update.
								continue;
							}
						}
						if (item.IsModified && applyMode % (int)MetadataSaveMode.Update == 0)
						{
							if (ownerProj.Database.MetadataUpdate(item))
							{
								if (deleteOldMetadata)
                                    deleteImage(item, theOldObject);

                                SaveBoundMetadata(item);
								item.IsDirty = false;
								affectedObjectCount++;
							}

						}
						else
						{
							if (item.IsDeleted && applyMode % (int)MetadataSaveMode.Delete == 0 )
							{
								if (ownerProj.Database.MetadataDelete(item))
								{
																//if the field type is CasFieldType.Image, we need to delete the related media file.
									if (deleteOldMetadata)
                                        deleteImage(item, theOldObject);

                                    SaveBoundMetadata(item);
									Items.RemoveAt(i);
									affectedObjectCount++;
									// RemoveAt shifts the later items down by one, so i steps back
									// to visit the item that moved into this slot.
									i--;
								}
							}
						}
					}
				}
			}
			if (giveInfoMsg)
                ServiceLocator.GetService<IApplicationInformer>().InfoMessage(this, null);

            // The full-text catalog is only refreshed after at least one row changed, and never
            // for File objects.
            if (affectedObjectCount > 0)
            {
                // update the full text catalog if the object that we saved has updated metadata
                if (m_OwnerObject.ObjectType != CasObjectType.File && ownerProj.Database is ICasFullTextCatalog)
                {
                    (ownerProj.Database as ICasFullTextCatalog).FullTextCatalogAction(FullTextCatalogActionType.start_incremental);
                }
            }

            return affectedObjectCount;
		}

        private void commitSynchronizedMetadataChange()
        {
            try
            {
                // we are saving synchronized to the database now
                var syncMetaItems = Items.Where(m => m.Field.IsSynchronized && m.IsDirty);

                if (syncMetaItems.Count() <= 0)
                    return;

                // Field changes are written through the file synchronizer for the local path.
                // Failures are only logged, so the database save goes on.
                using (IFileSystemSynchronizer fsyncher = GetFileSystemSynchronizer())
                {
                    foreach (CasMetadataItem item in syncMetaItems)
                    {
                        fsyncher.SetField(item.Field, item.Value);
                    }
                    fsyncher.Save();
                    fsyncher.Close();
                }
            }
            catch (Exception exc)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("commitSynchronizedMetadataChange: " + exc.Message);
            }

        }

        private IFileSystemSynchronizer GetFileSystemSynchronizer()
        {
            Elnenor.Library.Enums.CasFormat casFormat = Elnenor.Library.Enums.CasFormat.Unknown;
            if (OwnerObject != null && OwnerObject.AssetFormat == Elnenor.Library.Enums.CasFormat.MP3)
                casFormat = Elnenor.Library.Enums.CasFormat.MP3;

            string path = GetFullLocalPath();
            var allFactories = ServiceLocator.GetService<IFileSystemSynchronizerFactory>();
            IFileSystemSynchronizer syncher = allFactories.GetSynchronizer(path, casFormat);
            return syncher;
        }

        /// <summary>
        /// Saves the added, modified or deleted CasMetadataItems to this instance and database.
        /// </summary>
        /// <returns>-1 if the saving process failed, otherwise the number of objects that were affected by the saving process.</returns>
        public int Save(bool giveInfoMsg)
		{
			return Save(giveInfoMsg, false, (int)MetadataSaveMode.All);
		}

        /// <summary>
        /// Saves the CasMetadataObject into the database
        /// </summary>
        /// <param name="definition">The CasMetadataItem instance that will be saved.</param>
        /// <returns>True if the CasMetadataItem is saved successfully.</returns>
        public bool Save(CasMetadataItem item)
        {
            if (item == null)
                return false;
            //If the field is only dummy, just pass the saving step.
            if (item.Field.NotSaveable)
                return true;

            bool saved = SaveItem(item);
            if (saved)
                SaveBoundMetadata(item);

            return saved;
        }

        private bool SaveItem(CasMetadataItem item)
        {
            if (item == null)
                return true;
            //If the metadata is not dirty(means modified, deleted ot new)
            if (!item.IsDirty)
                return true;
            //If we don't have the owner object, we can't save the metadate !
            if (OwnerObject == null)
                return false;
            if (OwnerObject.OwnerProject == null)
                return false; // metadata can't be saved, no connection to the MLProject
            
            MLProject ownerProj = OwnerObject.OwnerProject;
            bool ret = false;
            item.ObjectID = OwnerObject.ObjectID;
            if (item.ObjectID < 0)
                return false;


            //If new metadata was added, add the Metadata
            if (item.IsAdded)
            {
                if (ownerProj.Database.MetadataAdd(item))
                {
                    item.IsDirty = false;
                    ret = true;
                }
            }//If metadata was modified update the Metadata
			else if(item.IsModified)
			{
				if (ownerProj.Database.MetadataUpdate(item))
				{
					item.IsDirty = false;
					ret = true;
				}
			}
				//If metadata was deleted, delete the Metadata
            else if (item.IsDeleted)
			{
				if (ownerProj.Database.MetadataDelete(item))
				{
					//Remove the CasMetadataITem from this instance
					this.Items.Remove(item);
					ret = true;
				}
			}
			return ret;
		}

        /// <summary>
        /// update linked fields
        /// </summary>
        /// <param name="item"></param>
        private void SaveBoundMetadata(CasMetadataItem item)
        {
            // Bound fields follow the item. A deletion deletes them, and any other change copies
            // the value into them and saves them at once.
            if (item.Field.BoundFields == null)
                return;

            if (item.Field.BoundFields.Count == 0)
                return;

            foreach (CasField field in item.Field.BoundFields)
            {
                CasMetadataItem boundItem = Items.GetItem(field.ID);
                if (item.IsDeleted)
                {
                    if (boundItem != null)
                    {
                        boundItem.IsDeleted = true;
                        SaveItem(boundItem);
                    }
                }
                else
                {
                    boundItem = AddItem(field.ID, item.Value);
                    SaveItem(boundItem);
                }
            }
        }

        private void deleteImage(CasMetadataItem item, CasObject obj)
        {
            if (obj == null)
                return;

            if (item.Field.Type != CasFieldType.Image)
                return;

            // find if there was previous image metadata item, and if the value has changed
            CasMetadataItem oldMetadata = obj.Metadata.Items.GetItem(item.Field.ID);
            if (oldMetadata == null)
                return;

            object oldValue = oldMetadata.Value;

            // check to see if the image has changed
            if (oldValue is MtsMetadataImageItem)
            {
                // An Image value is expected to carry an MtsMetadataImageItem in Tag. Other tags
                // make this cast throw.
                OwnerObject.OwnerProject.Database.ImageDelete(
                    OwnerObject.ObjectID,
                    ((MtsMetadataImageItem)oldMetadata.Value).ImageID);
            }
            else if (oldValue is System.Drawing.Image)
            {
                OwnerObject.OwnerProject.Database.ImageDelete(
                    OwnerObject.ObjectID,
                    ((MtsMetadataImageItem)((System.Drawing.Image)oldValue).Tag).ImageID);
            }
        }

        /// <summary>
        /// Returns the complete path for the local file that this object references.
        /// </summary>
        /// <returns>The complete path for the local file that this object references.</returns>
        public string GetFullLocalPath()
        {
            string filePath = GetString(1034);
            if (filePath == null)
                return null;

            string fileName = GetString(1029);
            if (fileName == null)
                return filePath;

            // The filename is appended only when 1034 names a directory, meaning Path.GetFileName
            // is empty. For example, "C:\\m\\" with "a.mov" gives "C:\\m\\a.mov".
            if (filePath.EndsWith(fileName))
                return filePath;

            if (string.IsNullOrEmpty(Path.GetFileName(filePath)))
            {
                if (!filePath.EndsWith("\\"))
                    filePath += "\\";
                filePath += fileName;
            }
            return filePath;
        }

        /// <summary>
        /// Returns the complete path for the Proxy file or Thumbnail Proxy file the Asset that this object references.
        /// </summary>
        /// <returns>The path for the proxy file for the asset .</returns>
        public bool GetOneOfProxyPath(ref string path)
        {
            // Field 1092 is tried first and 1093 second. The path variable holds the last
            // candidate tried, even when it returns false.
            path = GetString(1092);
            if (path == null)
            {
                path = GetString(1093);
                if (path == null)
                    return false;
                return File.Exists(path);
            }


            if (File.Exists(path))
                return true;
            path = GetString(1093);
            if (path == null)
                return false;
            return File.Exists(path);
        }
        /// <summary>
        /// Returns the complete path for the WebProxy file or Web Thumbnail Proxy file for the Asset that this object references.
        /// </summary>
        /// <returns>The path for the proxy file for the asset .</returns>
        public bool GetOneOfWebProxyPath(ref string path)
        {
            // This follows the same order as GetOneOfProxyPath, using 2304 and then 2305.
            path = GetString(2304);
            if (path == null)
            {
                path = GetString(2305);
                if (path == null)
                    return false;
                return File.Exists(path);
            }


            if (File.Exists(path))
                return true;
            path = GetString(2305);
            if (path == null)
                return false;
            return File.Exists(path);
        }

		public bool GetOneOfPath(ref string path)
		{
			// The full path from 1033 is preferred. If that file is missing, the local path is
			// used.
			path = GetFullPath();
            if (path != null)
            {
                // return true if the file exists
                if (File.Exists(path))
                    return true;

                // try the local path
                path = GetFullLocalPath();
                if (path == null)
                    return false;
                return File.Exists(path);
            }

            path = GetFullLocalPath();

            if (path == null)
                return false;
            return File.Exists(path);
		}

        public string GetFullPath()
        {
            return GetString(1033);
        }

        /// <summary>
		/// Gets the CasTimeCode instance that represents the given field.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The CasTimeCode instance that represents the given field.</returns>
		public CasTimeCode GetTimeCode(int fieldID)
		{
			CasMetadataItem item = Items.GetItem(fieldID);

            if (item == null)
                return null;

            // Returns null when the field is missing. Otherwise the result of ParseValue is cast
            // to CasTimeCode.
            return (CasTimeCode)MtsMetadataValueType.TimeType.ParseValue(item.Value);
		}

        /// <summary>
		/// Gets the string that represent the given field.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The string that represents the given field. null if there is no field like that..</returns>
		public string GetString(int fieldID)
		{
            if (m_Items == null) // never loaded, and empty
                return null;
			CasMetadataItem item = m_Items.GetItem(fieldID);

            if (item == null)
                return null;

            // Timecode fields are formatted with the drop-frame flag taken from field 1802 and the
            // timecode's own frame rate. Other fields go through the generic string conversion.
            if (s_TCFields.Contains(fieldID) && item.Value != null && item.Value != DBNull.Value)
            {
                // special case: drop frame
                CasTimeCode timecode;
                if ((timecode = item.Value as CasTimeCode) != null)
                {
                    CasTimeCalculator calculator = new CasTimeCalculator();
                    calculator.FrameRate = timecode.FrameRate;
                    calculator.IsDropFrame = this.GetBool(1802);
                    return timecode.ToString(calculator);
                }
            }

            return (string)MtsMetadataValueType.StringType.ParseValue(item.Value); // handles a lot of conversions automatically. Timecode etc.
		}

        /// <summary>
		/// Gets the value of the given field.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The value of the given field. null if there is no field like that..</returns>
        public object GetObject(int fieldID)
        {
            CasMetadataItem item = Items.GetItem(fieldID);

            if (item == null)
                return null;
            return item.Value;
        }

		/// <summary>
		///Gets the int that represents the given field.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The int that represents the given field.</returns>
		public int GetInt(int fieldID)
		{
			return GetInt(Items.GetItem(fieldID));
		}

        public long GetLong(int fieldID)
        {
            return GetLong(Items.GetItem(fieldID));
        }


        public double GetDouble(int fieldID)
        {
            CasMetadataItem item = Items.GetItem(fieldID);
            if (item == null || item.Value == null)
                return 0;

            return MtsMetadataValueType.NumberType.GetDouble(item.Value);
        }
		/// <summary>
		/// Gets the DateTime that represents the given field.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The DateTime that represents the given field.</returns>
        public DateTime GetDateTime(int fieldID)
		{
			// A missing field yields DateTime.MinValue rather than null. Callers must test for
			// that value.
			CasMetadataItem item = Items.GetItem(fieldID);
			if (item == null)
				return DateTime.MinValue;

            return (DateTime)MtsMetadataValueType.DateType.ParseValue(item.Value);
		}
		/// <summary>
		/// Gets the bool that represents the given field.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The bool that represents the given field.</returns>
        public bool GetBool(int fieldID)
		{
			CasMetadataItem item = Items.GetItem(fieldID);

			if (item == null || item.Value == null)
				return false;

            return (bool)MtsMetadataValueType.BoolType.ParseValue(item.Value);
		}

        /// <summary>
        /// Returns true if metadata seems to be loeaded
        /// </summary>
        public bool IsMetadataLoaded()
        {
            // An object with no owner or a non-positive ObjectID counts as loaded, because there
            // is nothing in the database to load.
            if (m_OwnerObject == null || m_OwnerObject.ObjectID <= 0)
            {
                return true;
            }

            int metadataItemLength = 0;
            if (Items == null)
                return false;
            foreach (CasMetadataItem metadataItem in Items)
            {
                if (metadataItem.Field.SystemField)
                    metadataItemLength++;
                // assume it is a rather unused mp3/wav file with no playcounter, no total time, no thumbnails, so the metadata is 5 as in important fields are marked as system
                if (metadataItemLength >= 5)
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Gets an arraylist that consists of string values
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <returns>The list of the values of the given field.</returns>
		public ArrayList GetMultivalueItem(int fieldID)
		{
			string str = GetString(fieldID);
			if (str == null)
				return null;
			// Values are joined with ';'. Splitting "a;;b" gives three entries, including an empty
			// string.
			string[] strings = str.Split(new char[] { ';' });
			if (strings.Length == 0)
				return null;
			ArrayList list = new ArrayList(strings.Length);
			foreach (object obj in strings)
				list.Add(obj);
			return list;
		}

		/// <summary>
		/// Removes string from a mutli value item
		/// </summary>
		/// <param name="deleteIfEmpty">Marks multivalue item for deletion if the value is empty</param>
		public void RemoveFromMultiValueItem(int fieldID, string value, bool deleteIfEmpty = true)
		{
			if (string.IsNullOrEmpty(value))
				return;
			CasMetadataItem item = Items.GetItem(fieldID);
			if (item == null)
			{
                item = OwnerObject.OwnerProject.Database.MetadataGet(OwnerObject.ObjectID, fieldID);

                if (item == null)
                    return;

                // Here a missing value marks the database-loaded item deleted without adding it to
                // Items.
                if (item.Value == null & deleteIfEmpty)
                {
                    item.IsDeleted = true;
                    return;
                }
                else
                {
                    Items.Add(item);
                    item.IsDirty = false;
                }
			}
			string found = item.Value.ToString();
			// The match is a plain substring test, so removing "ab" also cuts it out of "abc".
			// Only a leading ';' is trimmed afterwards; doubled or trailing separators stay.
			if (found.IndexOf( value) >= 0)
			{
				found = found.Replace(value, "");
				if (found.StartsWith(";"))
					found = found.Remove(0, 1);
			   if (found.Length == 0 & deleteIfEmpty)
				{
					item.IsDeleted = true;
					return;
				}
				else
				   item.Value =  found;
				
			}
		}

        public void AddToMultiValueItem(CasField field, string value)
        {
            if (field == null)
                return;
            if (string.IsNullOrEmpty(value))
                return;

            CasMetadataItem item = Items[field.GUID];
            if (item == null)
            {
                item = new CasMetadataItem(field, value);
                Items.Add(item);
            }
            else if (item.Value == null || item.Value.ToString().Trim() == "")
                item.Value = value;
            else if (item.Value.ToString().IndexOf(value) >= 0)
                return;
            else
                item.Value = item.Value?.ToString() + ";" + value;
        }

		/// <summary>
		/// Attach string to the value
		/// </summary>		/// /// <param name="value">value to be added</param>		
		public void AddToMultiValueItem(int fieldID,string value)
		{
			CasMetadataItem item = Items.GetItem(fieldID);			
            if (item == null)
            {
                if (string.IsNullOrEmpty(value))
                    return;
                CasField field = null;
                if (OwnerObject.OwnerProject != null)
                    field = OwnerObject.OwnerProject.FindField(fieldID) ?? OwnerObject.OwnerProject.Database.FieldGet(fieldID);
                if (field == null)
                    field = new CasField { ID = fieldID, Type = CasFieldType.String };

                item = new CasMetadataItem(field, value);
                Items.Add(item);
                return;
            }
            else if (item.Value == null || item.Value.ToString().Trim() == "")
            {
                item.Value = value;
                return;
            }
			string found = item.Value.ToString();
			if (found.IndexOf( value) >= 0)return;
            item.Value = item.Value?.ToString() + ";" + value;
		}

		/// <summary>
		/// Increments the value of the given field and saves it.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <param name="incrementNumber">Number to increment by</param>
		public void IncrementFieldValue(int fieldID, int incrementNumber)
		{
			CasMetadataItem item = Items.GetItem(fieldID);
			if (item == null)
			{
                item = OwnerObject.OwnerProject.Database.MetadataGet(OwnerObject.ObjectID, fieldID);

                if (item != null)
                {
                    Items.Add(item);
                    item.IsDirty = false;
                    if (item.IsMetadataValueNullOrDbNull())
                        item.Value = incrementNumber;
                    item.Value = Convert.ToInt32(item.Value) + incrementNumber;
                    item.IsModified = true;
                }
                else
				{
					item = new CasMetadataItem();
					item.Field = new CasField(fieldID);
                    item.Field.Type = CasFieldType.Number;
					item.Value = incrementNumber;
                    Items.Add(item);
				}
			}
			else
			{
				if (item.IsMetadataValueNullOrDbNull())
                    item.Value = incrementNumber;

                // For example, a null value with an increment of 2 is first set to 2 and then
                // incremented, giving 4. Values that are not integers make Convert.ToInt32 throw.
                int value = Convert.ToInt32(item.Value);
				value += incrementNumber;
				item.Value = value;
			}
			Save(item);
		}

		/// <summary>
		/// Ensures that the metadata increment is done.
		/// </summary>
		/// <param name="fieldID">The fieldID of the field that the required CasMetadataItem instance belongs to.</param>
		/// <param name="incrementNumber">Number to increment by</param>
		public void EnsureIncrementFieldValue(int fieldID, int incrementNumber)
		{
			// The stored value is always re-read from the database so that the increment builds on
			// the persisted count, not on a cached copy. For example, stored 7 with an increment
			// of 1 saves 8.
			CasMetadataItem item = OwnerObject.OwnerProject.Database.MetadataGet(OwnerObject.ObjectID, fieldID);
			if (item == null)
			{
				item = new CasMetadataItem();
				item.Field = new CasField(fieldID);
                item.Field.Type = CasFieldType.Number;
				item.Value = incrementNumber;
				item.IsAdded = true;
				Items.Add(item);
			}
			else
			{
				// Any cached copy is replaced by the freshly read item, so Save updates the row
				// that was just read.
				Items.Remove(fieldID);
				Items.Add(item);
				if (item.IsMetadataValueNullOrDbNull())
					item.Value = incrementNumber;
				int value = Convert.ToInt32(item.Value);
				value += incrementNumber;
				item.Value = value;
				item.IsModified = true;
			}
			Save(item);
		}

		public void PutToTimeCode(bool blnLoadFromDb)
		{
            double defaultFPS = GetDouble(1137);
			for (int i = 0; i < Items.Count; i++)
			{
				CasMetadataItem item = Items[i];
				if (item.Value != null && item.Value != DBNull.Value && item.Field != null)
				{
                    bool useDefaultFPS = false;
                    // In and out timecode fields use the project default frame rate from field
                    // 1137. Other time fields pass 0.
                    switch (item.Field.ID)
                    {
                        case 1077:
                        case 1078:
                        case 1079:
                        case 1080:
                        case 1081:
						case 8080:
						case 8081:
                            useDefaultFPS = true;
                            break;
                        default:
                            useDefaultFPS = false;
                            break;
                    }

                    if (item.Field.Type == CasFieldType.Time)
                    {
                        // if we already have timecode don't bother converting it.
                        if (item.Value is CasTimeCode)
                            continue;
                        item.Value = MtsMetadataValueType.TimeType.GetTimeCode(item.Value, useDefaultFPS ? defaultFPS : 0);
                    }
                    else if (item.Field.Type == CasFieldType.Date)
                    {
                        // Date strings containing '.' or '/' are left as text. Other non-empty
                        // values are read as DateTime ticks; an empty string becomes null.
                        if (item.Value is DateTime || item.Value.ToString().IndexOf(".") > 0
                            || item.Value.ToString().IndexOf("/") > 0) // no need for conversion
                            continue;
                        if (item.Value.ToString() == string.Empty)
                        {
                            item.Value = null;
                            continue;
                        }
                        // A value that is not numeric makes Convert.ToInt64 throw.
                        DateTime dt = new DateTime(Convert.ToInt64(item.Value));
                        item.Value = dt;
                    }
					// Values converted while loading from the database must not look like user
					// edits.
					if (blnLoadFromDb)
						item.IsDirty = false;
				}
			}
		}

		/// <summary>
		/// Adjusts the media markers to the in and out points of the CasObject that this instance belongs to.
		/// </summary>
		public void AdjustMarkPoints(bool forMasterInOut)
		{
            CasTimeCode inTimeCode = GetTimeCode(forMasterInOut ? 1077 : 1079);
            CasTimeCode outTimeCode = GetTimeCode(forMasterInOut ? 1078 : 1080);

            // not enough in/out points to adjust any markers. 
			if (inTimeCode == null || outTimeCode == null)
				return;


            CasMetadataItem markerItem = Items.GetItem(1025);
			if (markerItem == null || markerItem.IsMetadataValueNullOrDbNull())
				return;

			// Items that are not new are flagged modified so that Save updates the marker table.
			if (!markerItem.IsAdded)
                markerItem.IsModified = true;

            // Markers are compared by time of day only. The date part of the DateTime is ignored.
            long inPoint = inTimeCode.Ticks;
            long outPoint = outTimeCode.Ticks;

			DataTable table = (DataTable)markerItem.Value;
			DataRow lastInMarker = null;
			for (int i = 0; i< table.Rows.Count; i++)
			{
				DataRow row = table.Rows[i];
				// The rows are indexed by field ids used as column names. A cell that is not a
				// DateTime makes the cast throw.
				DateTime markTime = (DateTime)row[1926.ToString()];
				long ticks = markTime.TimeOfDay.Ticks;
				// Markers outside the in/out range are dropped. Kept markers are shifted so that
				// the in point becomes zero; for example, in at 10s and a marker at 15s becomes
				// 5s.
				if (ticks < inPoint || ticks > outPoint)
				{
					// remove from table if the marker is outside in/out
					table.Rows.Remove(row);
					i--;
					continue;
				}

				// this marker is inside the new in->out range... adjust accordingly.
				ticks -= inPoint;

				//in markers must handled differently
				if (row[1925.ToString()].ToString() == "Marker In")
				{
					// Of two consecutive "Marker In" rows the earlier one is removed, and a
					// "Marker Out" with no open "Marker In" is removed. The result is alternating
					// pairs. Removing an earlier row moves the current row down, hence the i--.
					if (lastInMarker != null)
					{
						table.Rows.Remove(lastInMarker);
						i--;
					}
					lastInMarker = row;
				}
				else if (row[1925.ToString()].ToString() == "Marker Out")
				{
					if (lastInMarker == null)
                    {
                        table.Rows.Remove(row);
                        i--;
                    }
                    else
						lastInMarker = null;
				}

                if (ticks >= 0)
                    row[1926.ToString()] = new DateTime(ticks);
			}
		}

        /// <summary>
        /// Extracts the text of a document asset and stores it in the metadata.
        /// </summary>
        /// <param name="fi"></param>
        public void GetContextFromDocument(FileInfo fi)
        {
            if (fi == null)
                return;
            if (OwnerObject == null)
                return;

            if (OwnerObject.AssetType == CasObjectType.Document)
            {
                // determines whether we could extract text from the document
                bool doExtractText = OwnerObject.OwnerProject.ProjectInfo.GetBooleanValue(MtsProjectPropertyKeys.ExtractTextFromDocuments, true);
                if (doExtractText)
                {
                    string recognizedText = MtsMediaFileOperations.GetFullTextFromDocument(fi.FullName);
                    if (!string.IsNullOrEmpty(recognizedText))
                        EnsureAddItem(2022, recognizedText);
                }
            }
        }

        public CasMetadataItem GetItemFromDB(int fieldID)
        {
            CasMetadataItem item = OwnerObject.OwnerProject.Database.MetadataGet(OwnerObject.ObjectID, fieldID);

            if (item == null)
                return null;

            AddItem(item);

            return item;
        }

		#endregion
        #region Import Metadata

        public bool ImportMetadata(string path, bool blnOverWrite, bool blnSave, CasObject parent)
        {
            if (!File.Exists(path))
                return false;

            try
            {
                if (parent != null)
                {
                    // When a parent is given, the import script is tried first. The XML parsing
                    // below only runs if the script returns no objects.
                    CasObjectCollection ts = parent.OwnerProject.ImporterScriptManager.ImportInto(
                        File.ReadAllText(path, Encoding.UTF8), // Script
                        parent,
                        null
                        );
                    if (ts != null && ts.Count > 0)
                    {
                        // loaded item could have multiple nodes (aka with tags e.g.)
                        CasObject loadedObj = ts[0];
                        CasObject.TransferCustomMetadata(loadedObj, OwnerObject);
                        if (blnSave)
                            Save(false);
                        return true;
                    }
                }

                XElement asset = XElement.Load(path);
                var xAsset = asset.Element("Asset");
                if (xAsset == null)
                    return false;

                var xMetadates = xAsset.Elements("Metadata");
                // Elements() never returns null, so this check never stops the import.
                if (xMetadates == null)
                    return false;

                MLProject proj = OwnerObject.OwnerProject;
                foreach (var metadataItem in xMetadates)
                {
                    // collect all information about field
                    var fieldID = Convert.ToInt32((string)metadataItem.Attribute("ID"));
                    var fieldName = (string)metadataItem.Attribute("Name");
                    var fieldGUID = (string)metadataItem.Attribute("GUID");
                    var typeStr = (string)metadataItem.Attribute("Type");
                    // A missing or unknown Type attribute makes Enum.Parse throw. The outer catch
                    // then returns false, and any items already added stay in memory.
                    CasFieldType type = (CasFieldType)Enum.Parse(typeof(CasFieldType), typeStr);

                    // check metadata existence
                    CasField field = proj.FindField(fieldGUID);
                    bool mayImport = false;
                    if (field == null)
                    {
                        // add missing metadata
                        field = new CasField(fieldID) { GUID = fieldGUID, Name = fieldName, Type = type };
                        if (type == CasFieldType.List)
                            this.importListField(metadataItem, field);
                        else
                            CasFCHelper.FieldCheckForImport(proj, proj, new CasFieldCollection { field });
                        mayImport = true;
                    }
                    else if (!field.SystemField || (!field.ReadOnly && field.Copyable))
                    {
                        // do not import system data
                        mayImport = true;
                    }

                    if (mayImport)
                    {
                        if (field.Type != CasFieldType.List)
                        {
                            string value = metadataItem.Value;

                            if (field.Type == CasFieldType.RTF)
                                AddItem(field.ID, CreateFormattedTextPair(value), blnOverWrite);
                            else
                            {
                                object val = null;
                                if (field.Type == CasFieldType.String || field.Type == CasFieldType.Text)
                                    val = value;
                                else
                                    val = MtsMetadataValueType.DeserializeValueFromString(field, (string)metadataItem.Attribute("EncodedValue"));

                                AddItem(field.ID, val, blnOverWrite);
                            }
                        }
                        else
                        {
                            var dt = MtsListFieldhelper.CreateDataTableFromListField(proj, field);
                            if (dt != null)
                            {
                                int listItemCounter = 0;
                                foreach (var listItem in metadataItem.Elements("ListItem"))
                                {
                                    var newRow = dt.NewRow();
                                    // collect all information about field
                                    foreach (var listCell in listItem.Elements("ListItemCell"))
                                    {
                                        var cellFieldID = Convert.ToInt32((string)listCell.Attribute("ID"));
                                        var cellFieldName = (string)listCell.Attribute("Name");
                                        var cellFieldGUID = (string)listCell.Attribute("GUID");
                                        var cellTypeStr = (string)listCell.Attribute("Type");
                                        CasFieldType cellType = (CasFieldType)Enum.Parse(typeof(CasFieldType), cellTypeStr);

                                        // check metadata existence
                                        CasField cellField = proj.FindField(cellFieldGUID);

                                        if (cellField == null)
                                        {
                                            // add missing metadata
                                            cellField = new CasField(cellFieldID) { GUID = cellFieldGUID, Name = cellFieldName, Type = cellType };
                                            CasFCHelper.FieldCheckForImport(proj, proj, new CasFieldCollection { cellField });
                                        }

                                        string val = listCell.Value;

                                        object writeValue = null;
                                        if (cellField.Type == CasFieldType.RTF)
                                            writeValue = CreateFormattedTextPair(val);
                                        else if (cellField.Type == CasFieldType.String || cellField.Type == CasFieldType.Text)
                                            writeValue = val;
                                        else
                                            writeValue = MtsMetadataValueType.DeserializeValueFromString(cellField, (string)listCell.Attribute("EncodedValue"));

                                        newRow[cellField.ID.ToString()] = writeValue;
                                    }
                                    // Order and row id columns take the position of the list item,
                                    // starting at 0.
                                    if (dt.Columns.Contains(MtsDataColumn.OrderIDString))
                                        newRow[MtsDataColumn.OrderIDString] = listItemCounter.ToString();
                                    if (dt.Columns.Contains(MtsDataColumn.RowIDIDString))
                                        newRow[MtsDataColumn.RowIDIDString] = listItemCounter.ToString();
                                    dt.Rows.Add(newRow);
                                    listItemCounter++;
                                }

                                CasMetadataItem mdi = new CasMetadataItem(field, dt);

                                AddItem(mdi);
                            }
                        }
                    }
                }

                if (blnSave)
                    Save(false);

                // optional: use security is present
                XElement xSecurity = xAsset.Element("Security");

                // optionally import security
                if (xSecurity != null)
                {
                    try
                    {
                        OwnerObject.LoadSecurity();
                        OwnerObject.Security.ImportPermissionsFromXSecurity(xSecurity);
                    }
                    catch (Exception exc)
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                            ServiceLocator.GetService<IApplicationInformer>().WriteLog("CasMetadata\\ImportMetadata:" + exc.ToString());
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void importListField(XElement metadataItem, CasField listField)
        {
            MLProject proj = OwnerObject.OwnerProject;
            var metadataRepresentation = new List<CasField>(); 

            if (listField.Columns != null)
                listField.Columns.Clear();
            else
                listField.Columns = new Hashtable();

            // The columns are taken from the first ListItem only. A list with no items makes
            // ToArray()[0] throw.
            var listItem = metadataItem.Elements("ListItem").ToArray()[0];
            foreach (var listCell in listItem.Elements("ListItemCell"))
            {
                // collect all information about field
                var cellFieldID = Convert.ToInt32((string)listCell.Attribute("ID"));
                var cellFieldName = (string)listCell.Attribute("Name");
                var cellFieldGUID = (string)listCell.Attribute("GUID");
                var cellTypeStr = (string)listCell.Attribute("Type");
                CasFieldType cellType = (CasFieldType)Enum.Parse(typeof(CasFieldType), cellTypeStr);

                // check metadata existence
                CasField cellField = proj.FindField(cellFieldGUID);

                if (cellField == null)
                {
                    // add missing metadata
                    cellField = new CasField(cellFieldID) { GUID = cellFieldGUID, Name = cellFieldName, Type = cellType };
                    CasFCHelper.FieldCheckForImport(proj, proj, new CasFieldCollection { cellField });
                }

                var colField = new CasFieldColumn(cellField, null, cellField.ReadOnly, cellField.Visible);
                listField.Columns.Add(cellField.ID, colField);
                metadataRepresentation.Add(cellField);
            }

            CasFCHelper.FieldCheckForImport(proj, proj, new CasFieldCollection { listField });

            // Create Comma seperated value of field IDs
            string representation = CasField.CreateListColumnsString(listField, metadataRepresentation);

            // The column layout is stored as a field property, so the new list field keeps its
            // columns.
            proj.Database.FieldPropertiesSet(listField.ID, MtsProjectPropertyKeys.ListTypeFieldColums, representation);

        }
        #endregion
        #region Comon metadata methods
        /// <summary>
        /// Returns the int value of the CasMetadataItem.
        /// </summary>
        /// <param name="item"> The CasMetadataItem instance from which the int value will be read.</param>
        /// <returns></returns>
        public static int GetInt(CasMetadataItem item)
        {
            // A missing item gives -1 here, but GetLong gives long.MinValue and GetDouble gives 0.
            // The sentinel values differ by type.
            if (item == null)
                return -1;

            return MtsMetadataValueType.NumberType.GetInt(item.Value); 
        }


        /// <summary>
        /// Returns the long value of the CasMetadataItem.
        /// </summary>
        /// <param name="item"> The CasMetadataItem instance from which the long value will be read.</param>
        /// <returns></returns>
        public static long GetLong(CasMetadataItem item)
        {
            if (item == null)
                return long.MinValue;

            return MtsMetadataValueType.NumberType.GetLong(item.Value);
        }

        public static void PutTimeCodeValue(CasMetadataItem item, object Value)
        {
            item.Value = MtsMetadataValueType.TimeType.GetTimeCode(Value, 100);
        }

        public static void GetSpecialValues (CasMetadataItem item, object Value)
        {
            if (item.Field.Type == CasFieldType.Boolean)
            {
                if (item.Field.ControlType == CasControlType.DropDown)
                    PutDropdownBoolValue(item, Value);
            }
            else if (item.Field.Type == CasFieldType.Time)
                PutTimeCodeValue(item, Value);

        }
        public static void PutDropdownBoolValue(CasMetadataItem item, object Value)
        {
            if (item.Field.DefaultValues.Contains(Value))
            {
                int index = item.Field.DefaultValues.IndexOf(Value);
                if (index == 0)
                    item.Value = false;
                else if (index == 1)
                    item.Value = true;
            }
                
        }

		public static CasFieldCollection GetCommaSeperatedFields(CasObject obj, int dataFieldID)
		{
			string str = obj.Metadata.GetString(dataFieldID);
			if (string.IsNullOrEmpty(str))
				return null;
			string[] ids = str.Split(new char[] { ';' });
			if (ids.Length == 0)
				return null;
			CasFieldCollection rightFields = new CasFieldCollection();
			foreach(string id in ids)
			{
				// Any id that is not numeric makes Convert.ToInt32 throw. Ids not found in the
				// project are skipped.
				int fieldID = Convert.ToInt32(id);
				CasField field = obj.OwnerProject.FindField(fieldID);
				if (field != null)
					rightFields.Add(field);
			}
            return rightFields;
		}

		/// <summary>
		/// Determines if a particular CasField is a special field, like Name and Rating.
		/// </summary>
		/// <param name="guid">The GUID of the CasField to be tested.</param>
		/// <returns>True if the CasField instance of the GUID is 'Name' or 'Rating'.</returns>
		public static bool IsSpecialMetadata(string guid)
		{
			if (guid == "Elnenor.Name")
				return true;
			if (guid == "Elnenor.Rating")
				return true;

			return false;
		}

        /// <summary>
        /// Saves the special CasMetadataItem instancesto all the given CasObject instances.
        /// </summary>
        /// <param name="selectedObjects">The CasObject instances that will be modified.</param>
        /// <param name="currentItem">The CasMetadataItem instance that will be saved.</param>
		public static void SaveSpecialMetadata(CasObjectCollection selectedObjects, CasMetadataItem currentItem)
		{
			CasMetadataItem newItem = new CasMetadataItem(currentItem.Field, currentItem.Value);
            newItem.LanguageIndex = currentItem.LanguageIndex;
			string fieldGUID = currentItem.Field.GUID;
			string strValue = newItem.Value.ToString();
			foreach( CasObject theObj in selectedObjects)
			{
				switch (fieldGUID)
				{
					case "Elnenor.Name":
						string oldObjectName = theObj.ObjectName;
						theObj.ObjectName = strValue;
						theObj.OwnerProject.SaveNormalMetadata(theObj, newItem, true);
						// The old name is left in Tag before the explorer is updated.
						theObj.Tag = oldObjectName;
						theObj.OwnerProject.ExplorerManager.UpdateItemInExplorer(theObj);
						break;
					case "Elnenor.Rating":
						// Ratings are clamped to the range 0–5. Text that is not numeric makes
						// Convert.ToInt32 throw.
						int intVal = Convert.ToInt32(strValue);
						if (intVal > 5)
							intVal = 5;
						if (intVal < 0)
							intVal = 0;
						currentItem.Value = intVal;
						theObj.SaveRating(intVal);
						theObj.OwnerProject.ExplorerManager.UpdateItemInExplorer(theObj);
						break;
				}
			}
		}

		/// <summary>
		/// Add or modify the value of the special field like Name and Rating
		/// </summary>
		/// <param name="obj">The CasObject instance that will be modified.</param>
		/// <param name="currentItem">The CasMetadataItem instance that will be saved.</param>
		public static void AddSpecialMetadata(CasObject obj, CasMetadataItem currentItem)
		{
			string guid = currentItem.Field.GUID;
			string strValue = currentItem.Value.ToString();
			switch (guid)
			{
				case "Elnenor.Name":
					string oldObjectName = obj.ObjectName;
					obj.ObjectName = strValue;
					obj.Metadata.Save(false);
					obj.Tag = oldObjectName;
					obj.OwnerProject.UpdateItem(obj);
					break;
				case "Elnenor.Rating":
					int intVal = Convert.ToInt32(currentItem.Value);
					if (intVal > 5)
						intVal = 5;
					if (intVal < 0)
						intVal = 0;
                    currentItem.Value = intVal;
					obj.SaveRating(intVal);
					obj.OwnerProject.UpdateItem(obj);
					break;
			}
		}

		/// <summary>
		/// Checks if all the given CasObject instances have the given CasField instance.
		/// </summary>
		/// <param name="field">The CasField instance to be checked.</param>
		/// <param name="selectedObjects">The CasObject instances to be checked.</param>
		/// <returns>The CasMetadataItem of the first CasObject instance if all of them have the given CasField instance, otherwise null.</returns>
		public static CasMetadataItem IsAllHaveItem(CasField field, CasObjectCollection selectedObjects)
		{
			foreach (CasObject obj in selectedObjects)
			{
                if (obj.Metadata == null)
                    return null;
				if (obj.Metadata.Items[field.GUID] == null)
					return null; 				
			}
            // An empty collection passes the loop, and indexing [0] then throws.
            return selectedObjects[0].Metadata.Items[field.GUID];
		}

        /// <summary>
		/// Checks if all the given CasObject instances have the given CasMetadataItem instance and all of them have the same value.
		/// </summary>
		/// <param name="selectedObjects">The CasObject instances to be checked.</param>
        /// <param name="item">The CasMetadataItem instance to be checked.</param>
        /// <returns>True if all the given CasObject instances have the given CasField instance and the value of matches.</returns>
		public static bool IsAllHaveTheSameValue(CasMetadataItem item, CasObjectCollection selectedObjects)
		{
            if (item.Value == null)
                return false;
			foreach (CasObject obj in selectedObjects)
			{
                if (obj.Metadata == null)
                    return false;
				CasMetadataItem ObjectItem = obj.Metadata.Items[item.Field.GUID];
				if (ObjectItem == null)
					return false;
				// A stored item whose value is null makes Equals throw here.
				if (!ObjectItem.Value.Equals(item.Value))
					return false;
			};
            return true;
		}

		/// <summary>
		/// Checks if all the given CasObject instances have the given CasField instance.
		/// </summary>
		/// <param name="field">The CasField instance to be checked.</param>
		/// <param name="selectedObjects">The CasObject instances to be checked.</param>
		/// <returns>True if all the given CasObject instances have the given CasField instance.</returns>
		public static bool IsAllHaveThisMetadata(CasField field, CasObjectCollection selectedObjects)
		{
			foreach (CasObject obj in selectedObjects)
			{
                if (obj.Metadata == null)
                    return false;
				if (!obj.Metadata.Items.Contains(field.GUID))
					return false; 				
			}
            return true;
		}
		#endregion
		#region Properties

        /// <summary>
        /// Gets or sets the CasMetaDataItemCollection instance of this CasMetaData instance.
        /// </summary>
        public CasMetadataItemCollection Items
		{
			get{return m_Items;}
			set{m_Items = value;}
		}

        /// <summary>
        /// Gets or sets the OwnerObject instance of this CasMetaData instance.
        /// </summary>
        public CasObject OwnerObject
		{
			get{return m_OwnerObject;}
            set { m_OwnerObject = value;}
		}

		#endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (m_Items != null)
                m_Items.Dispose();
            // After Dispose, Items is null. Most methods other than GetString and ToString will
            // throw.
            m_Items = null;
            OwnerObject = null;
        }


        #endregion

        /// <summary>
        /// Adds all the auto numbered fields to the metadata if not already added
        /// </summary>
        public void AddAutoNumberAppliedFields()
        {
            if (OwnerObject == null)
                return;
            // File objects never get auto-number fields.
            if (OwnerObject.ObjectType == CasObjectType.File) // Files don't get auto numbers
                return;
            MLProject project = OwnerObject.OwnerProject;
            if (project == null)
                return;
            if (project.ObjectAppliedFields == null)
                return;
            // Applied fields are looked up by the name of the asset type.
            string objectType = Enum.GetName(typeof(CasObjectType), OwnerObject.AssetType);
            if (project.ObjectAppliedFields.ContainsKey(objectType))
            {
                CasFieldCollection fields = project.ObjectAppliedFields[objectType] as CasFieldCollection;
                if (fields != null)
                {
                    var autoNumberFields = fields.Where(field => field.Type == CasFieldType.AutoNumber);
                    foreach (var field in autoNumberFields)
                    {
                        if (!Items.Contains(field.ID))
                        {
                            CasMetadataItem metaItem = AddItem(field.ID, null);
                            metaItem.IsAutoApplied = true;
                        }
                    }
                }
            }
        }

        public void UpdateDynamicFieldValues()
        {
            if (OwnerObject == null)
                return;
            MLProject project = OwnerObject.OwnerProject;
            if (project == null)
                return;

            AddAutoNumberAppliedFields();

            // update all autoNumberFields / autoGeneratedFields that do not yet have values
            var autoNumberItems = Items.Where(x =>
                (x.Field.Type == CasFieldType.AutoNumber) &&
                (x.IsMetadataValueNullOrDbNull() || Convert.ToString(x.Value) == string.Empty));

            foreach (CasMetadataItem item in autoNumberItems)
            {
                item.Value = project.Database.AutoNumberNext(item.Field.ID);
            }

            // update custom values (both instant and not yet added)
            for (int i = 0; i < Items.Count; i++)
            {
                CasMetadataItem item = Items[i];
                string selectedValueString = Convert.ToString(item.Field.SelectedValue);
                // Fields whose default starts with "=" are recalculated on every call, but only
                // when the expression names at least one field.
                if (!string.IsNullOrEmpty(selectedValueString) && selectedValueString.StartsWith("="))
                {
                    CasFieldCollection dependentFields = MtsCustomNameFormatter.GetDependentFieldsFromExpression(selectedValueString, OwnerObject.OwnerProject);
                    if (dependentFields.Count > 0)
                    {
                        MtsCustomNameFormatter nameFormatter = new MtsCustomNameFormatter(selectedValueString);
                        nameFormatter.ReplaceInvalidChars = false;
                        item.Value = nameFormatter.GetCustomName(OwnerObject);
                    }
                }
            }
        }

    }
}
