namespace AudioLevels
{
    /// <summary>
    /// Frame source built per decoded frame by the reader; level reading and thumbnails return
    /// defaults or null.
    /// </summary>
    internal class AudioLevelReader : Elnenor.Player.Frames.FrameSource
    {
        private readonly float[] levels;
        private readonly int channelCount;

        public override void Dispose()
        {
        }

        private void ReleaseLevels(bool disposing)
        {
        }

        /// <summary>
        /// Returns the default meter data, so levels read as empty.
        /// </summary>
        public override Elnenor.Player.Engine.Audio.VumeterData ReadVumeter()
        {
            return default(Elnenor.Player.Engine.Audio.VumeterData);
        }

        internal void SeekTo(Elnenor.Player.TimeCode position)
        {
        }

        internal void ProcessSamples(Decoder decoder)
        {
        }

        public override System.Drawing.Bitmap GetThumbnail()
        {
            return null;
        }
    }
}
