namespace Elnenor.Library.Enums
{
	/// <summary>
	/// Waiting is 0, so it is the default.
	/// </summary>
	public enum CasSynchStatus
	{
		Waiting,
		Synching,
		Finished,
		Cancelled,
		/// <summary>
		/// No synchronization has been set up or started.
		/// </summary>
		Undefined = -1
	}
}
