/*
 * Serializable disk kind: Local 0, Network 1, Map 2.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum MtsDiskType
	{
		Local,
		Network,
		Map
	}
}
