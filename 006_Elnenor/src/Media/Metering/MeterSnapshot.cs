/*
 * Presents a set of audio level readings as a FrameSource, so it can travel through the same paths
 * as frames while carrying no picture. The constructor passes the time code to the base class with
 * null for the other two arguments. It keeps the level array and records the array's length as the
 * channel count.
 */
namespace Media.Metering
{
    using System.Security;
    using global::Media.Matrox;
    using global::Elnenor.Player.Frames;
    using System.Drawing;
    using System.Drawing.Imaging;
    using global::Elnenor.Player;
    using global::Elnenor.Player.Engine;
    using global::Elnenor.Player.Engine.Audio;
    using System.Runtime.CompilerServices;

    internal class MeterSnapshot : FrameSource
    {
        private readonly float[] levels;
        private readonly int channelCount;

        /// <summary>
        /// levels must not be null, because its Length is read at once. The array reference is
        /// kept, not copied, so later writes by the caller show up in this snapshot. For example, a
        /// four-element array gives a channel count of four.
        /// </summary>
        public MeterSnapshot(TimeCode time, float[] levels)
            : base(time, null, null)
        {
            this.levels = levels;
            this.channelCount = levels.Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Dispose(bool disposing)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override VumeterData ReadVumeter()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetPosition(TimeCode time)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Configure(Decoder decoder)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Bitmap dewctJcx0eC()
        {
            return default;
        }

        /// <summary>
        /// A meter snapshot carries levels, no picture.
        /// </summary>
        public override Bitmap GetBitmap()
        {
            // Callers must check for null before drawing.
            return null;
        }
    }
}
