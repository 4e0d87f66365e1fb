/*
 * Binds a native library through Cdecl P/Invoke entry points and keeps the managed state for one
 * source: a native handle, metadata, media info, frame and sample rates, a position and an output
 * format. The imports create a source from a file name and card index and release it, seek to a
 * frame number, and fill a MediaStreamInfo2 by reference. They also set field order and an audio
 * channel map. GetAV fills a video and an audio pointer by reference, and GetVideoBuffer and
 * GetAudioBuffer take those pointers and return buffer pointers along with size, frame and
 * timestamp data. GetVUMeterValues writes levels into a float array. A static constructor creates
 * the shared logger and lock object.
 */
namespace Media.Matrox
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;
    using global::Elnenor.Player.Engine;
    using global::Elnenor.Player.Engine.Audio;
    using global::Media.Rendering;
    using global::Media.Metering;
    using global::Native.Structs;
    using global::Media;
    using global::Elnenor.Player.Logging;
    using global::Video.Formats;
    using global::Elnenor.Player.Services;
    using MFORMATSLib;
    using System.Runtime.CompilerServices;

    internal class MatroxSource
    {
        private static ILogger logger;

        private static int sourceCounter;

        /// <summary>
        /// A single lock object shared by all instances, created in the static constructor.
        /// </summary>
        private static object syncRoot;

        private string fileName;

        /// <summary>
        /// Holds a native pointer of the kind CreateSource returns and the other source imports
        /// take. It is zero until assigned.
        /// </summary>
        private nint handle;

        /// <summary>
        /// The struct that GetMetadata fills by reference.
        /// </summary>
        private MediaStreamInfo2 metadata;

        private MediaInfo mediaInfo;

        private MFFactory factory;

        private ITimeCodeConverter timeCodeConverter;

        private double frameRate;

        private double sampleRate;

        private ulong position;

        private IVideoFormat outputVideoFormat;

        /// <summary>
        /// Every import here uses Cdecl, so the caller cleans up the arguments, and a mismatch with
        /// the native exports would unbalance the stack. On .NET Framework,
        /// SuppressUnmanagedCodeSecurity drops the per-call security stack walk.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "GetNumberOfM264Cards", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int GetNumberOfM264Cards();

        /// <summary>
        /// The file name is marshalled as a null-terminated UTF-16 string for the duration of the
        /// call.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "CreateSource", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern nint CreateSource(
            [MarshalAs(UnmanagedType.LPWStr)] string fileName,
            int cardIndex);

        [DllImport("MATROXSource.dll", EntryPoint = "ReleaseSource", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void ReleaseSource(nint source);

        /// <summary>
        /// The bool result is marshalled as a four-byte Win32 BOOL, which is the P/Invoke default.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "Seek", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool Seek(nint source, ulong frame);

        /// <summary>
        /// Passed by reference, so the native side writes straight into the caller's struct.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "GetMetadata", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool GetMetadata(
            nint source,
            ref MediaStreamInfo2 metadata);

        [DllImport("MATROXSource.dll", EntryPoint = "SetFieldOrder", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void SetFieldOrder(
            nint source,
            FieldOrder fieldOrder);

        /// <summary>
        /// Takes the channel map as a raw pointer plus a count, so the caller must supply unmanaged
        /// or pinned memory that stays valid for the whole call.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "SetAudioChannels", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void SetAudioChannels(nint source, nint channelMap, uint channelCount);

        /// <summary>
        /// Both pointers come back through ref parameters, and whatever values they hold before the
        /// call are passed in as well.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "GetAV", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void GetAV(nint source, ref nint video, ref nint audio);

        /// <summary>
        /// Takes a video pointer and an audio pointer, the same pair of parameter types that GetAV
        /// fills.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "ReleaseAV", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void ReleaseAV(nint video, nint audio);

        /// <summary>
        /// Returns a pointer to the buffer and reports its size, frame number and timestamp through
        /// the ref parameters.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "GetVideoBuffer", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern nint GetVideoBuffer(
            nint video,
            ref ulong size,
            ref ulong frame,
            ref BufferTimestamp timestamp);

        /// <summary>
        /// Works like GetVideoBuffer and also reports sample and channel counts through ref
        /// parameters.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "GetAudioBuffer", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern nint GetAudioBuffer(
            nint audio,
            ref ulong size,
            ref ulong frame,
            ref BufferTimestamp timestamp,
            ref ulong sampleCount,
            ref uint channelCount);

        /// <summary>
        /// The levels array is passed as a pointer to its first element. Because float is
        /// blittable, the marshaler pins the array rather than copying it, so values the native
        /// side writes land in the caller's array.
        /// </summary>
        [DllImport("MATROXSource.dll", EntryPoint = "GetVUMeterValues", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void GetVUMeterValues(
            nint audio,
            int channelCount,
            int sampleCount,
            int bitsPerSample,
            [MarshalAs(UnmanagedType.LPArray)] float[] levels);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCardCount()
        {
            return default;
        }

        /// <summary>
        /// An auto-property with its own backing storage, separate from the outputVideoFormat
        /// field.
        /// </summary>
        public IVideoFormat OutputVideoFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
            [MethodImpl(MethodImplOptions.NoInlining)]set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatroxSource()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenSource(string fileName, int cardIndex)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MediaInfo GetMediaInfo()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyMixerSettings(AudioMixerSettings settings)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[,] BuildChannelMap(AudioMixerSettings settings)
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SeekTo(ulong frame)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MeterSnapshot CreateMeterSnapshot()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadMetadata()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MatroxSource()
        {
            // Runs once before the type is first used, so ILoggerFactory must already be
            // registered with ServiceLocator. sourceCounter is not set here and keeps its default
            // of zero.
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MatroxSource));
            syncRoot = new object();
        }
    }
}
