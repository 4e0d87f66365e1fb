using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elnenor.Xendata
{
    /// <summary>Where an object is in the XenData archive: its name and its archive path.</summary>
    public class XendataObjectLocation
    {
        public string AssetName { get; set; }
        public string ArchivePath { get; set; }
    }

    /// <summary>The object-info request of the XenData workflow service.</summary>
    public class XendataObjectInfoRequest
    {
        public XendataObjectInfoRequest()
        {
            ObjectLocation = new XendataObjectLocation();
        }

        public XendataObjectLocation ObjectLocation { get; set; }
    }

    public static class XenDataWorkflowAPIOperationsHelper
    {
        /// <summary>
        /// The archive path of a file on the archive's volume: its folder without the drive or
        /// share root, with '/' separators ("X:\news\2020\a.mxf" gives "news/2020").
        /// </summary>
        public static string GetArchivePathFromPath(string localPath)
        {
            string folder = Path.GetDirectoryName(localPath) ?? string.Empty;
            string root = Path.GetPathRoot(localPath) ?? string.Empty;
            if (folder.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                folder = folder.Substring(root.Length);
            return folder.Replace('\\', '/').Trim('/');
        }
    }

    /// <summary>
    /// Calls of the XenData workflow service (JSON over HTTP on the server's port).
    /// </summary>
    public static class XenDataWorkflowAPIOperations
    {
        /// <summary>
        /// The state of an archived file as the service reports it ("online", "nearline",
        /// "offline"); empty when the service gives none.
        /// </summary>
        public static string GetFileStatus(string serverIP, int port, XendataObjectInfoRequest request)
        {
            using (HttpClient client = new HttpClient())
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = client.PostAsync("http://" + serverIP + ":" + port + "/objectinfo", content).Result;
                if (!response.IsSuccessStatusCode)
                    return string.Empty;
                JObject reply = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                return (string)reply["status"] ?? string.Empty;
            }
        }
    }
}
