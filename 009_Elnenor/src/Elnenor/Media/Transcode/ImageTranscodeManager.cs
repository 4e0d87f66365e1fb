using System;
using System.Collections.Generic;
using System.Threading;
using Elnenor.Servers.MPS;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// Runs an image transcode package in this process (no processing server): the package's
    /// ImageTranscodeJob is started and waited for.
    /// </summary>
    public static class ImageTranscodeManager
    {
        /// <summary>True when the job finished successfully.</summary>
        public static bool Transcode(MPSPackage package)
        {
            if (package == null)
                return false;
            ImageTranscodeJob job = new ImageTranscodeJob(package);
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                MPSJobStatusHandler handler = (sender, status) =>
                {
                    if (status == MPSJobStatus.Finished)
                        finished.Set();
                };
                job.StatusChanged += handler;
                job.Start();
                if (job.Status != MPSJobStatus.Finished)
                    finished.WaitOne();
                job.StatusChanged -= handler;
            }
            bool ok = job.Result == MPSJobResult.Successful;
            job.ReleaseResources();
            return ok;
        }
    }

    /// <summary>
    /// Counts values and gives the one seen most often (the first seen on a tie).
    /// </summary>
    public class MaxCounter
    {
        private readonly List<string> m_Order = new List<string>();
        private readonly Dictionary<string, int> m_Counts = new Dictionary<string, int>();

        public void Add(string value)
        {
            if (value == null)
                return;
            int count;
            if (!m_Counts.TryGetValue(value, out count))
                m_Order.Add(value);
            m_Counts[value] = count + 1;
        }

        /// <summary>The most frequent value; null when nothing was added.</summary>
        public string GetMax()
        {
            string max = null;
            foreach (string value in m_Order)
            {
                if (max == null || m_Counts[value] > m_Counts[max])
                    max = value;
            }
            return max;
        }
    }
}
