/*
 * 64-bit error flags with one bit per error, so one value can report several errors at once;
 * AccessisDenied with SourceFileNotExist gives 0x12, which is 18.
 */
namespace Elnenor.Library.Enums
{
	[System.Flags]
	public enum CasMasError : long
	{
		/// <summary>
		/// None is bit 1, not 0, so it can be set beside other errors and a plain 0 has no name;
		/// HasFlag(None) is true only when bit 1 is set.
		/// </summary>
		None = 1L,
		AccessisDenied = 2L,
		CannotBeCopied = 4L,
		NotSupportedFormat = 8L,
		SourceFileNotExist = 0x10L,
		ProxyNotExist = 0x20L,
		OperationCanceled = 0x40L,
		MPSNotFound = 0x80L,
		TooManyWaitingJobs = 0x100L,
		TooManyRequests = 0x200L,
		CommandRejected = 0x400L,
		PreparingForRestart = 0x800L,
		WaitingForRestart = 0x1000L,
		NewJobsDisabled = 0x2000L,
		CannotCreateJob = 0x4000L,
		CannotAddToWaitingQueue = 0x8000L,
		CannotChangeSettings = 0x10000L,
		MissingParameter = 0x20000L,
		UnknownError = 0x40000L,
		ServerIsStarting = 0x80000L,
		ServerIsClosing = 0x100000L,
		CannotCreateTranscoder = 0x200000L,
		CannotStartTranscoder = 0x400000L,
		CannotConnectToArchiveFolder = 0x800000L,
		CannotAddSource = 0x1000000L,
		CannotAddCompression = 0x2000000L,
		ErrorGettingParameters = 0x4000000L,
		TargetFolderCannotBeFound = 0x8000000L,
		WriteTestFailed = 0x10000000L,
		CannotLoadAsset = 0x20000000L,
		CannotMoveTempFile = 0x40000000L,
		/// <summary>
		/// From this bit, 2 to the 31st, upward the values exceed a positive int and need the long
		/// underlying type; the last bit, NoMXFLicense, is 2 to the 48th.
		/// </summary>
		CannotDeleteSourceFile = 0x80000000L,
		CannotDeleteTempFile = 0x100000000L,
		CannotCreateAsset = 0x200000000L,
		CannotChangeAssetSource = 0x400000000L,
		CannotAddProxyMetadata = 0x800000000L,
		NoCartridge = 0x1000000000L,
		NoEnoughSpaceOnCartridge = 0x2000000000L,
		TapeDriveNotReady = 0x4000000000L,
		AlreadyHasOfflineCopy = 0x8000000000L,
		CannotMoveFile = 0x10000000000L,
		CannotCopyTapeOnLocalHost = 0x20000000000L,
		CannotAddIndexMetadata = 0x40000000000L,
		JobExpired = 0x80000000000L,
		CannotConnectToRemoteStorage = 0x100000000000L,
		CannotCreateArchiveFolder = 0x200000000000L,
		JobAlreadyExist = 0x400000000000L,
		CannotAttach = 0x800000000000L,
		NoMXFLicense = 0x1000000000000L
	}
}
