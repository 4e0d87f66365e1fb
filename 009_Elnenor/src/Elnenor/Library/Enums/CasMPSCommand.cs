/*
 * Serializable, flag-marked MPS command codes with explicit, non-consecutive values; (int)Cancel
 * is 13 and QueueAll, 0x17, is 23.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable, System.Flags]
	public enum CasMPSCommand
	{
		Transcode = 2,
		GetProxy = 3,
		Progress = 5,
		Trim = 7,
		Status = 11,
		Cancel = 13,
		QueueAdd = 0x11,
		QueueRemove = 0x13,
		QueueAll = 0x17,
		None = 0x1d,
		Result = 0x1f,
		ManageService = 0x25,
		CreateAssets = 0x29
	}//CasMPSCommand
}//namespace
