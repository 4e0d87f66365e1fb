/*
 * Byte-sized login kind; WindowsAuthentication is 0, the default value.
 */
namespace Elnenor.Library.Enums
{
	public enum CasAuthenticationType : byte
	{
		WindowsAuthentication = 0,
		ElnenorMAMAuthentication = 1
	}
}
