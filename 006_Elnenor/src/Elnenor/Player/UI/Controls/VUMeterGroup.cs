using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Player.Engine.Audio;

namespace Elnenor.Player.UI.Controls
{
    /// <summary>
    /// The speakers a channel can stand for, in their channel order.
    /// </summary>
    public enum AudioSpeakerIndex
    {
        FrontLeft,
        FrontRight,
        Center,
        LowFrequency,
        BackLeft,
        BackRight,
        SideLeft,
        SideRight
    }

    /// <summary>
    /// One meter of a VU meter group.
    /// </summary>
    public class VUChannel
    {
        public string Name { get; set; }

        public int AudioChannelIndex { get; set; }

        /// <summary>
        /// In dB below full scale, down to -60; 0 draws an empty meter.
        /// </summary>
        public int Level { get; set; }

        public bool Visible { get; set; }
    }

    /// <summary>
    /// A row of vertical level meters, one for each visible channel, named under its bar.
    /// </summary>
    public class VUMeterGroup : Control
    {
        private const int Floor = -60;

        public VUMeterGroup()
        {
            DoubleBuffered = true;
            Font = new Font(FontFamily.GenericSansSerif, 6.5f);
            BackColor = Color.Black;
            ForeColor = Color.Gainsboro;
            Channels = new List<VUChannel>();
        }

        public List<VUChannel> Channels { get; set; }

        /// <summary>
        /// Sets the level of the channel with that audio channel index.
        /// </summary>
        public void SetLevel(int audioChannelIndex, int level)
        {
            foreach (var channel in Channels)
                if (channel.AudioChannelIndex == audioChannelIndex)
                    channel.Level = level;
            Invalidate();
        }

        private static readonly string[] SpeakerNames = { "L", "R", "C", "LFE", "Ls", "Rs", "Sl", "Sr" };

        /// <summary>
        /// Shows one meter for each speaker, named after it; the mixer's channel count caps them.
        /// </summary>
        public void SetupChannelsView(AudioMixerSettings mixer, List<AudioSpeakerIndex> speakers, bool showAll)
        {
            Channels = new List<VUChannel>();
            int count = mixer != null && !showAll ? Math.Min(speakers.Count, mixer.ConfigChannelCount) : speakers.Count;
            for (int i = 0; i < speakers.Count; i++)
                Channels.Add(new VUChannel { Name = SpeakerNames[(int)speakers[i]], AudioChannelIndex = (int)speakers[i], Visible = i < count });
            Invalidate();
        }

        /// <summary>
        /// Empties every meter.
        /// </summary>
        public void Reset()
        {
            foreach (var channel in Channels)
                channel.Level = 0;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var shown = Channels.FindAll(channel => channel.Visible);
            if (shown.Count == 0)
                return;
            int width = Width / shown.Count, height = Height - Font.Height;
            for (int i = 0; i < shown.Count; i++)
            {
                int level = shown[i].Level;
                int bar = level < 0 ? height * Math.Max(0, level - Floor) / -Floor : 0;
                var box = new Rectangle(i * width + 2, height - bar, width - 4, bar);
                e.Graphics.FillRectangle(level > -9 ? Brushes.Red : Brushes.LimeGreen, box);
                TextRenderer.DrawText(e.Graphics, shown[i].Name, Font, new Point(i * width + 2, height), ForeColor);
            }
        }
    }
}
