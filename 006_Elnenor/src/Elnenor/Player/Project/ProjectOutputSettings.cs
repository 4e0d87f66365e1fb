namespace Elnenor.Player.Project
{
    /// <summary>The output settings of a rundown, saved with the project: the names of the output
    /// device and of the video format it plays in.</summary>
    public sealed class ProjectOutputSettings
    {
        /// <summary>The name of the output device.</summary>
        public string DeviceName { get; set; }
        /// <summary>The name of the output video format.</summary>
        public string VideoFormatName { get; set; }
    }

    /// <summary>The audio and video format used for previewing, saved with the project.</summary>
    public sealed class ProjectPreviewSettings
    {
    }
}
