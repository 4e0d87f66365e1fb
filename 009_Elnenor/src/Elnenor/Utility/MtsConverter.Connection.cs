/*
 * Reads an ElnenorConnection back from a BinaryFormatter byte buffer.
 */
using Elnenor.Servers;

namespace Elnenor.Utility
{
	public static partial class MtsConverter
	{
		public static ElnenorConnection ToElnenorConnection(byte[] buffer)
		{
			return (ElnenorConnection)ToObject(buffer);
		}
	}
}
