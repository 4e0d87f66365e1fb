/*
 * Declares one contract through which callers drive library work on projects, bins, assets,
 * playlists, metadata fields and servers, from adding and archiving items to retrieval, security
 * checks and sync. Many members return nothing, so their outcome stays inside the implementation.
 * The ones that return bool, DialogResult, a created object or a collection let the caller branch
 * on the result. Many actions come as overloads for a single CasObject or a CasObjectCollection,
 * and several project-level calls take the MLProject explicitly.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Elnenor.Utility;
using Elnenor.Library.Playlist;

namespace Elnenor.Library
{
    /// <summary>
    /// Interface representing all those methods/functions that can deal with the business of the ElnenorLibrary
    /// EX : Play,Execution of EDL
    /// </summary>
    public interface IElnenorLibraryOperations
    {
        /// <summary>
        /// Takes no arguments, so which project counts as the archive project is decided entirely
        /// by the implementation.
        /// </summary>
        MLProject GetArchiveProject();
        /// <summary>
        /// Has only a getter, so callers cannot change the selection through this interface.
        /// </summary>
        MLProject SelectedProject
        {get;}
        void AddAnalyzeJob(CasObject _obj);
        void AddAsset(CasObject parentObj, bool copyNewAssetToClipboard);
        /// <summary>
        /// Unlike the overload above, this one takes name, type and format explicitly and hands
        /// back the created CasObject for further use.
        /// </summary>
        CasObject AddAsset(CasObject parentObj, string name, Elnenor.Library.Enums.CasObjectType assetType, Elnenor.Library.Enums.CasFormat format, bool copyNewAssetToClipboard);
        void AddBin(CasObject parentObj);
        void AddContainer(CasObject parentObj);
        void AddFileAsAsset(CasObject parentObj);
        void AddFolderAsBin(CasObject parentObj);
        void AddMovie(CasObject parentObj);
        DialogResult AddNewCategory(CasCategory parentCategory);
        CasField AddNewField(CasField parentField);
        void AddTemplate(CasObject parentObj);
        /// <summary>
        /// The bool result reports whether the add went ahead; inPos and outPos are plain doubles,
        /// so no unit is fixed by the interface.
        /// </summary>
        bool AddToActivePlaylist(CasObject asset, double inPos, double outPos, string note);
        void Archive(CasObjectCollection coll);
        /// <summary>
        /// Same as the overload above with an owner Form added; ArchiveAs below requires one too.
        /// </summary>
        void Archive(CasObjectCollection coll, Form owner);
        void ArchiveAs(CasObjectCollection coll, Form owner);
        void ArchiveFile(CasObject parentObj);
        void ArchiveFolder(CasObject parentObj);
        /// <summary>
        /// Takes an untyped object, so the implementation must cast or inspect it; nothing is
        /// checked at compile time.
        /// </summary>
        void ArchiveFromDroppedItems(object objParams);
        void ChangeSource(CasObjectCollection objColl);
        void RenameSource(CasObject obj);
        bool CheckSecurity(CasObject obj, Elnenor.Library.Enums.CasPermissionType permissionType, bool silentAuthentication);
        bool CheckProjectSecurity(MLProject project);
        /// <summary>
        /// Adds a silent flag to the check above; CheckSelectedProjectSecurity takes no project and
        /// leaves the choice of project to the implementation.
        /// </summary>
        bool CheckProjectSecurity(MLProject proj, bool silent);
        bool CheckSelectedProjectSecurity();
        /// <summary>
        /// Returns bool while CloseProjectWithTabs returns nothing, so only this variant tells the
        /// caller the outcome.
        /// </summary>
        bool CloseProject(MLProject project, bool confirm);
        void CloseProjectWithTabs(MLProject project, bool confirm);
        void ConvertToOnline(CasObjectCollection coll);
        void ConvertToOnline(CasObject obj);
        void CreateAndRealizePlaylist(CasObject bin);
        void CreateAssets(CasObjectCollection objColl, CasObject parentObj, bool showProgress);
        void CreateAssetsFromDroppedArgs(CasObject parentObj, object objArgs, bool blnShowProgress);
        /// <summary>
        /// Returns the objects built from the drop, with analyze and checkSecurity chosen by the
        /// caller; CreateAssetsFromDroppedArgs above returns nothing.
        /// </summary>
        CasObjectCollection CreateObjectsFromDroppedArgs(CasObject parentObj, object objArgs, bool analyze, bool checkSecurity);
        MtsPlaylist CreatePlaylistFromBin(CasObject bin, bool showMsg);
        void DeleteProxy(CasObjectCollection col, bool isWebProxy, bool askConfirm, bool deleteFile);
        void DeleteProxy(CasObject obj, bool isWebProxy, bool askConfirm, bool deleteFile);
        void DoubleCopy(CasObject obj);
        void DoubleCopyActivate(CasObject obj);
        void DoubleCopyActivate(CasObjectCollection coll);
        void DoubleCopyDelete(CasObject obj);
        void DoubleCopyDelete(CasObjectCollection coll);
        DialogResult EditCategory(CasCategory category);
        void EditField(CasField field);
        void EditPlaylist(CasObject playlist);
        void EditTemplate(CasObject templateObject);
        bool FilterOfflineAssets(CasObjectCollection coll);
        /// <summary>
        /// Callers should act on the returned collection for the given requestType rather than on
        /// coll.
        /// </summary>
        CasObjectCollection GetSecureRetrieveCollection(CasObjectCollection coll, Elnenor.Library.Enums.RequestType requestType);
        void ImportFromDB();
        void ArchiveImportedAssets(MLProject project);
        void ItemDroppedFromOutside(CasObject parentObj, object objArgs, bool blnShowProgress);
        void LoadLanguageText();
        void LocateOnDisk(CasObject Obj);
        void LocateOnTheProject(CasObject obj);
        void Login(CasObject obj, CasPermission permission, CasUser lastLoggedUser);
        void Logout(MLProject project);
        void ManageProcessServers();
        void OfflineArchive(CasObjectCollection objList);
        void OpenInNewWindow(CasObject obj);
        void OpenProjectWithoutProjectfile();
        /// <summary>
        /// The three overloads share checkSecurity as the first parameter and differ in whether a
        /// collection and a target bin are passed.
        /// </summary>
        void RetrieveToLibraryProject(bool checkSecurity, CasObjectCollection coll, CasObject targetBin);
        void RetrieveToLibraryProject(bool checkSecurity);
        void RetrieveToLibraryProject(bool checkSecurity, CasObject targetBin);
        void RetrieveFiles(bool checkSecurity, CasObjectCollection coll);
        void RetrieveFiles(bool checkSecurity);
        CasObject SelectBin(MLProject project, CasObject defaultBin, Elnenor.Library.Enums.BinFilterOptions filterOptions, string title);
        /// <summary>
        /// As out parameters, selBin and newName are assigned on every normal return, even when the
        /// result is false, so read them only after checking the bool.
        /// </summary>
        bool SaveAsToBinDialog(MLProject project, CasObject defaultBin, Elnenor.Library.Enums.BinFilterOptions filterOptions, string title, out CasObject selBin, out string newName);
        void SelectField(MLProject project, FieldSelectionHandler handler);
        void SendToPrompter(CasObject prompter, CasObjectCollection assets);
        bool SetThumbnail(CasObject obj);
        void ShowAboutForm();
        DialogResult ShowAssetReportDesigner();
        bool ShowListColumnsForm(object cList, string menuName);
        void AddFieldFromList(MLProject project, FieldSelectionHandler handler);
        void ShowImportProjectWizard();
        void ShowPlaylistProperties(MtsPlaylist playlist);
        void ShowPlayoutServerProperties(MtsPlayoutServer svr);
        void ShowPrompterProperties(CasObject obj);
        void ShowScheduledJobs();
        void ShowStartPage(bool autoSelect);
        string ShowTextInput(string defText, string labelText, string title, string emptyMsg);
        void SynchronizeAsset(CasObjectCollection selectedAssets);
        void SynchronizeBinAddJob(CasObject selectedBin);
        void SynchronizeBinSettings(CasObject selectedBin);
        void SynchronizeBinStart(CasObject selectedBin);
        void SynchronizeBinStop(CasObject selectedBin);
        void Transcode();
        void UnlockAsAdmin(CasObjectCollection selectedAssets);
        void UpdateTranscodeProfiles();
        void AnalyzeAssetPaths(MLProject project);
        void SendToPlayoutServer(CasObjectCollection selectedAssets);
        void Transcribe(CasObjectCollection selectedAssets);

        /// <summary>
        /// Declared to return object, so callers must cast the result themselves.
        /// </summary>
        object RealizePlaylist(MtsPlaylist playlist, MtsPlayoutServer svr);
        void AddFilesAsSequence(CasObject parentObj);
        void ArchiveAsSequence(CasObject parentObj);
        void BinProperties(CasObject obj);
        void BinShare(CasObject obj);
        void BinSummary(CasObject obj);
        void DoubleCopyDeletePrimary(CasObjectCollection coll);
        void ExportItems(CasObjectCollection coll, List<int> fieldIDList);
        void ExportBinAsFolder(CasObject bin);
        bool HasVersion(CasObject obj);
        void Protect(CasObjectCollection objColl, bool protect);
        void Rearchive(CasObjectCollection objList);
        bool SetProxy(CasObject Obj, bool isWebProxy);
        void DeleteLocalCopy(CasObjectCollection collection);
        void Search();
        void ShowSearchResults(CasSearch finishedSearch);
        void RegenerateMetadata(CasObjectCollection _col);
        bool SetRating(CasObject obj, int rating, bool isSilent);
        void GoToVersion(CasObject obj);
        void ProjectProperties(string pageName);
        /// <summary>
        /// Overload of ItemDroppedFromOutside above that adds a moveToArchive flag.
        /// </summary>
        void ItemDroppedFromOutside(CasObject parentObj, object objArgs, bool blnShowProgress, bool moveToArchive);
        void BackProjectDatabase();
        void ProjectMaintenance(MLProject project);
        void SendToMailRecipient(CasObjectCollection coll);
        void AISync(MLProject project);


    }
}
