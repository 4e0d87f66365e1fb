/*
 * Five priority levels, numbered Lowest = 0 through Highest = 4 by declaration order.
 */
namespace Elnenor.Player.Services
{
	public enum InvokePriority
	{
		Lowest,
		Low,
		Normal,
		High,
		Highest
	}
}
