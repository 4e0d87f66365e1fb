namespace Elnenor.Library.Enums
{
	using System;

	//Access Databaslere Uygulanacak Backup Metotlarý
	public enum CasAccessMdbTypes
	{
		MtsAccess,
		Thumbnail,
		Storyboard
	}
	
	public enum AuthenticationMode
	{
		/// <summary>
		/// Windows is 0, so an unset AuthenticationMode means Windows.
		/// </summary>
		Windows,
		SQLServer
	}

	/// <summary>
	/// The backing type is byte, so every value must fit in 0 to 255.
	/// </summary>
	public enum CasActionGroup : byte
	{
		Item = 0,
		Field,
		Category,
		Extension,
		UsersAndGroups,
		ProjectProperties,
		ILM,
		Transcode,
		Archive,
		Synchronization,
		BinAnalyze,
		Search,
		/// <summary>
		/// Members without a value take the previous value plus one: Attachment is 12,
		/// ExportTemplate is 13 and File is 14. Adding a member before Attachment would shift it to
		/// 13 and silently give it the same value as ExportTemplate.
		/// </summary>
		Attachment,
		/// <summary>
		/// Other is set to 20, leaving 15 to 19 unused.
		/// </summary>
		Other = 20,
		ExportTemplate = 13,
		File,
		Object = 21,
		Common,
		System,
		Administrative,
		Users,
		User,
		Categories,
		AGData,
		MediaLogic,
		Video,
		Proxy,
		Playlist,
		Plist,
		Timeline,
		StorageManagement
	}

	public enum AssetSourceFileType
	{
		PrimarySource,
		PrimaryProxy,
		SecondarySource,
		SecondaryProxy,
		WebProxy
	}
	
	[Flags]
	public enum BinFilterOptions
	{
		/// <summary>
		/// None is 1, not 0, so it is a bit of its own and is not the empty set of flags.
		/// </summary>
		None                    = 1,

		/// <summary>
		/// Bins that are used for monitoring ILM locations.
		/// </summary>
		HideVirtualBins			= 2,

		/// <summary>
		/// Bins that aggregate assets for flexible listing and representation.
		/// Filter bins don't change an asset's membership.
		/// </summary>
		HideFilterBins          = 4,

		/// <summary>
		/// Bins that compute asset membership dynamically.
		/// Assets inserted in the project are simply added to appropriate bins.
		/// </summary>
		HideDynamicBins			= 8,

		HideTemplateBins		= 16,

		HideArchivedPlaylistsBin= 32,
		HideMasterAssetsBin		= 64,
		
		/// <summary>
		/// Only show physically-added bins: actual assets get into these bins when they are inserted in the project.
		/// </summary>
		ShowGenericBinsOnly     = HideVirtualBins + HideFilterBins + HideDynamicBins + HideTemplateBins + HideArchivedPlaylistsBin + HideMasterAssetsBin,
	}
	 
}
