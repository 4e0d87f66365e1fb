/*
 * Holds stream details passed to native code: duration, frame size, bitrate, validity, audio
 * channels with a fixed-size map, sample rate, flags, timestamp and checksum.
 */
using System.Runtime.InteropServices;

namespace Native.Structs
{
    internal struct MediaStreamInfo2
    {
        public NativeDescriptor Context;
        public double Duration;
        public uint Width;
        public uint Height;
        public ulong Bitrate;
        /// <summary>
        /// Marshaled as a four-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsValid;
        public uint ChannelCount;
        /// <summary>
        /// Laid out inline as 16 uints in the native struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public uint[] ChannelMap;
        public uint SampleRate;
        public uint Flags;
        public ulong Timestamp;
        public uint Checksum;
    }
}
