/*
 * Wraps a clip source from J2KNativeSource.dll. Open creates the native source and copies its
 * header into a MediaInfo; SeekToSample then moves the native read position. CreateAudioReader
 * takes the current frame's video and audio buffers and wraps them in an AudioLevelReader, which
 * carries the mixer settings and the frame position. Open must run before any other call, because
 * they all use the handle and the media info. OutputVideoFormat must be set before a frame with
 * video is read, because it sizes the frame. Close, SeekToSample and CreateAudioReader are marked
 * Synchronized, so they lock the instance and never run at the same time.
 */
using System;
using System.Linq;
using Elnenor.Player;
using Elnenor.Player.Engine;
using Playback.Transport;


namespace NativeMedia {
    internal class NativeMediaReader {
        private string clipPath;
        /// <summary>
        /// Native handle returned by CreateSource. It is IntPtr.Zero before Open succeeds and again
        /// after Close.
        /// </summary>
        private IntPtr source = IntPtr.Zero;
        /// <summary>
        /// Filled by GetMetadata in Open. Its rate, size, field order, channel count and audio
        /// index feed MediaInfo and the audio buffers.
        /// </summary>
        private Native.Structs.NativeMediaHeader header;
        private MediaInfo mediaInfo;
        private MFORMATSLib.MFFactory factory = null;
        private Media.ITimeCodeConverter timeCodeConverter;
        private double levelThreshold = 0.01;
        private double speed = 1.0;
        private ulong samplePosition;
        private Video.Formats.IVideoFormat outputFormat;
        /// <summary>
        /// Stored by SetMixerSettings and attached to every AudioLevelReader that CreateAudioReader
        /// makes.
        /// </summary>
        private Elnenor.Player.Engine.Audio.AudioMixerSettings mixerSettings;

        /// <summary>
        /// Entry points of the native library, all using cdecl. The clip path is passed as a wide
        /// string. SuppressUnmanagedCodeSecurity skips the security stack walk on each call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern System.IntPtr CreateSource (
                    [System.Runtime.InteropServices.MarshalAs (System.Runtime.InteropServices.UnmanagedType.LPWStr)] string p_clipPath, bool p_useEmbeddedGamma);

        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern void ReleaseSource (IntPtr s);

        /// <summary>
        /// Returns false when the native side cannot move to the position; SeekToSample passes that
        /// result on unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool Seek (System.IntPtr p, ulong newPlayPosition);

        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private extern static bool GetMetadata (IntPtr p, ref Native.Structs.NativeMediaHeader p_meta);

        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern void SetFieldOrder (System.IntPtr p, FieldOrder order);

        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern void SetAudioChannels (System.IntPtr p, System.IntPtr pChannelMap, System.UInt32 nAudioStartChannel);

        /// <summary>
        /// Gives one audio handle and one video handle for the current frame. CreateAudioReader
        /// reads buffers through them and hands the video handle back through ReleaseAV.
        /// </summary>
        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern void GetAV (IntPtr p, ref IntPtr pAudioBase, ref IntPtr pVideoBase);

        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern void ReleaseAV (IntPtr p, IntPtr pvBuffer);

        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern System.IntPtr GetVideoBuffer (IntPtr p, ref ulong ptv, ref ulong pFramePosition, ref GetFrameStatus pFrameStatus);
        
        /// <summary>
        /// The ref arguments return the timestamp, the frame position and the status, and for audio
        /// also the total size and the channel field size.
        /// </summary>
        [System.Runtime.InteropServices.DllImport ("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern System.IntPtr GetAudioBuffer (IntPtr p, ref ulong ptAudio, ref ulong pFramePosition, ref GetFrameStatus pFrameStatus, ref ulong pAudioTotalSize, ref uint pChannelFieldSize);

		/// <summary>
		/// Get the VUMeterValue
		/// </summary>
        [System.Runtime.InteropServices.DllImport("J2KNativeSource.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern void GetVUMeterValues(IntPtr p, int startChannel, int endChannel, int sampleSize, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] float[] values);
        #region Properties

        /// <summary>
        /// Frames are sized as width × height × bytes per pixel of this format, and its bit depth
        /// picks how the video buffer is wrapped.
        /// </summary>
        public Video.Formats.IVideoFormat OutputVideoFormat {
            get { return outputFormat; }
            set {
                outputFormat = value;
            }
        }

        #endregion

        #region Methodes

        public NativeMediaReader()
        {
        }


        /// <summary>
        /// Throws when the native source cannot be created or gives no metadata. Otherwise it fills
        /// the media info and returns true, so false is never returned.
        /// </summary>
        public bool Open(string path,bool useEmbeddedGamma)
        {
            clipPath = path;
            source = CreateSource(clipPath,useEmbeddedGamma);
            if (source == IntPtr.Zero)
            {
                throw new System.Exception("Unable to create ElnenorMediaCore source!");
            }

            header = new Native.Structs.NativeMediaHeader();
            if (!GetMetadata (source, ref header)) {
                throw new System.Exception("Metadata not found");
            }

            mediaInfo = new MediaInfo();

            mediaInfo.FullPath = path;
            mediaInfo.FileFormat = "MXF";
            // The rate is taken from the audio parameters as numerator over denominator, e.g.
            // 30000 / 1001 gives about 29.97.
            mediaInfo.FrameRate = ((double)header.m_fpa.RateNumerator) / ((double)header.m_fpa.RateDenominator);

            mediaInfo.Video = new VideoInfo();

            mediaInfo.Video.Height = (int)header.m_fpv.height;
            mediaInfo.Video.Width = (int)header.m_fpv.width;

            // Gives a label such as "1920x1080".
            mediaInfo.Video.Format = header.m_fpv.width + "x" + (int)header.m_fpv.height;
            mediaInfo.Video.Codec = header.m_fpv_codec;

            // Length in frames. MediaClip adds it to the start payload to get the clip end.
            mediaInfo.Duration = (ulong)header.m_frames;

            // Progressive maps to Full and odd-odd to UpperFieldFirst. Every other header value
            // maps to LowerFieldFirst.
            if (header.m_fo == FieldOrder.FIELD_ORDER_PROGRESSIVE)
            {
                mediaInfo.Video.FieldOrdering = FieldOrdering.Full;
            } else     if (header.m_fo == FieldOrder.FIELD_ORDER_ODD_ODD)
            {
                mediaInfo.Video.FieldOrdering = FieldOrdering.UpperFieldFirst;
            }
            else
            {
                mediaInfo.Video.FieldOrdering = FieldOrdering.LowerFieldFirst;
            }
            

            mediaInfo.Audio = new AudioInfo();
            mediaInfo.Audio.Channels = (int)header.m_fpa.Channels;
            mediaInfo.Audio.SampleRate = (int)header.m_fpa.SamplesPerSecond;

            mediaInfo.Audio.Codec = header.m_codec_name;

            mediaInfo.Timecode = new TimeCode(0);
            MFORMATSLib.MFFactory mfFactory = new MFORMATSLib.MFFactory();
            factory = mfFactory;
        
            return true;
        }

        /// <summary>
        /// The playback clock reads frames on its own thread while commands close the clip on
        /// others: Close, SeekToSample and CreateAudioReader use the source one at a time, so it
        /// is never released under a read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void Close()
        {
            // Zeroing the handle makes a second Close do nothing.
            if (source != null && source != IntPtr.Zero)
            {
                ReleaseSource(source);
                source = IntPtr.Zero;
            }
        }
        
        public MediaInfo GetMediaInfo()
        {
            return this.mediaInfo;
        }


		#endregion

		#region Methodes - JDG

		/// <summary>
		/// The mix must map the source's channels; the sound of the frames read from now on is
		/// mixed by it.
		/// </summary>
		public void SetMixerSettings(Elnenor.Player.Engine.Audio.AudioMixerSettings settings)
		{
			// ChannelMap is called here for its check: it throws when the matrix row count differs
			// from the source channel count, so a mismatched mix is refused before it is stored.
			ChannelMap(settings);
			mixerSettings = settings;
		}

		/// <summary>
		/// Returns the matrix transposed, or null when no matrix is set. Input rows are source
		/// channels and columns are output channels. Example: 8 sources mixed to 2 outputs give an
		/// 8×2 input and a 2×8 result, with newmatrix[c, r] = matrix[r, c].
		/// </summary>
		private byte[,] ChannelMap(Elnenor.Player.Engine.Audio.AudioMixerSettings settings)
		{
			byte[,] matrix = null;
			if (settings.ChannelMatrix != null)
				matrix = (byte[,])settings.ChannelMatrix.Clone();

			if (matrix == null)
				return null;

			if (mediaInfo.Audio.Channels != matrix.GetLength(0))
				throw new Exception("Channel mix can't create channel mapping different from input channels count");

			int rows = mediaInfo.Audio.Channels;
			int cols = matrix.GetLength(1);

			var newmatrix = new byte[cols, rows];

			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					newmatrix[c, r] = matrix[r, c];
				}
			}

			return newmatrix;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public bool SeekToSample(ulong sample)
		{
			// Passes the sample position straight to the native source and returns whether the
			// seek worked.
			return Seek(source, sample);
			
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public AudioLevels.AudioLevelReader CreateAudioReader()
		{
			// GetAV fills both handles. A stream whose handle stays zero is skipped.
			IntPtr pva = IntPtr.Zero;
			IntPtr paa = IntPtr.Zero;

			GetAV (source, ref paa,ref pva);

			try
			{
				AudioLevels.AudioLevelReader frame = null;
				ulong videopos = 0;
				GetFrameStatus status = GetFrameStatus.READ_VIDEO;

                // With no video no reader is made and the audio is not read either, so the method
                // returns null.
                if (pva != IntPtr.Zero)
				{
                    ulong timestamp = 0;

                    IntPtr video = GetVideoBuffer (pva, ref timestamp, ref videopos, ref status);

					Elnenor.Player.Engine.Base.FramePointer vdata;
					// 16-bit output is wrapped with the FramePointer constructor and other depths
					// with FramePointer.From. Both use width × height × bytes per pixel, e.g. 1920
					// × 1080 × 2 = 4,147,200 bytes.
					if (outputFormat.GetBPP() == 16)
						vdata = new Elnenor.Player.Engine.Base.FramePointer(outputFormat.Width * outputFormat.Height * outputFormat.BytesPerPixel, video);
					else
						vdata = Elnenor.Player.Engine.Base.FramePointer.From(outputFormat.Width * outputFormat.Height * outputFormat.BytesPerPixel, video);

                    frame = new AudioLevels.AudioLevelReader(vdata);
                    frame.MixerSettings = mixerSettings;
                }
                if (frame != null && paa != IntPtr.Zero)
                {
                    // The status is set to READ_AUDIO before the call, and the native side may
                    // overwrite it. The value left after the call is stored on the frame.
                    status = GetFrameStatus.READ_AUDIO;
                    ulong audioposition = 0;
                    IntPtr audio;
                    ulong audiosize = 0;
                    uint channel = 0;
                    ulong total = 0;

                    audio = GetAudioBuffer (paa, ref total,ref audioposition, ref status, ref audiosize,ref channel);
                                        
                    Elnenor.Player.Engine.Audio.AudioBuffer abfrom;

					// Audio is always described to the buffer as eight mono channels.
					Elnenor.Player.Engine.Audio.AudioBufferChannelMap mapfrom = Elnenor.Player.Engine.Audio.AudioBufferChannelMap.EightMono;

					// An audio index of 0 uses the constructor without a source index. Any other
					// index is passed as the first argument.
					if (header.m_audio_idx == 0) {
						abfrom = new Elnenor.Player.Engine.Audio.AudioBuffer (header.m_fpa.Channels, mapfrom, audiosize, audio);
					} else {
						uint source_idx = (uint)header.m_audio_idx;

						abfrom = new Elnenor.Player.Engine.Audio.AudioBuffer (
                              source_idx,
                              header.m_fpa.Channels,
                              mapfrom,
                              audiosize,
                              audio);
					}

                    // Position and status are set only when audio was read. A frame with video
                    // alone keeps the zero time code its constructor gave it.
                    frame.AudioBuffers.Add(abfrom, (uint)header.m_fpa.SamplesPerSecond);

                    frame.FramePosition = TimeCode.FromPayload((long) videopos);
                    frame.SetFrameStatus(status);
				}
                

                return (frame);
			}
			finally
			{
                // Runs after the frame is built, and also when a read throws, so the video handle
                // from GetAV is always handed back.
                ReleaseAV(source, pva);
                
            }
            
        }

		/// <summary>
		/// Sends the header's field order to the native source. It does nothing before Open or
		/// after Close.
		/// </summary>
		private void ApplyFieldOrder()
		{
			if (source == IntPtr.Zero)
				return;
			SetFieldOrder(source, header.m_fo);
		}


		#endregion
	}
}
