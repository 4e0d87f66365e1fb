using System;
using System.Text;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Servers
{
	/// <summary>
	/// One command as CasTalker reads it: the handler byte, one byte giving the length of the
	/// parameter text, the parameter text and the payload. The parameter text is
	/// "payload length|command|receiver count|sender|receivers" in UTF-8, joined by
	/// CasStatics.STRING_SEPERATOR_CHAR.
	/// </summary>
	public class CasCommand : IDisposable
	{
		public byte[] package;

		public CasCommand(CasCommandTypes type, byte[] data)
			: this(type, CasStatics.PC_FULLNAME, null, data)
		{
		}

		public CasCommand(CasCommandTypes type, string sender, string receivers, byte[] data)
		{
			int length = data == null ? 0 : data.Length;
			string sep = CasStatics.STRING_SEPERATOR_CHAR.ToString();
			byte[] param = Encoding.UTF8.GetBytes(length + sep + (byte)type + sep + "0" + sep + sender + sep + receivers);
			package = new byte[2 + param.Length + length];
			package[0] = (byte)HandlerOf(type);
			package[1] = (byte)param.Length;
			Array.Copy(param, 0, package, 2, param.Length);
			if (length > 0)
				Array.Copy(data, 0, package, 2 + param.Length, length);
		}

		/// <summary>
		/// The command byte CasTalker dispatches a command under: the database handover comes in
		/// as a handshake, the user list as UserList, and the archive, message and processing
		/// servers' commands go to their managers.
		/// </summary>
		static CasCommandTypes HandlerOf(CasCommandTypes type)
		{
			switch (type)
			{
				case CasCommandTypes.SetDatabaseInfo:
				case CasCommandTypes.ACPT:
					return CasCommandTypes.HandShake;
				case CasCommandTypes.GetUserList:
					return CasCommandTypes.UserList;
				case CasCommandTypes.MSSCommand:
					return CasCommandTypes.MSSManager;
				case CasCommandTypes.Command:
				case CasCommandTypes.JOB:
				case CasCommandTypes.ArchiveCommand:
				case CasCommandTypes.PackageToArchive:
				case CasCommandTypes.archiverRequest:
				case CasCommandTypes.CsReqToArchiverByTM:
				case CasCommandTypes.CCAU:
					return CasCommandTypes.ArchiveManager;
				case CasCommandTypes.TRANSCODE:
				case CasCommandTypes.MISC_DATA:
				case CasCommandTypes.Display_MPSPackage:
					return CasCommandTypes.MPSManager;
				default:
					return type;
			}
		}

		/// <summary>
		/// Nothing is released: a client talker sends its queue on its own thread, after the
		/// caller has disposed the command, and still reads the package then.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
