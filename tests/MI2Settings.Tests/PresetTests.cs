/*
 * Exercises the encoder preset model end to end: building presets from grouped name/value
 * properties, saving and loading them as XML files and strings, copying and comparing them, and
 * reading derived values such as file extension, frame rate, bitrates and audio channel count.
 * Most tests build on H264Preset, which relies on Conf to lay out its property groups. Further
 * tests cover the audio mixer setting strings, overlay and multi-profile presets, and TimeCode
 * arithmetic and BCD encoding. Parallel runs are turned off for the assembly, so these tests run
 * one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MI2Settings;
using MI2Settings.Utility;
using MI2SettingsTypes;
using Xunit;

namespace MI2Settings.Tests
{
    public class PresetTests
    {
        // One root group holding one sub-group per (group, name, value) triple, as the encoder writes them.
        static T Conf<T>(params string[] gnv) where T : MIConfigurableSettings, new()
        {
            var root = new MI2CompPropertyGroupInfo("Root");
            // Walks the arguments three at a time, so a length that is not a multiple of three
            // fails with an index out of range when it reads gnv[i + 1] or gnv[i + 2].
            for (int i = 0; i < gnv.Length; i += 3)
            {
                var g = new MI2CompPropertyGroupInfo(gnv[i]);
                g.Properties.Add(new MI2CompPropertyInfo(gnv[i + 1], gnv[i + 2], "string", ""));
                root.Properties.Add(g);
            }
            var s = new T();
            s.Settings.Add(root);
            return s;
        }

        static MI2EncoderCompressionSettings H264Preset()
        {
            var p = new MI2EncoderCompressionSettings { Name = "H264 HD", CategoryName = "P2.HD", Format = 7 };
            // Frame rate, target bitrate, audio bitrate, channel count and conversion method set
            // here are the values the query test reads back.
            p.H264 = Conf<MI2H264Settings>("Muxer Settings", "Type", "MP4", "Video Settings", "Frame Rate", "29.97",
                "Video Settings", "Target Bitrate", "4000", "Audio Settings", "Bitrate", "192",
                "Audio Settings", "Channel Count", "2", "Aspect Ratio Convertion", "Convertion Method", "LetterBox");
            p.AudioMixerSettings = MI2AudioMixerSettings.FromString("dst 2 src 2 1 2 2 1");
            return p;
        }

        [Fact]
        public void Preset_SavesAndLoadsAsXmlFileAndString()
        {
            var p = H264Preset();
            // GetTempFileName creates an empty file, and the finally block deletes it even when an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(MI2EncoderCompressionSettings.Save(p, file));
                var loaded = MI2EncoderCompressionSettings.Load(file);
                Assert.Equal(p.GUID, loaded.GUID);
                Assert.Equal("H264 HD", loaded.Name);
                // H264Preset never sets AVUseType, yet the loaded preset reports the compression
                // type.
                Assert.Equal((int)AVTypes._EncoderAVType.AVType_AV_COMPRESSION, loaded.AVUseType);
                Assert.Equal("29.97", loaded.H264.GetValue("Video Settings", "Frame Rate"));
                Assert.Equal("dst 2 src 2 1 2 2 1", loaded.AudioMixerSettings.ToSettingsString());
            }
            finally { File.Delete(file); }

            // Covers the in-memory XML string path separately from the file path, comparing
            // identity as well.
            var fromXml = MI2EncoderCompressionSettings.FromXML(p.ToXML());
            Assert.True(MI2EncoderCompressionSettings.CheckSame(p, fromXml, true));
        }

        [Fact]
        public void Preset_CopyToKeepsOrDropsIdentityAndCheckSameSeesMixerChanges()
        {
            var p = H264Preset();
            var copy = new MI2EncoderCompressionSettings();
            // With true, identity is copied too, so the strict comparison passes; H264 is a
            // separate object, so later edits to the copy cannot reach the original.
            p.CopyTo(copy, true);
            Assert.True(MI2EncoderCompressionSettings.CheckSame(p, copy, true));
            Assert.NotSame(p.H264, copy.H264);

            // Adding a source to the copy's first mixer target must make even the loose comparison
            // fail, so CheckSame looks into the mixer channels.
            copy.AudioMixerSettings.Channels[0].AddSourceChannel(1);
            Assert.False(MI2EncoderCompressionSettings.CheckSame(p, copy, false));

            var fresh = new MI2EncoderCompressionSettings();
            // With false, identity is left out, so only the loose comparison still matches.
            p.CopyTo(fresh, false);
            Assert.False(MI2EncoderCompressionSettings.CheckSame(p, fresh, true));
            Assert.True(MI2EncoderCompressionSettings.CheckSame(p, fresh, false));

            var mpeg = new MI2EncoderCompressionSettings { MPEG = new MI2MPEGSettings() };
            // The other preset holds MPEG settings instead of H264, so the two are never the same.
            Assert.False(MI2EncoderCompressionSettings.CheckSame(p, mpeg, false));
        }

        [Fact]
        public void Preset_AnswersQueries()
        {
            var p = H264Preset();
            Assert.Equal(".mp4", p.GetFileExtension());
            Assert.Equal(29.97, p.GetFrameRate(), 3);
            Assert.Equal(4000000, p.GetVideoBitrate());
            // 4000000 video (4000 × 1000) plus 192000 audio (192 × 1000) gives 4192000.
            Assert.Equal(4192000, p.GetTotalBitrate());
            Assert.Equal(2, p.GetAudioChannelCount(false));
            Assert.Equal(MtsMI2ARConversionMethod.ARCONV_LETTER_BOX, p.GetARConversion());
            Assert.True(p.IsP2());
            Assert.Equal("LetterBox", p.H264.GetValue("Aspect Ratio Convertion", "Convertion Method"));
            // Lookups are scoped to their group: the name exists only under "Aspect Ratio
            // Convertion", so asking under "Video Settings" yields null.
            Assert.Null(p.H264.GetValue("Video Settings", "Convertion Method"));

            // A comma decimal separator still parses, giving 25.0.
            p.H264.GetProperty("Video Settings", "Frame Rate").Value = "25,0";
            Assert.Equal(25.0, p.GetFrameRate());

            // Flash video types in an MP4 muxer get .f4v; container formats win over the format object.
            p.H264.Settings[0].Properties.Add(new MI2CompPropertyGroupInfo("Video Settings")
                { Properties = { new MI2CompPropertyInfo("Video Type", "23", "int", "") } });
            Assert.Equal(".f4v", p.GetFileExtension());
            p.Format = (int)_MIFormatTypes.FormatType_QuickTime;
            Assert.Equal(".mov", p.GetFileExtension());
            // QuickTime settings keep their frame rate under "Compression Settings", not "Video
            // Settings".
            var qt = Conf<MI2QTSettings>("Compression Settings", "Key Frame Interval", "12", "Compression Settings", "Frame Rate", "29.97");
            Assert.Equal(29.97, qt.GetFrameRate(), 3);

            var ch2s = Conf<MI2MPEGSettings>("Audio Settings", "Channel Count", "2", "Audio Process", "Select", "Use Channel To Stream",
                "Audio Process", "Channel To Stream", "streams 3", "TC In Settings", "TC Source", "VTR");
            // With "Use Channel To Stream" chosen and "streams 3", the count with true is 6: 2
            // channels × 3 streams.
            Assert.Equal(6, MI2EncoderCompressionSettings.GetAudioChannelCount(ch2s, true));
            Assert.True(new MI2EncoderCompressionSettings { MPEG = ch2s }.IsNeedUpdateFileTC());
            // PCM settings with no properties still report 2 channels.
            Assert.Equal(2, MI2EncoderCompressionSettings.GetAudioChannelCount(new MI2PCMAudioSettings(), true));

            // GetTCString writes each field as two digits separated by spaces, and GetTCFromString
            // reads that form back.
            Assert.Equal("01 02 03 04", MI2EncoderCompressionSettings.GetTCString(new TimeCode(1, 2, 3, 4)));
            Assert.True(new TimeCode(1, 2, 3, 4) == MI2EncoderCompressionSettings.GetTCFromString("01 02 03 04"));
        }

        [Fact]
        public void AudioMixers_MapToAndFromSettingsStrings()
        {
            var mix = MI2AudioMixerSettings.FromString("dst 2 src 4 1 1 1 3 2 0");
            Assert.Equal(1, mix.Channels.Count);            // target 1 mixes sources 1 and 3; the unmapped target 2 is dropped
            // The pair whose source is 0 is left out, but the "dst 2" header keeps the target
            // count.
            Assert.Equal("dst 2 src 4 1 1 1 3", mix.ToSettingsString());

            var streams = MI2AudioStreamMixerSettings.FromString("strm 2 chn 2 1 2 3 0 src_ch 3");
            Assert.Equal(3, streams.Streams[1].Channels[0].SourceChannel);
            Assert.Equal("strm 2 chn 2 1 2 3 0 src_ch 3", streams.ToSettingsString());
            streams.SetDefaultMix();
            // SetDefaultMix turns the second stream's mapped source from 3 to 0 and leaves the
            // counts and "src_ch 3" as they were.
            Assert.Equal("strm 2 chn 2 1 2 0 0 src_ch 3", streams.ToSettingsString());

            // A stereo PCM target on a 1-channel source: target 2 gets no source.
            var m = new MI2AudioMixerSettings { SourceChannelCount = 1 };
            MI2EncoderCompressionSettings.CheckAndUpdateAudioMixerSettings(new MI2PCMAudioSettings(), m);
            Assert.Equal("dst 2 src 1 1 1", m.ToSettingsString());
            // A null target settings object clears both the target count and the source count.
            MI2EncoderCompressionSettings.CheckAndUpdateAudioMixerSettings(null, m);
            Assert.Equal("dst 0 src 0", m.ToSettingsString());
        }

        [Fact]
        public void Overlay_GoesToXmlAndBack()
        {
            var o = new MtsOverlaySettings { Name = "Burn-in" };
            var text = new TextOverlayItem { Content = "_timecode_custom_00_00_00_00", UseFileTC = true };
            // Rewrites the numbers in the custom timecode token inside Content, as the round trip
            // below shows.
            text.UpdateCustomTCVal(10, 20, 30, 12);
            o.OverlayItems.Add(text);

            var back = MtsOverlaySettings.FromXML(o.ToXML());
            Assert.Equal(o.GUID, back.GUID);
            Assert.True(o.IsSame(back));
            var t = (TextOverlayItem)back.OverlayItems[0];
            Assert.Equal("_timecode_custom_10_20_30_12", t.Content);
            Assert.True(new TimeCode(10, 20, 30, 12) == t.GetCustomTCVal());
            Assert.True(back.ContainsFieldBoundItem());

            t.Content = "plain";
            // Changing one item's content breaks IsSame, so the comparison looks into overlay
            // items.
            Assert.False(o.IsSame(back));
            Assert.Equal(TimeCode.Empty, t.GetCustomTCVal());
            // Malformed XML makes FromXML return null instead of throwing.
            Assert.Null(MtsOverlaySettings.FromXML("<broken"));
        }

        [Fact]
        public void MultiProfilePresets_KeepInnerPresets()
        {
            var hls = new HLSSettings { SegmentDuration = 4 };
            // The inner preset is a full H264 preset, so its bitrate must survive the outer XML
            // round trip.
            hls.Presets.Add(new MultiProfileSettingsBase.SubPresetItem(H264Preset()));
            var p = new MI2EncoderCompressionSettings { Name = "HLS", Format = (int)MIComplexPresetTypes.HLS, HLS = hls };

            var back = MI2EncoderCompressionSettings.FromXML(p.ToXML());
            Assert.Equal(".m3u8", back.GetFileExtension());
            Assert.Equal(4, back.HLS.SegmentDuration);
            Assert.Equal("H264 HD", back.HLS.Presets[0].Name);
            Assert.Equal(4000000, back.HLS.Presets[0].GetPreset().GetVideoBitrate());
            // CheckSame covers the HLS fields, since changing SegmentDuration alone makes it fail.
            Assert.True(MI2EncoderCompressionSettings.CheckSame(p, back, true));
            back.HLS.SegmentDuration = 10;
            Assert.False(MI2EncoderCompressionSettings.CheckSame(p, back, true));

            var copy = new MI2EncoderCompressionSettings();
            p.CopyTo(copy, true);
            // CopyTo makes a new preset list, so editing the copy's inner presets leaves the
            // original as it is.
            Assert.NotSame(p.HLS.Presets, copy.HLS.Presets);
            Assert.Equal("H264 HD", copy.HLS.Presets[0].Name);

            Assert.Equal(".ism", new MI2EncoderCompressionSettings { IISSmoothStreaming = new IISSmoothStreamingSettings() }.GetFileExtension());
            // FileMode 1 on a multi-profile MP4 gives .3gp rather than .mp4.
            Assert.Equal(".3gp", new MI2EncoderCompressionSettings { MP4Multi = new MP4MultiProfile { FileMode = 1 } }.GetFileExtension());
            var smil = FromXml(new MI2EncoderCompressionSettings { SMIL = new SMILSettings { CreateSubFolderWithBinID = true } });
            Assert.Equal(".smil", smil.GetFileExtension());
            Assert.True(smil.SMIL.CreateSubFolderWithBinID);
        }

        static MI2EncoderCompressionSettings FromXml(MI2EncoderCompressionSettings p)
        {
            return MI2EncoderCompressionSettings.FromXML(p.ToXML());
        }

        [Fact]
        public void TimeCode_ParsesCountsAndRoundTripsBcd()
        {
            var tc = (TimeCode)"01:02:03:04";
            // At 25 fps, 1×3600 + 2×60 + 3 = 3723 seconds, and 3723 × 25 + 4 = 93079 frames.
            Assert.Equal(93079, tc.TotalFrames);
            Assert.Equal("01:02:03.04", tc.ToString());
            // 90061 / 25 = 3602 seconds with 11 frames left, which is 1 h 0 min 2 s.
            Assert.Equal("01:00:02.11", new TimeCode(90061).ToString());
            // Thirty frames at 29.97 fps come out as exactly one second, with no leftover frames.
            Assert.Equal("00:00:01.00", new TimeCode(30, 29.97).ToString());
            // Taking 5 frames from frame 4 borrows a second and gives frame 24 at 25 fps.
            Assert.True(tc - new TimeCode(0, 0, 0, 5) == new TimeCode(1, 2, 2, 24));

            byte[] bcd = null;
            new TimeCode(23, 59, 58, 24).SaveTimeToBCD(ref bcd);
            // One BCD byte per field, from frames up to hours: 24 frames becomes 0x24 and 23 hours
            // becomes 0x23.
            Assert.Equal(new byte[] { 0x24, 0x58, 0x59, 0x23 }, bcd);
            var back = TimeCode.GetTimeFromBCD(bcd, 25);
            Assert.Equal("23:59:58.24", back.ToString());
            // A default TimeCode prints as dashes instead of zeros.
            Assert.Equal("--:--:--.--", default(TimeCode).ToString());
        }
    }
}
