/*
 * HTTP method of a command; CommandPost aliases POST and shares its value.
 */
namespace Elnenor.Player.RemoteControl.WebAPI
{
	public enum CommandRequestType
	{
		GET,
		POST,
		CommandPost = POST
	}
}
