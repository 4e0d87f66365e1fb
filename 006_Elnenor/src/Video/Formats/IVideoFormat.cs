namespace Video.Formats
{
    /// <summary>
    /// FrameRate is a double, so fractional broadcast rates can be represented.
    /// </summary>
    internal interface IVideoFormat
    {
        double FrameRate { get; }

        int Width { get; }

        int Height { get; }

        string Name { get; }
    }
}
