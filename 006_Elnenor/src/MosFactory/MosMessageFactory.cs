/*
 * Static entry points for creating and serializing MOS messages; both return null for any input.
 */
namespace MosFactory
{
	using System;
	using Elnenor.Player.RemoteControl.MOS.Messages;


	internal class MosMessageFactory
	{
		public static IMOS CreateMessage(String MosSourceName)
		{
			return null;
		}

		public static string SerializeMessage(IMOS MosPath)
		{
			return null;
		}
	}
}
