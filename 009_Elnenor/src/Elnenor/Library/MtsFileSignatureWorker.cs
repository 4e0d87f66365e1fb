/*
 * Hashes the files of queued jobs one at a time on a single background thread, which the first
 * AddJob starts; callers may instead call Process directly on their own thread. AddJob and Run
 * share the queue under a lock on it, and the AutoResetEvent wakes Run when work arrives. Run
 * processes each job, then raises JobCompleted on the worker thread. Process stores a failure in
 * the job's Error and logs it instead of throwing. Dispose sets the stop flag and wakes the
 * thread, so the loop ends before taking another queued job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
    /// <summary>
    /// An asset whose file signature is to be computed: its ID, its file and its project.
    /// </summary>
    public class MtsFileSignatureJob
    {
        public MtsFileSignatureJob(int objectID, string filePath, MLProject project, string objectName)
        {
            ObjectID = objectID;
            FilePath = filePath;
            Project = project;
            ObjectName = objectName;
        }

        public int ObjectID { get; private set; }
        public string FilePath { get; private set; }
        public MLProject Project { get; private set; }
        public string ObjectName { get; private set; }
        /// <summary>The signature, once computed.</summary>
        public string FileSignature { get; internal set; }
        public Exception Error { get; internal set; }
    }

    /// <summary>
    /// Computes file signatures (ObmenoFileHasher's MD5) one job at a time on a background thread
    /// and stores them with the object, so adding many assets is not held up by hashing.
    /// </summary>
    public class MtsFileSignatureWorker : IDisposable
    {
        private readonly Queue<MtsFileSignatureJob> m_Jobs = new Queue<MtsFileSignatureJob>();
        private readonly AutoResetEvent m_Signal = new AutoResetEvent(false);
        private Thread m_Thread;
        /// <summary>
        /// Volatile so that the worker thread sees the flag set by Dispose without taking the lock.
        /// </summary>
        private volatile bool m_Stop;

        /// <summary>Raised after each job, done or failed.</summary>
        public event EventHandler<MtsFileSignatureJob> JobCompleted;

        public int PendingCount
        {
            get { lock (m_Jobs) return m_Jobs.Count; }
        }

        public void AddJob(MtsFileSignatureJob job)
        {
            if (job == null || string.IsNullOrEmpty(job.FilePath))
                return;
            lock (m_Jobs)
            {
                m_Jobs.Enqueue(job);
                // The thread is made inside the lock, so two AddJob calls arriving together start
                // only one thread.
                if (m_Thread == null)
                {
                    m_Thread = new Thread(Run);
                    m_Thread.IsBackground = true;
                    m_Thread.Name = "FileSignatureWorker";
                    m_Thread.Start();
                }
            }
            // The event holds only one signal, but a single wake-up is enough: Run keeps dequeuing
            // until the queue is empty before it waits again.
            m_Signal.Set();
        }

        /// <summary>Computes and stores one job's signature now, on the calling thread.</summary>
        public static void Process(MtsFileSignatureJob job)
        {
            try
            {
                // A directory path passes this check as well as a file path.
                if (!File.Exists(job.FilePath) && !Directory.Exists(job.FilePath))
                    throw new FileNotFoundException("The file of " + job.ObjectName + " is not there.", job.FilePath);
                job.FileSignature = ObmenoFileHasher.ComputeMD5Hash(job.FilePath, false);
                if (job.Project != null && job.Project.Database != null)
                    job.Project.Database.ObjectSetFileSignature(job.ObjectID, job.FileSignature);
            }
            catch (Exception ex)
            {
                job.Error = ex;
                // When no informer is registered, the error is kept only in job.Error.
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                    informer.WriteLog("File signature of " + job.ObjectName + ": " + ex.Message);
            }
        }

        private void Run()
        {
            while (!m_Stop)
            {
                MtsFileSignatureJob job = null;
                lock (m_Jobs)
                    if (m_Jobs.Count > 0)
                        job = m_Jobs.Dequeue();
                if (job == null)
                {
                    // The one-second timeout makes the loop check m_Stop and the queue again even
                    // if no signal arrives.
                    m_Signal.WaitOne(1000);
                    continue;
                }
                Process(job);
                // The handler is copied to a local first, so an unsubscribe made after the null
                // check cannot leave the call on null.
                EventHandler<MtsFileSignatureJob> h = JobCompleted;
                if (h != null)
                    h(this, job);
            }
        }

        public void Dispose()
        {
            m_Stop = true;
            m_Signal.Set();
        }
    }
}
