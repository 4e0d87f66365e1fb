namespace Video.Formats
{
    /// <summary>
    /// FrameRate is a double, so fractional broadcast rates can be represented. GetBPP gives the
    /// bits a pixel, BytesPerPixel the bytes.
    /// </summary>
    internal interface IVideoFormat
    {
        double FrameRate { get; }

        int Width { get; }

        int Height { get; }

        string Name { get; }

        int BytesPerPixel { get; }

        int GetBPP();
    }
}
