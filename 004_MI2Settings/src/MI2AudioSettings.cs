/*
 * Holds two audio routing models that are stored as XML attributes and also converted to and from
 * compact space-separated settings strings. The stream mixer assigns source channels to numbered
 * output streams, kept as a list of streams that each hold a list of channel entries. The channel
 * mixer instead keeps one entry per target channel, with its source channels packed into a bit
 * mask. Each model's FromString parses the format its ToSettingsString writes; the channel mixer's
 * parser merges consecutive pairs back into single mask entries. CopyTo,
 * UpdateChannelsByChannelCounts and CheckSame copy, rebuild and compare channel-mixer state in
 * list order.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MI2Settings
{
    /// <summary>
    /// Audio Stream Mixer Settings
    /// </summary>
    public class MI2AudioStreamMixerSettings
    {
        /// <summary>
        /// Streams starts empty rather than null, so FromString can append to it directly.
        /// </summary>
        public MI2AudioStreamMixerSettings()
        {
            this.Streams = new List<MI2AudioStream>(2);
        }

        /// <summary>
        /// Set Default Mix - All the first source channel into first stream.
        /// </summary>
        public void SetDefaultMix()
        {
            // Existing streams are discarded and TargetStreamCount empty streams, numbered from 1,
            // are created; TargetStreamCount must be at least one because Streams[0] is read
            // below.
            if (this.Streams == null)
                this.Streams = new List<MI2AudioStream>(this.TargetStreamCount);
            else
                this.Streams.Clear();
            for (int i = 0; i < this.TargetStreamCount; ++i)
            {
                this.Streams.Add(new MI2AudioStream(i + 1));
            }


            // default 1:1 channel mapping.
            MI2AudioStream strm0 = this.Streams[0];
            // Only stream 1 receives channels: target slot i maps to source i+1 while sources
            // last, so with TargetChannelCount 4 and SourceChannelCount 2 stream 1 holds sources 1
            // and 2, and the two empty slots are written as 0 by ToSettingsString.
            for (int i = 0; i < this.TargetChannelCount; ++i)
            {
                if (i < this.SourceChannelCount)
                {
                    strm0.Channels.Add(new MI2AudioStreamChannel(i + 1));
                }
            }
        }

        [XmlAttribute]
        public Int32 SourceChannelCount;

        [XmlAttribute]
        public Int32 TargetChannelCount;

        [XmlAttribute]
        public Int32 TargetStreamCount;

        [XmlArray("Streams"), XmlArrayItem("Stream")]
        public List<MI2AudioStream> Streams;


        /// <summary>
        /// Expects "strm N chn M", then N×M source channel numbers stream by stream, then "src_ch
        /// K"; tokens come from splitting on single spaces, so ss[1], ss[3] and the last token are
        /// the counts and values start at index 4. Example: "strm 2 chn 2 1 2 0 0 src_ch 2" gives
        /// stream 1 with sources 1 and 2, and stream 2 with two 0 entries.
        /// </summary>
        public static MI2AudioStreamMixerSettings FromString(string strSett)
        {
            MI2AudioStreamMixerSettings ars = new MI2AudioStreamMixerSettings();
            string[] ss = strSett.Split(' ');

            // Int32.Parse throws on a non-numeric token, and fewer than 4+N×M tokens makes
            // ss[curIdx] throw IndexOutOfRangeException; parsed values are not range-checked
            // against the source count.
            int strmCount = Int32.Parse(ss[1]);
            int chnCount = Int32.Parse(ss[3]);
            int srcChn = Int32.Parse(ss[ss.Length - 1]);

            ars.TargetStreamCount = strmCount;
            ars.TargetChannelCount = chnCount;
            ars.SourceChannelCount = srcChn;

            int curIdx = 4;

            for (int strm = 0; strm < strmCount; ++strm)
            {
                MI2AudioStream stream = new MI2AudioStream();
                stream.StreamNo = strm + 1;
                for (int chn = 0; chn < chnCount; chn++)
                {
                    // Zero values are kept as channel entries, so every parsed stream holds
                    // exactly chnCount channels.
                    MI2AudioStreamChannel ch = new MI2AudioStreamChannel(Int32.Parse(ss[curIdx]));
                    stream.Channels.Add(ch);
                    curIdx++;
                }
                ars.Streams.Add(stream);
            }

            return ars;
        }

        /// <summary>
        /// Each stream in Streams contributes exactly TargetChannelCount values: missing channels
        /// are padded with 0 and channels beyond TargetChannelCount are dropped, so the value count
        /// matches what FromString reads when Streams.Count equals TargetStreamCount.
        /// </summary>
        public string ToSettingsString()
        {
            // str then chn
            string str = "strm " + this.TargetStreamCount.ToString() + " chn " + this.TargetChannelCount.ToString();

            for (int i = 0; i < this.Streams.Count; i++)
            {
                MI2AudioStream curStrm = this.Streams[i];
                for (int j = 0; j < this.TargetChannelCount; j++)
                {
                    if (j < curStrm.Channels.Count)
                        str = str + " " + curStrm.Channels[j].SourceChannel.ToString();
                    else
                        str = str + " 0";
                }
            }

            str = str + " src_ch " + this.SourceChannelCount.ToString();
            return str;
        }
    }


    /// <summary>
    /// StreamNo is marked XmlIgnore, so after XML deserialization it stays 0 and only a stream's
    /// position in the Streams list identifies it.
    /// </summary>
    public class MI2AudioStream
    {
        public MI2AudioStream(int strmNo)
            : this()
        {
            this.StreamNo = strmNo;
        }
        public MI2AudioStream()
        {
            this.Channels = new List<MI2AudioStreamChannel>(2);
        }

        [XmlIgnore]
        public int StreamNo;

        [XmlArray("Channels"), XmlArrayItem("Channel")]
        public List<MI2AudioStreamChannel> Channels;

        public override string ToString()
        {
            return this.StreamNo.ToString();
        }
    }

    public class MI2AudioStreamChannel
    {
        public MI2AudioStreamChannel() { }
        public MI2AudioStreamChannel(int srcCh)
        {
            this.SourceChannel = srcCh;
        }

        [XmlAttribute]
        public Int32 SourceChannel;
    }

    /// <summary>
    /// MI Audio Mixer Settings (Audio Channel Mixer
    /// </summary>
    public class MI2AudioMixerSettings
    {
        [XmlAttribute]
        public Int32 SourceChannelCount;

        [XmlAttribute]
        public Int32 TargetChannelCount;

        [XmlArray("Channels"), XmlArrayItem("Channel")]
        public List<MI2AudioMixerChannel> Channels;



        #region ICopyable Members

        /// <summary>
        /// The target's list is refilled with clones, so later edits to channel entries on either
        /// object don't reach the other; a null source list leaves the target with an empty list,
        /// not null. An existing target list is reused, so holders of that list see the new
        /// contents.
        /// </summary>
        public void CopyTo(MI2AudioMixerSettings sett)
        {
            sett.SourceChannelCount = this.SourceChannelCount;
            sett.TargetChannelCount = this.TargetChannelCount;

            if (sett.Channels == null)
                sett.Channels = new List<MI2AudioMixerChannel>();
            else
                sett.Channels.Clear();

            if (this.Channels != null)
            {
                foreach (MI2AudioMixerChannel ch in this.Channels)
                    sett.Channels.Add(ch.Clone());
            }
        }

        /// <summary>
        /// Rebuilds one channel per target with a 1:1 mapping while sources last:
        /// TargetChannelCount 4 and SourceChannelCount 2 give targets 1 to 4 with masks 1, 2, 0, 0.
        /// </summary>
        public void UpdateChannelsByChannelCounts()
        {
            if (this.Channels == null)
                this.Channels = new List<MI2AudioMixerChannel>();
            else
                this.Channels.Clear();
            for (int i = 1; i <= this.TargetChannelCount; ++i)
            {
                MI2AudioMixerChannel ch = new MI2AudioMixerChannel(i, 0);
                if (i <= this.SourceChannelCount)
                {
                    ch.AddSourceChannel(i);
                }
                this.Channels.Add(ch);
            }
        }

        #endregion

        /// <summary>
        /// Check if settings are the same
        /// </summary>
        /// <param name="set1"></param>
        /// <param name="set2"></param>
        /// <returns></returns>
        public static bool CheckSame(MI2AudioMixerSettings set1, MI2AudioMixerSettings set2)
        {
            // Channels are matched by index, so identical entries in a different order count as
            // different; two null lists are equal, but a null list never equals an empty one.
            if (set1 == null && set2 == null)
                return true;
            if (set1 == null || set2 == null)
                return false;
            if (set1.SourceChannelCount != set2.SourceChannelCount)
                return false;
            if (set1.TargetChannelCount != set2.TargetChannelCount)
                return false;

            if (set1.Channels == null && set2.Channels == null)
                return true;
            if (set1.Channels == null || set2.Channels == null)
                return false;
            if (set1.Channels.Count != set2.Channels.Count)
                return false;
            else
            {
                for (int i = 0; i < set1.Channels.Count; ++i)
                {
                    if (!MI2AudioMixerChannel.CheckSame(set1.Channels[i], set2.Channels[i]))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Create the MI2AudioMixerSettings instance from what contained by the setting string
        /// </summary>
        /// <param name="strSett"></param>
        /// <returns></returns>
        public static MI2AudioMixerSettings FromString(string strSett)
        {
            // Expects "dst D src S" followed by target/source pairs; the tokens after index 4 must
            // come in pairs or sett[strIdx + 1] throws. Example: "dst 2 src 2 1 1 1 2 2 2" gives
            // target 1 with mask 3 (sources 1 and 2) and target 2 with mask 2 (source 2).
            string[] sett = strSett.Split(' ');

            int dstCNo = int.Parse(sett[1]);
            int srcCNo = int.Parse(sett[3]);
            MI2AudioMixerSettings audSett = new MI2AudioMixerSettings();
            audSett.TargetChannelCount = dstCNo;
            audSett.SourceChannelCount = srcCNo;
            audSett.Channels = new List<MI2AudioMixerChannel>(dstCNo);

            int strIdx = 4;
            while (strIdx < sett.Length)
            {
                int dstIdx = int.Parse(sett[strIdx]);
                int srcIdx = int.Parse(sett[strIdx + 1]);

                // Pairs with source 0 are skipped, so a target with no sources gets no entry and
                // Channels can end up shorter than TargetChannelCount.
                if (srcIdx != 0)
                {
                    // Consecutive pairs for the same target are merged into one channel entry,
                    // as ToSettingsString writes one pair per source bit.
                    MI2AudioMixerChannel ch;
                    // Only the last entry is checked, so pairs for one target that are not
                    // adjacent yield two separate entries for that target.
                    if (audSett.Channels.Count > 0 && audSett.Channels[audSett.Channels.Count - 1].TargetChannel == dstIdx)
                        ch = audSett.Channels[audSett.Channels.Count - 1];
                    else
                    {
                        ch = new MI2AudioMixerChannel(dstIdx, 0);
                        audSett.Channels.Add(ch);
                    }
                    ch.AddSourceChannel(srcIdx);
                }
                strIdx += 2;
            }

            return audSett;
        }

        /// <summary>
        /// Create a settings string from the settings which this object instance contains.
        /// </summary>
        /// <returns></returns>
        public string ToSettingsString()
        {
            // Writes one "target source" pair per set bit, in ascending source order, and nothing
            // for a mask of 0; target 1 with mask 5 appends " 1 1 1 3". Channels must not be null
            // here.
            string sett = "dst " + this.TargetChannelCount.ToString() + " src " + this.SourceChannelCount.ToString();

            for (int i = 0; i < this.Channels.Count; ++i)
            {
                MI2AudioMixerChannel ch = this.Channels[i];

                List<int> intList = ch.GetSourceChannelList();

                for (int j = 0; j < intList.Count; ++j)
                {
                    sett = sett + " " + ch.TargetChannel.ToString() + " " + intList[j].ToString();
                }

            }
            return sett;
        }
    }


    /// <summary>
    /// MI Audio Mixer Channel
    /// </summary>
    public class MI2AudioMixerChannel
    {
        /// <summary>
        /// SourceChannels is a bit mask: bit n set means source channel n+1 feeds this target.
        /// </summary>
        [XmlAttribute]
        public Int32 TargetChannel;

        [XmlAttribute]
        public Int32 SourceChannels;

        #region Constructors & Destructors

        public MI2AudioMixerChannel()
            : base()
        {

        }

        public MI2AudioMixerChannel(Int32 targetCh)
            : this(targetCh, 0)
        {
        }

        public MI2AudioMixerChannel(Int32 targetCh, Int32 srcCh)
            : this()
        {
            this.TargetChannel = targetCh;
            this.SourceChannels = srcCh;
        }


        #endregion

        public void AddSourceChannel(int chNo)
        {
            // Sets bit chNo−1 through 2^(chNo−1), so chNo 3 sets 4; because of the OR, adding the
            // same channel twice leaves the mask unchanged.
            this.SourceChannels |= ((int)Math.Ceiling(Math.Pow((double)2, (double)(chNo - 1))));
        }

        public System.Collections.Generic.List<int> GetSourceChannelList()
        {
            if (this.SourceChannels == 0)
                return new System.Collections.Generic.List<int>();

            System.Collections.Generic.List<int> intList = new System.Collections.Generic.List<int>();
            // Only bits 0 to 15 are tested, so sources above 16 are never listed; the result is
            // ascending, e.g. mask 5 gives [1, 3].
            for (int i = 0; i < 16; ++i)
            {
                Int32 bitTester = (Int32)Math.Ceiling(Math.Pow((double)2, (double)i));

                if ((bitTester & this.SourceChannels) == bitTester)
                {
                    intList.Add(i + 1); // need to plus one to match %SOURCECHn%
                }
            }

            return intList;
        }

        /// <summary>
        /// Both fields are integers, so a memberwise copy is fully independent of the original.
        /// </summary>
        public MI2AudioMixerChannel Clone()
        {
            return (MI2AudioMixerChannel)this.MemberwiseClone();
        }

        public static bool CheckSame(MI2AudioMixerChannel set1, MI2AudioMixerChannel set2)
        {
            if (set1 == null && set2 == null)
                return true;
            if (set1 == null || set2 == null)
                return false;
            if (set1.SourceChannels != set2.SourceChannels)
                return false;
            if (set1.TargetChannel != set2.TargetChannel)
                return false;
            return true;
        }
    }
}
