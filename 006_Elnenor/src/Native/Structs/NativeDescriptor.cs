using System;

namespace Native.Structs
{
    /// <summary>
    /// The native context a Matrox source's stream information belongs to.
    /// </summary>
    internal struct NativeDescriptor
    {
        public IntPtr Handle;

        public uint Index;
    }
}
