using System;
using Elnenor.Player;
using Playback.Monitoring;

namespace Playback
{
    /// <summary>
    /// The status half of MediaClip: the in and out markers, stepping a frame, stopping at the end
    /// and the monitor that reports it.
    /// </summary>
    internal sealed partial class MediaClip
    {
        private ClipMonitor monitor;

        public event EventHandler StatusChanged;

        /// <summary>
        /// The in and out points moved: the status listeners are told.
        /// </summary>
        private void UpdateMarkers()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Moves the reader one frame on and takes the position of the frame read there.
        /// </summary>
        private void AdvanceFrame()
        {
            this.reader.SeekToSample((ulong)(this.currentTime.ToPayload() + 1L));
            this.UpdatePosition();
        }

        /// <summary>
        /// The clip stays on its last frame, paused, and its monitor reports it finished.
        /// </summary>
        private void StopAtEnd()
        {
            this.isPlaying = false;
            this.paused = true;
            StatusChanged?.Invoke(this, EventArgs.Empty);
            if (this.monitor != null)
                this.monitor.RaiseFinished();
        }

        private IPlaybackMonitor ReadStatus()
        {
            return this.monitor ?? (this.monitor = new ClipMonitor(this));
        }

        /// <summary>
        /// The clip's position, start and loop as a playback monitor.
        /// </summary>
        private sealed class ClipMonitor : IPlaybackMonitor
        {
            private readonly MediaClip clip;

            public ClipMonitor(MediaClip clip)
            {
                this.clip = clip;
            }

            public event EventHandler Started;

            public event EventHandler Stopped;

            public event EventHandler Finished;

            public bool GrowingFile
            {
                get { return clip.GrowingFile; }
            }

            public bool Loop
            {
                get { return clip.Loop; }
                set { clip.Loop = value; }
            }

            public void AddStarted(EventHandler handler) { Started += handler; }

            public void RemoveStarted(EventHandler handler) { Started -= handler; }

            public void AddStopped(EventHandler handler) { Stopped += handler; }

            public void RemoveStopped(EventHandler handler) { Stopped -= handler; }

            public TimeCode GetPosition()
            {
                return clip.currentTime;
            }

            /// <summary>
            /// The source carries no LTC of its own: its timecode is the position.
            /// </summary>
            public TimeCode GetLtcTimeCode()
            {
                return clip.currentTime;
            }

            public TimeCode GetStartTimeCode()
            {
                return clip.clipStart;
            }

            public void RaiseFinished()
            {
                Finished?.Invoke(clip, EventArgs.Empty);
            }
        }
    }
}
