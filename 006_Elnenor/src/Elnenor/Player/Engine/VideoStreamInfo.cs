namespace Elnenor.Player.Engine
{
	/// <summary>
	/// Holds picture properties on top of the shared format, bitrate and duration fields. Nothing
	/// here keeps AspectX and AspectY in step with AspectRatio, so whoever sets AspectRatio must
	/// also set them.
	/// </summary>
	public class VideoStreamInfo : MediaStreamInfo
	{
        /// <summary>
        /// ex: "3.4"
        /// </summary>
		public string FormatVersion { get; set; }

        /// <summary>
        /// ex: "23.9760541915894"
        /// </summary>
		public double Framerate { get; set; }

        /// <summary>
        /// ex: "1920"
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// ex: "1080"
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// ex: "16/9"
        /// </summary>
        public string AspectRatio { get; set; }

        /// <summary>
        /// Extracted from AspectRatio
        /// </summary>
        public int AspectX { get; set; }

        /// <summary>
        /// Extracted from AspectRatio
        /// </summary>
        public int AspectY { get; set; }

        /// <summary>
        /// ex: "true"
        /// </summary>
        public bool IsInterlaced { get; set; }

        /// <summary>
        /// ex: "XDCAM HD422"
        /// </summary>
        public string CommercialFormat { get; set; }

        /// <summary>
        /// ex: "XAVC HD&XDCAM 35 4:2:2@HL"
        /// </summary>
        public string FormatProfile { get; set; }

        /// <summary>
        /// ex: "YUV"
        /// </summary>
        public string ColorSpace { get; set; }

        /// <summary>
        /// ex: "4:2:2"
        /// </summary>
        public string ChromaSubsampling { get; set; }

        /// <summary>
        /// ex: "Interlaced"
        /// </summary>
        public string ScanType { get; set; }

        /// <summary>
        /// ex: "TFF"
        /// </summary>
        public string ScanOrder { get; set; }

        /// <summary>
        /// ex: "23:59:59:23"
        /// </summary>
        public string StartTC { get; set; }

        /// <summary>
        /// ex: "false"
        /// </summary>
        public bool GetIsDropFrame()
        {
            // Always returns false and never reads StartTC or Framerate, so every stream is
            // reported as non-drop-frame.
            return false;
        }
	}
}
