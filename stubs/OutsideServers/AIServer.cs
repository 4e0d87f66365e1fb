// Stand-in for the AI analysis REST service that 009's PridaRex.Utilities.AIClient uses. It runs no
// model: a task's "embeddings" are 16-bin histograms of the bytes of the file part each record
// covers (one record for an image; for a video one per `interval` frames at 25 fps, or one a second
// when a scene-detection method is asked for), and the face model finds no faces. Prompt search
// scores records by the prompt's words found in their asset name and path, image search by the
// cosine of the image's histogram and the records'. Translation has no model here: it gives the text
// back as given. Every call but connect needs the bearer token. Requests keeps the arguments of the
// last request to each path, to show what reached the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutsideServers
{
    public class AIServer : HttpStandIn
    {
        private class Record
        {
            public long id;
            public long? frame_number;
            public float? timestamp;
            public long created_time;
            public string media_path;
            public int object_id;
            [JsonIgnore] public string AssetName;
            [JsonIgnore] public long MamCreated;
            [JsonIgnore] public long FileSize;
            [JsonIgnore] public long Duration;
            [JsonIgnore] public int FileType;
            [JsonIgnore] public double[] Vector;
        }

        private readonly string m_User;
        private readonly string m_Password;
        private readonly HashSet<string> m_Tokens = new HashSet<string>();
        private readonly HashSet<string> m_Databases = new HashSet<string>();
        private readonly Dictionary<string, JObject> m_Tasks = new Dictionary<string, JObject>();
        private readonly Dictionary<string, List<Record>> m_Records = new Dictionary<string, List<Record>>();
        private long m_LastRecordID;

        public readonly Dictionary<string, JObject> Requests = new Dictionary<string, JObject>();

        public AIServer(string user, string password)
        {
            m_User = user;
            m_Password = password;
        }

        protected override int Handle(HttpListenerRequest request, string body, out string reply)
        {
            string path = request.Url.AbsolutePath.Trim('/');
            string method = request.HttpMethod;
            JObject args = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            foreach (var query in new[] { request.QueryString, HttpUtility.ParseQueryString(body.TrimStart().StartsWith("{") ? string.Empty : body) })
                foreach (string key in query.AllKeys.Where(k => k != null))
                    args[key] = query[key];
            lock (Requests)
                Requests[path] = args;

            if (method == "POST" && path == "connect")
            {
                if ((string)args["username"] != m_User || (string)args["password"] != m_Password)
                    return Error(401, "Incorrect username or password", out reply);
                string token = Guid.NewGuid().ToString("N");
                lock (m_Tokens)
                    m_Tokens.Add(token);
                reply = new JObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 3600,
                    ["expires_at"] = DateTime.Now.AddHours(1).ToString("s") }.ToString();
                return 200;
            }
            string auth = request.Headers["Authorization"] ?? string.Empty;
            lock (m_Tokens)
                if (!auth.StartsWith("Bearer ") || !m_Tokens.Contains(auth.Substring(7)))
                    return Error(401, "Not authenticated", out reply);

            lock (m_Records)
            {
                if (path == "databases")
                {
                    string name = (string)(args["name"] ?? args["db_name"]);
                    if (method == "POST")
                    {
                        if (!m_Databases.Add(name))
                            return Error(409, "Database exists", out reply);
                        reply = new JObject { ["db_name"] = name, ["status"] = "created" }.ToString();
                        return 200;
                    }
                    reply = new JObject { ["db_name"] = name, ["exists"] = m_Databases.Contains(name) }.ToString();
                    return 200;
                }
                if (path == "translate/tr-to-en")
                {
                    reply = new JObject { ["translated_text"] = (string)args["text"] ?? string.Empty }.ToString();
                    return 200;
                }
                if (path.StartsWith("tasks"))
                    return Tasks(method, path, args, out reply);

                string db = (string)args["db_name"];
                if (db == null || !m_Databases.Contains(db))
                    return Error(404, "Database not found", out reply);
                if (path.StartsWith("records"))
                {
                    List<Record> records = Collection(db, (string)args["collection_name"]);
                    if (path == "records/count")
                    {
                        reply = new JObject { ["row_count"] = records.Count }.ToString();
                        return 200;
                    }
                    if (method == "DELETE")
                    {
                        int removed = records.RemoveAll(r => r.object_id == (int)args["mam_id"]);
                        reply = new JObject { ["deleted"] = removed }.ToString();
                        return 200;
                    }
                    int page = (int?)args["page"] ?? 1, limit = (int?)args["limit"] ?? 100;
                    reply = JsonConvert.SerializeObject(records.Skip((page - 1) * limit).Take(limit));
                    return 200;
                }
                if (path == "search/prompt" || path == "search/image-similarity" || path == "search/face")
                {
                    Func<Record, double> score;
                    if (path == "search/prompt")
                    {
                        string[] words = ((string)args["prompt"] ?? string.Empty).ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        score = r => words.Length == 0 ? 0 : (double)words.Count(w => (r.AssetName + " " + r.media_path).ToLowerInvariant().Contains(w)) / words.Length;
                    }
                    else
                    {
                        double[] vector = Histogram(Convert.FromBase64String((string)args["base64_string"]));
                        score = r => vector.Zip(r.Vector, (a, b) => a * b).Sum() / Math.Sqrt(vector.Sum(a => a * a) * r.Vector.Sum(b => b * b) + 1e-12);
                    }
                    reply = Search(Collection(db, path == "search/face" ? "face_embeddings" : "open_clip_embeddings"), args, score).ToString();
                    return 200;
                }
            }
            return Error(404, "Not found", out reply);
        }

        private int Tasks(string method, string path, JObject args, out string reply)
        {
            string id = path.Length > "tasks/".Length ? path.Substring("tasks/".Length) : null;
            if (id == null && method == "POST")
            {
                string db = (string)args["db_name"];
                if (!m_Databases.Contains(db))
                    return Error(404, "Database not found", out reply);
                JObject task = new JObject { ["id"] = Guid.NewGuid().ToString("N"), ["mam_id"] = args["mam_id"], ["server_name"] = Environment.MachineName,
                    ["task_created_date"] = DateTime.UtcNow.Ticks, ["task_completed_date"] = null, ["status"] = "queued", ["error_string"] = null };
                m_Tasks[(string)task["id"]] = task;
                new Thread(() => Analyze(task, args)) { IsBackground = true }.Start();
                reply = task.ToString();
                return 200;
            }
            if (id == null)
            {
                string status = (string)args["status"];
                reply = new JArray(m_Tasks.Values.Where(t => status == null || (string)t["status"] == status).Take((int?)args["limit"] ?? 100)).ToString();
                return 200;
            }
            JObject found;
            if (!m_Tasks.TryGetValue(id, out found))
                return Error(404, "Task not found", out reply);
            if (method == "DELETE")
            {
                if ((string)found["status"] == "completed" || (string)found["status"] == "failed")
                    return Error(409, "Task has ended", out reply);
                found["status"] = "cancelled";
            }
            reply = found.ToString();
            return 200;
        }

        /// <summary>Makes the records of a task from its file.</summary>
        private void Analyze(JObject task, JObject args)
        {
            List<Record> made = new List<Record>();
            string error = null;
            try
            {
                string file = (string)args["file_path"];
                byte[] bytes = File.ReadAllBytes(file);
                if ((string)args["model_name"] == "Clip")
                {
                    int fileType = (int)args["file_type"];
                    long duration = (long)args["file_duration_in_seconds"];
                    int step = (string)args["detection_method"] == "none" ? Math.Max(1, (int?)args["interval"] ?? 25) : 25;
                    long frames = fileType == 1 ? 1 : Math.Max(1, duration * 25);
                    for (long frame = 0; frame < frames; frame += step)
                    {
                        int from = (int)(bytes.LongLength * frame / frames), to = (int)(bytes.LongLength * Math.Min(frames, frame + step) / frames);
                        made.Add(new Record
                        {
                            frame_number = fileType == 1 ? (long?)null : frame, timestamp = fileType == 1 ? (float?)null : frame / 25f,
                            created_time = DateTime.UtcNow.Ticks, media_path = file, object_id = (int)args["mam_id"], AssetName = (string)args["asset_name"],
                            MamCreated = (long)args["mam_created_date"], FileSize = (long)args["file_size"], Duration = duration, FileType = fileType,
                            Vector = Histogram(bytes.Skip(from).Take(Math.Max(1, to - from)).ToArray())
                        });
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            lock (m_Records)
            {
                if ((string)task["status"] == "cancelled")
                    return;
                List<Record> records = Collection((string)args["db_name"], (string)args["model_name"] == "Clip" ? "open_clip_embeddings" : "face_embeddings");
                foreach (Record r in made)
                {
                    r.id = ++m_LastRecordID;
                    records.Add(r);
                }
                task["status"] = error == null ? "completed" : "failed";
                task["error_string"] = error;
                task["task_completed_date"] = DateTime.UtcNow.Ticks;
            }
        }

        private JObject Search(List<Record> records, JObject args, Func<Record, double> score)
        {
            Func<string, long?> arg = name => args[name] == null || args[name].Type == JTokenType.Null ? (long?)null : (long)args[name];
            var hits = records.Where(r => (arg("date_from") == null || r.MamCreated >= arg("date_from")) && (arg("date_to") == null || r.MamCreated <= arg("date_to"))
                    && (arg("file_type") == null || r.FileType == arg("file_type")) && (arg("object_id") == null || r.object_id == arg("object_id"))
                    && (arg("file_size_bigger_than") == null || r.FileSize > arg("file_size_bigger_than")) && (arg("file_size_smaller_than") == null || r.FileSize < arg("file_size_smaller_than"))
                    && (arg("duration_longer_than") == null || r.Duration > arg("duration_longer_than")) && (arg("duration_shorter_than") == null || r.Duration < arg("duration_shorter_than"))
                    && ((string)args["asset_name"] == null || (r.AssetName ?? string.Empty).IndexOf((string)args["asset_name"], StringComparison.OrdinalIgnoreCase) >= 0))
                .Select(r => new { r, s = score(r) }).Where(x => x.s > 0)
                .GroupBy(x => x.r.object_id).OrderByDescending(g => g.Max(x => x.s)).ToList();
            int page = (int)(arg("page") ?? 1), size = (int)(arg("page_size") ?? 10), group = (int)(arg("group_size") ?? 10);
            JArray results = new JArray(hits.Skip((page - 1) * size).Take(size).Select(g => new JObject
            {
                ["object_id"] = g.Key,
                ["items"] = new JArray(g.OrderByDescending(x => x.s).Take(group).Select(x => { JObject item = JObject.FromObject(x.r); item["score"] = x.s; return item; }))
            }));
            return new JObject { ["total_results"] = hits.Count, ["results"] = results };
        }

        private List<Record> Collection(string db, string name)
        {
            List<Record> records;
            if (!m_Records.TryGetValue(db + "/" + name, out records))
                m_Records[db + "/" + name] = records = new List<Record>();
            return records;
        }

        private static double[] Histogram(byte[] bytes)
        {
            double[] bins = new double[16];
            foreach (byte b in bytes)
                bins[b >> 4]++;
            return bins;
        }

        private static int Error(int status, string detail, out string reply)
        {
            reply = new JObject { ["detail"] = detail }.ToString();
            return status;
        }
    }
}
