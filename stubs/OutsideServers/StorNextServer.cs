// Stand-in for the StorNext storage manager's web service as 009's StorNextOperations uses it:
// GET ?file=<path on the server> answers the file info reply (JSON) of a file given to Add, and
// 404 for any other file.
using System.Collections.Concurrent;
using System.Net;
using Newtonsoft.Json;

namespace OutsideServers
{
    public class StorNextServer : HttpStandIn
    {
        private readonly ConcurrentDictionary<string, object> m_Files = new ConcurrentDictionary<string, object>();

        /// <summary>Makes a file known under its server path, with its size and store location (e.g. "DISK", "TAPE").</summary>
        public void Add(string serverPath, long size, string location)
        {
            m_Files[serverPath] = new { fileName = serverPath, location = location, fileSize = size, existingCopies = 1 };
        }

        protected override int Handle(HttpListenerRequest request, string body, out string reply)
        {
            object info;
            string path = request.QueryString["file"];
            if (path == null || !m_Files.TryGetValue(path, out info))
            {
                reply = JsonConvert.SerializeObject(new { statuses = new[] { new { statusCode = "FS0000", commandStatus = "error", statusText = "No such file" } } });
                return 404;
            }
            reply = JsonConvert.SerializeObject(new { header = new { commandName = "fsfileinfo" }, fileInfos = new[] { info }, footer = new { returnCode = 0 } });
            return 200;
        }
    }
}
