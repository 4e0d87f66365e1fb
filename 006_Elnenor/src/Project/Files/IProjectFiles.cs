/*
 * Declares project file access: the project's name, path, dirty and read-only state, plus loading
 * a PlayerProject from a path and saving one to a path with a bool result.
 */
using Elnenor.Player.Project;

namespace Project.Files
{
    /// <summary>
    /// Represents the project file access.
    /// </summary>
    internal interface IProjectFiles
    {
        string GetProjectName();

        string GetProjectPath();

        bool GetIsDirty();

        bool GetIsReadOnly();

        PlayerProject LoadProject(string filePath);

        bool SaveProject(PlayerProject project, string filePath);
    }
}
