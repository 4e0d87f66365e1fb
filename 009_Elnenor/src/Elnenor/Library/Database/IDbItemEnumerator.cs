namespace Elnenor.Library.Database
{
	using System;

	/// <summary>
	/// Summary description for IDbItemEnumerator.
	/// </summary>
	public interface IDbItemEnumerator<T>: IDisposable
	{
		/// <summary>
		/// TotalCount and CurrentIndex are long so that enumeration can go past the int range.
		/// </summary>
		long TotalCount { get; }
		long CurrentIndex { get; }

		/// <summary>
		/// Open is called before GetNext, and Close ends the pass. Disposing is also required by
		/// IDisposable.
		/// </summary>
		bool Open();
		void Close();
		T GetNext();
	}
}
