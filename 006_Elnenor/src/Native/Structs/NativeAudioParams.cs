namespace Native.Structs
{
    /// <summary>
    /// The sound of a native source, and its frame rate as RateNumerator / RateDenominator.
    /// </summary>
    internal struct NativeAudioParams
    {
        public uint Channels;

        public uint SamplesPerSecond;

        public uint RateNumerator;

        public uint RateDenominator;
    }
}
