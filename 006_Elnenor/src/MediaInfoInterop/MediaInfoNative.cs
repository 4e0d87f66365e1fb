/*
 * Wraps one native MediaInfo object per instance: the constructor creates it and picks the wide or
 * ANSI call form once, and every wrapper passes that same handle. A caller opens a file, asks for
 * stream counts and field values by name, then may close it; the native object itself is deleted
 * only when the garbage collector finalizes the instance. Field lookups go through GetInfoValue,
 * which routes to the wide or ANSI entry point, and ANSI calls go through WithAnsi for their
 * unmanaged text buffers.
 */
using System;
using System.Runtime.InteropServices;
using Elnenor.Player.Utils;

namespace MediaInfoInterop
{
    /// <summary>
    /// Declares entry points of the native MediaInfo library in wide and ANSI forms. Where wide
    /// characters are not UTF-16 (every system but Windows), the ANSI forms are used, in UTF-8.
    /// Opening, closing, the stream counts and the field values call the library; the other
    /// public methods are inert placeholders that return zero, null or nothing.
    /// </summary>
    internal class MediaInfoNative
    {
        /// <summary>
        /// Pointer to the native object from MediaInfo_New; every call passes it, and the finalizer
        /// deletes it.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Fixed in the constructor; each wrapper branches on it, so options, opening and lookups
        /// all use the same character form.
        /// </summary>
        private bool _useAnsi;

        /// <summary>
        /// Wide forms marshal their strings as LPWStr, while the ANSI forms take pointers to text
        /// that WithAnsi places in unmanaged memory.
        /// </summary>
        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_New")]
        private static extern IntPtr MediaInfoNew();

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Delete")]
        private static extern void MediaInfoDelete(IntPtr p0);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Open")]
        private static extern IntPtr MediaInfoOpen(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Open")]
        private static extern IntPtr MediaInfoAOpen(IntPtr p0, IntPtr p1);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Open_Buffer_Init")]
        private static extern IntPtr MediaInfoOpenBufferInit(IntPtr p0, long p1, long p2);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Open")]
        private static extern IntPtr MediaInfoAOpenBufferInit(IntPtr p0, long p1, long p2);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Open_Buffer_Continue")]
        private static extern IntPtr MediaInfoOpenBufferContinue(IntPtr p0, IntPtr p1, IntPtr p2);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Open_Buffer_Continue")]
        private static extern IntPtr MediaInfoAOpenBufferContinue(IntPtr p0, long p1, byte[] p2, IntPtr p3);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Open_Buffer_Continue_GoTo_Get")]
        private static extern long MediaInfoOpenBufferContinueGoToGet(IntPtr p0);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Open_Buffer_Continue_GoTo_Get")]
        private static extern long MediaInfoAOpenBufferContinueGoToGet(IntPtr p0);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Open_Buffer_Finalize")]
        private static extern IntPtr MediaInfoOpenBufferFinalize(IntPtr p0);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Open_Buffer_Finalize")]
        private static extern IntPtr MediaInfoAOpenBufferFinalize(IntPtr p0);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Close")]
        private static extern void MediaInfoClose(IntPtr p0);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Inform")]
        private static extern IntPtr MediaInfoInform(IntPtr p0, IntPtr p1);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Inform")]
        private static extern IntPtr MediaInfoAInform(IntPtr p0, IntPtr p1);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_GetI")]
        private static extern IntPtr MediaInfoGetI(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_GetI")]
        private static extern IntPtr MediaInfoAGetI(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Get")]
        private static extern IntPtr MediaInfoGet(IntPtr p0, IntPtr p1, IntPtr p2, [MarshalAs(UnmanagedType.LPWStr)] string p3, IntPtr p4, IntPtr p5);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Get")]
        private static extern IntPtr MediaInfoAGet(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4, IntPtr p5);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Option")]
        private static extern IntPtr MediaInfoOption(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, [MarshalAs(UnmanagedType.LPWStr)] string p2);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfoA_Option")]
        private static extern IntPtr MediaInfoAOption(IntPtr p0, IntPtr p1, IntPtr p2);

        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_State_Get")]
        private static extern IntPtr MediaInfoStateGet(IntPtr p0);

        /// <summary>
        /// Count_Get takes no text, so one entry point serves both the wide and the ANSI modes.
        /// </summary>
        [DllImport("MediaInfo.dll", EntryPoint = "MediaInfo_Count_Get")]
        private static extern IntPtr MediaInfoCountGet(IntPtr p0, IntPtr p1, IntPtr p2);

        public MediaInfoNative()
        {
            // Must come before the option call below, whose lambda reads _handle when it runs.
            _handle = MediaInfoNew();
            _useAnsi = Environment.OSVersion.Platform != PlatformID.Win32NT;
            // On the ANSI path the library's CharSet option is set to UTF-8 before any other call;
            // the option call's result is dropped.
            if (_useAnsi)
                WithAnsi("CharSet", "UTF-8", (option, value) => MediaInfoAOption(_handle, option, value));
        }

        ~MediaInfoNative()
        {
            // The zero check skips deletion when MediaInfo_New gave no object; there is no
            // Dispose, so this is the only place the native object is freed.
            if (_handle != IntPtr.Zero)
                MediaInfoDelete(_handle);
        }

        /// <summary>
        /// 1 when the file opened and was read, 0 when not.
        /// </summary>
        public int OpenFile(string fileName)
        {
            // Wide path: the runtime marshals fileName as UTF-16 and the pointer-sized result is
            // cast to int.
            if (!_useAnsi)
                return (int)MediaInfoOpen(_handle, fileName);
            // ANSI path: only the name is copied to unmanaged memory; the null second text leaves
            // WithAnsi's other pointer zero, and the lambda ignores it.
            return (int)WithAnsi(fileName, null, (name, none) => MediaInfoAOpen(_handle, name));
        }

        public int OpenBufferInit(long fileSize, long fileOffset) => 0;

        public int OpenBufferContinue(IntPtr buffer, IntPtr bufferSize) => 0;

        public long OpenBufferContinueGoToGet() => 0;

        public int OpenBufferFinalize() => 0;

        public void Close()
        {
            // Closes the opened file but keeps the handle, which is still deleted only by the
            // finalizer.
            MediaInfoClose(_handle);
        }

        public string Inform() => null;

        public string GetInfoValue(StreamKind streamKind, int streamNumber, string parameter, InfoKind infoKind, InfoKind searchKind)
        {
            // The enum values and the stream number are cast to IntPtr to fit the native
            // parameters, and the returned pointer is read at once into a managed string.
            if (!_useAnsi)
                return Marshal.PtrToStringUni(MediaInfoGet(_handle, (IntPtr)streamKind, (IntPtr)streamNumber, parameter, (IntPtr)infoKind, (IntPtr)searchKind));
            // WithAnsi frees only its copy of the parameter name; the returned pointer is read
            // afterwards with PtrToStringAnsi.
            return Marshal.PtrToStringAnsi(WithAnsi(parameter, null, (name, none) =>
                MediaInfoAGet(_handle, (IntPtr)streamKind, (IntPtr)streamNumber, name, (IntPtr)infoKind, (IntPtr)searchKind)));
        }

        public string GetInfoByIndex(StreamKind streamKind, int streamNumber, int parameter, InfoKind infoKind) => null;

        public string ApplyOption(string option, string value) => null;

        public int GetState() => 0;

        public int GetStreamCount(StreamKind streamKind, int streamNumber)
        {
            // The native count is cast to int; streamNumber picks what is counted, as GetCount's
            // -1 shows.
            return (int)MediaInfoCountGet(_handle, (IntPtr)streamKind, (IntPtr)streamNumber);
        }

        public string GetInfo(StreamKind streamKind, int streamNumber, string parameter, InfoKind infoKind)
        {
            // Fixes the search kind to InfoKind.Name, so parameter is matched against field names,
            // while infoKind picks which part of the matched field comes back.
            return GetInfoValue(streamKind, streamNumber, parameter, infoKind, InfoKind.Name);
        }

        /// <summary>
        /// The value (as text) of the field by its name; empty when the stream has none.
        /// </summary>
        public string GetInfoByName(StreamKind streamKind, int streamNumber, string parameter)
        {
            // Trace: GetInfoByName(kind, 0, "Format") becomes GetInfo with InfoKind.Text, then
            // GetInfoValue with Text and Name, and finally MediaInfo_Get or MediaInfoA_Get on
            // stream 0.
            return GetInfo(streamKind, streamNumber, parameter, InfoKind.Text);
        }

        public string GetStreamValueByIndex(StreamKind streamKind, int streamNumber, int parameter) => null;

        public string GetOptionValue(string option) => null;

        /// <summary>
        /// How many streams of the kind the file has.
        /// </summary>
        public int GetCount(StreamKind streamKind)
        {
            // -1 asks Count_Get for the number of streams of the kind rather than a count inside
            // one stream; a file with two audio tracks gives 2 for audio.
            return GetStreamCount(streamKind, -1);
        }

        /// <summary>
        /// Calls the ANSI entry point with the texts in UTF-8 memory, freed after the call.
        /// </summary>
        private static IntPtr WithAnsi(string first, string second, Func<IntPtr, IntPtr, IntPtr> call)
        {
            // A null second text allocates nothing, so one-text calls such as OpenFile get
            // IntPtr.Zero there.
            IntPtr a = Marshal.StringToHGlobalAnsi(first), b = second == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(second);
            // The buffers live only for the duration of call: the finally block frees them on
            // return or when the native call throws.
            try
            {
                return call(a, b);
            }
            finally
            {
                Marshal.FreeHGlobal(a);
                // Only a buffer that was actually allocated is freed.
                if (b != IntPtr.Zero)
                    Marshal.FreeHGlobal(b);
            }
        }
    }
}
