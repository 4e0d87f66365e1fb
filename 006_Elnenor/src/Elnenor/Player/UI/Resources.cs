/*
 * Builds the transport controls' toolbar images once, when the class is first used, by drawing
 * text glyphs onto small bitmaps. It also holds the dash the status shows when a cue or story
 * stamp has no name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The transport controls' icons, drawn as plain glyphs, and their texts.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each key gets its own bitmap, even where two keys share a glyph; only the active stop
        /// icon is orange-red.
        /// </summary>
        public static readonly Dictionary<string, Image> DictionaryToolbarIcons = new Dictionary<string, Image>
        {
            { "LoopButton", Glyph("↻") },
            { "PauseButton", Glyph("❚❚") },
            { "PauseButtonIcon", Glyph("❚❚") },
            { "PlayButton", Glyph("▶") },
            { "PlayButtonIcon", Glyph("▶") },
            { "StopButton", Glyph("■") },
            { "StopButtonIcon", Glyph("■") },
            { "StopActiveButtonIcon", Glyph("■", Color.OrangeRed) },
            { "StepForward", Glyph("▶|") },
            { "StepBackward", Glyph("|◀") },
            { "PreviousStoryButton", Glyph("|◀◀") },
            { "JumpToEndMarkButton", Glyph("▶▶|") },
            { "JumpNextStoryStampButton", Glyph("▶▶") }
        };

        public static readonly Dictionary<string, string> DictionaryGlobalStringResources = new Dictionary<string, string>
        {
            { "Status.NoCueInOutName", "-" },
            { "Status.NoStoryStampName", "-" },
            { "Status.NoCueOutName", "-" }
        };

        /// <summary>
        /// Centres the text in a 24 by 16 pixel bitmap, the size of every icon here; a null color
        /// draws it black.
        /// </summary>
        private static Bitmap Glyph(string text, Color? color = null)
        {
            var bitmap = new Bitmap(24, 16);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 8f))
            using (var brush = new SolidBrush(color ?? Color.Black))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                graphics.DrawString(text, font, brush, new RectangleF(0, 0, 24, 16), format);
            }
            // The graphics, font and brush are disposed by now, but the drawing stays in the
            // bitmap, so only the bitmap outlives the call.
            return bitmap;
        }
    }
}
