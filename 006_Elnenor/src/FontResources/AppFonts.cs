namespace FontResources
{
    using System.Drawing;
    using System.Drawing.Text;
	
	/// <summary>
	/// Holds the fonts of the interface.
	/// </summary>
    internal static class AppFonts
    {
        private static PrivateFontCollection fontCollection;
        private static Font titleFont;
        private static Font headerFont;

        /// <summary>
        /// This returns null until titleFont is set, and MessageForm uses it as the form font.
        /// </summary>
        public static Font GetTitleFont()
        {
            return titleFont;
        }
        private static void SetTitleFont(Font font)
        {
            titleFont = font;
        }
        public static Font GetHeaderFont()
        {
            return headerFont;
        }
        private static void SetHeaderFont(Font font)
        {
            headerFont = font;
        }
        
		/// <summary>
		/// Sets fonts.
		/// </summary>
		internal static void RegisterFonts()
        {
				LoadFonts();
        }
        /// <summary>
        /// No font files ship with the Player, so the interface uses the system's message and
        /// caption fonts.
        /// </summary>
        private static void LoadFonts()
        {
            fontCollection = new PrivateFontCollection();
            SetTitleFont(SystemFonts.MessageBoxFont);
            SetHeaderFont(new Font(SystemFonts.CaptionFont, FontStyle.Bold));
        }
    } 
}
