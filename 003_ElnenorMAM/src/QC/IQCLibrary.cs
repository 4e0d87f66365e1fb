/*
 * Declares a QC library that runs checks on files: it is initialized and started, tasks are added
 * by file path, and the returned task ID is used to query status and reports or to cancel.
 */
using System;

namespace Elnenor.MAM.QC
{
    public interface IQCLibrary : IDisposable
    {

        event QCLibraryTaskHandler TaskCompleted;

        bool IsRunning { get; }

        void Initialize();
        void Start();
        void Stop();

        string AddTask(string filePath);

        bool CancelTask(string taskId);

        QCTaskInfo GetTaskInfo(string taskId);
        QCReport GetReport(string taskId);
    }

    /// <summary>
    /// An extension that supplies a settings page and builds one library per project object.
    /// </summary>
    public interface IQCLibraryExtension
    {
        string Name { get; }

        UI.IProjectPropertiesPage CreateSettingsPage();

        IQCLibrary CreateLibrary(object project);
    }
}
