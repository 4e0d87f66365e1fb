using System;
using System.Text;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Win32.Network;

namespace Elnenor.Servers
{


    /// <summary>
    /// One message for CasTalker's wire format. The bytes (package) are:
    /// [kind][length of the parameter text][parameter text][data], where kind is the receiver's
    /// handler (HandShake, UserList, ArchiveManager, MSSManager, MPSManager, MIRS, Message...),
    /// and the parameter text is "data length|command type|receiver count|sender|tag" in UTF-8,
    /// separated by CasStatics.STRING_SEPERATOR_CHAR. TaskTo carries only the sender.
    /// </summary>
    public class CasCommand : IDisposable
    {
        private byte[] m_Package;

        public CasCommand(CasCommandTypes type, byte[] data)
            : this(type, CasStatics.PC_FULLNAME, null, data)
        {
        }

        public CasCommand(CasCommandTypes type, string sender, string tag, byte[] data)
            : this(type, sender, tag, 0, data)
        {
        }

        public CasCommand(CasCommandTypes type, string sender, string tag, int receiverCount, byte[] data)
        {
            CommandType = type;
            Sender = sender;
            Tag = tag;
            Data = data;
            Kind = KindOf(type);
            m_Package = Build(Kind, type, sender, tag, receiverCount, data);
        }

        /// <summary>The command as the caller named it.</summary>
        public CasCommandTypes CommandType { get; private set; }

        /// <summary>The handler the receiver dispatches it to.</summary>
        public CasCommandTypes Kind { get; private set; }

        public string Sender { get; private set; }

        public string Tag { get; private set; }

        public byte[] Data { get; private set; }

        /// <summary>The bytes to send; null once disposed.</summary>
        public byte[] package
        {
            get { return m_Package; }
        }

        /// <summary>
        /// The receiver handler for a command: the commands of the archive, MSS and MPS servers go
        /// to their managers, an accept or database handover is a handshake, a user list reply a
        /// user list.
        /// </summary>
        public static CasCommandTypes KindOf(CasCommandTypes type)
        {
            switch (type)
            {
                case CasCommandTypes.ACPT:
                case CasCommandTypes.SetDatabaseInfo:
                    return CasCommandTypes.HandShake;
                case CasCommandTypes.GetUserList:
                    return CasCommandTypes.UserList;
                case CasCommandTypes.Command:
                case CasCommandTypes.ArchiveCommand:
                case CasCommandTypes.PackageToArchive:
                case CasCommandTypes.archiverRequest:
                case CasCommandTypes.CsReqToArchiverByTM:
                case CasCommandTypes.CCAU:
                    return CasCommandTypes.ArchiveManager;
                case CasCommandTypes.MSSCommand:
                    return CasCommandTypes.MSSManager;
                case CasCommandTypes.JOB:
                case CasCommandTypes.TRANSCODE:
                case CasCommandTypes.MISC_DATA:
                case CasCommandTypes.Display_MPSPackage:
                    return CasCommandTypes.MPSManager;
                default:
                    return type;
            }
        }

        private static byte[] Build(CasCommandTypes kind, CasCommandTypes type, string sender, string tag, int receiverCount, byte[] data)
        {
            if (data == null && kind != CasCommandTypes.TaskTo)
                return null;
            char sep = CasStatics.STRING_SEPERATOR_CHAR;
            string parameters;
            if (kind == CasCommandTypes.TaskTo)
                parameters = Clean(sender, sep);
            else
                parameters = (data == null ? 0 : data.Length).ToString() + sep + ((byte)type).ToString() + sep + receiverCount.ToString()
                    + sep + Clean(sender, sep) + sep + Clean(tag, sep);
            byte[] p = Encoding.UTF8.GetBytes(parameters);
            if (p.Length > 255)
            {
                // the length goes in one byte: shorten the free text at the end
                Array.Resize(ref p, 255);
            }
            int dataLength = kind == CasCommandTypes.TaskTo || data == null ? 0 : data.Length;
            byte[] result = new byte[2 + p.Length + dataLength];
            result[0] = (byte)kind;
            result[1] = (byte)p.Length;
            Buffer.BlockCopy(p, 0, result, 2, p.Length);
            if (dataLength > 0)
                Buffer.BlockCopy(data, 0, result, 2 + p.Length, dataLength);
            return result;
        }

        private static string Clean(string s, char sep)
        {
            return string.IsNullOrEmpty(s) ? string.Empty : s.Replace(sep, ' ');
        }

        public void Dispose()
        {
            m_Package = null;
            Data = null;
        }
    }
}
