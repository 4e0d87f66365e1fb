using System;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Playlist;
using Elnenor.Media.EDL;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>Playlist tracks (without a database) and the CMX 3600 EDL.</summary>
    public class PlaylistTests
    {
        private static MtsPlaylistItem Clip(string name, long seconds)
        {
            return new MtsPlaylistItem { Name = name, ItemType = PlaylistItemType.Asset, In = 0, Out = TimeSpan.FromSeconds(seconds).Ticks };
        }

        [Fact]
        public void Track_AddMoveRemove_KeepsOrderTimesAndDuration()
        {
            MtsPlaylist playlist = new MtsPlaylist();
            MtsPlaylistItem a = Clip("a", 10), b = Clip("b", 20), c = Clip("c", 30);
            playlist.VideoTrack.AddItem(a);
            playlist.VideoTrack.AddItem(b);
            playlist.VideoTrack.AddItem(c);

            Assert.Equal(TimeSpan.FromSeconds(60).Ticks, playlist.VideoTrack.TotalDuration);
            Assert.Equal(TimeSpan.FromSeconds(30).Ticks, c.TimelineIn);

            // c moves to the front: the positions and timeline times follow
            playlist.VideoTrack.MoveItem(c, 0);
            Assert.Equal(0, c.ItemIndex);
            Assert.Equal(2, b.ItemIndex);
            Assert.Equal(TimeSpan.FromSeconds(30).Ticks, a.TimelineIn);

            // an item of one track can't go into the other
            Assert.Throws<InvalidOperationException>(() => playlist.AudioTrack.AddItem(a));

            playlist.VideoTrack.RemoveItem(c);
            Assert.Null(c.OwnerTrack);
            Assert.Equal(0, a.ItemIndex);
            Assert.Equal(TimeSpan.FromSeconds(30).Ticks, playlist.VideoTrack.TotalDuration);
            Assert.True(playlist.VideoTrack.IsModified);

            // a copy takes the content, not the identity, and goes to the audio track
            a.ItemID = 7;
            a.FixedStartTime = TimeSpan.FromHours(8).Ticks;
            MtsPlaylistItem copy = new MtsPlaylistItem(a, false);
            playlist.AudioTrack.AddItem(copy);
            Assert.Equal(-1, copy.ItemID);
            Assert.Equal(PlaylistTrackType.Audio, copy.TrackType);
            Assert.True(copy.HasFixedStartTime);
        }

        [Fact]
        public void Item_SchedulingValues_SurviveTheStoredText()
        {
            MtsPlaylistItem item = Clip("news", 5);
            item.FixedStartTime = TimeSpan.FromHours(19).Ticks;
            item.DayOffset = 1;
            item.LoopClip = true;
            item.Category = "News";
            item.AdditionalProperties["GPINo"] = "3";

            MtsPlaylistItem stored = new MtsPlaylistItem { AdditionalData = item.AdditionalData };

            Assert.Equal(item.FixedStartTime, stored.FixedStartTime);
            Assert.Equal(1, stored.DayOffset);
            Assert.True(stored.LoopClip);
            Assert.Equal("News", stored.Category);
            Assert.Equal("3", stored.AdditionalProperties["GPINo"]);
            Assert.Equal(-1, stored.StartEarlier);
        }

        [Fact]
        public void Cmx3600_WrittenAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".edl");
            try
            {
                MtsEDL edl = new MtsEDL { Title = "cut" };
                edl.Events.Add(new EDLEvent
                {
                    ReelName = "AX",
                    EditMode = EditMode.A2_V,
                    TransitionType = TransitionType.C,
                    SourceIn = new CasTimeCode(10.0, 25),
                    SourceOut = new CasTimeCode(12.0, 25)
                });
                edl.CalculateRecordTimes(25, 3600);
                Assert.True(edl.Save(path, EDLType.CMX_3600));

                MtsEDL read = new CMXReader().Read(path);

                Assert.Equal("cut", read.Title);
                EDLEvent ev = Assert.Single(read.Events);
                Assert.True(ev.IsValid);
                Assert.Equal(EditMode.A2_V, ev.EditMode);
                Assert.True(EDLUtility.IsEditModeHasVideo(ev.EditMode));
                Assert.Equal(1, EDLUtility.GetAudioChannelCount(ev.EditMode));
                Assert.Equal("AX", ev.ReelName);
                Assert.Equal(TransitionType.C, ev.TransitionType);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
