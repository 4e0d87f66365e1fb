/*
 * Int result: Secure 0, Requested 1, InSecure 2.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsArchiveSecurityResult : int
	{
		Secure,
		Requested,
		InSecure
	}
}
