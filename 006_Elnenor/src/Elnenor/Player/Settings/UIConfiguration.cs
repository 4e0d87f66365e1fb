using Elnenor.Player.UI.ViewModels;

namespace Elnenor.Player.Settings
{
    /// <summary>
    /// Configuration model for frmMain.
    /// </summary>
    public class UIConfiguration
    {
        /// <summary>
        /// The panels and thumbnails start shown, while ShowRundownsPanel, an auto-property, starts
        /// hidden. Position and size start at zero.
        /// </summary>
        private bool compactView = true;
        private bool showFolderBrowser = true;
        private bool showBinBrowser = true;
        private bool showMAMBrowser = true;
        private bool showThumbnails = true;
        /// <summary>
        /// Starts as default(PreviewTCMode) until it is set.
        /// </summary>
        private PreviewTCMode previewTCMode;
        private int posX;
        private int posY;
        private int width;
        private int height;

        /// <summary>
        /// Gets or Sets the value for compact view mode.
        /// </summary>
        public bool CompactView
        {
            get { return compactView; }
            set { compactView = value; }
        }

        /// <summary>
        /// The normal view is the one that is not compact.
        /// </summary>
        public bool IsNormalView
        {
            // Shares compactView with CompactView, so the two always read opposite.
            get { return !compactView; }
            set { compactView = !value; }
        }

        /// <summary>
        /// Gets or Sets the value for showing the rundowns panel.
        /// </summary>
        public bool ShowRundownsPanel { get; set; }

        /// <summary>
        /// Gets or Sets the value for showing the Folder Browser.
        /// </summary>
        public bool ShowFolderBrowser
        {
            get { return showFolderBrowser; }
            set { showFolderBrowser = value; }
        }

        /// <summary>
        /// Gets or Sets the value for showing the BIN Browser.
        /// </summary>
        public bool ShowBinBrowser
        {
            get { return showBinBrowser; }
            set { showBinBrowser = value; }
        }

        /// <summary>
        /// Gets or Sets the value for showing the MAM Browser.
        /// </summary>
        public bool ShowMAMBrowser
        {
            get { return showMAMBrowser; }
            set { showMAMBrowser = value; }
        }

        /// <summary>
        /// Gets or Sets the value for showing the Video Thumbnails.
        /// </summary>
        public bool ShowThumbnails
        {
            get { return showThumbnails; }
            set { showThumbnails = value; }
        }

        /// <summary>
        /// Gets or Sets the value for how the TC will be shown in the Preview window.
        /// </summary>
        public PreviewTCMode PreviewTCMode
        {
            get { return previewTCMode; }
            set { previewTCMode = value; }
        }

        /// <summary>
        /// Gets or Sets the value for MainForm window X position.
        /// </summary>
        public int PosX
        {
            get { return posX; }
            set { posX = value; }
        }

        /// <summary>
        /// Gets or Sets the value for MainForm window Y position.
        /// </summary>
        public int PosY
        {
            get { return posY; }
            set { posY = value; }
        }

        /// <summary>
        /// Gets or Sets the value for MainForm window width.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Gets or Sets the value for MainForm window height.
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Checks if the Position and Size coordinates and dimensions are valid.
        /// </summary>
        /// <returns>true if the position and size values are all non-zero, otherwise, false.</returns>
        public bool HasValidPosAndSizeConfig()
        {
            // Zero in any of the four means unset, so a window saved at exactly X or Y 0 counts as
            // invalid, while negative values pass. For example, PosX -1920, PosY 100, Width 800,
            // Height 600 gives true, but PosX 0 gives false.
            return (PosY != 0 && PosX != 0 && Width != 0 && Height != 0);
        }
    }
}
