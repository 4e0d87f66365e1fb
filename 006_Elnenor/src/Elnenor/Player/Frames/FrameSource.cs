/*
 * Abstract base for a frame source: it stores a time code, a caller tag, a fixed video format and
 * a decoder structure, and leaves disposal, VU meter reading and bitmap output to subclasses.
 */
using System;
using System.Text;
using System.Drawing;

using Elnenor.Player;
using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Audio;
using Video.Formats;

namespace Elnenor.Player.Frames
{
	internal abstract class FrameSource : IDisposable
	{
		public abstract void Dispose();

        public Object GetTag() { return tag; }
        public void SetTag(Object value) { tag = value; }

        public TimeCode GetTimeCode() { return timeCode; }
        /// <summary>
        /// Internal, so only this assembly can move a frame's time code after construction.
        /// </summary>
        internal void SetTimeCode(TimeCode value) { timeCode = value; }

        public Decoder GetFrameStructure() { return frameStructure; }
        internal void SetFrameStructure(Decoder value) { frameStructure = value; }

		public abstract VumeterData ReadVumeter();
		public abstract Bitmap GetBitmap();

		public IVideoFormat VideoFormat { get { return videoFormat; } }

		private Object tag;
		private TimeCode timeCode;
		private Decoder frameStructure;
		private readonly IVideoFormat videoFormat;

		/// <summary>
		/// The decoder structure defaults to StColor when omitted, and the video format cannot
		/// change afterwards.
		/// </summary>
		public FrameSource(TimeCode timeCode, Object tag, IVideoFormat videoFormat, Decoder frameStructure = Decoder.StColor)
		{
			this.timeCode = timeCode;
			this.tag = tag;
			this.videoFormat = videoFormat;
			this.frameStructure = frameStructure;
		}

		public bool IsReady() { return true; }
		public void Reset()
		{
			// Do nothing
		}

		protected int frameIndex;
		protected bool isOpen;
		protected bool isEndOfStream;
	}
}
