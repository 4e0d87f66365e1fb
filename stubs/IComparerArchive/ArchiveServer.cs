// Stand-in for the outside MAM archive server (the "IComparer" provider) that the Player's
// load-project Web API command reads from; the real one is another product's server. On 127.0.0.1
// and a port given, with one login: GET /archive/{archiveId} with basic authentication answers the
// item's objects as JSON ([{"Type":"Video","Path":"..."}], each path relative to the archive's
// shared file system), 404 for an item it does not hold, 401 for another login. Items are added
// with AddObject, or read from a file at the command-line start (Main).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace IComparerArchive
{
    public class ArchiveServer : IDisposable
    {
        private readonly Dictionary<string, List<Dictionary<string, string>>> items = new Dictionary<string, List<Dictionary<string, string>>>();
        private readonly HttpListener listener = new HttpListener();
        private readonly string login;

        public ArchiveServer(int port, string user, string password)
        {
            Port = port;
            login = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        /// <summary>
        /// Starts the archive: PORT USER PASSWORD ITEMS, each line of the ITEMS file an object
        /// "archiveId type path" (type Video or Storyboard, path relative to the shared folder).
        /// It serves until the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new ArchiveServer(int.Parse(args[0]), args[1], args[2]);
            foreach (string line in File.ReadAllLines(args[3]).Where(line => line.Trim().Length > 0))
            {
                string[] fields = line.Trim().Split(new[] { ' ' }, 3);
                server.AddObject(fields[0], fields[1], fields[2]);
            }
            Console.WriteLine("archive listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Adds an object (of type Video or Storyboard, at a path of the shared file system) to
        /// the item of the archive id.
        /// </summary>
        public void AddObject(string archiveId, string type, string path)
        {
            lock (items)
            {
                if (!items.ContainsKey(archiveId))
                    items[archiveId] = new List<Dictionary<string, string>>();
                items[archiveId].Add(new Dictionary<string, string> { { "Type", type }, { "Path", path } });
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var response = context.Response;
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                List<Dictionary<string, string>> objects = null;
                if (context.Request.Headers["Authorization"] != login)
                    response.StatusCode = 401;
                else if (path.Length != 2 || path[0] != "archive" || !TryGetItem(Uri.UnescapeDataString(path[1]), out objects))
                    response.StatusCode = 404;
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objects));
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                response.Close();
            }
        }

        private bool TryGetItem(string archiveId, out List<Dictionary<string, string>> objects)
        {
            lock (items)
            {
                bool found = items.TryGetValue(archiveId, out objects);
                objects = found ? objects.ToList() : null;
                return found;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
