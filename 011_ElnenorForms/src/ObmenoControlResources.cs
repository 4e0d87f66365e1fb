/*
 * Holds the application's dark colour palette as shared static Color fields, then builds Brush and
 * Pen objects from those colours. The colours are all greys except one orange highlight and the
 * named green of the progress bar brush. The drawing helpers in ObmenoUtils read the Control pens
 * from here.
 */
using System.Drawing;

namespace Elnenor.Forms
{
    public static class ObmenoControlResources
    {
        public static Color ColumnHeaderBorder = Color.FromArgb(20, 20, 20);
        public static Color ContentControlSingleBorder = Color.FromArgb(29,29,29);
        public static Color ButtonFace = Color.FromArgb(39, 39, 39);
        public static Color ButtonHighlight = Color.FromArgb(45, 45, 45);
        public static Color ButtonShadow = Color.FromArgb(20, 20, 20);
        public static Color ButtonText = Color.FromArgb(225, 225, 225);
        public static Color ButtonGradientStart = Color.FromArgb(44, 44, 44);
        public static Color ButtonGradientEnd = Color.FromArgb(34, 34, 34);
        
        public static Color ControlBackColor = Color.FromArgb(39, 39, 39);
        public static Color ControlLightLight = Color.FromArgb(85,85,85);
        public static Color ControlLight = Color.FromArgb(58,58,58);
        public static Color ControlDark = Color.FromArgb(37,37,37);
        public static Color ControlDarkDark = Color.FromArgb(20,20,20);

        public static Color WindowBackground = Color.FromArgb(39, 39, 39);
        public static Color ControlWindowBack = Color.FromArgb(34, 34, 34);
        public static Color TextColor = Color.FromArgb(200,200,200);
        public static Color DisabledTextColor = Color.FromArgb(100, 100, 100);

        /// <summary>
        /// This orange is the only non-grey entry among the colours defined here.
        /// </summary>
        public static Color HighlightBackColor = Color.FromArgb(195, 127, 1);
        public static Color HighlightTextColor = Color.FromArgb(40, 40, 40);

        public static Color LightLightColor = Color.FromArgb(245, 245, 245);
        public static Color LightColor = Color.FromArgb(214, 214, 214);
        public static Color DarkColor = Color.FromArgb(80,80,80);
        public static Color DarkDarkColor = Color.FromArgb(32,32,32);

        /// <summary>
        /// Static field initializers run in textual order, so these aliases must stay below the
        /// fields they copy. Because Color is a value type, reassigning ControlBackColor or
        /// TextColor later does not change these aliases.
        /// </summary>
        public static Color ToolStripBackColor = ControlBackColor;
        public static Color MenuText = TextColor;

        /// <summary>
        /// Each brush is built once, from the colour's value when the class is initialized, so
        /// later changes to the public colour fields do not reach these brushes.
        /// </summary>
        public static Brush ControlBackBrush = new SolidBrush(ControlBackColor);
        public static Brush ControlLightBrush = new SolidBrush(ControlLight);
        public static Brush ControlLightLightBrush = new SolidBrush(ControlLightLight);
        public static Brush ControlDarkBrush = new SolidBrush(ControlDark);
        public static Brush ControlDarkDarkBrush = new SolidBrush(ControlDarkDark);
        public static Brush LightLightBrush = new SolidBrush(LightLightColor);
        public static Brush LightBrush = new SolidBrush(LightColor);
        public static Brush DarkBrush = new SolidBrush(DarkColor);
        public static Brush DarkDarkBrush = new SolidBrush(DarkDarkColor);
        public static Brush TextBrush = new SolidBrush(TextColor);
        public static Brush HighlightTextBrush = new SolidBrush(HighlightTextColor);

        /// <summary>
        /// These pens are shared instances; DrawSunkenBorder and DrawRaisedBorder in ObmenoUtils
        /// use the Control pens without disposing them.
        /// </summary>
        public static Pen LightLightPen = new Pen(LightLightColor);
        public static Pen LightPen = new Pen(LightColor);
        public static Pen DarkPen = new Pen(DarkColor);
        public static Pen DarkDarkPen = new Pen(DarkDarkColor);
        public static Pen ControlBackPen = new Pen(ControlBackColor);
       public static Pen ControlLightLightPen = new Pen(ControlLightLight);
        public static Pen ControlLightPen = new Pen(ControlLight);
        public static Pen ControlDarkPen = new Pen(ControlDark);
        public static Pen ControlDarkDarkPen = new Pen(ControlDarkDark);

        public static Brush WindowBackgroundBrush = new SolidBrush(WindowBackground);
        /// <summary>
        /// This brush uses a named framework colour rather than one of the palette fields above.
        /// </summary>
        public static Brush ProgressBarBrush = new SolidBrush(Color.DarkGreen);
    }
}
