using Elnenor.Player.RemoteControl.MOS.Messages.Enums;

namespace Elnenor.Player.RemoteControl.MOS.Messages
{
	/// <summary>
	/// Common fields of every MOS message; the payload is in Item and its kind in MessageType.
	/// </summary>
	public interface IMOS
	{
		string mosID { get; set; }

		string ncsID { get; set; }

		string messageID { get; set; }

		object Item { get; set; }

		string version { get; set; }

		string changeDate { get; set; }

		MosMessageType MessageType { get; }

		/// <summary>
		/// The id a reply to this message carries.
		/// </summary>
		string MessageId { get; }

		/// <summary>
		/// The id under which this message is logged.
		/// </summary>
		string ConversionId { get; }
	}
}
