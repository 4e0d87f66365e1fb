/*
 * Serializable object kinds grouped in numeric bands: basic kinds 1 to 27, then 40, bins 50 to 57,
 * 60, containers 70 to 73, templates 150 to 167, request nodes 170 to 179, 180 to 185, and
 * master-asset views 200 to 202.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum CasObjectType
	{
		Unknown = 0,
		/// <summary>
		/// None shares 0 with Unknown, and Master shares 23 with MasterAsset, so ToString on those
		/// values may print either name.
		/// </summary>
		None = Unknown,
		Root = 1,
		Project = 2,
		File = 3,
		Asset = 4,
		Bin = 5,
		Movie = 6,
		Container = 7,
		Audio = 8,
		Video = 9,
		Image = 10,
		Document = 11,
		Interactive = 12,
		Vector = 13,
		Wrapper = 14,
		Template = 15,
		Folder = 16,
		VirtualItem = 17,
		StoryBoard = 18,
		Playlist = 19,
		PlayoutServer = 20,
		Prompter = 21,
		GeneratorSet = 22,
		MasterAsset = 23,
		Master = MasterAsset,
		Timeline = 24,
		Data = 25,
		Sequence = 26,
		VirtualSource = 27,
		GenericAsset = 40,
		GenericBin = 50,
		/// <summary>
		/// DynamicBin and FilterBin have no literal, so they take 51 and 52 after GenericBin.
		/// </summary>
		DynamicBin,
		FilterBin,
		TemplateBin = 53,
		ArchivedPlaylistsBin = 54,
		DevicesBin = 55,
		SynchronizeBin = 56,
		MasterAssetsBin = 57,
		GenericMovie = 60,
		GenericContainer = 70,
		SingleTypeContainer = 71,
		ImageSequenceContainer = 72,
		MedicalContainer = 73,
		UnspecifiedTemplate = 150,
		GenericTemplate = 151,
		AssetTemplate = 154,
		BinTemplate = 155,
		ContainerTemplate = 156,
		MovieTemplate = 157,
		AudioTemplate = 158,
		VideoTemplate = 159,
		ImageTemplate = 160,
		DocumentTemplate = 161,
		InteractiveTemplate = 162,
		VectorTemplate = 163,
		PlaylistTemplate = 164,
		TimelineTemplate = 165,
		DataTemplate = 166,
		SequenceTemplate = 167,
		RequestRoot = 170,
		RequestByObject = 171,
		RequestByUser = 172,
		RequestByType = 173,
		RequestItem = 174,
		RequestActionCategory = 175,
		RequestActionMetadata = 176,
		RequestRootPending = 177,
		RequestRootApproved = 178,
		RequestRootRejected = 179,
		TrashBin = 180,
		GeneratorSetsBin = 181,
		PlayedPlaylists = 182,
		WaitingPlaybackPlaylists = 183,
		FailedPlaybackPlaylists = 184,
		ServerPlaylistArchive = 185,
		MasterAssetsByDate = 200,
		MasterAssetsBySize = 201,
		MasterAssetsByType = 202
	}
}
