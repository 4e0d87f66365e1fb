// Stand-in for an SGL FlashNet archive server, as 009's FlashNetSGLOperations talks to it: FlashNetXML
// requests over TCP on 127.0.0.1, each answered with a Reply. Archive copies the file into the
// stand-in's store under its volume group and GUID (checking the copy when asked, deleting the
// source when asked); Restore copies the file of a GUID back to the name given; Status reports a
// job (JobStatusID 0 once it has ended, JobErrorCode 11 when it succeeded, 12 when it failed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OutsideServers
{
    public class FlashNetServer : IDisposable
    {
        private class Job
        {
            public int StatusID = 1;
            public int ErrorCode;
            public string Status = "Queued";
            public long DataTransferred;
        }

        private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string m_Store;
        private readonly Dictionary<int, Job> m_Jobs = new Dictionary<int, Job>();
        private int m_LastID;

        public int Port { get; private set; }

        /// <summary>When above 0, each reply goes in two parts with this many milliseconds between them.</summary>
        public int ReplyPause { get; set; }

        public FlashNetServer(string storeFolder)
        {
            m_Store = storeFolder;
            Directory.CreateDirectory(m_Store);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Reads until the bytes form one XML document, answers it, and keeps the connection until
        /// the client closes it.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 30000;
                MemoryStream received = new MemoryStream();
                byte[] buffer = new byte[4096];
                try
                {
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.Write(buffer, 0, n);
                        XDocument request;
                        try
                        {
                            request = XDocument.Parse(Encoding.UTF8.GetString(received.ToArray()));
                        }
                        catch (System.Xml.XmlException)
                        {
                            continue;
                        }
                        received.SetLength(0);
                        byte[] reply = Encoding.UTF8.GetBytes(Answer(request.Root).ToString());
                        int first = ReplyPause > 0 ? reply.Length / 2 : reply.Length;
                        stream.Write(reply, 0, first);
                        Thread.Sleep(ReplyPause);
                        stream.Write(reply, first, reply.Length - first);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private XElement Answer(XElement request)
        {
            string operation = (string)request.Attribute("Operation");
            if (operation == "Status")
            {
                int id = (int)request.Element("Status").Attribute("RequestId.DWD");
                Job job;
                lock (m_Jobs)
                {
                    if (!m_Jobs.TryGetValue(id, out job))
                        return Reply("FAILED", "No request " + id + ".", 0);
                    return new XElement("Reply", new XAttribute("Version", "1"), new XAttribute("Status", "PASSED"),
                        new XElement("StatusInfo", new XAttribute("JobStatusID.DWD", job.StatusID), new XAttribute("JobErrorCode.DWD", job.ErrorCode),
                            new XAttribute("JobStatus", job.Status), new XAttribute("DataTransferred.QWD", job.DataTransferred)));
                }
            }
            if (operation != "Archive" && operation != "Restore")
                return Reply("FAILED", "Unknown operation '" + operation + "'.", 0);

            XElement details = request.Element(operation);
            XElement file = details == null ? null : details.Element("FileDetails")?.Element("File");
            string fileName = (string)file?.Attribute("FullFileName");
            string guid = (string)file?.Attribute("Guid");
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(guid) || guid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return Reply("FAILED", "A file name and a GUID are required.", 0);

            Action<Job> work;
            if (operation == "Archive")
            {
                string group = (string)details.Attribute("VolumeGroup");
                if (string.IsNullOrEmpty(group) || group.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return Reply("FAILED", "A volume group is required.", 0);
                if (!File.Exists(fileName))
                    return Reply("FAILED", "File not found: " + fileName, 0);
                if (Find(guid) != null)
                    return Reply("FAILED", "GUID " + guid + " is already archived.", 0);
                bool verify = (int?)details.Attribute("VerifyFiles.DWD") > 0;
                bool delete = (int?)details.Attribute("DeleteFiles.DWD") == 1;
                work = job =>
                {
                    string target = Path.Combine(m_Store, group, guid);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(fileName, target);
                    job.DataTransferred = new FileInfo(target).Length;
                    if (verify && !File.ReadAllBytes(target).SequenceEqual(File.ReadAllBytes(fileName)))
                    {
                        File.Delete(target);
                        throw new IOException("Verification failed for " + fileName);
                    }
                    if (delete)
                        File.Delete(fileName);
                };
            }
            else
            {
                string stored = Find(guid);
                if (stored == null)
                    return Reply("FAILED", "GUID " + guid + " is not archived.", 0);
                work = job =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                    File.Copy(stored, fileName, true);
                    job.DataTransferred = new FileInfo(fileName).Length;
                };
            }

            Job newJob = new Job();
            int requestId;
            lock (m_Jobs)
            {
                requestId = ++m_LastID;
                m_Jobs[requestId] = newJob;
            }
            new Thread(() => Run(newJob, work)) { IsBackground = true }.Start();
            return Reply("PASSED", string.Empty, requestId);
        }

        private void Run(Job job, Action<Job> work)
        {
            lock (m_Jobs)
                job.Status = "Running";
            string status = "Completed";
            int error = 11;
            try
            {
                work(job);
            }
            catch (Exception e)
            {
                status = e.Message;
                error = 12;
            }
            lock (m_Jobs)
            {
                job.Status = status;
                job.ErrorCode = error;
                job.StatusID = 0;
            }
        }

        /// <summary>The stored file of a GUID, in any volume group; null when none.</summary>
        private string Find(string guid)
        {
            return Directory.GetFiles(m_Store, guid, SearchOption.AllDirectories).FirstOrDefault();
        }

        private static XElement Reply(string status, string error, int requestId)
        {
            return new XElement("Reply", new XAttribute("Version", "1"), new XAttribute("Status", status),
                new XAttribute("Error", error), new XAttribute("RequestId", requestId));
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }
    }
}
