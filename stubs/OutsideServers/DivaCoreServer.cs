// Stand-in for a DIVA Core archive manager's REST API, as 009's Diva.DivaAPIClient uses it: log in
// for a bearer token, archive the components of an object from a folder of this machine into the
// stand-in's store (one folder per collection and object), restore an object into a folder, and
// report each request's state (2 running, 3 completed, 4 aborted) until it ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutsideServers
{
    public class DivaCoreServer : HttpStandIn
    {
        private class Request
        {
            public int id;
            public string type;
            public string objectName;
            public string collectionName;
            public List<string> servers = new List<string>();
            public int stateCode = 2;
            public string stateName = "Running";
            public string stateDescription = "The request is running.";
            public int progress;
        }

        private readonly string m_Store;
        private readonly string m_User;
        private readonly string m_Password;
        private readonly HashSet<string> m_Tokens = new HashSet<string>();
        private readonly Dictionary<int, Request> m_Requests = new Dictionary<int, Request>();
        private int m_LastID;

        public DivaCoreServer(string storeFolder, string user, string password)
        {
            m_Store = storeFolder;
            m_User = user;
            m_Password = password;
            Directory.CreateDirectory(m_Store);
        }

        protected override int Handle(HttpListenerRequest request, string body, out string reply)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "POST" && path == "/users/login")
            {
                JObject login = JObject.Parse(body);
                if ((string)login["username"] != m_User || (string)login["password"] != m_Password)
                {
                    reply = "{\"message\":\"Invalid user name or password.\"}";
                    return 401;
                }
                string token = Guid.NewGuid().ToString("N");
                lock (m_Tokens)
                    m_Tokens.Add(token);
                reply = new JObject { ["token"] = "Bearer " + token }.ToString();
                return 200;
            }

            string auth = request.Headers["Authorization"] ?? string.Empty;
            lock (m_Tokens)
            {
                if (!auth.StartsWith("Bearer ") || !m_Tokens.Contains(auth.Substring(7)))
                {
                    reply = "{\"message\":\"Not authenticated.\"}";
                    return 401;
                }
            }

            if (request.HttpMethod == "POST" && (path == "/manager/requests/archive" || path == "/manager/requests/restore"))
            {
                bool archive = path.EndsWith("archive");
                JObject data = JObject.Parse(body);
                Request req = new Request();
                req.type = archive ? "Archive" : "Restore";
                req.objectName = (string)data["objectName"];
                req.collectionName = (string)data["collectionName"];
                req.servers.Add((string)data[archive ? "sourceServer" : "destinationServer"]);
                string root = (string)data["filePathRoot"];
                if (string.IsNullOrEmpty(req.objectName) || string.IsNullOrEmpty(req.collectionName) || string.IsNullOrEmpty(root)
                    || (archive && (string.IsNullOrEmpty((string)data["media"]) || data["components"] == null || !data["components"].HasValues)))
                {
                    reply = "{\"statusCode\":1008,\"statusName\":\"BAD_REQUEST\",\"statusDescription\":\"Object, collection, folder, media and components are required.\"}";
                    return 400;
                }
                lock (m_Requests)
                {
                    req.id = ++m_LastID;
                    m_Requests[req.id] = req;
                }
                List<string> components = archive ? data["components"].ToObject<List<string>>() : null;
                new Thread(() => Run(req, root, components)) { IsBackground = true }.Start();
                reply = JsonConvert.SerializeObject(new { requestId = req.id, statusCode = 1000, statusName = "SUCCESS", statusDescription = req.type + " request accepted." });
                return 200;
            }

            if (request.HttpMethod == "GET" && path.StartsWith("/requests/"))
            {
                Request req;
                int id;
                lock (m_Requests)
                {
                    if (!int.TryParse(path.Substring("/requests/".Length), out id) || !m_Requests.TryGetValue(id, out req))
                    {
                        reply = "{\"message\":\"No such request.\"}";
                        return 404;
                    }
                    reply = JsonConvert.SerializeObject(new
                    {
                        req.id, req.type, req.objectName, req.collectionName, req.servers, req.stateCode, req.stateName, req.stateDescription, req.progress,
                        statusCode = 1000, statusName = "SUCCESS", statusDescription = req.stateDescription
                    });
                }
                return 200;
            }

            reply = "{\"message\":\"Not found.\"}";
            return 404;
        }

        /// <summary>
        /// Copies the components into the object's folder of the store (archive), or the object's
        /// files into the folder (restore); then ends the request as completed or aborted.
        /// </summary>
        private void Run(Request req, string root, List<string> components)
        {
            string objectFolder = Path.Combine(m_Store, req.collectionName, req.objectName);
            int state = 3;
            string description = req.type + " completed.";
            try
            {
                if (components != null)
                {
                    if (Directory.Exists(objectFolder))
                        throw new IOException("The object " + req.objectName + " already exists in collection " + req.collectionName + ".");
                    foreach (string component in components)
                        if (!File.Exists(Path.Combine(root, component)))
                            throw new FileNotFoundException("The component " + component + " is not in " + root + ".");
                    for (int i = 0; i < components.Count; i++)
                    {
                        string target = Path.Combine(objectFolder, components[i]);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(Path.Combine(root, components[i]), target);
                        req.progress = 100 * (i + 1) / components.Count;
                    }
                }
                else
                {
                    if (!Directory.Exists(objectFolder))
                        throw new IOException("The object " + req.objectName + " is not in collection " + req.collectionName + ".");
                    foreach (string file in Directory.GetFiles(objectFolder, "*", SearchOption.AllDirectories))
                    {
                        string target = Path.Combine(root, file.Substring(objectFolder.Length + 1));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target, true);
                    }
                    req.progress = 100;
                }
            }
            catch (Exception e)
            {
                state = 4;
                description = e.Message;
            }
            lock (m_Requests)
            {
                req.stateCode = state;
                req.stateName = state == 3 ? "Completed" : "Aborted";
                req.stateDescription = description;
            }
        }
    }
}
