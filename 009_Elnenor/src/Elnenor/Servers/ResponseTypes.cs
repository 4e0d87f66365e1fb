namespace Elnenor.Servers
{
	/// <summary>
	/// The first payload byte of a Response command; the second is the CasCommandTypes answered.
	/// </summary>
	public enum ResponseTypes : byte
	{
	}
}
