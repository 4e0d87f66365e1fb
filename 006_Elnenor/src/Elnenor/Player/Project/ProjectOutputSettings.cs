namespace Elnenor.Player.Project
{
    /// <summary>The output settings of a rundown, saved with the project.</summary>
    public sealed class ProjectOutputSettings
    {
    }

    /// <summary>The audio and video format used for previewing, saved with the project.</summary>
    public sealed class ProjectPreviewSettings
    {
    }
}
