/*
 * Byte command codes with explicit, gapped values. MessageTo is 11 though it is listed after
 * Message at 20, so declaration order carries no meaning.
 */
namespace Elnenor.Library.Enums
{
	public enum CasCommandTypes : byte
	{
		HandShake = 0,
		Response = 1,
		Message = 20,
		MessageTo = 11,
		UserList = 21,
		Task = 14,
		TaskTo = 15,
		CommandCancel = 24,
		SettingsReload = 25,
		ArchiveManager = 31,
		MSSManager = 37,
		MPSManager = 38,
		MIRS = 39,
		Command = 40,
		JOB = 41,
		TRANSCODE = 42,
		ArchiveCommand = 43,
		PackageToArchive = 44,
		MSSCommand = 45,
		MISC_DATA = 46,
		Display_MPSPackage = 47,
		ACPT = 48,
		CCAU = 49,
		archiverRequest = 50,
		CsReqToArchiverByTM = 51,
		GetUserList = 52,
		SetDatabaseInfo = 53
	}
}
