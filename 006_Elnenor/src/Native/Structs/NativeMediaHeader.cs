using System.Runtime.InteropServices;

namespace Native.Structs
{
    /// <summary>
    /// Represents a native media header.
    /// </summary>
    internal struct NativeMediaHeader
    {
        /// <summary>
        /// Field order defines the native memory layout, so fields must not be reordered.
        /// </summary>
        public double Position;

        public uint Width;

        public uint Height;

        public ulong Size;

        /// <summary>
        /// Marshals as a 4-byte Win32 BOOL, not a 1-byte value.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Interlaced;

        public uint Flags;

        /// <summary>
        /// Marshals as a fixed inline block of 16 values.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] Channels;

        public uint Stride;

        public uint Format;

        public ulong Offset;

        public uint Reserved;

        /// <summary>
        /// The sound block (with the source's frame rate), the picture size, the codecs, the
        /// frame count, the field order and the first audio channel, as the J2K source reports
        /// them.
        /// </summary>
        public NativeAudioParams m_fpa;

        public NativeVideoParams m_fpv;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_fpv_codec;

        public long m_frames;

        public Elnenor.Player.Engine.FieldOrder m_fo;

        public int m_audio_idx;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_codec_name;
    }
}
