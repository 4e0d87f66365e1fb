/*
 * Runs optical character recognition jobs one at a time on a single background thread that owns
 * the FineReader engine. Callers reach the lazily created singleton through Instance and queue
 * jobs with AddJob. The worker polls the shared queue, which is guarded by a lock on the instance.
 * Each job's action receives the engine. A job that marks itself Delayed is sent to the back of
 * the queue, and a job that finishes raises its JobCompleted callback on the worker thread.
 * Setting Active to false ends the loop, after which the engine is deinitialized.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Elnenor.MAM;
using Elnenor.MAM.Services;

namespace Elnenor.Library.OCR
{
    public class FineReaderThread
    {
        /// <summary>
        /// Created on the worker thread when the loop starts, so it is null until then.
        /// </summary>
        private FineReader m_FineReader;

        private readonly Thread readerThread;

        private readonly Queue<AnalyzeJob> m_Jobs = new Queue<AnalyzeJob>();

        private static FineReaderThread m_Instance;

        private FineReaderThread()
        {
            Active = false;
            readerThread = new Thread(ThreadStart) { Name = "OCR Analyze Thread", IsBackground = true };
            readerThread.Start();
        }

        /// <summary>
        /// The first access creates the instance, which immediately starts the worker thread.
        /// </summary>
        public static FineReaderThread Instance
        {
            get
            {
                if (m_Instance == null)
                { m_Instance = new FineReaderThread(); }
                return m_Instance;
            }
        }

        /// <summary>
        /// True as soon as an instance exists, whether or not the worker thread has created the
        /// engine yet.
        /// </summary>
        public static bool IsStarted
        {
            get { return m_Instance != null; }
        }

        public FineReader FineReader
        {
            get
            {
                return m_FineReader;
            }
        }
        #region Implementation and Settings

        #region METHODS

        #region private methods

        #region Thread methods
        public bool Active { get; set; }
        private void ThreadStart()
        {
            m_FineReader = new FineReader(FineReader.SERIAL);
            Active = true;
            // The loop checks the queue every 50 ms when it is empty and takes one job per pass
            // while holding the lock. The job then runs outside the lock, so AddJob and CancelJobs
            // are not blocked while a job is running.
            while (Active)
            {
                AnalyzeJob job = null;
                lock (this)
                {
                    if (m_Jobs.Count > 0)
                        job = m_Jobs.Dequeue();
                }
                if (job == null)
                {
                    Thread.Sleep(50);
                }
                else
                {
                    DoJob(job);
                }
            }
            FineReader.Deinitialize();
        }

        private void DoJob(AnalyzeJob job)
        {
            // Jobs without an action, or whose state is no longer Waiting, are dropped without
            // running.
            if (job.JobAction == null) return;
            if (job.State != AnalyzeJobState.Waiting) return;
            try
            {     
                try
                {                   
                    job.JobAction(FineReader, job);
                    // A state the action set itself, such as Delayed or Canceled, is kept; only a
                    // job still in Waiting is marked Completed.
                    if (job.State == AnalyzeJobState.Waiting)
                        job.State = AnalyzeJobState.Completed;
                }
                catch (ObjectDisposedException)
                { job.State = AnalyzeJobState.Canceled; }
                catch (Exception ex)
                {
                    // For other exceptions the error is reported and the state is left as the
                    // action left it, so a job still in Waiting neither raises completion nor is
                    // queued again.
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("FineReaderThread.DoJob:", ex));
                }
                switch (job.State)
                {
                    case AnalyzeJobState.Completed:
                        if (job.JobCompleted != null)
                            job.JobCompleted(this, new JobCompletedEventArgs() { Job = job });
                        break;
                    case AnalyzeJobState.Delayed:
                        // A delayed job is reset to Waiting, because DoJob skips anything else,
                        // and goes to the end of the queue behind the jobs already waiting.
                        job.State = AnalyzeJobState.Waiting;
                        lock (this)
                        { m_Jobs.Enqueue(job); }
                        break;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("OCRAnalyzeJob Failed", ex));
            }
        }
        #endregion 

        #endregion 

        #region protected methods  

        /// <summary>
        /// Sets the job to Waiting as it is enqueued, so even a job that already completed runs
        /// again.
        /// </summary>
        public void AddJob(AnalyzeJob job)
        {
            lock (this)
            {
                job.State = AnalyzeJobState.Waiting;
                m_Jobs.Enqueue(job);
            }
        }
        /// <summary>
        /// Removes only the queued jobs; a job that is already running continues to its end.
        /// </summary>
        public void CancelJobs()
        {
            lock (this)
            {
                m_Jobs.Clear();
            }
        }
        #endregion 
        #endregion
        #endregion
    }
}
