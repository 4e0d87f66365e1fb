/*
 * QC manager contract: it registers library extensions, keeps QC settings per project, and runs
 * tasks built from QCTaskParams, each exposed as an IQCTask with ID, status, result and report;
 * completion is raised through the TaskCompleted event.
 */
using System.Collections.Generic;
using Elnenor.MAM.Enums;

namespace Elnenor.MAM.QC
{
    public interface IQCManager
    {

        event QCTaskHandler TaskCompleted;

        IList<IQCLibraryExtension> RegisteredExtensions { get; }

        void RegisterExtension(IQCLibraryExtension ext);

        ObmenoQCSettings GetSettings(object project);
        void SaveSettings(ObmenoQCSettings sett , object project);


        bool Start();
        void Stop();

        IQCTask AddTask(QCTaskParams qcParams);

        bool CancelTask(string taskId);
    }


    public interface IQCTask
    {
        string TaskID { get; }

        MtsOperationStatus TaskStatus { get; }

        MtsOperationResult TaskResult { get; }

        QCTaskParams TaskParams { get; }

        QCReport Report {
            get;
        }

    }
    /// <summary>
    /// Raised by a library with the string ID of the finished task.
    /// </summary>
    public delegate void QCLibraryTaskHandler(IQCLibrary qcLibrary, string taskId);

    public delegate void QCTaskHandler(IQCManager qcManager, IQCTask qcTask);
}
