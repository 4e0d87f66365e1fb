/*
 * Playback transport for one clip, built on a NativeMediaReader. The constructor opens the file,
 * takes the start and length from the media info, sets the in and out points to the whole clip,
 * and seeks the paused decoder to the start. Time codes go to the reader as payload numbers.
 * SeekTo, Play and Stop seek and then ask the reader for the next AudioLevelReader frame, and
 * return null when the seek fails. currentTime, inTime and outTime are shared: Stop,
 * UpdatePosition and ApplyMixerSettings compare the current position with the out point to decide
 * whether to rewind, loop or end. After Dispose the reader is closed and GetStatus returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Playback.Transport;

namespace Playback
{
    internal sealed partial class MediaClip : Playback.Transport.IPlaybackTransport, System.IDisposable
    {
        private string clipName;
        private Elnenor.Player.TimeCode inTime;
        private Elnenor.Player.TimeCode outTime;
        private int width;
        private Elnenor.Player.TimeCode currentTime;
        private Elnenor.Player.TimeCode clipStart;
        private Elnenor.Player.TimeCode clipEnd;
        /// <summary>
        /// Both markers are 1 after the constructor and SetInOut, and 0 after Reset.
        /// </summary>
        private int inMarker;
        private int outMarker;
        /// <summary>
        /// Set true by the constructor. When it is false, Stop only advances and new mixer settings
        /// are not passed to the reader.
        /// </summary>
        private bool active;
        private double playbackRate;
        private Video.Formats.IVideoFormat outputVideoFormat;
        private Elnenor.Player.Engine.Audio.AudioMixerSettings mixerSettings;
        private int sourceWidth;
        private bool loop;
        private NativeMedia.NativeMediaReader reader;
        private Media.ITimeCodeConverter timeCodeConverter;
        private bool paused;
        private bool growingFile;
        private bool disposed;
        /// <summary>
        /// Backing delegates for the events. The accessors below add a handler only when it is not
        /// already in the list, so subscribing twice still calls it once.
        /// </summary>
        private System.EventHandler positionChanged;
        private System.EventHandler frameReady;
        private bool isPlaying;

        public event System.EventHandler FrameReady
        {
            add
            {
                // GetInvocationList cannot be called on null, so the null test comes first.
                // Delegate.Combine with a null first argument returns the new handler alone.
                if (this.frameReady == null || !this.frameReady.GetInvocationList().Contains(value))
                    this.frameReady = (System.EventHandler) System.Delegate.Combine(this.frameReady, value);
            }
            remove
            {
                // Delegate.Remove leaves the list unchanged for a handler that was never added,
                // and gives null after the last one is removed.
                this.frameReady = (System.EventHandler) System.Delegate.Remove(this.frameReady, value);
            }
        }

        public event System.EventHandler PositionChanged
        {
            remove
            {
                this.positionChanged = (System.EventHandler) System.Delegate.Remove(this.positionChanged, value);
            }
            add
            {
                if (this.positionChanged == null || !this.positionChanged.GetInvocationList().Contains(value))
                    this.positionChanged = (System.EventHandler) System.Delegate.Combine(this.positionChanged, value);
            }
        }

        public Elnenor.Player.TimeCode GetPosition()
        {
            return this.inTime;
        }

        public Elnenor.Player.TimeCode ElapsedTime
        {
            get
            {
                return this.outTime;
            }
        }

        public Elnenor.Player.TimeCode ClipDuration
        {
            get
            {
                // Length as a payload difference, e.g. a start of 0 and an end of 1500 give 1500.
                return Elnenor.Player.TimeCode.FromPayload(this.clipEnd.ToPayload() - this.clipStart.ToPayload());
            }
            private set
            {
            }
        }

        public Elnenor.Player.TimeCode RemainingTime
        {
            get
            {
                // Measured from the in point, not from the current position: an end of 1500 and an
                // in point of 200 give 1300.
                return Elnenor.Player.TimeCode.FromPayload(this.clipEnd.ToPayload() - this.inTime.ToPayload());
            }
        }

        public Elnenor.Player.TimeCode InTime
        {
            get
            {
                return this.inTime;
            }
        }

        public Elnenor.Player.TimeCode OutTime
        {
            get
            {
                return this.outTime;
            }
        }

        public double PlaybackRate
        {
            get
            {
                return this.playbackRate;
            }
            set
            {
                // Values outside 0 to 2 are ignored without error, so 2.5 keeps the old rate. Both
                // 0 and 2 are accepted.
                if (value < 0 || value > 2)
                    return;
                this.playbackRate = value;
            }
        }

        public Video.Formats.IVideoFormat OutputVideoFormat
        {
            get
            {
                return this.outputVideoFormat;
            }
            set
            {
                // null is ignored. Any other format is also given to the reader, which sizes video
                // frames with it.
                if (value == null)
                    return;
                this.outputVideoFormat = value;
                this.reader.OutputVideoFormat = this.outputVideoFormat;
            }
        }

        public Elnenor.Player.Engine.Audio.AudioMixerSettings MixerSettings
        {
            get
            {
                return this.mixerSettings;
            }
            set
            {
                // null is ignored. Otherwise the settings are stored and applied, which seeks the
                // reader and throws if that seek fails or the mix does not match the channel
                // count.
                if (value == null)
                    return;
                this.mixerSettings = value;
                this.ApplyMixerSettings(value);
            }
        }

        public bool IsPaused
        {
            get
            {
                return this.paused;
            }
            set
            {
                // The decoder rewinds to the clip start only on a change to paused with a reader
                // present. currentTime is not touched here.
                if (value != this.paused && value && this.reader != null)
                    this.reader.SeekToSample((ulong) this.clipStart.ToPayload());
                this.paused = value;
            }
        }

        public bool GrowingFile
        {
            get
            {
                return this.growingFile;
            }
        }

        public bool Loop
        {
            get
            {
                return this.loop;
            }
            set
            {
                this.loop = value;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return this.isPlaying;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return this.disposed;
            }
        }

        public MediaClip(string path, bool useEmbeddedGamma)
        {
            // The file is checked first, so a missing path fails before any native source is
            // created.
            if (!System.IO.File.Exists(path))
                throw new System.Exception("File " + path + " not found");
            this.clipName = System.IO.Path.GetFileName(path);
            this.reader = new NativeMedia.NativeMediaReader();
            this.reader.Open(path, useEmbeddedGamma);
            Elnenor.Player.Engine.MediaInfo info = this.reader.GetMediaInfo();
            // The end is the start plus the duration in frames, e.g. 0 + 1500 = 1500. The out
            // point is the last frame, 1499.
            this.clipStart = Elnenor.Player.TimeCode.FromPayload(info.Timecode.ToPayload());
            this.clipEnd = Elnenor.Player.TimeCode.FromPayload(this.clipStart.ToPayload() + (long) info.Duration);
            this.currentTime = Elnenor.Player.TimeCode.FromPayload(this.clipStart.ToPayload());
            this.inTime = Elnenor.Player.TimeCode.FromPayload(this.clipStart.ToPayload());
            this.outTime = Elnenor.Player.TimeCode.FromPayload(this.clipEnd.ToPayload() - 1L);
            this.UpdateMarkers();
            // Open sets no output format, so this holds whatever the reader has until
            // OutputVideoFormat is assigned.
            this.outputVideoFormat = this.reader.OutputVideoFormat;
            // The mix from the media info is used when there is one, otherwise a new default mix.
            // The reader throws if its matrix row count differs from the channel count.
            this.mixerSettings = info.Audio.MixerSettings ?? new Elnenor.Player.Engine.Audio.AudioMixerSettings();
            this.sourceWidth = info.Video.Width;
            this.width = this.sourceWidth;
            this.reader.SetMixerSettings(this.mixerSettings);
            this.playbackRate = 1.0;
            this.inMarker = 1;
            this.outMarker = 1;
            this.active = true;
            this.paused = true;
            // The decoder starts at the clip start and IsPlaying follows the paused state.
            this.reader.SeekToSample((ulong) this.clipStart.ToPayload());
            this.isPlaying = !this.paused;
            UpdateWidth(this.paused);
        }

        private void ApplyMixerSettings(Elnenor.Player.Engine.Audio.AudioMixerSettings settings)
        {
            // Seeks back to the in point only when an in point other than zero is set and the
            // position is past the out point; otherwise it reseeks the current position.
            if (Elnenor.Player.TimeCode.Compare(this.inTime, Elnenor.Player.TimeCode.FromPayload(0L)) != 0 && Elnenor.Player.TimeCode.Compare(this.currentTime, this.outTime) > 0)
            {
                this.reader.SeekToSample((ulong) this.inTime.ToPayload());
                if (this.active)
                    this.reader.SetMixerSettings(settings);
                // currentTime moves to the in point only in this branch; the other branch keeps
                // it.
                this.currentTime = Elnenor.Player.TimeCode.FromPayload(this.inTime.ToPayload());
            }
            else
            {
                Elnenor.Player.TimeCode timePosition = this.currentTime;
                // A failed seek throws with the time and clip name before the mix reaches the
                // reader.
                if (!this.reader.SeekToSample((ulong) timePosition.ToPayload()))
                    throw new System.Exception("Unable to seek to time " + timePosition + " from file '" + this.clipName + "'");
                if (!this.active)
                    return;
                this.reader.SetMixerSettings(settings);
            }
        }

        /// <summary>
        /// Does nothing when the name already matches by ordinal comparison. Otherwise it writes
        /// the index back, reuses it as FirstDsId, marks the props as having video and refreshes
        /// the markers.
        /// </summary>
        private void RenameProperties(MFORMATSLib.IMFProps props, string newName)
        {
            string name = props.Name;
            uint index = props.Index;
            if (string.Equals(newName, name, StringComparison.Ordinal))
                return;
            props.Index = index;
            props.Name = newName;
            props.FirstDsId = index;
            props.HasVideo = true;
            this.UpdateMarkers();
        }

        public Playback.Monitoring.IPlaybackMonitor GetStatus()
        {
            // After Dispose the closed reader is not asked for status.
            if (this.disposed)
                return null;
            return this.ReadStatus();
        }

        public void SetInOut(Elnenor.Player.TimeCode newIn, Elnenor.Player.TimeCode newOut)
        {
            // Equal in and out points are allowed. An in point after the out point throws before
            // any field changes.
            if (Elnenor.Player.TimeCode.Compare(newIn, newOut) > 0)
                throw new System.Exception("New InTime must be smaller or equal than new OutTime");
            this.inMarker = 1;
            this.outMarker = 1;
            this.inTime = Elnenor.Player.TimeCode.FromPayload(newIn.ToPayload());
            this.outTime = Elnenor.Player.TimeCode.FromPayload(newOut.ToPayload());
            this.UpdateMarkers();
        }

        public void Reset()
        {
            // Markers go to 0 here, and the in and out points return to the whole clip: the start,
            // and the end minus 1.
            this.inMarker = 0;
            this.outMarker = 0;
            this.outTime = Elnenor.Player.TimeCode.FromPayload(this.clipEnd.ToPayload() - 1L);
            this.inTime = Elnenor.Player.TimeCode.FromPayload(this.clipStart.ToPayload());
            this.reader.SeekToSample((ulong) this.clipStart.ToPayload());
            // isPlaying is recomputed from the paused flag.
            this.isPlaying = !this.paused;
            this.currentTime = Elnenor.Player.TimeCode.FromPayload(this.clipStart.ToPayload());
            this.UpdateMarkers();
        }

        public void Dispose()
        {
            // The flag is set before the reader closes, so GetStatus returns null from then on.
            this.disposed = true;
            this.reader.Close();
        }

        private void UpdateWidth(bool paused)
        {
            // The width is refreshed from the media only while paused, and only when it differs.
            if (!paused || this.width == this.reader.GetMediaInfo().Video.Width)
                return;
            this.width = this.reader.GetMediaInfo().Video.Width;
        }

        public Elnenor.Player.Frames.FrameSource Play()
        {
            // An in point with payload 0 counts as unset, so playback then starts at the clip
            // start; otherwise it starts at the in point.
            return Elnenor.Player.TimeCode.Compare(this.inTime, Elnenor.Player.TimeCode.FromPayload(0L)) != 0 ? this.SeekTo(this.inTime) : this.SeekTo(this.clipStart);
        }

        public Elnenor.Player.Frames.FrameSource SeekTo(Elnenor.Player.TimeCode position)
        {
            // A failed seek gives null. Otherwise the result is the frame at the new position,
            // which is itself null when the frame has no video.
            return !this.reader.SeekToSample((ulong) position.ToPayload()) ? (Elnenor.Player.Frames.FrameSource) null : this.reader.CreateAudioReader();
        }

        /// <summary>
        /// Each branch returns a frame. An inactive clip advances. An active clip past its out
        /// point rewinds to the clip start, and otherwise it advances.
        /// </summary>
        public Elnenor.Player.Frames.FrameSource Stop()
        {
            if (!this.active)
            {
                this.AdvanceFrame();
                return this.reader.CreateAudioReader();
            }
            // Once the position is past the out point the clip rewinds to its start instead of
            // advancing.
            if (Elnenor.Player.TimeCode.Compare(this.currentTime, this.outTime) > 0)
            {
                if (!this.reader.SeekToSample((ulong) this.clipStart.ToPayload()))
                    return null;
                this.currentTime = Elnenor.Player.TimeCode.FromPayload(this.clipStart.ToPayload());
                return this.reader.CreateAudioReader();
            }
            this.AdvanceFrame();
            return this.reader.CreateAudioReader();
        }

        private void UpdatePosition()
        {
            // Past the out point, an active clip goes back to the in point when Loop is set and
            // stops at the end when it is not. Either way listeners then get the current time.
            if (this.active && Elnenor.Player.TimeCode.Compare(this.currentTime, this.outTime) > 0)
            {
                if (this.loop)
                {
                    this.currentTime = Elnenor.Player.TimeCode.FromPayload(this.inTime.ToPayload());
                    this.reader.SeekToSample((ulong) this.currentTime.ToPayload());
                    // The handler is copied to a local first, so the null test and the call see
                    // the same delegate.
                    EventHandler handler = this.positionChanged;
                    if (handler != null)
                        handler(this, new FramePlayedEventArgs(this.currentTime));
                }
                else
                {
                    this.StopAtEnd();
                    EventHandler handler = this.positionChanged;
                    if (handler != null)
                        handler(this, new FramePlayedEventArgs(this.currentTime));
                }
            }
            else
            {
                AudioLevels.AudioLevelReader frame = this.reader.CreateAudioReader();
                // A null frame (no video) leaves currentTime as it was but still raises
                // PositionChanged.
                if (frame != null)
                    this.currentTime = frame.FramePosition;
                EventHandler handler = this.positionChanged;
                if (handler == null)
                    return;
                handler(this, new FramePlayedEventArgs(this.currentTime));
            }
        }

        private void SyncAudioLevels(Elnenor.Player.Frames.FrameSource frame)
        {
            // Frames of any other type are ignored.
            if (!(frame is AudioLevels.AudioLevelReader))
                return;
            (frame as AudioLevels.AudioLevelReader).SeekTo(this.currentTime);
        }

        private void RefreshCurrentFrame()
        {
            // Seeks back to the current time and decodes one frame, which is discarded. A failed
            // seek does nothing.
            if (!this.reader.SeekToSample((ulong) this.currentTime.ToPayload()))
                return;
            this.reader.CreateAudioReader();
        }
    }
}
