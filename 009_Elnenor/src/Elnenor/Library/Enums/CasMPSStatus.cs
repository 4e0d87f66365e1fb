namespace Elnenor.Library.Enums
{
	//MPS's thread status
	public enum CasMPSStatus : byte
	{
		/// <summary>
		/// Byte-sized; Idle is 3, not 0, so a zero value means Trimming.
		/// </summary>
		Trimming = 0,
		GettingProxy = 1,
		Transcoding = 2,
		Idle = 3
	}
}
