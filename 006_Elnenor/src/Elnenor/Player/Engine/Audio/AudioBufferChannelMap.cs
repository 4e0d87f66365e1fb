namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// How the channels of a source's audio buffer are laid out.
    /// </summary>
    internal enum AudioBufferChannelMap
    {
        EightMono
    }
}
