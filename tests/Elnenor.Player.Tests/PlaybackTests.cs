using System;
using System.Collections.Generic;
using System.Linq;
using Base;
using Data;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;
using Ltc.Output;
using Timecode.LtcOutput;
using Xunit;

namespace Elnenor.Player.Tests
{
    [Collection("Player domain")]
    public class PlaybackTests
    {
        /// <summary>
        /// Two clips opened into the playlist play one after the other; pause holds the position,
        /// a seek shows the frame asked for, stop goes back to the clip's in point. The position
        /// and clip-change events the playlist status follows arrive on the way.
        /// </summary>
        [Fact]
        public void ThePlaylistPlaysPausesSeeksAndStopsWithPositionAndClipEvents()
        {
            string[] log = PlayerDomain.Run(clips =>
            {
                foreach (string clip in clips)
                    PlayerDomain.OpenFile(clip);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var events = new List<string>();
                controller.CurrentMediaChanged += (sender, e) => { lock (events) events.Add("clip " + controller.CurrentIndex); };
                controller.PlaylistPositionChanged += (sender, position) => { lock (events) events.Add("at " + position.TotalFrames); };
                controller.PlaylistStateChanged += (sender, state) => { lock (events) events.Add(state.ToString()); };

                controller.Play();
                // Playlist frame 13 is the second clip's frame 3 (each clip is ten frames).
                PlayerDomain.WaitFor(() => { lock (events) return events.Contains("at 13"); });
                controller.Pause();
                var paused = controller.CurrentPosition;
                System.Threading.Thread.Sleep(200);
                var result = new List<string> { "paused " + (controller.CurrentPosition == paused) + " " + controller.PlaylistState };
                controller.GotoPosition(new TimeCode(7L));
                result.Add("seek " + controller.CurrentPosition.TotalFrames + " playlist " + controller.PlaylistPosition.TotalFrames);
                controller.Stop();
                result.Add("stop " + controller.CurrentPosition.TotalFrames + " " + controller.PlaylistState);
                lock (events)
                    result.AddRange(events);
                return result.ToArray();
            }, PlayerDomain.MakeClip("first", 0.4, 0.5), PlayerDomain.MakeClip("second", 0.4, 0.5));

            Assert.Equal("paused True Paused", log[0]);
            Assert.Equal("seek 7 playlist 17", log[1]);
            Assert.Equal("stop 0 Stopped", log[2]);
            var events = log.Skip(3).ToList();
            // The first clip plays through its ten frames, the second takes over from frame 0.
            Assert.Equal("clip 0", events[0]);
            Assert.Contains("Playing", events);
            int next = events.IndexOf("clip 1");
            Assert.True(next > 0);
            Assert.Equal(Enumerable.Range(0, 10).Select(f => "at " + f), events.Take(next).Where(e => e.StartsWith("at ")).Distinct());
            Assert.Contains("at 10", events.Skip(next));
        }
    
        /// <summary>
        /// A clip that pauses at its last frame holds the playlist there; with the playlist set to
        /// loop, the end of the last item starts the first again; a looping clip plays again from
        /// its in point without leaving it.
        /// </summary>
        [Fact]
        public void ClipEndAndPlaylistEndRulesChooseWhatPlaysNext()
        {
            string[] log = PlayerDomain.Run(clips =>
            {
                foreach (string clip in clips)
                    PlayerDomain.OpenFile(clip);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var played = new List<string>();
                controller.PlayedClipChanged += (sender, clip) => { lock (played) played.Add(clip == null ? "-" : clip.Name); };
                // a holds playlist frames 0-4: a step back within them, once a has come round again, is its own loop.
                int lastFrame = -1;
                bool looped = false;
                controller.PlaylistPositionChanged += (sender, position) =>
                {
                    lock (played)
                    {
                        if (played.Count(name => name != "-") >= 3 && position.TotalFrames < lastFrame && lastFrame < 5)
                            looped = true;
                        lastFrame = position.TotalFrames;
                    }
                };
                controller.Items[1].PlaybackAction = ClipPlaybackAction.PauseAtLastFrame;
                var result = new List<string>();

                controller.Play();
                PlayerDomain.WaitFor(() => controller.PlaylistState == PlayerState.Paused);
                result.Add(controller.CurrentClip.Name + " " + controller.PlaylistState + " at " + controller.CurrentPosition.TotalFrames);

                controller.Items[1].PlaybackAction = ClipPlaybackAction.Play;
                controller.Items[0].PlaybackAction = ClipPlaybackAction.Loop;
                controller.PlaylistEndOperation = PlaylistEndOperationType.Loop;
                controller.Play();
                PlayerDomain.WaitFor(() => { lock (played) return looped; });
                controller.Stop();
                lock (played)
                    result.Add(string.Join(",", played.Where(name => name != "-")));
                return result.ToArray();
            }, PlayerDomain.MakeClip("rules-a", 0.2, 0.5), PlayerDomain.MakeClip("rules-b", 0.2, 0.5));

            Assert.Equal("elnenor-player-rules-b Paused at 4", log[0]);
            // b's end goes back to a, which then loops on itself.
            Assert.Equal("elnenor-player-rules-a,elnenor-player-rules-b,elnenor-player-rules-a", log[1]);
        }

        /// <summary>
        /// The VU levels of a frame are the peaks of its channels after the clip's mix: the first
        /// channel (half scale, -6 dB) routed to both outputs at -6 dB gain reads -12 dB on each.
        /// Without a mix the channels pass as they are. A mix for more channels than the clip has
        /// is refused.
        /// </summary>
        [Fact]
        public void AudioLevelsFollowTheChannelMix()
        {
            string[] log = PlayerDomain.Run(clips =>
            {
                foreach (string clip in clips)
                    PlayerDomain.OpenFile(clip);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var levels = new List<string>();
                controller.GetPlaybackEngine().VumeterData += (sender, data) => levels.Add(string.Join(" ", data.Levels.Select(level => level.ToString("0.0"))));
                controller.Items[0].MixerSettings = new AudioMixerSettings
                {
                    ConfigChannelCount = 2,
                    MixerInputArray = new[] { new AudioMixerInput { OutputSwitch = 3, PostGainDB = -6 }, new AudioMixerInput() }
                };
                controller.Cue(0);
                controller.Cue(1);
                try
                {
                    controller.GetPlaybackEngine().UpdateMixerSettings(new AudioMixerSettings { MixerInputArray = new[] { new AudioMixerInput(), new AudioMixerInput(), new AudioMixerInput() } });
                }
                catch (Exception ex)
                {
                    levels.Add(ex.Message);
                }
                return levels.ToArray();
            }, PlayerDomain.MakeClip("mixed", 0.2, 0.5, 0), PlayerDomain.MakeClip("unmixed", 0.2, 0.5, 0));

            Assert.Equal(new[] { "-12.0 -12.0", "-6.0 -100.0", "Channel mix can't create channel mapping different from input channels count" }, log);
        }

        /// <summary>
        /// The LTC the output renders decodes to the timecode of the frame played, while playing
        /// and after a seek.
        /// </summary>
        [Fact]
        public void LtcOutputRendersThePlayingTimecode()
        {
            string[] log = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var renderer = ((LtcOutput2)ServiceLocator.GetService<ILtcOutput>()).Renderer;
                controller.Play();
                PlayerDomain.WaitFor(() => controller.CurrentPosition.TotalFrames >= 10);
                controller.Pause();
                // The frame played as the pause came reaches the output a moment after the position.
                PlayerDomain.WaitFor(() => DecodeLtc(renderer.RenderFramebuffer(), renderer.Width, renderer.Height) == controller.CurrentPosition.Format());
                var result = new List<string> { controller.CurrentPosition.Format(), DecodeLtc(renderer.RenderFramebuffer(), renderer.Width, renderer.Height) };
                controller.GotoPosition(new TimeCode(3L));
                result.Add(DecodeLtc(renderer.RenderFramebuffer(), renderer.Width, renderer.Height));
                controller.Stop();
                return result.ToArray();
            }, PlayerDomain.MakeClip("ltc", 1.0, 0.5));

            Assert.Equal(log[0], log[1]);
            Assert.Equal("00:00:00:03", log[2]);
        }

        /// <summary>
        /// A clip opened into the playlist carries what the media info library reads from its
        /// file, and is as long as the file.
        /// </summary>
        [Fact]
        public void OpenedClipsCarryTheInformationReadFromTheirFile()
        {
            string[] log = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var clip = ServiceLocator.GetService<PlaybackController>().Items[0];
                var info = clip.GetMediaDetails();
                return new[] { info.Format, info.AudioFormat, info.Duration.ToString("0.00"), info.AudioChannelCount + " x " + info.AudioSamplerate, clip.Duration.TotalFrames.ToString() };
            }, PlayerDomain.MakeClip("info", 0.4, 0.5, 0, 0.25));

            Assert.Equal(new[] { "Wave", "PCM", "0.40", "3 x 48000", "10" }, log);
        }

        /// <summary>
        /// Reads hh:mm:ss:ff back from the biphase-mark levels of the middle row of a 32-bit
        /// framebuffer (non-black is high).
        /// </summary>
        private static string DecodeLtc(byte[] pixels, int width, int height)
        {
            int row = height / 2 * width * 4;
            var bits = new bool[80];
            for (int i = 0; i < 80; i++)
            {
                Func<int, bool> level = half => pixels.Skip(row + (2 * half + 1) * width / 320 * 4).Take(3).Any(b => b > 0);
                bits[i] = level(2 * i) != level(2 * i + 1);
            }
            Func<int, int, int> field = (start, count) => Enumerable.Range(0, count).Sum(b => bits[start + b] ? 1 << b : 0);
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", field(48, 4) + 10 * field(56, 2), field(32, 4) + 10 * field(40, 3),
                field(16, 4) + 10 * field(24, 3), field(0, 4) + 10 * field(8, 2));
        }
    }
}
