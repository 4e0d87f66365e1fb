/*
 * Implements IProjectFiles while keeping no file. It reports no project name or path, calls the
 * project dirty and read-only, loads no project, and reports every save as done without writing
 * anything.
 */
namespace App.Import.Alternate
{
    using Project.Files;
    using Elnenor.Player.Logging;
    using Elnenor.Player.Services;
    using Elnenor.Player.Project;
    using System.Runtime.CompilerServices;

    internal class ProjectImporter : IProjectFiles
    {
        /// <summary>
        /// Set once in the static constructor from the ILoggerFactory service, so that service must
        /// be registered with ServiceLocator before this type is first touched.
        /// </summary>
        private static ILogger logger;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProjectName()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProjectPath()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsDirty()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsReadOnly()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayerProject LoadProject(string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveProject(PlayerProject project, string path)
        {
            // Returns true for any project and path, including null, so callers always see a
            // successful save.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjectImporter()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ProjectImporter()
        {
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(ProjectImporter));
        }
    }
}
