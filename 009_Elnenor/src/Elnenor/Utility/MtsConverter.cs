using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Elnenor.Utility
{
	/// <summary>
	/// Turns objects into bytes and back with the BinaryFormatter, as they travel in CasCommand
	/// payloads and binary database columns, and writes or reads XML files.
	/// </summary>
	public static class MtsConverter
	{
		public static byte[] ToByteArray(object obj)
		{
			if (obj == null)
				return null;
			using (MemoryStream ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, obj);
				return ms.ToArray();
			}
		}

		public static object ToObject(byte[] buffer)
		{
			if (buffer == null || buffer.Length == 0)
				return null;
			using (MemoryStream ms = new MemoryStream(buffer))
				return new BinaryFormatter().Deserialize(ms);
		}

		public static ArrayList ToArrayList(byte[] buffer)
		{
			return (ArrayList)ToObject(buffer);
		}

		/// <summary>
		/// Writes obj as XML to filePath, gzipped when compress is set.
		/// </summary>
		public static void SerializeToXML_File(string filePath, object obj, bool compress)
		{
			using (Stream file = File.Create(filePath))
			using (Stream stream = compress ? new GZipStream(file, CompressionMode.Compress) : file)
				new XmlSerializer(obj.GetType()).Serialize(stream, obj);
		}

		public static object DeserializeXML_File(string filePath, Type type, bool compressed)
		{
			using (Stream file = File.OpenRead(filePath))
			using (Stream stream = compressed ? new GZipStream(file, CompressionMode.Decompress) : file)
				return new XmlSerializer(type).Deserialize(stream);
		}
	}
}
