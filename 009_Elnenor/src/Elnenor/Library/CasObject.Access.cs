/*
 * Holds the per-object access logic of CasObject. It covers category lookups, building effective
 * permissions up the parent chain, analysing a file into metadata and a thumbnail, and filling
 * derived metadata such as asset age and disk-set names. It also works out whether a source or
 * proxy file is accessible, nearline or offline for the configured tape operator, substitutes
 * prepared-asset paths, builds display paths, and handles update and check-in. GetSecuritySummary
 * fills a stack child-first with getSecureObjects and then drains it with getPermissions, so the
 * furthest ancestor is merged first and closer objects override it. The nearline checks run
 * GetFileAccessType, then CheckFileAccessType, which may prompt the user and queue a restore on
 * the loader. Most members reach the database through OwnerProject, so it must be set before they
 * are called.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.DirectoryServices.Protocols;
using System.Data;
using System.IO.Compression;

using Elnenor.Media;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using Elnenor.Extensions;
using Elnenor.StorageManagement;
using StorNext;
using ODAClient;
using Elnenor.Xendata;
using FileInfo = System.IO.FileInfo;
using Elnenor.MAM.Services;
using Elnenor.Servers;
using AwsS3Integration;


namespace Elnenor.Library
{
	public partial class CasObject : IDisposable
	{
		#region public methods
		/// <summary>
		/// Removes, in place, every item whose field has CopyToArchive false. The i-- after
		/// RemoveAt makes the loop re-test the item that shifted into the freed slot. Example: for
		/// [A(false), B(false), C(true)], A is removed at index 0, i returns to 0, B is removed,
		/// and C is kept.
		/// </summary>
		public static void RemoveOldMetadata(CasMetadata newMetadata)
		{
			CasMetadataItem item = null;
			for (int i = 0; i < newMetadata.Items.Count; i++)
			{
				item = newMetadata.Items[i];
				if (item.Field.CopyToArchive == false)
				{
					newMetadata.Items.RemoveAt(i);
					i--;
				}
			}
		}
		/// <summary>
		/// Deletes a fixed set of six metadata fields by ID. Each call is independent, so the order
		/// of the calls has no effect.
		/// </summary>
		public static void RemoveOldSpecialMetadata(CasObject obj)
		{
			obj.Metadata.DeleteItem(1073);
			obj.Metadata.DeleteItem(1072);
			obj.Metadata.DeleteItem(2010);
			obj.Metadata.DeleteItem(2023);
			obj.Metadata.DeleteItem(2011);
			obj.Metadata.DeleteItem(1074);
		}
		/// <summary>
		/// Returns the first category with a matching ID, whether or not it is selected. Returns
		/// null when there is no match or Categories is unset.
		/// </summary>
		public CasObjectCategory ContainsCategory(int catID)
		{
			if (Categories == null) return null;

			foreach (CasObjectCategory cat in Categories)
			{
				if (cat.ID == catID)
					return cat;
			}
			return null;
		}
		/// <summary>
		/// Unlike ContainsCategory, this is true only when the matching category is also
		/// IsSelected.
		/// </summary>
		public bool ContainsCheckedCategory(int catID)
		{
			if (Categories == null) return false;
			if (Categories.Count == 0) return false;

			foreach (CasObjectCategory cat in Categories)
			{
				if (cat.ID == catID && cat.IsSelected)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Removes only the first matching category. It returns right after Remove, so the loop
		/// never continues over the changed collection.
		/// </summary>
		public void RemoveCategory(int catID)
		{
			if (Categories == null) return;

			foreach (CasObjectCategory cat in Categories)
			{
				if (cat.ID == catID)
				{
					Categories.Remove(cat);
					return;
				}
			}
		}
		/// <summary>
		/// The categories are written first. Metadata may not be loaded yet, so it is loaded before
		/// the modification stamp is added and saved.
		/// </summary>
		public void SaveAssignedCategories()
		{
			OwnerProject.Database.CategoriedObjectsAddCategories(this);

			if (Metadata == null)
				LoadMetadata();

			Metadata.AddModificationMetadata();
			Metadata.Save(false);
		}
		/// <summary>
		/// Computes the effective permission list and stores it in Security. If no secured object
		/// is found on the chain, Security is left untouched. The project admin always ends up with
		/// a full-rights entry unless the merged list already holds that user ID.
		/// </summary>
		public void GetSecuritySummary(bool reloadPermission)
		{
			Stack stkSecuredObjects = new Stack();
			getSecureObjects(this, stkSecuredObjects, reloadPermission);

			if (stkSecuredObjects.Count == 0)
				return;

			CasPermissionCollection permList = new CasPermissionCollection();
			getPermissions(stkSecuredObjects, this, permList);

			// Falls back to an empty user ID when the project has no admin. The same expression is
			// used in getPermissions so that both places test the same key.
			string ownerUserID = OwnerProject.ProjectAdmin == null ? "" : OwnerProject.ProjectAdmin.UserID;

			if (!permList.Contains(ownerUserID))
			{
				CasPermission perm = new CasPermission(ObjectID, ownerUserID, false, true, true, true, true, true, true, true);
				permList.Add(perm);
			}

			if (permList.Count > 0)
			{
				if (Security == null)
					Security = new CasSecurity(this);

				Security.Permissions = permList;
			}
			stkSecuredObjects.Clear();
		}
		#endregion



		#region private methods
		/// <summary>
		/// Pushes obj when it has the security flag or a non-empty loaded permission list, then
		/// climbs to the parent only while SecurityTFU is set. Pushing happens child first, so the
		/// furthest ancestor ends on top. Example: asset, then folder, then project, all secured,
		/// are pushed in that order and popped as project, folder, asset.
		/// </summary>
		void getSecureObjects(CasObject obj, Stack stack, bool reloadPermission)
		{
			if (obj == null)
				return;

			if (reloadPermission)
				obj.LoadSecurity();

			if (obj.HasSecurity)
				stack.Push(obj);
			else if (obj.Security != null && obj.Security.Permissions != null && obj.Security.Permissions.Count > 0)
				stack.Push(obj);

			// The project is the root of the chain, so the walk stops here even when SecurityTFU
			// is set.
			if (obj.ObjectType == CasObjectType.Project)
				return;

			if (obj.SecurityTFU)
			{
				// A missing or not-yet-loaded parent is fetched from the database. The existing
				// reference is kept when that fetch returns null.
				if (obj.ParentObject == null || !obj.ParentObject.IsLoaded)
				{
					CasObject parentObj = obj.OwnerProject.Database.ObjectGetParent(obj.ObjectID);
					if (parentObj != null)
						obj.ParentObject = parentObj;
				}

				if (obj.ParentObject != null)
				{
					// The recursive call reaches the database through obj.OwnerProject, so the
					// fetched parent gets this object's project first.
					obj.ParentObject.OwnerProject = obj.OwnerProject;
					getSecureObjects(obj.ParentObject, stack, reloadPermission);
				}
			}
		}
		/// <summary>
		/// Merges permissions from the furthest ancestor down to actualObj. A later, closer
		/// object's entry for the same user replaces the earlier one, so the nearest explicit
		/// permission wins. An object without loaded permissions contributes only an admin
		/// full-rights entry, and only when it is not actualObj and the admin is not already
		/// present.
		/// </summary>
		void getPermissions(Stack stkObjects, CasObject actualObj, CasPermissionCollection resultPermList)
		{
			string ownerUserID = OwnerProject.ProjectAdmin == null ? "" : OwnerProject.ProjectAdmin.UserID;

			while (stkObjects.Count > 0)
			{
				CasObject obj = (CasObject) stkObjects.Pop();

				if (obj.Security == null || obj.Security.Permissions == null)
				{
					if (obj != actualObj && !resultPermList.Contains(ownerUserID))
					{
						CasPermission perm = new CasPermission(obj.ObjectID, ownerUserID, false, true, true, true, true, true, true, true);
						resultPermList.Add(perm);
					}
					continue;
				}

				foreach (CasPermission perm in obj.Security.Permissions)
				{
					// Expiry is judged against the database server's clock, not the local one. A
					// ValidUntil value of DateTime.MinValue means that right never expires.
					DateTime serverDateTime = OwnerProject.Database.GetServerDateTime();

					bool bEnforceRead = false;

					// Expired rights are switched off on the permission objects themselves. Losing
					// Add, Edit, Delete, Retrieve or Request sets bEnforceRead, while losing Read
					// alone does not.
					if (perm.ValidUntilAdd != DateTime.MinValue && perm.ValidUntilAdd < serverDateTime)
					{
						perm.Add = false;
						bEnforceRead = true;
					}

					if (perm.ValidUntilEdit != DateTime.MinValue && perm.ValidUntilEdit < serverDateTime)
					{
						perm.Edit = false;
						bEnforceRead = true;
					}

					if (perm.ValidUntilDelete != DateTime.MinValue && perm.ValidUntilDelete < serverDateTime)
					{
						perm.Delete = false;
						bEnforceRead = true;
					}

					if (perm.ValidUntilRead != DateTime.MinValue && perm.ValidUntilRead < serverDateTime)
						perm.Read = false;

					if (perm.ValidUntilRetrieve != DateTime.MinValue && perm.ValidUntilRetrieve < serverDateTime)
					{
						perm.Retrieve = false;
						bEnforceRead = true;
					}

					if (perm.ValidUntilRequest != DateTime.MinValue && perm.ValidUntilRequest < serverDateTime)
					{
						perm.Request = false;

						bEnforceRead = true;
					}

					// An expired Admin right revokes every other right as well, including Read.
					if (perm.ValidUntilAdmin != DateTime.MinValue && perm.ValidUntilAdmin < serverDateTime)
					{
						perm.Admin = false;

						perm.Add = false;
						perm.Edit = false;
						perm.Delete = false;
						perm.Retrieve = false;
						perm.Request = false;

						perm.Read = false;
					}

					// Read is dropped only when some right expired and none of the five other
					// rights remain. Example: Add and Read only, with Add expired, loses Read too.
					// If Edit were still granted, Read would stay.
					if (bEnforceRead && !perm.Add && !perm.Edit && !perm.Delete && !perm.Retrieve && !perm.Request)
						perm.Read = false;

					// The merge is keyed by user ID, so each user keeps exactly the latest entry
					// popped.
					if (resultPermList.Contains(perm.UserID))
					{
						resultPermList.Remove(perm.UserID);
						resultPermList.Add(perm);
					}
					else
						resultPermList.Add(perm);

					// Once an entry is marked as inherited it stays marked. Otherwise it is
					// inherited when it came from an object other than actualObj.
					if (!perm.IsFromUp)
						perm.IsFromUp = obj.ObjectID != actualObj.ObjectID;

					perm.IsAdded = false;
				}
			}
		}
		#endregion



		#region analyze
		/// <summary>
		/// Analyzes the file held in Tag and does nothing when Tag is not a FileInfo. It uses mode
		/// 2, which filters tags by the parent's settings, and it creates a thumbnail.
		/// </summary>
		public void Analyze()
		{
			if (Tag == null)
				return;

			FileInfo f = this.Tag as FileInfo;

			if (f == null)
				return;

			Analyze(f, false, 2);
		}
		public void Analyze(bool forFile)
		{
			if (Tag == null)
				return;

			FileInfo f = this.Tag as FileInfo;

			if (f == null)
				return;

			Analyze(f, forFile, 2);
		}
		/// <summary>
		/// Runs mode 2 with document context enabled (forFile false), and the caller chooses
		/// whether a thumbnail is made.
		/// </summary>
		public void Analyze(FileInfo fInfo, bool createThumb)
		{
			Analyze(fInfo, false, 2, createThumb);
		}
		private void Analyze(FileInfo fileInfo, bool forFile, int removeRestrictedTags)
		{
			Analyze(fileInfo, forFile, removeRestrictedTags, true);
		}
		/// <summary>
		/// Runs the format and type detection first, then paths, tags and file metadata. A
		/// removeRestrictedTags value of 1 strips a fixed group of options. A value of 2 uses the
		/// parent's archive or library save options and needs ParentObject and its OwnerProject to
		/// be set. Any other value skips filtering. IsAnalyzed becomes true only if every step
		/// succeeds. Any exception is reported through IApplicationInformer and swallowed, which
		/// leaves IsAnalyzed unchanged.
		/// </summary>
		private void Analyze(FileInfo fileInfo, bool forFile, int removeRestrictedTags, bool createThumb)
		{
			try
			{
				setFormatAndTypes(fileInfo);

				// set internel field about paths
				setPaths(fileInfo);
				setTags(fileInfo);

				// set min max creat modif attributes
				setFileMetadata(fileInfo);

				if (removeRestrictedTags == 1) //spot register icin
				{
					this.removeRestrictedTags(MetadataSaveOptions.Audio | MetadataSaveOptions.Video | MetadataSaveOptions.MP3 | MetadataSaveOptions.IPTC | MetadataSaveOptions.Exif | MetadataSaveOptions.FileSummary);
				}
				else if (removeRestrictedTags == 2 && ParentObject != null && ParentObject.OwnerProject != null)
				{
					MetadataSaveOptions options = MetadataSaveOptions.None;
					if (ParentObject.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
					{
						options = ParentObject.ArchiveSettings.MetadataSaveOption;
					}
					else //library
					{
						options = ParentObject.LibraryOptions.MetadataSaveOption;
					}

					// The file summary is read only when FileSummary is in the options, and before
					// removeRestrictedTags is called with those same options.
					if ((options & MetadataSaveOptions.FileSummary) == MetadataSaveOptions.FileSummary)
					{
						getMetadataFromFileSummary(fileInfo);
					}

					this.removeRestrictedTags(options);
				}

				if (createThumb)
				{
					this.SetThumbnail(fileInfo.FullName);
				}

				// Document context is read only for Document assets and only when forFile is
				// false.
				if (!forFile && AssetType == CasObjectType.Document)
				{
					this.Metadata.GetContextFromDocument(fileInfo);
				}

				getMetadataFromFileName(fileInfo);

				IsAnalyzed = true;
			}
			catch (Exception exc)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("Analyze: " + exc.Message, exc));
			}
		}

		/// <summary>
		/// Unlike Analyze, this has no exception handling, always reads the file summary and
		/// applies no tag filtering. It assumes Tag holds a FileInfo.
		/// </summary>
		public void AnalyzeForCache()
		{
			if (Tag == null)
				return;

			FileInfo fileInfo = this.Tag as FileInfo;

			setFormatAndTypes(fileInfo);
			setPaths(fileInfo);
			setTags(fileInfo);
			setFileMetadata(fileInfo);
			getMetadataFromFileSummary(fileInfo);

			if (P2File.IsP2FormattedPath(fileInfo.FullName) || P2UHDFile.IsP2UHDFormattedPath(fileInfo.FullName))
			{
				// For P2 paths the icon folder sits two directory levels above the file. Example:
				// X:\CONTENTS\VIDEO\0001AB.MXF gives X:\CONTENTS\ICON\0001AB.BMP. If that BMP is
				// missing, Thumbnail keeps its previous value.
				string dirPath = Path.GetDirectoryName(System.IO.Path.GetDirectoryName(fileInfo.FullName)) + "\\ICON\\";
				string pathThumb = dirPath + Path.GetFileNameWithoutExtension(fileInfo.Name) + ".BMP";
				if (File.Exists(pathThumb))
				{
					Image thumb = Image.FromFile(pathThumb);
					this.Thumbnail = new CasThumbnail(thumb);
				}
			}
			else
			{
				this.Thumbnail = MtsMediaFileOperations.GetThumbnail(fileInfo.FullName, this.AssetType, this.AssetFormat, this.OwnerProject.ThumbnailOptions, this.Metadata.GetBool(1935), this.Metadata.GetString(1933));
			}
		}
		#endregion analyze



		#region metadata
		/// <summary>
		/// Ensures field 1008 holds ObjectID. When it is added here, its flags are cleared so it
		/// does not count as a user change. With a project set, it adds the asset path, adds field
		/// 2004 from getAssetAge only when that field is absent, and for archive projects adds
		/// disk-set names resolved from serial fields.
		/// </summary>
		public void GetMetadataOnObject()
		{
			CasMetadataItem item = Metadata.Items.GetItem(1008);
			if (item == null)
			{
				Metadata.AddItem(1008, ObjectID);
				item = Metadata.Items.GetItem(1008);
				item.IsAdded = false;
				item.IsDirty = false;
				item.IsModified = false;
			}

			if (this.OwnerProject != null)
			{
				// AssetFullPath may load parents from the database on the way up.
				string assetPath = this.AssetFullPath;
				Metadata.AddItem(1059, assetPath);

				CasMetadataItem itemAccessType = Metadata.Items.GetItem(2004);
				if (itemAccessType == null)
				{
					Metadata.AddItem(2004, getAssetAge());
					itemAccessType = Metadata.Items.GetItem(2004);
					itemAccessType.IsAdded = false;
					itemAccessType.IsDirty = false;
					itemAccessType.IsModified = false;
				}

				if (this.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
				{
					// The disk-set name looked up from the serial in field 2009 goes into 2008,
					// and the one from 2018 goes into 2019. Each is added only when the full
					// lookup chain resolves.
					object diskSetName = getDiskSet(2009);
					if (diskSetName != null)
					{
						Metadata.AddItem(2008, diskSetName);
						Metadata.Items.GetItem(2008).IsDirty = false;
					}

					diskSetName = getDiskSet(2018);
					if (diskSetName != null)
					{
						Metadata.AddItem(2019, diskSetName);
						Metadata.Items.GetItem(2019).IsDirty = false;
					}
				}
			}
		}
		/// <summary>
		/// Returns the whole days between the date in field 1010 and the server time, or null when
		/// that date is unset. Local time is used when the server returns MinValue. Example: a
		/// creation time 9 days and 23 hours earlier yields 9.
		/// </summary>
		object getAssetAge()
		{
			DateTime creationDT = this.Metadata.GetDateTime(1010);

			if (creationDT == DateTime.MinValue)
				return null;

			DateTime serverDT = OwnerProject.Database.GetServerDateTime();

			if (serverDT == DateTime.MinValue)
				serverDT = DateTime.Now;

			TimeSpan span = serverDT.Subtract(creationDT);
			return span.Days;
		}
		/// <summary>
		/// Resolves a disk serial stored in a field to its disk set's name. It returns null when
		/// the project, archive project, server list, disk or owning set is missing.
		/// </summary>
		object getDiskSet(int fieldID)
		{
			long diskSerial = Metadata.GetLong(fieldID);
			if (OwnerProject == null)
				return null;

			if (OwnerProject.ArchiveProject == null)
				return null;

			if (OwnerProject.ArchiveProject.ArchiveServerList == null)
				return null;

			MtsDisk disk = OwnerProject.ArchiveProject.ArchiveServerList.GetDiskBySerialNumber(diskSerial);
			if (disk == null)
				return null;

			if (disk.OwnerDiskSet == null)
				return null;

			return disk.OwnerDiskSet.Name;
		}

		/// <summary>
		/// Stores the rating, stamps modification and saves. It returns true in every case.
		/// </summary>
		public bool SaveRating(int rating)
		{
			Metadata.AddItem(1016, rating);
			Metadata.AddModificationMetadata();
			Metadata.Save(false);
			return true;
		}
		#endregion metadata



		#region medianet
		/// <summary>
		/// Returns true whenever the source access type has the Offline flag. The message is shown
		/// only when predefined language texts are loaded.
		/// </summary>
		public bool CheckAndShowOfflineWarning()
		{
			if ((FileAccesType & MtsFileAccessType.Offline) == MtsFileAccessType.Offline)
			{
				string tape = Metadata.GetString(2024);
				string tapeOffline = Metadata.GetString(2025);
				if (CasLang.PredefinedLang != null)
					ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, string.Format(CasLang.PredefinedLang.OnOfflineCartridgeMsg, ObjectName, tape, tapeOffline));

				return true;
			}
			return false;
		}
		public void ShowOfflineWarning()
		{
			string tape = Metadata.GetString(2024);
			string tapeOffline = Metadata.GetString(2025);

			if (CasLang.PredefinedLang != null)
				ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, string.Format(CasLang.PredefinedLang.OnOfflineCartridgeMsg, ObjectName, tape, tapeOffline));
		}
		/// <summary>
		/// With refresh set, the proxy access type is recomputed first. An inaccessible proxy
		/// returns false without any prompt.
		/// </summary>
		public static bool CheckProxyNealineStatus(MtsTapeLibraryLoader loader, CasObject obj, bool refresh, bool showMsg)
		{
			if (refresh)
			{
				obj.ProxyAccesType = obj.GetFileAccessType(MtsFileType.PrimaryProxy);
			}

			if (obj.ProxyAccesType != MtsFileAccessType.Inaccessible)
			{
				if (CheckFileAccessType(loader, obj, obj.ProxyAccesType, showMsg, MtsTapeRestorerArg.Proxy))
					return true;
				else
					return false;
			}
			return false;
		}
		/// <summary>
		/// There is no Inaccessible guard here, so the result comes straight from
		/// CheckFileAccessType for the source access type.
		/// </summary>
		public static bool CheckSourceNealineStatus(MtsTapeLibraryLoader loader, CasObject obj, bool refresh, bool showMsg)
		{
			if (refresh)
			{
				obj.FileAccesType = obj.GetFileAccessType(MtsFileType.PrimarySource);
			}

			if (CheckFileAccessType(loader, obj, obj.FileAccesType, showMsg, MtsTapeRestorerArg.Source))
				return true;
			else
				return false;
		}
		/// <summary>
		/// The proxy is tried first and decides the result whenever it is not Inaccessible. The
		/// source is examined only when no proxy is reachable. Messages are always shown on this
		/// path.
		/// </summary>
		public static bool CheckFileNearlineStatus(MtsTapeLibraryLoader loader, CasObject obj, bool refresh)
		{
			if (refresh)
			{
				obj.ProxyAccesType = obj.GetFileAccessType(MtsFileType.PrimaryProxy);
			}

			if (obj.ProxyAccesType != MtsFileAccessType.Inaccessible)
			{
				if (CheckFileAccessType(loader, obj, obj.ProxyAccesType, true, MtsTapeRestorerArg.Proxy))
					return true;
				else
					return false;
			}

			if (refresh)
			{
				obj.FileAccesType = obj.GetFileAccessType(MtsFileType.PrimarySource);
			}

			if (CheckFileAccessType(loader, obj, obj.FileAccesType, true, MtsTapeRestorerArg.Source))
				return true;
			else
				return false;
		}
		/// <summary>
		/// The Nearline test comes before the Offline test, so a value carrying both flags is
		/// treated as nearline. Nearline always returns true. A restoring object only gets a
		/// notice, while otherwise the user is asked and, on Yes with a loader, a restore is queued
		/// for the current user. Offline returns true only for Source, and any other state returns
		/// false.
		/// </summary>
		private static bool CheckFileAccessType(MtsTapeLibraryLoader loader, CasObject obj, MtsFileAccessType accessType, bool showMsg, MtsTapeRestorerArg arg)
		{
			if ((accessType & MtsFileAccessType.Nearline) == MtsFileAccessType.Nearline)
			{
				if (obj.StatusContains(CasObjectStatus.Restoring))
				{
					if (showMsg && CasLang.PredefinedLang != null)
						ServiceLocator.GetService<IApplicationInformer>().MsgBox(null, string.Format(CasLang.PredefinedLang.StillRestoredMsg, obj.ObjectName));
				}
				else
				{
					if (showMsg)
					{
						System.Windows.Forms.DialogResult dialogResult = ServiceLocator.GetService<IApplicationInformer>().MsgBox(null, new MtsInfoMessageArg(CasLang.PredefinedLang.NearlineMsg, obj.ObjectName), System.Windows.Forms.MessageBoxButtons.YesNo);

						if (dialogResult == System.Windows.Forms.DialogResult.Yes && loader != null)
						{
							loader.Add(obj, obj.OwnerProject, obj.OwnerProject.CurrentUser.UserID, arg);
						}
					}
				}
				return true;
			}
			else if ((accessType & MtsFileAccessType.Offline) == MtsFileAccessType.Offline)
			{
				if (showMsg)
					obj.ShowOfflineWarning();

				if (arg == MtsTapeRestorerArg.Source)
					return true; //show offline sourcce in media player
				else
					return false;
			}
			return false;
		}

		/// <summary>
		/// Chooses the path pair for the requested file type and returns Inaccessible when no
		/// source path is found. When the offline flag in field 2023 is set, the answer comes from
		/// the configured tape operator. Otherwise the file is accessible only if its path resolves
		/// or exists.
		/// </summary>
		public MtsFileAccessType GetFileAccessType(MtsFileType fileType)
		{
			if (Metadata == null)
				return MtsFileAccessType.Inaccessible;

			bool bOffline = Metadata.GetBool(2023);

			string sourcePath = null;
			string localPath = null;

			switch (fileType)
			{
				case MtsFileType.PrimarySource:

					Metadata.GetOneOfPath(ref sourcePath);
					localPath = Metadata.GetFullLocalPath(); //relocated pathlocal ;
					break;
				case MtsFileType.PrimaryProxy:

					Metadata.GetOneOfProxyPath(ref sourcePath);
					localPath = Metadata.GetString(1093);
					break;
				case MtsFileType.SecondarySource:

					sourcePath = Metadata.GetString(2012);
					localPath = Metadata.GetString(2013);
					break;
				case MtsFileType.SecondaryProxy:

					sourcePath = Metadata.GetString(2014);
					localPath = Metadata.GetString(2015);
					break;
			}

			if (string.IsNullOrEmpty(sourcePath))
				return MtsFileAccessType.Inaccessible;

			// In the offline case, a missing source file maps to Nearline for Quantum_Stornext and
			// to Inaccessible for every other operator.
			if (bOffline)
			{
				MtsTapeOperator tapeOperator = (MtsTapeOperator)OwnerProject.ProjectInfo.GetIntValue("TapeOperator");
				FileInfo fi = new FileInfo(sourcePath);
				if (fi.Exists)
				{
					// An empty file at the source path is treated as a placeholder, and its real
					// state is asked of the operator-specific service.
					if (fi.Length == 0) //POSIX kullanildiginda bu kosul saglanir
					{
						if (tapeOperator == MtsTapeOperator.FlashNet_SGL)
						{
							return MtsFileAccessType.Nearline;
						}
						else if (tapeOperator == MtsTapeOperator.Sony_ODA)
						{
							string tapeSerial = Metadata.GetString(2025);
							bool isOnline = getODACartridgeState(tapeSerial);
							if (isOnline)
							{
								return MtsFileAccessType.Nearline;
							}
							return MtsFileAccessType.Offline;
						}
						else if (tapeOperator == MtsTapeOperator.Diva)
						{
							return MtsFileAccessType.Nearline;
						}
						else if (tapeOperator == MtsTapeOperator.Google)
						{
							return MtsFileAccessType.Nearline;
						}
						else if (tapeOperator == MtsTapeOperator.Amazon_S3)
						{
							return MtsFileAccessType.Nearline;
						}
						else if (tapeOperator == MtsTapeOperator.Archiware_P5)
						{
							// When no ArchiwareP5 client is configured, control falls through to
							// the final Inaccessible return.
							if (this.OwnerProject.ArchiveProject.ArchiwareP5 != null)
							{
								string entryName = Metadata.GetString(2024);
								string volume = this.OwnerProject.ArchiveProject.ArchiwareP5.GetArchiveEntryVolume(entryName);
								bool volumeOnline = this.OwnerProject.ArchiveProject.IsVolumeOnline(volume);

								if (volumeOnline)
								{
									return MtsFileAccessType.Nearline;
								}
								else
								{
									return MtsFileAccessType.Offline;
								}
							}
						}
						else //cache A
						{
							// Logs in on demand and reports Offline if login fails, if either
							// status is missing, or if the drive is ejecting or has no tape. It is
							// Nearline only when the loaded medium's serial equals the one in
							// field 2024.
							PridaRex.Classes.Cache_A.CacheAService client = this.OwnerProject.ArchiveProject.CacheASevice;
							if (!client.isLoggedin)
								client.Login();

							if (!client.isLoggedin)
								return MtsFileAccessType.Offline;

							PridaRex.Classes.Cache_A.CacheAStatusMedium medStatus = client.GetMediumStatus();
							PridaRex.Classes.Cache_A.CacheAStatus status = client.GetStatus();

							if (medStatus == null || status == null)
								return MtsFileAccessType.Offline;

							if (status.drive_state == "ejecting" || status.drive_state == "no_tape")
								return MtsFileAccessType.Offline;

							string tapeSerial = Metadata.GetString(2024);

							if (medStatus.medium_serial_number == tapeSerial)
								return MtsFileAccessType.Nearline;
							else
								return MtsFileAccessType.Offline;
						}
					}
					else
					{
						// The storage location string decides the result: one containing "disk" in
						// any case means Accessible, any other location means Nearline, and no
						// file info means Offline.
						if (tapeOperator == MtsTapeOperator.Quantum_Stornext)
						{
							string serverURL = this.OwnerProject.ProjectInfo.GetStrValue("StornextServerURL");
							string directoryNetwork = this.OwnerProject.ProjectInfo.GetStrValue("StornextDirectoryNetwork");
							string directoryLocal = this.OwnerProject.ProjectInfo.GetStrValue("StornextDirectoryLocal");
							StorNextOperations stornextops = new StorNextOperations(serverURL, directoryNetwork, directoryLocal);
							FileInfoResponse fiResp = stornextops.GetFileInfo(sourcePath);

							if (fiResp != null && fiResp.fileInfos.Count > 0)
							{
								string storeLocation = fiResp.fileInfos[0].location;

								if (storeLocation.ToLowerInvariant().Contains("disk"))
								{
									return MtsFileAccessType.Accessible;
								}
								else
								{
									return MtsFileAccessType.Nearline;
								}
							}
							else
							{
								return MtsFileAccessType.Offline;
							}
						}

						else if (tapeOperator == MtsTapeOperator.RDX)
						{
							if (fi.Exists)
							{
								return MtsFileAccessType.Accessible;
							}
							else
							{
								return MtsFileAccessType.Offline;
							}
						}

						// A reparse point counts as Accessible without any remote query.
						bool isReparsePoint = fi.IsReparsePoint();
						if (isReparsePoint)
							return MtsFileAccessType.Accessible;

						// For offline or sparse files, the workflow server's status text is
						// compared case-insensitively. "online" maps to Accessible and "nearline"
						// to Nearline, while any other text or an empty reply maps to Offline. The
						// port defaults to 3466 when not configured.
						bool isOfflineOrSparse = fi.IsOfflineOrSparse();
						if (isOfflineOrSparse)
						{
							string xdIP = this.OwnerProject.ProjectInfo.GetStrValue("XenDataWorkflowServerIP");
							int xdPort = this.OwnerProject.ProjectInfo.GetIntValue("XenDataWorkflowServerPort", 3466);

							XendataObjectInfoRequest objectInfoRequest = new XendataObjectInfoRequest();
							objectInfoRequest.ObjectLocation.AssetName = fi.Name;
							objectInfoRequest.ObjectLocation.ArchivePath = Elnenor.Xendata.XenDataWorkflowAPIOperationsHelper.GetArchivePathFromPath(localPath);
							string status = Elnenor.Xendata.XenDataWorkflowAPIOperations.GetFileStatus(xdIP, xdPort, objectInfoRequest);

							if (!string.IsNullOrEmpty(status))
							{
								if (status.ToLower() == "online")
									return MtsFileAccessType.Accessible;
								else if (status.ToLower() == "nearline")
									return MtsFileAccessType.Nearline;
								else
									return MtsFileAccessType.Offline;
							}
							return MtsFileAccessType.Offline;
						}
						// A non-empty, ordinary file counts as directly accessible.
						return MtsFileAccessType.Accessible;
					}
				}
				else if (tapeOperator == MtsTapeOperator.Quantum_Stornext)
					return MtsFileAccessType.Nearline;
			}
			else if (fileType == MtsFileType.PrimaryProxy)
			{
           	 	// When the object is not flagged offline, the primary paths are accessible if the
           	 	// metadata path lookup succeeds. The secondary paths are accessible only if the
           	 	// file exists on disk.
           	 	if (Metadata.GetOneOfProxyPath(ref sourcePath))
					return MtsFileAccessType.Accessible;
            }
			else if (fileType == MtsFileType.PrimarySource)
			{
           	 	if (Metadata.GetOneOfPath(ref sourcePath))
					return MtsFileAccessType.Accessible;
			}
			else if (fileType == MtsFileType.SecondarySource)
			{
				if (File.Exists(sourcePath))
					return MtsFileAccessType.Accessible;
			}
			else if (fileType == MtsFileType.SecondaryProxy)
			{
				if (File.Exists(sourcePath))
					return MtsFileAccessType.Accessible;
			}

			return MtsFileAccessType.Inaccessible;
		}

		/// <summary>
		/// Returns true only when a cartridge whose mediaId matches is located in "DRIVE". The loop
		/// keeps scanning after a match that is elsewhere, so any duplicate entry sitting in the
		/// drive still counts. Errors are logged and yield false.
		/// </summary>
		bool getODACartridgeState(string cartridgeID)
		{
			try
			{

				ODAManager.ODAConfiguration config = new ODAClient.ODAManager.ODAConfiguration();
				config.ServerIP = OwnerProject.ProjectInfo.GetStrValue("ODAServerIP");
				config.ServerPort = OwnerProject.ProjectInfo.GetStrValue("ODAServerPort");
				ODAManager odaManager = new ODAManager(config);

				CartridgeList list = odaManager.GetCartridges();

				if (list == null) return false;
				if (list.cartridges == null) return false;

				for (int i = 0; i < list.cartridges.Count; i++)
				{
					Cartridge cartridge = list.cartridges[i];
					if (cartridgeID != cartridge.mediaId)
						continue;

					if (cartridge.location == "DRIVE")
						return true;
				}
			}
			catch(Exception ex)
			{
				if(ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("getODACartridgeState : " + ex.ToString());
			}
			return false;
		}


		#endregion medianet

		#region preparedAssets
		/// <summary>
		/// Applies only to archive assets. It clears the cached prepared-asset check and reloads
		/// fields 1033 and 1034 from the database, replacing any signature values
		/// CheckIfPreparedAsset wrote in memory. Their flags are cleared so the reload is not saved
		/// as a change, and then the archive project rewrites the paths.
		/// </summary>
		public void ResetPreparedAsset()
		{
			if (ObjectType != CasObjectType.Asset)
				return;

			if (OwnerProject.ProjectType != CasProjectType.ARCHIVE)
				return;

			PreparedAssetChecked = false;
			IsPreparedAsset = false;

			//load from db and copy to mlobject
			CasMetadataItem metadataItem = OwnerProject.Database.MetadataGet(this.ObjectID, 1033);
			if (metadataItem != null)
			{
				Metadata.AddItem(metadataItem);
				metadataItem.IsAdded = false;
				metadataItem.IsDirty = false;
				metadataItem.IsModified = false;
			}

			//load from db and copy to mlobject
			metadataItem = OwnerProject.Database.MetadataGet(this.ObjectID, 1034);
			if (metadataItem != null)
			{
				Metadata.AddItem(metadataItem);
				metadataItem.IsAdded = false;
				metadataItem.IsDirty = false;
				metadataItem.IsModified = false;
			}

			OwnerProject.ArchiveProject.ReplacePathsWithIP(this);
		}
		/// <summary>
		/// The result is cached by setting PreparedAssetChecked before the lookup, so later calls
		/// return IsPreparedAsset without querying again, even after a failed lookup. On a match,
		/// the signature overwrites fields 1033 and, if present, 1034 in memory only, with flags
		/// cleared so they are not saved. A missing 1033 returns false and leaves IsPreparedAsset
		/// unchanged.
		/// </summary>
		public bool CheckIfPreparedAsset()
		{
			if (this.ObjectType != CasObjectType.Asset)
				return false;

			if (String.IsNullOrEmpty(this.FileSignature))
				return false;

			if (PreparedAssetChecked)
				return IsPreparedAsset;

			if (OwnerProject.ProjectType == CasProjectType.ARCHIVE)
			{
				PreparedAssetChecked = true;
				string signature = OwnerProject.ArchiveProject.PrepareAssetManager.SignatureExists(this.FileSignature);

				if (signature == null)
					return false;

				//overwrite params on the fly
				CasMetadataItem itemPath = Metadata.Items.GetItem(1033);

				if (itemPath == null)
					return false;

				itemPath.Value = signature;
				itemPath.IsDirty = false;
				itemPath.IsModified = false;

				itemPath = Metadata.Items.GetItem(1034);
				if (itemPath != null)
				{
					itemPath.Value = signature;
					itemPath.IsDirty = false;
					itemPath.IsModified = false;
				}

				IsPreparedAsset = true;

				return true;
			}
			return false;
		}
		#endregion preparedAssets

		#region Explorer

		/// <summary>
		/// Builds a backslash-joined path by recursing through parents. Example: project P, folder
		/// F and asset a.mxf give P\F\a.mxf. Virtual items never load a parent. Other objects load
		/// a missing parent from the database and fall back to their own name when none exists.
		/// </summary>
		public string AssetFullPath
		{
			get
			{
				if (this.ObjectType == CasObjectType.Project)
					return this.ObjectName;
				else if (this.ObjectType == CasObjectType.VirtualItem)
				{
					if (ParentObject != null)
						return this.ParentObject.AssetFullPath + "\\" + this.ObjectName;
					else
						return this.ObjectName;
				}
				else
				{
					if (this.ParentObject == null)
						this.LoadParent();

					if (this.ParentObject == null)
						return this.ObjectName;

					return this.ParentObject.AssetFullPath + "\\" + this.ObjectName;
				}
			}
		}
		public void LoadAncestors()
		{
			loadAncestors(this);
		}
		/// <summary>
		/// Always refetches each parent from the database, replacing any existing ParentObject. It
		/// climbs until a project is reached or no parent is returned.
		/// </summary>
		private void loadAncestors(CasObject obj)
		{
			if (obj.ObjectType == CasObjectType.Project)
				return;

			obj.ParentObject = OwnerProject.Database.ObjectGetParent(obj.ObjectID);

			if (obj.ParentObject == null)
				return;

			loadAncestors(obj.ParentObject);
		}
		/// <summary>
		/// Loads only the immediate parent, and nothing happens when the owner database is not
		/// available.
		/// </summary>
		public void LoadParent()
		{
			if (!ownerDatabaseExist()) return;

			this.ParentObject = OwnerProject.Database.ObjectGetParent(this.ObjectID);
		}

		/// <summary>
		/// If the database update fails, it returns false before the thumbnail or metadata are
		/// saved. On success it saves both and stamps the modification.
		/// </summary>
		public bool Update()
		{
			if (!OwnerProject.Database.ObjectUpdate(this)) return false;

			SaveThumbnail();

			Metadata.AddModificationMetadata();
			Metadata.Save(false);

			return true;
		}
		/// <summary>
		/// Same flow, but the modification stamp is optional and records the given user and Windows
		/// user name.
		/// </summary>
		public bool Update(bool addModificationMetadata, CasUser user, string windowsUserName)
		{
			if (!OwnerProject.Database.ObjectUpdate(this)) return false;

			SaveThumbnail();

			if (addModificationMetadata)
				Metadata.AddModificationMetadata(user, windowsUserName);

			Metadata.Save(false);

			return true;
		}
		/// <summary>
		/// Fetches only field 1009 from the database into the metadata, creating empty metadata
		/// first if needed. Clearing IsDirty keeps the loaded value from being written back on the
		/// next save.
		/// </summary>
		public void LoadName()
		{
			if (!ownerDatabaseExist()) return;

			if (Metadata == null)
				Metadata = new CasMetadata(this);

			CasMetadataItem item = OwnerProject.Database.MetadataGet(ObjectID, 1009);

			if (item == null) return;

			Metadata.AddItem(item);
			item.IsDirty = false;
		}
		public void CheckIn()
		{
			CheckIn(true, OwnerProject.CurrentUser);
		}

		public void CheckIn(CasUser user)
		{
			CheckIn(true, user);
		}

		public void CheckIn(bool updateItem)
		{
			CheckIn(updateItem, OwnerProject.CurrentUser);
		}
		/// <summary>
		/// The CheckDelete gate for the given user must pass, or nothing happens. IsLocked becomes
		/// the inverse of the database check-in result, so a successful check-in unlocks the
		/// object. The explorer refresh adds the Status flag to whatever ItemsToUpdate already
		/// holds.
		/// </summary>
		public void CheckIn(bool updateItem, CasUser user)
		{
			if (!OwnerProject.Database.CheckDelete(this, user)) return;

			IsLocked = !OwnerProject.Database.CheckIn(this);

			if (updateItem)
			{
				MtsExplorerUpdateParam explorerParams = new MtsExplorerUpdateParam();
				explorerParams.ItemsToUpdate = MtsExplorerUpdate.Status | explorerParams.ItemsToUpdate;
				OwnerProject.UpdateItem(this, explorerParams);
			}
		}
		public void CheckInAsOwner()
		{
			CheckInAsOwner(true);
		}
		/// <summary>
		/// Same as CheckIn, but gated by CheckAdminDelete instead of a per-user check.
		/// </summary>
		public void CheckInAsOwner(bool updateItem)
		{
			if (!OwnerProject.Database.CheckAdminDelete(this)) return;

			IsLocked = !OwnerProject.Database.CheckIn(this);

			if (updateItem)
			{
				MtsExplorerUpdateParam explorerParams = new MtsExplorerUpdateParam();
				explorerParams.ItemsToUpdate = MtsExplorerUpdate.Status | explorerParams.ItemsToUpdate;
				OwnerProject.UpdateItem(this, explorerParams);
			}
		}

		/// <summary>
		/// Delegates to the two-argument overload with true.
		/// </summary>
		public bool CheckOut(CasUser user)
		{
			return (CheckOut(true, user));
		}


		#endregion
	}
}
