/*
 * Reads and writes PlayerProject objects as XML through one shared XmlSerializer, and remembers
 * the full path of the last file read or saved. That path drives the reported name, the dirty flag
 * and the read-only check. LoadProject and SaveProject set the path only on success, then stamp it
 * onto the project together with the file name without its extension. Read and write errors are
 * logged and turned into null or false.
 */
namespace App.Import.Projects
{
    using Project.Files;
    using Elnenor.Player;
    using Elnenor.Player.Logging;
    using Elnenor.Player.Services;
    using Elnenor.Player.Project;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    /// <summary>
    /// The file of the open project: a project is read from and written to its XML file here, and
    /// the loader tells the name and path of the file last read or written.
    /// </summary>
    internal class ProjectLoader : IProjectFiles
    {
        /// <summary>
        /// Shared by all loaders for both reading and writing, since the serialized type never
        /// changes.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(PlayerProject));
        /// <summary>
        /// Full path of the last file loaded or saved, and null until one succeeds. Example:
        /// loading "shows\news.xml" stores that file's absolute path, resolved against the current
        /// directory, and names the project "news".
        /// </summary>
        private string filePath;

        private static ILogger logger;
        private static char[] fieldSeparators;
        private static char[] listSeparators;
        private static char[] fractionSeparators;
        private Rundown.MediaTimeline timeline;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProjectName()
        {
            return filePath == null ? null : Path.GetFileNameWithoutExtension(filePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProjectPath()
        {
            return filePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsDirty()
        {
            // A project not read from or written to a file yet has changes no file holds.
            return filePath == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsReadOnly()
        {
            // False when no path is known or the file no longer exists; otherwise true only if the
            // file carries the ReadOnly attribute.
            return filePath != null && File.Exists(filePath) && (File.GetAttributes(filePath) & FileAttributes.ReadOnly) != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjectLoader()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayerProject LoadProject(string path)
        {
            // Returns null when the file does not read as a project; callers must treat that as a
            // failed load.
            try
            {
                PlayerProject project;
                // The stream is closed before any field is set, so a file that fails to open or
                // parse leaves filePath and the earlier name unchanged.
                using (var stream = File.OpenRead(path))
                    project = (PlayerProject)serializer.Deserialize(stream);
                // filePath is assigned before the name is derived, because GetProjectName reads
                // that field.
                filePath = Path.GetFullPath(path);
                project.FilePath = filePath;
                project.Name = GetProjectName();
                return project;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
            {
                // Deserialize reports malformed XML as InvalidOperationException. Exception types
                // other than the three listed still reach the caller.
                logger.Error("Unable to load the project " + path, ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ParseHeader(string[] lines, ProjectRundown rundown)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseItems(string[] lines, int startIndex, ProjectRundown rundown)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TimeCode ParseTimeCode(string text)
        {
            return default(TimeCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveProject(PlayerProject project, string path)
        {
            try
            {
                using (var stream = File.Create(path))
                    serializer.Serialize(stream, project);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                logger.Error("Unable to save the project " + path, ex);
                return false;
            }
            // Reached only after writing succeeded. A failed save keeps the earlier path, so the
            // project keeps its previous name and dirty state.
            filePath = Path.GetFullPath(path);
            project.FilePath = filePath;
            project.Name = GetProjectName();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ProjectLoader()
        {
            // Needs ILoggerFactory already registered with ServiceLocator, or initialization of
            // this type fails on first use.
            logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(ProjectLoader));
            fieldSeparators = new char[] { ' ', '\t', ';' };
            listSeparators = new char[] { ';' };
            fractionSeparators = new char[] { '.', ',' };
        }
    }
}
