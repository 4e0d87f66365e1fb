/*
 * Lists and copies NTFS named data streams through kernel32. ReadStreams walks a file's streams
 * with FindFirstStreamW and FindNextStreamW and keeps only the named ones. Each result's
 * FullStreamName has the "file:name" form that CopyStream can open. CopyStream opens source and
 * target through open, which calls CreateFileW, wraps both handles in FileStreams, and copies up
 * to the given number of bytes in blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace PridaRex.Classes.IO
{
    /// <summary>
    /// One named data stream of a file ("file:name:$DATA").
    /// </summary>
    public class AlternateDataStream
    {
        /// <summary>
        /// The file path, a colon and the stream name, ready for CopyStream.
        /// </summary>
        public string FullStreamName;
        public string StreamName;
        /// <summary>
        /// Stream length in bytes, from the native StreamSize.
        /// </summary>
        public long Size;
    }

    /// <summary>
    /// NTFS alternate data streams through kernel32. Other file systems have no such streams, so
    /// off Windows ReadStreams finds none.
    /// </summary>
    public static class NTFS
    {
        /// <summary>
        /// Sequential Unicode layout mirrors the native record: a 64-bit size followed by a fixed
        /// buffer of 296 UTF-16 characters, which ByValTStr turns into a string up to its first
        /// NUL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WIN32_FIND_STREAM_DATA
        {
            public long StreamSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 296)]
            public string cStreamName;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindFirstStreamW(string fileName, int infoLevel, out WIN32_FIND_STREAM_DATA data, int flags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool FindNextStreamW(IntPtr findHandle, out WIN32_FIND_STREAM_DATA data);

        [DllImport("kernel32.dll")]
        private static extern bool FindClose(IntPtr findHandle);

        /// <summary>
        /// The access argument is typed as FileAccess, but open passes raw generic-rights bits cast
        /// to that type.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFileW(string fileName, FileAccess access, FileShare share, IntPtr security, FileMode mode, int flags, IntPtr template);

        /// <summary>
        /// The named streams of a file, without its unnamed main stream.
        /// </summary>
        public static List<AlternateDataStream> ReadStreams(string path)
        {
            List<AlternateDataStream> streams = new List<AlternateDataStream>();
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return streams;

            WIN32_FIND_STREAM_DATA data;
            IntPtr handle = FindFirstStreamW(path, 0, out data, 0);
            // An invalid handle, returned when the path fails or has no streams, gives an empty
            // list either way.
            if (handle == new IntPtr(-1))
                return streams;
            try
            {
                // The do-while handles the entry that FindFirstStreamW already filled in before
                // asking for the next one.
                do
                {
                    // cStreamName is ":name:$DATA"; the main stream is "::$DATA".
                    string[] parts = data.cStreamName.Split(':');
                    // ":thumb:$DATA" splits into "", "thumb" and "$DATA", three parts with the
                    // name "thumb"; the main stream "::$DATA" has an empty middle part and is
                    // skipped.
                    if (parts.Length == 3 && parts[1].Length > 0)
                        streams.Add(new AlternateDataStream { FullStreamName = path + ":" + parts[1], StreamName = parts[1], Size = data.StreamSize });
                } while (FindNextStreamW(handle, out data));
            }
            finally
            {
                // The finally block closes the find handle even if building an entry throws.
                FindClose(handle);
            }
            return streams;
        }

        /// <summary>
        /// Copies size bytes from one stream path to another, creating the target stream.
        /// </summary>
        public static void CopyStream(string sourceStream, string targetStream, long size)
        {
            // Each FileStream takes over the SafeFileHandle from open and closes it when its using
            // block ends.
            using (FileStream source = new FileStream(open(sourceStream, FileAccess.Read, FileMode.Open), FileAccess.Read))
            using (FileStream target = new FileStream(open(targetStream, FileAccess.Write, FileMode.Create), FileAccess.Write))
            {
                byte[] buffer = new byte[65536];
                long left = size;
                int read;
                // Each read asks for at most what is left. With size 100000, the first read takes
                // 65536, leaving 34464, and the second asks for exactly 34464. If the source ends
                // early, Read returns 0 and the loop stops short of size.
                while (left > 0 && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    target.Write(buffer, 0, read);
                    left -= read;
                }
            }
        }

        private static SafeFileHandle open(string streamPath, FileAccess access, FileMode mode)
        {
            // 0x80000000 does not fit a positive int, hence the unchecked cast; Read maps to
            // GENERIC_READ and any other access to GENERIC_WRITE.
            const int GENERIC_READ = unchecked((int)0x80000000), GENERIC_WRITE = 0x40000000;
            // The FileMode value is passed as the creation disposition: Create (2) and Open (3)
            // equal CREATE_ALWAYS and OPEN_EXISTING.
            SafeFileHandle handle = CreateFileW(streamPath, (FileAccess)(access == FileAccess.Read ? GENERIC_READ : GENERIC_WRITE),
                FileShare.Read, IntPtr.Zero, mode, 0, IntPtr.Zero);
            if (handle.IsInvalid)
                throw new IOException("Cannot open " + streamPath, Marshal.GetHRForLastWin32Error());
            return handle;
        }
    }
}
