/*
 * Error codes start at 97 and the rest follow in order, ending with Other at 105.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSynchErr
	{
		ObjectNotFound = 97,
		Permission,
		MASNotFound,
		FileNotFound,
		Authentication,
		ErrorIsLoggedIn,
		ErrorGetChildrenObjects,
		ErrorGetObjects,
		Other
	}
}
