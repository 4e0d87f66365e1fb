/*
 * Serializable states 0 to 3; Idle is 0, the default value.
 */
namespace Elnenor.Library.Enums
{
	//TRM's thread status
	[System.Serializable]
	public enum CasTRMStatus
	{
		Idle = 0,
		GettingThumbnail = 1,
		WritingThumbnail = 2,
		RestartMe = 3
	}
}
