namespace App.Import.Projects
{
    using Project.Files;
    using Elnenor.Player;
    using Elnenor.Player.Logging;
    using Elnenor.Player.Services;
    using Elnenor.Player.Project;
    using System.Runtime.CompilerServices;

    internal class ProjectLoader : IProjectFiles
    {
        private static ILogger logger;
        private static char[] fieldSeparators;
        private static char[] listSeparators;
        private static char[] fractionSeparators;
        private Rundown.MediaTimeline timeline;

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
            // Both flags report true regardless of project state.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsReadOnly()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjectLoader()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayerProject LoadProject(string path)
        {
            // Returns null for every path; callers must treat that as a failed load.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ParseHeader(string[] lines, ProjectRundown rundown)
        {
            // Returns zero, so item parsing that starts from this index would begin at the first
            // line.
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseItems(string[] lines, int startIndex, ProjectRundown rundown)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TimeCode ParseTimeCode(string text)
        {
            // Yields the default TimeCode whatever the text.
            return default(TimeCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveProject(PlayerProject project, string path)
        {
            // Reports success without writing anything.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ProjectLoader()
        {
            // The logger comes from the service locator, so an ILoggerFactory must be registered
            // before this type is first used.
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(ProjectLoader));
            // Fields may be split on space, tab or semicolon; consecutive separators yield empty
            // entries unless a split call removes them.
            fieldSeparators = new char[] { ' ', '\t', ';' };
            listSeparators = new char[] { ';' };
            // Both dot and comma are listed so fractions written with either decimal mark can be
            // split.
            fractionSeparators = new char[] { '.', ',' };
        }
    }
}
