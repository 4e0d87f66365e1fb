namespace Video.Formats
{
    /// <summary>
    /// An output video format. Pal is the one the Player plays to when no other is set: 720 x 576
    /// at 25 frames a second, 16 bits a pixel (4:2:2).
    /// </summary>
    internal class VideoFormat : IVideoFormat
    {
        public static readonly VideoFormat Pal = new VideoFormat("PAL", 720, 576, 25, 2);

        public VideoFormat(string name, int width, int height, double frameRate, int bytesPerPixel)
        {
            Name = name;
            Width = width;
            Height = height;
            FrameRate = frameRate;
            BytesPerPixel = bytesPerPixel;
        }

        public double FrameRate { get; }

        public int Width { get; }

        public int Height { get; }

        public string Name { get; }

        public int BytesPerPixel { get; }

        public int GetBPP()
        {
            return BytesPerPixel * 8;
        }
    }
}
