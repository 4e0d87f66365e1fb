/*
 * Serializable disk states numbered 0 (Active) to 6 (Moved).
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum MtsDiskState
	{
		Active,
		Suspend,
		Disable,
		Removing,
		Removed,
		Moving,
		Moved
	}//DiskState
}
