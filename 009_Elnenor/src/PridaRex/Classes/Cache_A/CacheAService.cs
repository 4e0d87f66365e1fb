using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace PridaRex.Classes.Cache_A
{
    /// <summary>
    /// A file restored from a Cache-A tape to disk, kept so it can be cleaned up later.
    /// </summary>
    [Serializable]
    public class RestoredPath
    {
        public long ID { get; set; }
        public int ObjectID { get; set; }
        public string FilePath { get; set; }
        public DateTime RestoredDate { get; set; }
    }

    /// <summary>The result of a Cache-A call: error 0 is success.</summary>
    public class CacheAGenericResult
    {
        public int error { get; set; }
        public string message { get; set; }
    }

    /// <summary>The appliance state: the tape drive's state ("ready", "no_tape", "ejecting"...).</summary>
    public class CacheAStatus : CacheAGenericResult
    {
        public string drive_state { get; set; }
        public string drive_model { get; set; }
        public string activity { get; set; }
    }

    /// <summary>The tape in the drive.</summary>
    public class CacheAStatusMedium : CacheAGenericResult
    {
        public string medium_serial_number { get; set; }
        public string medium_volume_name { get; set; }
        public long medium_capacity { get; set; }
        public long medium_free { get; set; }
    }

    /// <summary>
    /// Client of a Cache-A tape appliance's HTTP JSON interface: Login with the user and password,
    /// then the drive state (GetStatus) and the loaded tape (GetMediumStatus). The server may be a
    /// host name ("http://host/api/" is used) or a full base URL.
    /// Requests: POST login {username,password} gives {error, token}; GET status and GET medium
    /// give the objects above; the token goes in the X-Auth-Token header.
    /// </summary>
    public class CacheAService
    {
        private readonly string m_BaseUrl;
        private readonly string m_User;
        private readonly string m_Password;
        private string m_Token;

        public CacheAService(string server, string user, string password)
        {
            if (string.IsNullOrEmpty(server))
                throw new ArgumentNullException("server");
            m_BaseUrl = server.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || server.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                ? server.TrimEnd('/') + "/"
                : "http://" + server + "/api/";
            m_User = user;
            m_Password = password;
            TimeoutMilliseconds = 15000;
        }

        public int TimeoutMilliseconds { get; set; }

        public bool isLoggedin
        {
            get { return !string.IsNullOrEmpty(m_Token); }
        }

        /// <summary>The last transport error, when a call returned null.</summary>
        public string LastError { get; private set; }

        private class LoginResult : CacheAGenericResult
        {
            public string token { get; set; }
        }

        /// <summary>Logs in; null when the appliance cannot be reached.</summary>
        public CacheAGenericResult Login()
        {
            string body = JsonConvert.SerializeObject(new { username = m_User, password = m_Password });
            LoginResult r = Call<LoginResult>("POST", "login", body);
            if (r != null && r.error == 0 && !string.IsNullOrEmpty(r.token))
                m_Token = r.token;
            return r;
        }

        public void Logout()
        {
            m_Token = null;
        }

        public CacheAStatus GetStatus()
        {
            return Call<CacheAStatus>("GET", "status", null);
        }

        public CacheAStatusMedium GetMediumStatus()
        {
            return Call<CacheAStatusMedium>("GET", "medium", null);
        }

        private T Call<T>(string method, string path, string body) where T : class
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(m_BaseUrl + path);
                req.Method = method;
                req.Timeout = TimeoutMilliseconds;
                req.Accept = "application/json";
                if (m_Token != null)
                    req.Headers["X-Auth-Token"] = m_Token;
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    req.ContentType = "application/json";
                    req.ContentLength = bytes.Length;
                    using (Stream s = req.GetRequestStream())
                        s.Write(bytes, 0, bytes.Length);
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    return JsonConvert.DeserializeObject<T>(sr.ReadToEnd());
            }
            catch (WebException ex)
            {
                HttpWebResponse resp = ex.Response as HttpWebResponse;
                if (resp != null && resp.StatusCode == HttpStatusCode.Unauthorized)
                    m_Token = null;
                LastError = ex.Message;
                return null;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }
    }
}
