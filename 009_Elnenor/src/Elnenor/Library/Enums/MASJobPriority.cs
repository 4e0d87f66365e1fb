namespace Elnenor.Library.Enums
{
	/// <summary>
	/// Explicit int base; Low is 0, Normal is 1 and High is 2. The numbering differs from
	/// CasTaskPriority, which starts at 1.
	/// </summary>
	[System.Serializable]
	public enum MASJobPriority : int
	{
		Low = 0,
		Normal,
		High
	}//QueuedJob's Priority
}//namespace
