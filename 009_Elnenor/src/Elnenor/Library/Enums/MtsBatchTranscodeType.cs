/*
 * Serializable batch target: Attach 0 or Asset 1.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum MtsBatchTranscodeType
	{
		Attach,
		Asset
	}
}
