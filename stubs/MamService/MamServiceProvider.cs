// Stand-in for the outside MAM archive client library (namespaces MamService, WhisperService.CoreV2,
// IComparer; not to be had here) that the Player's load-project Web API command (LoadProjectCommand)
// uses: it reads an item's objects from the archive server over HTTP (the server's stand-in is
// stubs/IComparerArchive) and gives each object's path on the shared file system. Only the members
// LoadProjectCommand calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using IComparer;
using Newtonsoft.Json.Linq;
using WhisperService.CoreV2;

namespace WhisperService.CoreV2
{
    /// <summary>
    /// The archive server's address and the login to it.
    /// </summary>
    public class HostParameters
    {
        public string User { get; set; }

        public string Password { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }
    }
}

namespace IComparer
{
    public enum ObjectRecordType
    {
        Video,
        Storyboard
    }

    /// <summary>
    /// An item of the archive: its objects, each a file on the shared file system.
    /// </summary>
    public interface IArchiveItemRecord
    {
        IEnumerable<IArchiveObjectRecord> FindObjectRecordsByType(ObjectRecordType type);
    }

    public interface IArchiveObjectRecord
    {
        MamService.MamServiceProvider Parent { get; }

        /// <summary>
        /// The object's path, relative to the shared file system.
        /// </summary>
        string Pathway { get; }
    }
}

namespace MamService
{
    public static class MamServiceFactory
    {
        /// <summary>
        /// The MAM service of the archive server; null when the shared file system's path is no
        /// folder here. The local store, object and container records are the caller's own; this
        /// stand-in does not use them.
        /// </summary>
        public static MamServiceProvider CreateInstance(HostParameters host, string fileSystemPath, object localStore, object objectRecord, object containerRecord)
        {
            return Directory.Exists(fileSystemPath) ? new MamServiceProvider(host, fileSystemPath) : null;
        }
    }

    /// <summary>
    /// Reads the archive server's items over HTTP: GET /archive/{archiveId} with the login as
    /// basic authentication answers the item's objects as JSON ([{"Type":"Video","Path":"..."}]),
    /// 404 when the archive has no such item, 401 for a wrong login.
    /// </summary>
    public class MamServiceProvider
    {
        private readonly HostParameters host;

        public MamServiceProvider(HostParameters host, string fileSystemPath)
        {
            this.host = host;
            FileSystemPath = fileSystemPath;
        }

        public string FileSystemPath { get; private set; }

        /// <summary>
        /// The item; null when the archive has none of the id. A refused login or a server that
        /// does not answer throws.
        /// </summary>
        public IArchiveItemRecord GetArchiveItem(string archiveId)
        {
            var request = WebRequest.Create("http://" + host.Host + ":" + host.Port + "/archive/" + Uri.EscapeDataString(archiveId));
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(host.User + ":" + host.Password));
            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var objects = JArray.Parse(reader.ReadToEnd());
                    return new ArchiveItemRecord(objects.Select(o => new KeyValuePair<ObjectRecordType, IArchiveObjectRecord>(
                        (ObjectRecordType)Enum.Parse(typeof(ObjectRecordType), (string)o["Type"]), new ArchiveObjectRecord(this, (string)o["Path"]))).ToList());
                }
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        /// <summary>
        /// The object's path on the shared file system, and its full path here.
        /// </summary>
        public (string, string) GetShortAndDrivePath(IArchiveObjectRecord record)
        {
            return (record.Pathway, Path.Combine(FileSystemPath, record.Pathway));
        }

        private class ArchiveItemRecord : IArchiveItemRecord
        {
            private readonly List<KeyValuePair<ObjectRecordType, IArchiveObjectRecord>> objects;

            public ArchiveItemRecord(List<KeyValuePair<ObjectRecordType, IArchiveObjectRecord>> objects)
            {
                this.objects = objects;
            }

            public IEnumerable<IArchiveObjectRecord> FindObjectRecordsByType(ObjectRecordType type)
            {
                return objects.Where(o => o.Key == type).Select(o => o.Value);
            }
        }

        private class ArchiveObjectRecord : IArchiveObjectRecord
        {
            public ArchiveObjectRecord(MamServiceProvider parent, string pathway)
            {
                Parent = parent;
                Pathway = pathway;
            }

            public MamServiceProvider Parent { get; private set; }

            public string Pathway { get; private set; }
        }
    }
}
