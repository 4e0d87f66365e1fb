/*
 * Byte command code with a single member, UserLogin, at 0.
 */
namespace Elnenor.Library.Enums
{
	public enum CasTalkerAdvancedCommand : byte
	{
		UserLogin = 0
	}
}
