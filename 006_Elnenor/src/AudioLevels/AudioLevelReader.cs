using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Engine.Base;
using Elnenor.Player.Frames;

namespace AudioLevels
{
    /// <summary>
    /// Frame source built per decoded frame by the reader: the picture, the sound as audio buffers
    /// and the frame's position. ReadVumeter gives the peak levels of the sound after the mixer
    /// settings, if any, have mixed it; thumbnails are not made.
    /// </summary>
    internal class AudioLevelReader : Elnenor.Player.Frames.FrameSource
    {
        private readonly float[] levels;
        private readonly int channelCount;
        private GetFrameStatus frameStatus;

        public AudioLevelReader(FramePointer video)
            : base(Elnenor.Player.TimeCode.Zero, video, null)
        {
        }

        public AudioBufferCollection AudioBuffers { get; } = new AudioBufferCollection();

        public AudioMixerSettings MixerSettings { get; set; }

        public Elnenor.Player.TimeCode FramePosition
        {
            get { return GetTimeCode(); }
            set { SetTimeCode(value); }
        }

        internal void SetFrameStatus(GetFrameStatus status)
        {
            frameStatus = status;
        }

        public override void Dispose()
        {
        }

        private void ReleaseLevels(bool disposing)
        {
        }

        public override Elnenor.Player.Engine.Audio.VumeterData ReadVumeter()
        {
            float[][] channels = AudioBuffers.GetChannels();
            return VumeterData.FromSamples(MixerSettings != null ? MixerSettings.Mix(channels) : channels);
        }

        internal void SeekTo(Elnenor.Player.TimeCode position)
        {
        }

        internal void ProcessSamples(Decoder decoder)
        {
        }

        public override System.Drawing.Bitmap GetBitmap()
        {
            return null;
        }
    }
}
