using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace elnenor.source.ltc
{
    /// <summary>
    /// The native renderer block (16 bytes): the current framebuffer, its size in bytes and its
    /// channels (bytes a pixel).
    /// </summary>
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal unsafe struct ltc_renderer
    {
        public byte* framebuffer;
        public int size;
        public byte channels;
    }
}
