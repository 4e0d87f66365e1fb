/*
 * Delegate signatures for job notifications: result and progress with the package, a status
 * change, progress arguments, and log messages typed as event log entries.
 */
using Elnenor.Library;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    public delegate void MPSJobResultEventHandler(MPSJob job, MPSPackage package);
    /// <summary>
    /// 
    /// </summary>
    public delegate void MPSJobProgressEventHandler(MPSJob job, MPSPackage package);

    public delegate void MPSJobStatusHandler(MPSJob job, MPSJobStatus newStatus);

    public delegate void MPSJobProgressHandler(MPSJob job, MtsProgressArg progressArg);

    public delegate void LogMessageHandler(MPSJob job, string message, System.Diagnostics.EventLogEntryType messageType);
}
