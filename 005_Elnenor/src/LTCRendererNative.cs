using System;
using System.Runtime.InteropServices;
using elnenor.source.ltc;

/// <summary>
/// The native half of LTCRenderer, written in C#.
/// </summary>
partial class Module1
{
    internal static unsafe void* @new(ulong size)
    {
        return (void*)Marshal.AllocHGlobal(new IntPtr((long)size));
    }

    internal static unsafe void delete(void* block, ulong size)
    {
        if (block != null)
            Marshal.FreeHGlobal((IntPtr)block);
    }

    /// <summary>
    /// Constructor: no framebuffer yet; 4 channels, as the default 32-bit framebuffer has.
    /// </summary>
    internal static unsafe ltc_renderer* Construct(ltc_renderer* self)
    {
        self->framebuffer = null;
        self->size = 0;
        self->channels = 4;
        return self;
    }

    /// <summary>
    /// Destructor: frees the framebuffer.
    /// </summary>
    internal static unsafe void FreeFramebuffer(ltc_renderer* self)
    {
        delete(self->framebuffer, (ulong)self->size);
        self->framebuffer = null;
        self->size = 0;
    }

    internal static unsafe byte GetChannels(ltc_renderer* self)
    {
        return self->channels;
    }
}
