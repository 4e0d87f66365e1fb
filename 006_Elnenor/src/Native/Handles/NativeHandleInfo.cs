using System;

namespace Native.Handles
{
    /// <summary>
    /// Represents a native handle with its code and context.
    /// </summary>
    internal struct NativeHandleInfo
    {
        /// <summary>
        /// Field order defines the native layout.
        /// </summary>
        public IntPtr Handle;

        /// <summary>
        /// Holds the code paired with the handle.
        /// </summary>
        public int Code;

        /// <summary>
        /// Holds the context pointer paired with the handle.
        /// </summary>
        public IntPtr Context;
    }
}
