/*
 * Mouse event states: button down and up, and pointer enter, move and leave.
 */
namespace Elnenor.Player.UI
{
	public enum MouseState
	{
		Down,
		Up,
		Enter,
		Move,
		Leave
	}
}
