namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// The audio levels of one frame, for the VU meters.
    /// </summary>
    public class VumeterData
    {
    }
}
