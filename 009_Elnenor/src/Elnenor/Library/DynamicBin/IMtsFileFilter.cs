namespace Elnenor.Library.DynamicBin
{
	/// <summary>
	/// Summary description for IMtsFileFilter.
	/// </summary>
	internal interface IMtsFileFilter
	{
		/// <summary>
		/// Internal, so only code in this assembly can implement or call it.
		/// </summary>
		bool CheckFile(string filePath);
	}
}
