// Stand-in for Microsoft.Owin (Katana), which is not served: the middleware base class and the
// context, request and response it hands on, made over an HttpListener request. Only what the
// Player's middleware and its hosts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    /// <summary>
    /// One step of a request pipeline; Next is the step after it (null at the end).
    /// </summary>
    public abstract class OwinMiddleware
    {
        protected OwinMiddleware(OwinMiddleware next)
        {
            Next = next;
        }

        protected OwinMiddleware Next { get; set; }

        public abstract Task Invoke(IOwinContext context);
    }

    public interface IOwinContext
    {
        IOwinRequest Request { get; }

        IOwinResponse Response { get; }
    }

    public interface IOwinRequest
    {
        string Method { get; }

        Uri Uri { get; }

        /// <summary>
        /// The path below the host, e.g. "/api/status".
        /// </summary>
        string Path { get; }

        IHeaderDictionary Headers { get; }

        /// <summary>
        /// The query string; ToString gives it as sent, without the '?'.
        /// </summary>
        IReadableStringCollection Query { get; }

        Stream Body { get; }
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }

        string ContentType { get; set; }

        IHeaderDictionary Headers { get; }

        Stream Body { get; }
    }

    /// <summary>
    /// Only read and set; Katana's IHeaderDictionary is a full IDictionary&lt;string, string[]&gt;
    /// with Append and GetValues.
    /// </summary>
    public interface IHeaderDictionary : IEnumerable<KeyValuePair<string, string[]>>
    {
        bool ContainsKey(string key);

        /// <summary>
        /// The header's values joined by commas; null when there is none.
        /// </summary>
        string Get(string key);

        void Set(string key, string value);
    }

    public interface IReadableStringCollection : IEnumerable<KeyValuePair<string, string[]>>
    {
        string Get(string key);
    }

    /// <summary>
    /// The context of a request an HttpListener took.
    /// </summary>
    public class OwinContext : IOwinContext
    {
        /// <summary>
        /// Built from an HttpListenerContext; Katana's OwinContext wraps an OWIN environment
        /// dictionary.
        /// </summary>
        public OwinContext(HttpListenerContext context)
        {
            Request = new ListenerRequest(context.Request);
            Response = new ListenerResponse(context.Response);
        }

        public IOwinRequest Request { get; private set; }

        public IOwinResponse Response { get; private set; }

        private class ListenerRequest : IOwinRequest
        {
            private readonly HttpListenerRequest request;

            public ListenerRequest(HttpListenerRequest request)
            {
                this.request = request;
                Headers = new HeaderDictionary(request.Headers, null);
                Query = new QueryCollection(request.Url.Query.TrimStart('?'));
            }

            public string Method
            {
                get { return request.HttpMethod; }
            }

            public Uri Uri
            {
                get { return request.Url; }
            }

            /// <summary>
            /// Gives the whole absolute path as a string; in Katana, Path is a PathString taken
            /// below PathBase, which this stub lacks.
            /// </summary>
            public string Path
            {
                get { return request.Url.AbsolutePath; }
            }

            public IHeaderDictionary Headers { get; private set; }

            public IReadableStringCollection Query { get; private set; }

            public Stream Body
            {
                get { return request.InputStream; }
            }
        }

        private class ListenerResponse : IOwinResponse
        {
            private readonly HttpListenerResponse response;

            public ListenerResponse(HttpListenerResponse response)
            {
                this.response = response;
                Headers = new HeaderDictionary(response.Headers, response);
            }

            public int StatusCode
            {
                get { return response.StatusCode; }
                set { response.StatusCode = value; }
            }

            public string ContentType
            {
                get { return response.ContentType; }
                set { response.ContentType = value; }
            }

            public IHeaderDictionary Headers { get; private set; }

            public Stream Body
            {
                get { return response.OutputStream; }
            }
        }

        private class HeaderDictionary : IHeaderDictionary
        {
            private readonly WebHeaderCollection headers;
            private readonly HttpListenerResponse response;

            public HeaderDictionary(System.Collections.Specialized.NameValueCollection headers, HttpListenerResponse response)
            {
                this.headers = new WebHeaderCollection();
                foreach (string key in headers.AllKeys)
                    this.headers.Add(key, headers[key]);
                this.response = response;
            }

            public bool ContainsKey(string key)
            {
                return headers[key] != null;
            }

            public string Get(string key)
            {
                return headers[key];
            }

            public void Set(string key, string value)
            {
                headers.Set(key, value);
                if (response != null)
                    response.Headers.Set(key, value);
            }

            public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator()
            {
                return headers.AllKeys.Select(key => new KeyValuePair<string, string[]>(key, headers.GetValues(key))).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        private class QueryCollection : IReadableStringCollection
        {
            private readonly string query;
            private readonly ILookup<string, string> values;

            public QueryCollection(string query)
            {
                this.query = query;
                values = query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToLookup(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "", StringComparer.OrdinalIgnoreCase);
            }

            public string Get(string key)
            {
                return values.Contains(key) ? string.Join(",", values[key]) : null;
            }

            public override string ToString()
            {
                return query;
            }

            public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator()
            {
                return values.Select(group => new KeyValuePair<string, string[]>(group.Key, group.ToArray())).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
