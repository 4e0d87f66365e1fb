/*
 * Gives each archive command and reply a fixed integer code. Members are declared out of numeric
 * order, so only their codes count, and Enum.GetValues lists them sorted by value.
 */
namespace Elnenor.Library.Enums
{
	public enum CasArchiveCommand
	{
		/// <summary>
		/// Result is 0x15, which is 21 and sits next to UserLogin = 20. Hex and decimal literals
		/// are mixed here, so check that a number is free before adding a member.
		/// </summary>
		Result = 0x15,
		/// <summary>
		/// No member has 0, 1, 9, 14 or 26, so default(CasArchiveCommand) is an unnamed 0.
		/// </summary>
		Delete = 2,
		RollBack = 0xa,
		CopyFileProgress = 3,
		ArchiveSettings = 4,
		Archive = 0xd,
		FileNotFound = 5,
		NoDiskToArchive = 6,
		Cancel = 7,
		ItemAlreadyInQueue = 8,
		MASStatus = 0x29,
		ItemOrder = 0xb,
		DeleteResult = 0xc,
		QueueAdd = 0xf,
		QueueRemove = 0x10,
		QueueAll = 0x11,
		Retrieve = 0x12,
		RetrieveResult = 0x13,
		UserLogin = 20,
		ProjectStatistics = 0x16,
		ServerFull = 0x17,
		GiveArchiveSetting = 0x18,
		RefreshServers = 0x19,
		Canceled = 0x1b,
		MPSServerName = 0x1c,
		ProjectMove = 0x1d,
		MoveResult = 30,
		StopMoving = 0x1f,
		SetProxy = 0x20,
		SetProxyResult = 0x21,
		DeleteProxy = 0x22,
		DeleteProxyResult = 0x23,
		ArchiveFolderCreationError = 0x24,
		DestinationPathError = 0x25,
		Error = 0x26,
		NewUserNeededToCopy = 0x27,
		ConnectArchiveFolder = 40,
		Push = 0x2a,
		NeedToRestart = 0x2b,
		UpdateDiskSize = 0x2c,
		GetElnenorFilesSize = 0x2d,
		RequestAccept = 0x2e,
		RequestReject = 0x2f,
		RequestDelete = 0x30,
		RemoveDisk = 0x31,
		MoveContents = 50,
		UpdateStorageManagementInfo = 0x33,
		DoubleCopy = 0x34,
		UpdateMPS = 0x35,
		OfflineArchive = 0x36,
		UpdateMAS = 0x37,
		RemoveFromAppArea = 0x38,
		RunILMRuleNow = 0x39,
		ChangeSource = 0x3a,
		SetWebProxy = 0x3b,
		SetWebProxyResult = 60,
		DeleteWebProxy = 0x3d,
		DeleteWebProxyResult = 0x3e,
		ArchiveRecoveryList = 0x3f,
		Join = 0x40,
		AddAttachment = 0x41,
		DeleteAttachment = 0x42,
		RemoveFromAttachments = 0x43,
		AddToAttachments = 0x44,
		XenDataMediums = 0x45,
		GetOfflineDisks = 0x46
	}//enum CasArchiveCommand
}//namespace
