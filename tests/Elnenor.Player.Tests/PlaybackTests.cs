using System.Collections.Generic;
using System.Linq;
using Base;
using Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;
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
                var shell = ServiceLocator.GetService<IShellServices>();
                foreach (string clip in clips)
                    shell.OpenFile(clip);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var events = new List<string>();
                controller.CurrentMediaChanged += (sender, e) => { lock (events) events.Add("clip " + controller.CurrentIndex); };
                controller.PlaylistPositionChanged += (sender, position) => { lock (events) events.Add("at " + position.TotalFrames); };
                controller.PlaylistStateChanged += (sender, state) => { lock (events) events.Add(state.ToString()); };

                controller.Play();
                PlayerDomain.WaitFor(() => controller.CurrentIndex == 1 && controller.CurrentPosition.TotalFrames >= 3);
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
    }
}
