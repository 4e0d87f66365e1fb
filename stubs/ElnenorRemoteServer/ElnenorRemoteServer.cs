// Stand-in for the remote project's web service that 009's ObmenoAssetSynchronizer talks to (the
// real one is the suite's web server, not part of this repository): on 127.0.0.1 and the port given
// (ElnenorRemoteServer.exe PORT CONNECTIONSTRING) it answers the SOAP calls Ping, AuthenticateToProject,
// SignOutProject and GetObject of Service.asmx and the file downloads of download.aspx, for the project
// of the database given. Keys are checked as the client makes them (user|session|md5 of
// USER|password|session|server date), objects are read and serialized with 009's own classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Utility;

namespace ElnenorRemoteServer
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Tempuri = "http://tempuri.org/";
        private static readonly HashSet<string> serverDates = new HashSet<string>();
        private static readonly HashSet<string> sessions = new HashSet<string>();
        private static MLProject project;

        public static void Main(string[] args)
        {
            ServiceLocator.RegisterService<IApplicationInformer>((IApplicationInformer)new LogInformer().GetTransparentProxy());
            project = MLProject.LoadByConnectionString(args[1], null, null);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine(project == null ? "no project" : "listening");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    string page = Path.GetFileName(context.Request.Url.AbsolutePath).ToLowerInvariant();
                    if (page == "service.asmx")
                        soapCall(context);
                    else if (page == "download.aspx")
                        download(context);
                    else
                        context.Response.StatusCode = 404;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void soapCall(HttpListenerContext context)
        {
            XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
            Func<string, string> arg = name => (string)call.Element(Tempuri + name);
            object result;
            switch (call.Name.LocalName)
            {
                case "Ping":
                    string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    lock (serverDates)
                        serverDates.Add(date);
                    result = date;
                    break;
                case "AuthenticateToProject":
                    result = authenticate(arg("key"), arg("projectGUID"));
                    break;
                case "SignOutProject":
                    lock (sessions)
                        sessions.Remove(arg("key"));
                    result = null;
                    break;
                case "GetObject":
                    result = Convert.ToBase64String(getObject(arg("key"), arg("projectGUID"), arg("objectGUID"), Convert.FromBase64String(arg("flags") ?? "")));
                    break;
                default:
                    context.Response.StatusCode = 500;
                    return;
            }
            XElement response = new XElement(Tempuri + call.Name.LocalName + "Response");
            if (result != null)
                response.Add(new XElement(Tempuri + call.Name.LocalName + "Result", result));
            byte[] bytes = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
                new XElement(Soap + "Body", response))).ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>1 signed in, 2 no such project, 3 the key is not right.</summary>
        private static int authenticate(string key, string projectGUID)
        {
            if (project.GUID != projectGUID)
                return 2;
            if (userOfKey(key) == null)
                return 3;
            string[] parts = key.Split('|');
            lock (sessions)
                sessions.Add(parts[0] + "|" + parts[1]);
            return 1;
        }

        /// <summary>The user a key user|session|hash is made for, with one of the dates this server gave.</summary>
        private static CasUser userOfKey(string key)
        {
            string[] parts = (key ?? "").Split('|');
            if (parts.Length != 3)
                return null;
            CasUser user = project.Database.UserGetByUserName(parts[0]);
            if (user == null)
                return null;
            lock (serverDates)
                return serverDates.Any(date => hash(parts[0].ToUpper() + "|" + user.Password + "|" + parts[1] + "|" + date) == parts[2]) ? user : null;
        }

        private static string hash(string text)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(text))).Replace("-", "").ToLower();
        }

        private static CasUser signedIn(string key)
        {
            lock (sessions)
                if (!sessions.Contains(key ?? ""))
                    return null;
            return project.Database.UserGetByUserName(key.Split('|')[0]);
        }

        /// <summary>The object with the parts asked for, serialized and compressed; one error byte when it can't be given.</summary>
        private static byte[] getObject(string key, string projectGUID, string objectGUID, byte[] flags)
        {
            CasUser user = signedIn(key);
            if (user == null || project.GUID != projectGUID)
                return new[] { (byte)CasSynchErr.Authentication };
            CasObject obj = readable(objectGUID, user);
            if (obj == null)
                return new[] { (byte)CasSynchErr.ObjectNotFound };
            if (obj.Security != null && !obj.Security.HasPermission(user, CasPermissionType.Read))
                return new[] { (byte)CasSynchErr.Permission };
            CasSynchParts parts = (CasSynchParts)MtsConverter.ToObject(flags);
            CasObject answer = new CasObject(obj.ObjectID) { GUID = obj.GUID, ObjectType = obj.ObjectType, AssetType = obj.AssetType, AssetFormat = obj.AssetFormat };
            if ((parts & CasSynchParts.Metadata) != 0)
                answer.Metadata = obj.Metadata;
            if ((parts & CasSynchParts.Categories) != 0)
            {
                obj.LoadObjectCategories();
                answer.Categories = obj.Categories;
            }
            if ((parts & CasSynchParts.Storyboard) != 0)
            {
                obj.LoadThumbnail();
                obj.LoadStoryboard();
                answer.Thumbnail = obj.Thumbnail;
                answer.Storyboard = obj.Storyboard;
            }
            return MtsCompressor.Compress(MtsConverter.ToByteArray(answer));
        }

        private static CasObject readable(string objectGUID, CasUser user)
        {
            CasObject obj = project.Database.ObjectGet(objectGUID);
            if (obj == null)
                return null;
            obj.OwnerProject = project;
            obj.LoadMetadata();
            obj.LoadSecurity();
            return obj;
        }

        /// <summary>
        /// download.aspx?guid=&amp;objectguid=&amp;key=&amp;ofset=&amp;proxy=: the object's file (or its proxy)
        /// from the offset on; one error byte when it can't be given.
        /// </summary>
        private static void download(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            CasUser user = userOfKey(query["key"]);
            byte error = 0;
            string path = null;
            CasObject obj = user == null || query["guid"] != project.GUID ? null : readable(query["objectguid"], user);
            if (user == null)
                error = (byte)CasSynchErr.Authentication;
            else if (obj == null)
                error = (byte)CasSynchErr.ObjectNotFound;
            else if (obj.Security != null && !obj.Security.HasPermission(user, CasPermissionType.Read))
                error = (byte)CasSynchErr.Permission;
            else if (!(query["proxy"] == "1" ? obj.Metadata.GetOneOfProxyPath(ref path) : obj.Metadata.GetOneOfPath(ref path)))
                error = (byte)CasSynchErr.FileNotFound;
            if (error != 0)
            {
                context.Response.ContentLength64 = 1;
                context.Response.OutputStream.WriteByte(error);
                return;
            }
            using (FileStream file = File.OpenRead(path))
            {
                file.Position = Math.Min(file.Length, long.Parse(query["ofset"] ?? "0"));
                context.Response.ContentLength64 = file.Length - file.Position;
                file.CopyTo(context.Response.OutputStream);
            }
        }

        /// <summary>The host's informer: what the library reports goes to the console.</summary>
        private class LogInformer : RealProxy
        {
            public LogInformer() : base(typeof(IApplicationInformer))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (call.MethodName == "WriteLog" || call.MethodName == "ExceptionMessage")
                    Console.WriteLine(call.MethodName + ": " + string.Join(" ", call.InArgs));
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
