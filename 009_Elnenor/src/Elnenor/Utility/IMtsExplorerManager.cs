using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility;

/// <summary>
/// Keeps the explorers for one OwnerProject. Explorers join through RegisterExplorer.
/// HandleObjectAdd, HandleObjectDelete and HandleObjectMove pass each database change on to the
/// matching Handle method of every registered explorer.
/// </summary>
public interface IMtsExplorerManager
{
	MLInterface InterfaceType { get; }

	IMtsExplorer ActiveExplorer { get; set; }
	
	List<IMtsExplorer> AllExplorers { get; }
	
	MLProject OwnerProject{get;}

	MtsStateSaver StateSaver { get; set; }

	void LoadItemToExplorer(CasObject obj);

	bool LocateObjectByPath(string address, bool addToHistory);

	bool LocateObjectByPath(string address, IMtsExplorer newExplorer, bool addToHistory, bool showInAssetViewer);

	bool LocateObjectByPath(string address, bool addToHistory, bool showInAssetViewer);

	/// <summary>
	/// Initiates a refresh call to all registered explorers. This method is called from other managers that affects the content of mts explorers
	/// such as SelectToViewManager where thumbnails of the objects get changed, this way initiates explorer to update their content.
	/// </summary>
	/// <param name="refreshAllOpenTabs">To be used if refresh should be called to matching tabs or all tabs</param>
	void Refresh(bool refreshAllOpenTabs);

	void RefreshExplorers(CasObject obj);

	void RegisterExplorer(IMtsExplorer explorer);

	bool RestoreItem(CasObject obj);
	
	void UpdateItemInExplorer(CasObject obj);

	void UpdateItemInExplorer(CasObjectCollection objColl);

	void UpdateItemInExplorer(CasObject obj, MtsExplorerUpdateParam param);

    void UpdateItemInExplorer(CasObjectCollection objColl, MtsExplorerUpdateParam param);

    void HandleObjectAdd(CasObject obj);

	void HandleObjectDelete(CasObject obj);

	/// <summary>
	/// Notifies all explorers in the collection about the moved objects new state.
	/// </summary>
	/// <param name="obj">Moved object</param>
	/// <param name="oldParent">The old parent</param>
	/// <param name="newParent">The new parent</param>
	void HandleObjectMove(CasObject obj, CasObject oldParent, CasObject newParent);

    List<IMtsExplorer> GetExplorers(CasObject obj);

	bool CloseExplorer(IMtsExplorer iexp, bool closePage);

	void CloseAllExplorers();

    bool Contains(CasObject obj);

	bool IsOpen(CasObject obj);
	
	void SaveExplorerStates();

	/// <summary>
	/// Dispose is declared here rather than inherited from IDisposable, so a using statement cannot
	/// take this interface directly.
	/// </summary>
	void Dispose();
}
