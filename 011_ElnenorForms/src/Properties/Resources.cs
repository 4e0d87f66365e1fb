using System.Drawing;
using System.Drawing.Drawing2D;

namespace Elnenor.Forms.Properties
{
    /// <summary>
    /// The check box glyphs that ObmenoCheckBox draws, drawn in code in the theme colours.
    /// Both images are shared by all callers and must not be disposed.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap s_Checked;
        private static Bitmap s_Unchecked;

        internal static Bitmap CheckBox_Checked
        {
            get { return s_Checked ?? (s_Checked = DrawCheckBox(true)); }
        }

        internal static Bitmap CheckBox_Unchecked
        {
            get { return s_Unchecked ?? (s_Unchecked = DrawCheckBox(false)); }
        }

        /// <summary>
        /// A 13 px box in a 20x20 glyph, so it sits centred on the 20 px row the renderer leaves for it.
        /// </summary>
        private static Bitmap DrawCheckBox(bool isChecked)
        {
            Bitmap bmp = new Bitmap(20, 20);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                Rectangle box = new Rectangle(3, 3, 13, 13);
                g.FillRectangle(ObmenoControlResources.DarkDarkBrush, box);
                g.DrawRectangle(ObmenoControlResources.ControlLightLightPen, box);
                if (isChecked)
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    using (Pen pen = new Pen(ObmenoControlResources.HighlightBackColor, 2f))
                    {
                        g.DrawLines(pen, new[] { new Point(6, 9), new Point(9, 12), new Point(14, 6) });
                    }
                }
            }
            return bmp;
        }
    }
}
