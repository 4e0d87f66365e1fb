namespace Elnenor.Library.Database
{

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Data;
	using Elnenor.Library.Enums;
	using Elnenor.Library.OCR;
	using Elnenor.Library.Tasks;

	/// <summary>
	/// The project database is also a thumbnail store, so the Connect declared in both interfaces
	/// is met by one implementation unless it is implemented explicitly. ThumbnailDatabase can name
	/// a separate store.
	/// </summary>
	public interface ICasProjectDatabase : IThumbnailDatabase, IDisposable
	{
		/// <summary>
		/// Takes a batch of command strings to run together. The bool reports whether the batch
		/// went through.
		/// </summary>
		bool RunInTranscation(List<string> commands, MtsProgressArg progress);
		string ConnectionString { get; set; }
		string DbLocation { get; set; }	
		string DbUsername { get; set; }
		string DbPassword { get; set; }
		AuthenticationMode DbAuthenticationMode { get; set; }
		string DbName { get; set; }
		string DbServiceName { get; set; }

		MLProject OwnerProject { get; set; }
		IThumbnailDatabase ThumbnailDatabase { get; set; }

		void				CancelExecutingCommand();
		bool				Connect();
		DateTime			GetServerDateTime();
		int					ExecuteNonQuery(string queryString);
		object				ExecuteScalar(string queryString);
		string				CreateConnectionString(string serverName, string databaseName, string userName, string password, AuthenticationMode mode);
		DataTable			ExecuteSelectQuery(string selectQueryString);
		/// <summary>
		/// This overload hands back, through its ref arguments, the command that is running, so
		/// CancelExecutingCommand or the caller can stop it. It also hands back any database
		/// exception instead of leaving the caller with only an empty result.
		/// </summary>
		DataTable			ExecuteSelectQuery(string selectQueryString, ref DbCommand commandToCancel, ref DbException refException);

		DbCommand CreateDbCommand();

		#region Object Properties

		/// <summary>
		/// for setting value of a property for a particular object
		/// </summary>
		/// <param name="objectID"> ObjectID of the Object Currently Selected by the User</param>
		/// <param name="key"> key of the property will be MlkeyProperties() class's field</param>
		/// <param name="value"> the value of the property to be set (will be added to database)</param>
		/// <returns> true or false </returns>
		bool				ObjectPropertiesSet(string objectID, string key, object value);
		/// <summary>
		/// getting a property of a particular object
		/// </summary>
		/// <param name="objectID"> ObjectID of the Object Currently Selected by the User</param>
		/// <param name="key"> key of the property will be MlkeyProperties() class's field</param>
		/// <returns> return the value of the key , null if no key value pair exits in database</returns>
		object				ObjectPropertiesGet(string objectID, string key);
		/// <summary>
		/// will return all the objectIDs having the key in their ObjectProperties list
		/// </summary>
		/// <param name="key"> key will be one of the MlkeyProperties() class field's value </param>
		List<string>		ObjectPropertiesGetObjectsWithKey(string key);
		string[]			ObjectPropertiesGetKeys(string objectID);
		/// <summary>
		/// This single-argument overload takes any ID and is kept apart from the two-argument
		/// overload, which removes only one key.
		/// </summary>
		void				ObjectPropertiesDelete(string ID);
		/// <summary>
		/// delete the property from the database
		/// </summary>

		void				ObjectPropertiesDelete(string objectID, string key);
		/// <summary>
		/// Moves the properties stored under oldID so that they are stored under newID.
		/// </summary>
		void				ObjectPropertiesUpdate(string oldID, string newID);

		/// <summary>
		/// getting a all properties of a particular object
		/// </summary>
		/// <param name="objectID"> ObjectID of the Object Currently Selected by the User</param>
		/// <returns> return the hash table containing all keys and values for this object </returns>
		Hashtable			ObjectPropertiesGetAll(string objectID);
		#endregion

		//Template Methods
		CasObject			TemplateGet(CasObjectType templateType);
		bool				TemplateChangeType(CasObject obj);

		//Metadata Layout Methods
		void				CriteriaFieldsAdd(CasFieldCollection selectedFields);
		void				CriteriaFieldsGetAll(CasFieldCollection selectedFields);

		//Unit Category Methods
		DataTable			UnitCategoryGetAll();
		bool				UnitCategoryAdd(DataTable dtUnitCat);
		//	Unit Methods
		bool				UnitAdd(DataTable dtUnit);
		List<CasUnit>		UnitGetAll();
		bool				UnitUpdate(CasUnit unit);
		CasUnit				UnitGet(int ID);
		List<CasUnit>		UnitsGetByCategory(int categoryID);

		//Bound Fields Methods
		void				BoundFieldsAdd(CasField boundField);
		bool				BoundFieldsDelete(CasField boundField);
		void				BoundFieldsGet(CasField boundField);

		//Group Methods
		bool				GroupAddWithUsers(CasGroup newGroup);
		bool				AddGroup(CasGroup newGroup);
		bool				AddGroup(DataRow dr);
		bool				DeleteGroup(CasGroup group);
		bool				UpdateGroup(CasGroup group);
		CasGroup			GetGroup(string ID);
		CasGroup			GetGroupByName(string groupName);
		void				GroupSetMembers(CasGroup _group, DataRow _data);
		void				GroupsGetAll(CasGroupCollection allGroups);
		bool				GroupDeleteAll();
		bool				GroupAddUser(string _userID, string _groupID);

		bool				GroupRemoveUser(string _userID, string _groupID);

		bool				GroupDeleteAllUsers(CasGroup group);
		bool				GroupHasUser(string goupID, string userID);
		bool				GroupIsNameExists(string groupName);
		bool				GroupIsIDExists(string groupID);
		void				GroupsGetAll(CasGroupCollection allGroups, bool getUsers);

		//User Methods
		void				UserSetMembers(CasUser _user, DataRow _data, bool _decryptPassword);

		bool				UserUpdate(CasUser User);
		bool				UserAdd(CasUser newUser);
		bool				UserAdd(DataRow dr);
		bool				UserChangePassword(CasUser user);
		CasUser				UserGet(string username, string passowrd);
		CasUser				UserGet(string ID);
		CasUser				UserGetByUserName(string username);
		CasUser				UserGetByEmailAndGroup(string email, string groupID);
		void				UsersGetAll(CasUserCollection allUsers);
		/// <summary>
		/// Paged overload. The int result is a count, next to the page placed into allUsers.
		/// </summary>
		int					UsersGetAll(CasUserCollection allUsers, string groupID, int pageSize, int pageNo, string sortExpression);
		/// <summary>
		/// The three bools pick which columns searchExpression is matched against: user name, full
		/// name and email.
		/// </summary>
		int					UsersGetAll(CasUserCollection allUsers, string groupID, int pageSize, int pageNo, string sortExpression, string searchExpression, bool blnUserName,bool blnFullName,bool blnEmail);
		bool				UserIsNameExists(string username);
		bool				UserIsIDExists(string userID);
		bool				UserDelete(CasUser user);
		CasGroupCollection	UserMemberOf(CasUser user);
		bool				UserDeleteAll();
		//Extension Methods
		bool				AddExtension(CasExtension extension);
		bool				AddExtension(DataRow dr);
		bool				AddExtension(DataTable dt);
		bool				DeleteExtension(CasExtension extension);
		bool				UpdateExtension(CasExtension oldExtension, CasExtension extension);
		List<CasExtension>  GetAllExtensions();
		bool				SupportedFilesDeleteAll();

		//Categories Methods
		bool				CategoryAdd(CasCategory category);
		bool				CategoryAddWithID(CasCategory category);
		bool				CategoryAddMap(CasCategory rootCategory);

		/// <summary>
		///  assumed the category to delete doesn't have the children categories
		///  but it can have entries in categoriedObjects table
		/// </summary>
		bool				CategoryDelete(CasCategory category);
		bool				CategoriesDeleteAll();
		bool				CategoriesDeleteAllButSystem();
		bool				CategoryUpdate(CasCategory category);
		CasCategory			CategoryGet(int categoryID);
		CasCategory			CategoryGet(string strGUID);
		/// <summary>
		/// Overload on the same ID with an extra isImported flag.
		/// </summary>
		CasCategory			CategoryGet(int categoryID, bool isImported);
		void				CategoriesGetChild(CasCategory category);
		void				CategoriesGetAll(CasCategory rootCategory);
		bool				CategoryMove(CasCategory childCategory, CasCategory parentCategory);
		bool				CategoryMoveToProject(CasCategory childCategory, CasCategory parentCategory);
		bool				CategoriesIsUsed(int _categoryID);

		//Field Methods
		CasFieldCollection	FieldGetBoundFields();
		bool				FieldPropertiesSet(int fieldID, string key, object value);
		object				FieldPropertiesGet(int fieldID, string key);

		void LanguagesSet(List<MtsLanguageIndexPair> languages);

		//Field Def Package Methods
		System.Collections.ArrayList FieldDefPackagesGetAll();
		System.Collections.ArrayList FieldDefPackagesGetAll(MtsDefPackageContentType packageContentType);
		bool				FieldDefPackagesAdd(MtsFieldDefinitionPackage package);
		bool				FieldDefPackagesUpdate(MtsFieldDefinitionPackage package);
		MtsFieldDefinitionPackage FieldDefPackagesGet(int packageID);
		bool				FieldDefPackageDelete(MtsFieldDefinitionPackage package);

		void				FieldDefinitionGetChildren(MtsFieldDefinitionPackage ownerPackage, int parentDefinitionID);
		void				FieldDefinitionGetChildren(MtsFieldDefinitionPackage ownerPackage, string parentDefinitionName, int parentDefPackageID);

		bool				FieldDefinitionRelationDelete(int definitionID, int parentDefinitionID);
		bool				FieldDefinitionRelationAdd(MtsFieldDefinitionRelation defRelation);

		void				FieldDefinitionsGet(MtsFieldDefinitionPackage package);
		MtsFieldDefinitionPackage FieldDefinitionGetParentPackage(int definitionItemId);
		MtsFieldDefinition	FieldDefinitionGet(MtsFieldDefinitionPackage package, string definitionName);
		MtsFieldDefinition	FieldDefinitionGet(MtsFieldDefinitionPackage package, int definitionId);
		bool				FieldDefinitionAdd(MtsFieldDefinition definition);
		bool				FieldDefinitionDelete(MtsFieldDefinition definition);
		bool				FieldDefinitionUpdate(MtsFieldDefinition definition);

		//	field methods
		bool				ChangeFieldType(CasField field, CasFieldType newType);
		bool				FieldAddWithID(CasField newField);
		bool				FieldAdd(CasField newField);
		bool				FieldSetNamesAndDesc(CasField field);
		void				FieldAdd(DataTable dt);
		CasField			FieldGet(int fieldID);
		/// <summary>
		/// useCache lets the caller choose between a cached field and a fresh read.
		/// </summary>
		CasField            FieldGet(int ID, bool useCache);
		CasField            FieldGet(string guid);
		void				FieldGetChilds(CasField field);
		bool				FieldDelete(CasField field);
		bool				FieldDeleteSingle(CasField field);
		void				FieldsGetAll(CasField rootField);
		bool				FieldMove(CasField field, CasField parentField);
		bool				FieldUpdate(CasField field);
		DataSet				GetFileFields();
		bool				FieldDeleteAll();
		bool				FieldAddMap(CasField rootField);
		Hashtable			FieldPropertiesGetAll(int fieldID);

		//	FileSearch methods
		CasFieldCollection	FieldsLoadObjectApplied(string strType);
		//	FieldSecurity methods
		void				FieldSecuritySet(CasFieldSecurity security);
		void				FieldSecurityDelete(CasFieldSecurity security);
		CasFieldSecurity	FieldSecurityGet(int fieldID, string userGUID);
		IList<CasFieldSecurity> FieldSecurityGetUser(string userGUID);
	

		//Tasks Methods
		List<ObmenoProjectTask>     TasksGetAll();
		List<ObmenoProjectTask>	TasksGetExpired();
		List<ObmenoProjectTask>	TasksGetCurrent();
		
		List<ObmenoUserTask>		TasksGetUserTaskList (string strUserID, byte taskStatus);
		List<ObmenoUserTask>		TasksGetAllUserTasks(string strUserID);
		bool				TasksUpdateUserTaskStatus(string userID, int taskID, CasTaskStatus status, byte percent);
		bool				TasksSetTaskCompleted(string userID, int taskID);
		ObmenoProjectTask			TasksGetTask(int TaskID);
		ObmenoUserTask			TasksGetUserTask(int TaskID, string UserID);
		bool				TasksAddNew(ObmenoProjectTask task);
		bool				TasksAssignTask(int TaskID, string UserID, string Assigner);
		bool				TasksUnAssignTask(int TaskID, string UserID);
		bool				TasksUpdateTask(ObmenoProjectTask task);
		bool				TasksDeleteTask(int TaskID);
		System.Collections.ArrayList TasksGetAssignedUsers(int TaskID);
		List<ObmenoUserTask>		TasksGetUserTasksByFlag(string userID, MtsTaskTrackFlags flg);
		bool				TasksUpdateTaskFlag(string userID, int taskId, MtsTaskTrackFlags flg);

		//RequestManager methods 
		void				RequestGetRequestActions(MtsRequest obj);
		void				RequestsGet(MtsRequestManager requestManager);
		bool				RequestObjectAdd(MtsRequest reqObj);
		bool				RequestObjectDelete(MtsRequest reqObj);
		bool				RequestActionDelete(MtsRequestAction reqAction);
		bool				RequestActionAdd(MtsRequestAction reqAction);
		void				RequestGetUserRequests(MtsRequestManager mtsRequestManager, CasUser user);
		void				RequestUpdateStatus(RequestStatus requestStatus, MtsRequest request);
		CasObjectCollection RequestGetGroups(RequestGroupType groupType, RequestStatus requestStatus);
		void				RequestGetRequestsByObject(CasObject obj, string objectGuid, RequestStatus status);
		void				RequestGetRequestsByType(CasObject obj, RequestType type, RequestStatus status);
		void				RequestGetRequestsByUser(CasObject obj, string UserID, RequestStatus status);
		MtsRequest			RequestGetByGuid(string GUID);
		void				RequestLoadObjectRequests(CasObject obj, RequestStatus status, MtsRequestManager requestManager);
		void				RequestDeleteObjectRequests(CasObject obj);

		void DeleteHistoryItemsByID(string[] itemID);

		void AddAction(CasActionGroup group, string objectName, CasActionType type, string description);
		void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, string userIp);
		// for adding actions to any object
		void AddAction(CasActionGroup Group, string objectName, CasActionType type, string description, int objectID, string userGUID);
		void AddAction(CasActionGroup group, string objectName, CasActionType type, string description, int objectID, string userGUID, string userIp);
		
		// for report sheets
		DataTable ActionGetByUserIDAndDateTime(string userID, DateTime date1, DateTime date2, int pageNo, int pageSize, string sortExpression);
		DataTable ActionTableGet(string filter, int lastID, int maxItems);
		string ActionTableGetFilter(int index,string userID,string groupValue,string inputText,string action,DateTime _datevalue,string dateCriteriaSign);
		int ActionTableTotalResultItemCount(string filter);

		//Objects Methods
		CasObject ObjectGetChildByPath(int parentObjectID, string LocalPath);
		CasObject				ObjectGetByPath(string LocalPath);
		CasObject				ObjectGetByPropertiesValue(string key, string LocalPathVal);
		int						ObjectGetChildCount(int objectID);
		/// <summary>
		/// Takes two CasObjectType arguments, so the caller must give both.
		/// </summary>
		int ObjectGetCount(CasObjectType objectType, CasObjectType type);
		int						ObjectGetCountWithoutSP(CasObjectType type);
		int						ObjectGetChildCount(int objectID, CasObjectType type);
		/// <summary>
		/// Count and sum are returned through ref arguments. The sum is a long because one int
		/// field summed over many objects can pass the int range.
		/// </summary>
		void					ObjectGetCountAndSum(CasObjectType type, int fieldID, ref int count, ref long sum);
		/// <summary>
		/// These archive checks return a string and fill the disk serial number and count through
		/// ref arguments. They are given only a file name.
		/// </summary>
		string					IsObjectDoubleCopyFileArchived(string name, ref string diskSerialNumber, ref int count);
		string					IsObjectDoubleCopyProxyFileArchived(string name, ref string diskSerialNumber, ref int count);
		string					IsObjectProxyFileArchived(string name, ref string diskSerialNumber, ref int count);
		string IsObjectWebProxyFileArchived(string name, ref string diskSerialNumber, ref int count);
		string					IsObjectSourceFileArchived(string name, ref string diskSerialNumber, ref int count);
		List<int> GetObjectIDListByFilePath(string filePath, int pathID);
		string[] GetLocalPathFromArchivedFileName(string name);
		bool                    IsFileUsed(string fullPath);

		//	Metadata related methods
		bool					AddObjectWithMetadata(CasObject Obj);
		bool					ObjectMove(CasObject obj);
		bool					ObjectMove(CasObject obj, CasObject parent);
		bool					ObjectAdd(CasObject newObject, string userID);
		CasObject				ObjectGet(int objectID);
		CasObject				ObjectGet(string objectGUID);
		CasObject ObjectGetByNameAndParentObjectID(string objectName, int parentObjectID);
		CasObject				ObjectGetParent(int objectID);
		int						ObjectGetParentID(int objectID);
		void					ObjectGet(CasObject obj);
		CasObjectCollection		ObjectGets(CasObjectType objSubType);
		CasObjectCollection		ObjectGetByType(CasObjectType objType);
		void					ObjectGetChildObjects(CasObject obj, int startIndex, int maxRecords, CasObjectType objType);
		void					ObjectGetLastNChilds(CasObject obj, int childCount);
		void					ObjectGetChildObjects(CasObject obj);
		void ObjectGetChildObjectsIncludingDeleted(CasObject obj);
		void ObjectGetChildObjects(CasObject obj, CasObjectType type);

		List<CasObject> ObjectGetChildObjects(int objID, CasObjectType type);
		DataTable ObjectGetChildObjectIDs(int ObjectID);
		DataTable ObjectGetChildObjectIDs(int ObjectID, Elnenor.Library.Enums.CasObjectType assetType);
		int ObjectGetChildCountByAssetType(int objectID, Elnenor.Library.Enums.CasObjectType assetType);
		bool ObjectDelete(CasObject obj);
		bool					ObjectUpdate(CasObject obj);
		bool					ObjectUpdateStatus(CasObject obj, int intCanUpdate);
		CasObjectCollection ObjectGetDeletedObjects();
		CasObjectCollection ObjectGetDeletedObjects(int maxCount);
		long ObjectGetDeletedObjectsCount();
		/// <summary>
		/// A default on an interface parameter is taken from the static type at the call site.
		/// Calls made through this interface get 0 for maxItems whatever default an implementation
		/// declares.
		/// </summary>
		CasObjectCollection ObjectGetDeletedObjectsByType(CasObjectType objType, int maxItems = 0);
		List<int> ObjectGetDeletedObjectIDs();


		//	MetadataMethods
		bool					MetadataAdd(CasMetadataItem item);
		bool					MetadataUpdate(CasMetadataItem item);
		bool					MetadataDelete(CasMetadataItem item);
		void					MetadataGets(CasObject obj);
		void MetadataGets(CasObject obj, bool loadListMetadata);
		void					MetadataGets(CasObject obj, int languageIndex);
		int						MetadataGetListFieldRowID(int id, CasField listField);
		bool					MetadataListDelete(CasMetadataItem item, int rowID);
		bool					MetadataDeleteAfterRemoveColumnFromListField(CasField listField, CasField columnField);
		/// <summary>
		/// Updates one child cell of a list field, picked by rowID.
		/// </summary>
		bool					MetadataUpdate(CasMetadataItem listItem, CasMetadataItem _childItem, int rowID);
		bool					MetadataDeleteObjMetadata(int objectID);
		bool					MetadataHas(int fieldID);
		bool					MetadataOfThisFieldDelete(int fieldID);
		CasMetadataItem MetadataGet(int objectID, int fieldID);
		CasMetadataItem MetadataGet(int objectID, int fieldID, int laguageIndex);
		/// <summary>
		/// Returns the <see cref="CasMetadataItemCollection"/> with the specified child values from category field.
		/// </summary>
		/// <param name="parentObjectId">The parent object id.</param>
		/// <param name="fieldID">The field id.</param>
		CasMetadataItemCollection MetadataGetChildrenValues(int parentObjectId, int fieldID);

		Dictionary<int, CasMetadataItem> MetadataGetChildrenValuesDictionary(int parentObjectId, int fieldID);


      	//CategriedObjecs methods
  		void					CategoriedObjectsGetCategories(CasObject obj, bool allCats);
		void					CategoriedObjectsAddCategories(CasObject obj);
		void					CategoriedObjectsAdd(int objectID, int categoryID, bool selected);
		void					CategoriedObjectsDelete(int objectID, int categoryID);
		void					CategoriedObjectDeleteCategories(CasObject obj);
	 
		//Permissions Methods
		bool					ObjectUpdateSecurityPart(CasObject obj);			
		void					GetPermissions(CasObject obj);
		CasPermissionCollection GetUserPermissions(string userGUID);
		CasPermission			GetPermission(string userID, int objectID);
		bool					AddPermissions(CasPermissionCollection permissions);
		bool					AddPermission(CasPermission permission);
		bool					DeletePermissions(int objectID);
		
		bool					DeletePermission(CasPermission permission);
		bool					UpdatePermission(CasPermission permission);

		//ILM
		void UpdateCartridgeName(string cartridgeID, string newName);
		void UpdateArchiveServerNameMetadata(string oldName, string newName);
		bool UpdateMovingPath(string strOldPath,string strNewPath, string strNewLocalPath,int strPathFieldID, int strLocalPathFieldID);
		System.Collections.ArrayList GetMovingSourcePaths();
		System.Collections.ArrayList GetMovingProxyPaths();
		/// <summary>
		/// The disk serial number is a long here. Elsewhere, for example in
		/// VersionsCountSourceFileVersions, the disk ID is also a long.
		/// </summary>
		System.Collections.ArrayList ObjectGetOnArchiveDisk(long diskSerialNumber);
		bool						HasFilesOnArchiveDisk(long diskSerialNumber);
		System.Collections.ArrayList ObjectGetOldAssets(int count, Elnenor.StorageManagement.MtsDisk disk, Elnenor.StorageManagement.MtsDiskSet diskSet);

		System.Data.DataSet		ExportTable(string procedureName);
		
		/// <summary>
		/// Gets Cache_A related object list for calculating lifetime or kilddate
		/// elapsed objects. Returns <see cref="MtsIntList"/> containing 
		/// objectIDs</summary>
		Elnenor.StorageManagement.MtsIntList ObjectGetLifeTimeOrKilldateElapsed();
		/// <summary>
		/// Gets Cache_A related request list for calculating lifetime elapsed
		/// requests. Returns <see cref="MtsStringList"/> containing request GUIDs
		/// to be handled via http.
		/// </summary>
        Elnenor.StorageManagement.MtsStringList RequestGetLifeTimeElapsed(RequestType RequestType);

		//Playlist methods
		bool PlaylistAddItem(Elnenor.Library.Playlist.MtsPlaylistItem item);
		bool PlaylistDeleteItem(Elnenor.Library.Playlist.MtsPlaylistItem item);
		bool PlaylistUpdateItem(Elnenor.Library.Playlist.MtsPlaylistItem item);
		List<Elnenor.Library.Playlist.MtsPlaylistItem> PlaylistGetAllItems(int playlistID);
		bool PlaylistDeleteAllItems(int playlistID);
		bool PlaylistDelete(Elnenor.Library.Playlist.MtsPlaylist playlist);

		// playout methods
		CasObjectCollection PlayoutGetServerPlaylists(int serverID, Elnenor.Library.Playlist.PlaylistState playState);

		// image metadata methods
		/// <summary>
		/// Updates the image metadata item
		/// </summary>
		int ImageAdd(int objID, CasMetadataItem metadataItem, MtsMetadataImageItem imageItem, bool isListMetadata, bool saveToMetadata);
		MtsMetadataImageItem ImageGet(CasObject obj, int imageID);
		bool ImageDelete(int objID, int imageID);
		void GetImageMetadata(CasObject obj, List<CasMetadataItem> listImages);

		// checkin-checkout methods
		bool CheckIn(CasObject obj);
		bool CheckOut(CasObject obj);
		bool CheckAdd(CasObject obj, CasUser user);
		string CheckOutGet(CasObject obj);
		CheckOutInfo CheckOutGetInfo(CasObject obj);
		bool CheckDelete(CasObject obj, CasUser user);
		bool CheckAdminDelete(CasObject obj);

		void ObjectSetProtected(CasObject obj, bool protect);

		void ObjectRecover(CasObject casObject);
		void ObjectSetFileSignature(CasObject obj);
		void ObjectSetFileSignature(int objectID, string fileSignature);
		List<FileSignatureSearchResultItem> ObjectFileSignatureExists(string fileSignature);
		CasObject ObjectFileSignatureExistsWithoutMetadata(string fileSignature);
		CasObject ObjectFileSignatureExistsWithoutMetadata(int parentID, string fileSignature);
		CasObject ObjectOriginalFileSignatureExistsWithoutMetadata(string originalFileSignature);
		bool MetadataFileLengthExits(long length);
		bool ObjectCheckNameExists(string name, int parentID);
		/// <summary>
		/// The order is a double, so an object can be placed between two neighbours without
		/// renumbering them. For example, 1.5 sits between 1 and 2.
		/// </summary>
		bool ObjectChangeOrder(CasObject obj, double newOrder);
		double ObjectGetOrder(int objectID);

		// versions methods
		DataTable CreateVersion(VersionType versionType, string modifiedBy, CasObject obj, int parentObjectID);
		void DeleteVersion(int versionID);
		void CreateMetadataSnapshot(int ofObjectID, int versionID, bool saveThumbnail);
		void RestoreMetadataSnapshot(int versionID, int toObjectID, bool deleteSnapshot);
		DataTable GetVersions(int objectID, bool ofSourceFiles);
		void VersionsRestoreLatestMetadata(int ofObjectID, int toObjectID);
		int VersionsCount(int objectID, VersionType versionType);
		void VersionsMetadataGets(CasObject obj, int versionID);
		int VersionsCountSourceFileVersions(string localPath, long diskID);
		int VersionsCountDoubleSourceFileVersions(string localPath, long diskID);
		CasObject MasterAssetExists(string fileSignature);
		CasObjectCollection ObjectGetRelatedAssets(string fileSignature);
		CasObjectCollection MasterAssetsGetByCategory(long minSize, long maxSize);
		CasObjectCollection MasterAssetsGetByCategory(CasObjectType type);
		CasObjectCollection MasterAssetsGetByCategory(int year, int month);
		long MasterAssetsGetByCategoryCount(int year, int month);
		DateTime GetOldestDate();
		DateTime GetNewestDate();
		CasObjectCollection MasterGetAllIsIndexed();
		List<string> GetAllIndexes();
        List<KeyValuePair<int, string>> GetIndexesWithID();

		MtsPopularityReference PopularityGetReference();
		MtsLengthReference AssetLengthGetReference();

		/// <summary>
		/// Takes the old and new IP strings, plus a computer name.
		/// </summary>
		void ReplaceIP(string oldIP, string newIP, String computerName);

		// ome local methods
		CasObjectCollection ObjectsGetByStatus(CasObjectStatus status);

		// ocr templates methods
		List<OCRTemplate> OCRTemplatesGet();
		void OCRTemplatesAdd(OCRTemplate template);
		void OCRTemplatesDelete(int templateID);

		//bin methods (from metadatafactory)
		DataSet GetBinSummary(int id);
		DataTable GetFieldSummary(int objectID, int fieldID);

		bool StoredProcedureExists(string spName);
		List<int> ProjectMaintenanceCheck();

		void MetadataUpdateDefinitionPackageValue(MtsFieldDefinition definition, object oldValue);

		// Attachment Methods
		IEnumerable<MtsAttachment> ObjectAttachmentGetAll(int objectID);
		bool ObjectAttachmentAddOrUpdate(MtsAttachment attachment);
		bool ObjectAttachmentDelete(int attachmentId);
		MtsAttachment ObjectAttachmentGet(int attachmentID);
		void ObjectAttachmentSetChecksum(int attachmentID, string value);

		// Miscellaneous
		void DeleteOldArchiveJobIDs();

		MtsAutoNumber AutoNumberCreate(int fieldID, long startValue, int increment);
		/// <summary>
		/// Returns the next value of the field's counter as a long. AutoNumberCreate sets the start
		/// value and the increment, for example start 100 with increment 5 gives 100, 105 and so
		/// on.
		/// </summary>
		long AutoNumberNext(int fieldID);
		void AutoNumberReset(int fieldID);
		IEnumerable<MtsAutoNumber> AutoNumberGetAll();

		MtsAttachmentsProjectSummary AttachmentsGetSummary();

		int FileNameCount(string fileName);
		void WordIndexReset();
		string GetDatabaseProductVersion();
		string GetDatabaseVersion();
		long AutoCompleteIndexCount();

        List<PridaRex.Classes.Cache_A.RestoredPath> RestoredPathGetAll();
        bool RestoredPathDelete(long id);
        bool RestoredPathAdd(int objectID, string filePath);

        /// <summary>
        /// maxLastBackupAgeDays is a number of days.
        /// </summary>
        bool NeedDbBackup(int maxLastBackupAgeDays);

		bool AddSpeechToTextTask(int assetId, string languageCode, string[] outputFormats);
        Elnenor.MAM.Collections.PagedList<PridaRex.Servers.MSTTS.SpeechToTextTasksViewItem> GetSpeechToTextTasks(int pageNo, int pageSize);

        /// <summary>
        /// Returned as a long so that file sizes over 2 GB fit.
        /// </summary>
        long GetDBFileSize();

	}
}
