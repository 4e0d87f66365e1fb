/*
 * Byte kinds numbered implicitly from 0 to 46, so inserting a member in mid-list shifts the value
 * of every member after it.
 */
namespace Elnenor.Library.Enums
{
	public enum CasMnType : byte
	{
		None,
		Joker,
		ActionHistory,
		ArchiveProject,
		ArchiveAsset,
		ArchiveBin,
		ArchiveBinArea,
		ArchiveBinExplorer,
		ArchiveContainer,
		ArchiveContainerArea,
		ArchiveContainerExplorer,
		ArchiveMovie,
		/// <summary>
		/// Each Library member equals its Archive counterpart plus 9; for example, ArchiveProject
		/// is 3 and LibraryProject is 12.
		/// </summary>
		LibraryProject,
		LibraryAsset,
		LibraryBin,
		LibraryBinArea,
		LibraryBinExplorer,
		LibraryContainer,
		LibraryContainerArea,
		LibraryContainerExplorer,
		LibraryMovie,
		File,
		FileArea,
		SearchResultArea,
		GlobalCategories,
		GlobalFields,
		PropertiesWindow,
		SearchCriteria,
		TreeContextMenu,
		Rating,
		ProxyMenu,
		StoryboardMenu,
		ItemImage,
		ThumbnailImage,
		InfoImages,
		ListHeaderMenu,
		TreeHeaderMenu,
		Template,
		RequestItem,
		Recycle,
		Playlist,
		PlayoutServer,
		Prompter,
		MasterAsset,
		MasterAssetsBin,
		CustomIcon,
		IndexMenu
	}
}
