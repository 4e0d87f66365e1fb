using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace StorNext
{
    /// <summary>
    /// Asks the StorNext storage manager's web service about files: a file is named by its path
    /// on the server (its network path with the network folder replaced by the server's local
    /// one), and the answer is the JSON file info reply.
    /// </summary>
    public class StorNextOperations
    {
        private readonly string m_ServerURL;
        private readonly string m_DirectoryNetwork;
        private readonly string m_DirectoryLocal;

        public StorNextOperations(string serverURL, string directoryNetwork, string directoryLocal)
        {
            m_ServerURL = serverURL;
            m_DirectoryNetwork = directoryNetwork;
            m_DirectoryLocal = directoryLocal;
        }

        /// <summary>The server's path of a file given by its network path.</summary>
        public string GetServerPath(string networkPath)
        {
            string path = networkPath;
            if (!string.IsNullOrEmpty(m_DirectoryNetwork) && path.StartsWith(m_DirectoryNetwork, StringComparison.OrdinalIgnoreCase))
                path = (m_DirectoryLocal ?? string.Empty).TrimEnd('/', '\\') + "/" + path.Substring(m_DirectoryNetwork.Length).TrimStart('/', '\\');
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// The file info of a file (GET on the service URL with the file's server path); null
        /// when the service gives none.
        /// </summary>
        public FileInfoResponse GetFileInfo(string networkPath)
        {
            using (HttpClient client = new HttpClient())
            {
                string url = m_ServerURL + (m_ServerURL.Contains("?") ? "&" : "?") + "file=" + Uri.EscapeDataString(GetServerPath(networkPath));
                HttpResponseMessage response = client.GetAsync(url).Result;
                if (!response.IsSuccessStatusCode)
                    return null;
                return JsonConvert.DeserializeObject<FileInfoResponse>(response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
