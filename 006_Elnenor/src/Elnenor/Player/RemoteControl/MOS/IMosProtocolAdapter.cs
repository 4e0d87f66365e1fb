using Elnenor.Player.RemoteControl.MOS.Messages;

namespace Elnenor.Player.RemoteControl.MOS
{
	/// <summary>
	/// Takes one MOS message and returns an array of messages in reply.
	/// </summary>
	public interface IMosProtocolAdapter
	{
		IMOS[] Handle(IMOS message);

		/// <summary>
		/// Takes one MOS message as received on the wire and returns the reply to send, or null.
		/// </summary>
		IMOS HandleMessage(string message);
	}
}
