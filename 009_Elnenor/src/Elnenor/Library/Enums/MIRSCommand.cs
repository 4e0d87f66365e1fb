/*
 * Serializable MIRS message kinds numbered 0 (Search) to 6.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum MIRSCommand
	{
		Search = 0,
		SearchResult,
		Progress,
		Cancel,
		Completed,
		IndexAdded,
		IndexRemoved
	}
}
