/*
 * Wraps one native MediaInfo instance per object: the constructor creates its handle, Open loads a
 * file into it, Get, Inform and Option query or configure it, Close releases the file, and Dispose
 * frees the handle. Every method branches on s_Wide to the matching entry-point family. On that
 * UTF-8 path, strings go out as NUL-terminated byte arrays built by utf8, and returned pointers
 * come back through text. The handle is shared by all calls, so Open must come before Get or
 * Inform can report on a file.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaInfoLib
{
    /// <summary>
    /// Wrapper of the native MediaInfo library (MediaInfo.dll on Windows; on other systems
    /// Elnenor.dll.config maps it to libmediainfo.so.0). Windows takes the wide-string entry
    /// points, other systems the UTF-8 ones, because their wchar_t is not UTF-16.
    /// </summary>
    public class MediaInfo : IDisposable
    {
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern IntPtr MediaInfo_New();
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern void MediaInfo_Delete(IntPtr handle);
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern IntPtr MediaInfo_Open(IntPtr handle, string fileName);
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern void MediaInfo_Close(IntPtr handle);
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern IntPtr MediaInfo_Inform(IntPtr handle, IntPtr reserved);
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern IntPtr MediaInfo_Get(IntPtr handle, IntPtr streamKind, IntPtr streamNumber, string parameter, IntPtr infoKind, IntPtr searchKind);
        [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)] private static extern IntPtr MediaInfo_Option(IntPtr handle, string option, string value);

        [DllImport("MediaInfo.dll")] private static extern IntPtr MediaInfoA_New();
        [DllImport("MediaInfo.dll")] private static extern void MediaInfoA_Delete(IntPtr handle);
        [DllImport("MediaInfo.dll")] private static extern IntPtr MediaInfoA_Open(IntPtr handle, byte[] fileName);
        [DllImport("MediaInfo.dll")] private static extern void MediaInfoA_Close(IntPtr handle);
        [DllImport("MediaInfo.dll")] private static extern IntPtr MediaInfoA_Inform(IntPtr handle, IntPtr reserved);
        [DllImport("MediaInfo.dll")] private static extern IntPtr MediaInfoA_Get(IntPtr handle, IntPtr streamKind, IntPtr streamNumber, byte[] parameter, IntPtr infoKind, IntPtr searchKind);
        [DllImport("MediaInfo.dll")] private static extern IntPtr MediaInfoA_Option(IntPtr handle, byte[] option, byte[] value);

        /// <summary>
        /// Computed once when the type is first used; since every call reads it, a handle made by
        /// one entry-point family is always passed back to the same family.
        /// </summary>
        private static readonly bool s_Wide = Environment.OSVersion.Platform == PlatformID.Win32NT;
        /// <summary>
        /// Owned by this object, set by the constructor and zeroed by Dispose.
        /// </summary>
        private IntPtr m_Handle;

        public MediaInfo()
        {
            m_Handle = s_Wide ? MediaInfo_New() : MediaInfoA_New();
        }

        /// <summary>
        /// Returns 1 when the file was opened and recognised, 0 otherwise.
        /// </summary>
        public int Open(string fileName)
        {
            // The native result is pointer-sized, so it is narrowed to int before being returned.
            return (int)(s_Wide ? MediaInfo_Open(m_Handle, fileName) : MediaInfoA_Open(m_Handle, utf8(fileName)));
        }

        public void Close()
        {
            if (s_Wide) MediaInfo_Close(m_Handle); else MediaInfoA_Close(m_Handle);
        }

        /// <summary>
        /// The report, laid out by the "Inform" option when one was set.
        /// </summary>
        public string Inform()
        {
            // The second native argument is reserved and is always passed as zero.
            return text(s_Wide ? MediaInfo_Inform(m_Handle, IntPtr.Zero) : MediaInfoA_Inform(m_Handle, IntPtr.Zero));
        }

        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            // Asks for the parameter's text value and looks the parameter up by its name.
            return Get(streamKind, streamNumber, parameter, InfoKind.Text, InfoKind.Name);
        }

        public string Get(StreamKind streamKind, int streamNumber, string parameter, InfoKind infoKind, InfoKind searchKind)
        {
            // The enum values and the stream number are widened to IntPtr because the native
            // parameters are pointer-sized.
            return text(s_Wide
                ? MediaInfo_Get(m_Handle, (IntPtr)streamKind, (IntPtr)streamNumber, parameter, (IntPtr)infoKind, (IntPtr)searchKind)
                : MediaInfoA_Get(m_Handle, (IntPtr)streamKind, (IntPtr)streamNumber, utf8(parameter), (IntPtr)infoKind, (IntPtr)searchKind));
        }

        public string Option(string option, string value)
        {
            // The returned text is the library's answer to the option, converted by text like any
            // other result.
            return text(s_Wide ? MediaInfo_Option(m_Handle, option, value) : MediaInfoA_Option(m_Handle, utf8(option), utf8(value)));
        }

        public void Dispose()
        {
            // A zero handle means Dispose already ran, so a second call returns here and the
            // native delete runs only once.
            if (m_Handle == IntPtr.Zero)
                return;
            if (s_Wide) MediaInfo_Delete(m_Handle); else MediaInfoA_Delete(m_Handle);
            m_Handle = IntPtr.Zero;
        }

        private static byte[] utf8(string s)
        {
            // A NUL byte is appended because the native side reads a C string up to it; null
            // becomes an empty string, so "a" goes out as the bytes 0x61 0x00.
            return Encoding.UTF8.GetBytes((s ?? "") + "\0");
        }

        private static string text(IntPtr p)
        {
            // A zero pointer from the library is turned into an empty string rather than null.
            if (p == IntPtr.Zero)
                return "";
            // Reads UTF-16 characters up to the first NUL.
            if (s_Wide)
                return Marshal.PtrToStringUni(p);
            int length = 0;
            // Counts bytes up to the terminating NUL to find the string's length.
            while (Marshal.ReadByte(p, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(p, bytes, 0, length);
            // Decodes the copied bytes as UTF-8; "é" arrives as two bytes, so length is 2 and one
            // character comes back.
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
