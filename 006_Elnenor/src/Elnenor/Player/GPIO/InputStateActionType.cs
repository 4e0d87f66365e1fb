/*
 * Actions an input state can be mapped to, None through GPO.
 */
namespace Elnenor.Player.GPIO
{
	public enum InputStateActionType
	{
		None,
		Play,
		Stop,
		Pause,
		GPO
	}
}
