using System;
using System.Drawing;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility;

/// <summary>
/// One explorer view over a project's objects. The owning manager forwards every database add,
/// delete and move to all registered explorers through HandleAdd, HandleDelete and HandleMove. An
/// implementation can therefore be handed objects that are not in its own tree, and must tolerate
/// them.
/// </summary>
public interface IMtsExplorer :  IDisposable
{
	event ExplorerHandler OnObjectAdded;

	event ExplorerHandler OnObjectRemoved;

	event ExplorerHandler OnObjectUpdated;

	ExplorerType ExplorerType { get; set; }

    /// <summary>
    /// Gets or sets the page
    /// </summary>
    object Page { get; set; }

	/// <summary>
	/// Gets or sets AddToHistory
	/// </summary>
	bool AddToHistory { get; set; }

	/// <summary>
	/// Gets or sets History
	/// </summary>
	MtsExplorerHistory History { get; set; }

	/// <summary>
	/// Gets or sets SelectedObjects
	/// </summary>
    CasObjectCollection SelectedObjects { get; set; }

	/// <summary>
	/// Gets OwnerItem
	/// </summary>
	CasObject OwnerItem { get; }

	/// <summary>
	/// Gets or sets OwnerItemPath
	/// </summary>
	string OwnerItemPath { get; set; }

	/// <summary>
	/// Gets or sets OwnerManager
	/// </summary>
	IMtsExplorerManager OwnerManager { get; set; }

	/// <summary>
	/// Gets the GUID
	/// </summary>
	string GUID { get; }

	/// <summary>
	/// Gets or sets TileSize
	/// </summary>
    Size TileSize { get; set; }

	int ThumbnailSize { get; set; }

	ElnenorListViewMode ExplorerViewMode { get; set; }

	/// <summary>
	/// Does the necessary tasks when the explorer frame is opened.
	/// </summary>
	void DoOpeningWorks();

    /// <summary>
    /// Refreshes the explorer's content. This method can be called when an object is added to a folder or folder content has been renamed etc.
    /// </summary>
    void Refresh();

	void RefreshNode(CasObject obj);

	void DoAfterSelectItemWork(MLProject MLProject);

	/// <summary>
	/// addToHistory controls whether this navigation is recorded in History. Pass false when
	/// replaying a history entry, so that entry is not added again.
	/// </summary>
	void SetExplorerItem(CasObject obj, bool addToHistory);

	void Activate();

	/// <summary>
	/// Handles the addition of the CasObject. This method is called by the OwnerManager object when an object is added to the database, this way all mts explorers are able to add the object to their trees.
	/// </summary>
	/// <param name="obj">The added object</param>
	void HandleAdd(CasObject obj);

	/// <summary>
	/// Handles the deletion of the CasObject. This method is called by the OwnerManager object when an object is deleted from the database, this way all mts explorers are able to delete the object from their trees.
	/// </summary>
	/// <param name="obj">The deleted object</param>
	void HandleDelete(CasObject obj);

	/// <summary>
	/// Handles the movement of the CasObject. This method is called by the OwnerManager object when an object is moved in the database, this way all mts explorers are able to delete the object from their old tree node and add it to their new parent.
	/// </summary>
	/// <param name="obj">Moved object</param>
	/// <param name="oldParent">The old parent of the object</param>
	/// <param name="newParent">The new parent of the object</param>
	void HandleMove(CasObject obj, CasObject oldParent, CasObject newParent);

	/// <summary>
	/// These four overloads follow the same shapes as IMtsExplorerManager.UpdateItemInExplorer: a
	/// single object or a collection, each with or without an MtsExplorerUpdateParam.
	/// </summary>
	void Update(CasObject obj);

    void Update(CasObjectCollection objColl);

	void Update(CasObject obj, MtsExplorerUpdateParam updateParam);

    void Update(CasObjectCollection objColl, MtsExplorerUpdateParam updateParam);

    /// <summary>
    /// This function shows the demanded object in the viewer. If the viewer can not show the demanded object, the behaviour is unspecified.
    /// </summary>
    /// <param name="obj"></param>
    void ViewAsset(CasObject obj);

    /// <summary>
    /// The function selects the given item in this explorer
    /// </summary>
    /// <param name="obj"></param>
    void SelectItems(CasObject obj);

    /// <summary>
    /// The function selects the given item collection in this explorer
    /// </summary>
    /// <param name="objColl"></param>
    void SelectItems(CasObjectCollection objColl);

    /// <summary>
    /// Returns whether the given CasObject is in this explorers tree
    /// </summary>
    /// <param name="obj">The object that is of interest</param>
    /// <returns>Whether the given CasObject is contained in this explorer instance</returns>
    bool Contains(CasObject obj);
	
	/// <summary>
	/// Brings the given object to the view
	/// </summary>
	void GoToRequest(CasObject obj);
	
	/// <summary>
	/// SetClosing and Close are separate calls, so the explorer can be marked as closing before it
	/// is torn down.
	/// </summary>
	void SaveExplorerTreeState();
	void SetClosing();
    void Close();
}
