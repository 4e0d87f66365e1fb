namespace Elnenor.Library.Enums
{
	public enum ExplorerType
	{
		/// <summary>
		/// Unknown is 0, so it is the default.
		/// </summary>
		Unknown,
		/// <summary>
		/// Project and Browser explorer
		/// </summary>
		Explorer,
		/// <summary>
		/// Sarch result explorer
		/// </summary>
		SearchResult,
		/// <summary>
		/// Host computer file browser
		/// </summary>
		FileBrowser
	}
}
