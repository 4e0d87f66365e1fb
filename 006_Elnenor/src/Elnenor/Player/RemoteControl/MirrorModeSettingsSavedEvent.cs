namespace Elnenor.Player.RemoteControl
{
    /// <summary>
    /// Published when the mirror mode settings have been saved.
    /// </summary>
    public class MirrorModeSettingsSavedEvent
    {
    }
}
