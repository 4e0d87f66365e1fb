namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// How a clip's audio channels are mixed to the output.
    /// </summary>
    public class AudioMixerSettings
    {
    }
}
