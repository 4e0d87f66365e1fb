namespace Native.Structs
{
    /// <summary>
    /// The picture size of a native source.
    /// </summary>
    internal struct NativeVideoParams
    {
        public uint width;

        public uint height;
    }
}
