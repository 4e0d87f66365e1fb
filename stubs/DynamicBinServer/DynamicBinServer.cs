// Stand-in for the remote dynamic bin (watch-folder) service: an HTTP server on 127.0.0.1 and the
// port given (DynamicBinServer.exe PORT [USER PASSWORD]) that answers the JSON calls of 009's
// RemoteDynamicBinWatcherManager/RemoteDynamicBinWatcher under /api/. A registered project is opened
// from the connection string it sends, and its bins are watched here, in service mode, by 009's own
// CasDynamicBinWatcherManager, so new files become assets in the project's database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using DynamicBinService.Common;
using DynamicBinService.Models;
using Elnenor.Library;
using Elnenor.MAM.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DynamicBinServer
{
    public static class Program
    {
        private class Registered
        {
            public MLProject Project;
            public CasDynamicBinWatcherManager Watchers;
        }

        private static readonly Dictionary<string, Registered> projects = new Dictionary<string, Registered>();

        public static void Main(string[] args)
        {
            ServiceLocator.RegisterService<IApplicationInformer>((IApplicationInformer)new LogInformer().GetTransparentProxy());
            ServiceLocator.RegisterService<IDynamicBinWatcherFactory>(new DefaultDynamicBinWatcherFactory(true));
            string user = args.Length > 2 ? args[1] : null, password = args.Length > 2 ? args[2] : null;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/api/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string method = context.Request.Url.AbsolutePath.Substring("/api/".Length);
                object reply;
                if (user != null && context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
                {
                    context.Response.StatusCode = 401;
                    reply = "not authorized";
                }
                else
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    try
                    {
                        lock (projects)
                            reply = answer(method, JObject.Parse(body));
                    }
                    catch (Exception e)
                    {
                        reply = new APIResponseMessage { IsSuccess = false, Message = e.Message };
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static object answer(string method, JObject request)
        {
            string guid = (string)request["ProjectGUID"];
            Registered registered;
            projects.TryGetValue(guid ?? "", out registered);
            switch (method)
            {
                case "AddProject":
                    MAMProjectItem item = request.ToObject<MAMProjectItem>();
                    if (registered != null)
                        return ok();
                    MLProject project = MLProject.LoadByConnectionString(item.DbSettings.FullConnectionString, null, item.ProjectGUID);
                    if (project == null)
                        return failed("The project can't be opened: " + item.ProjectName);
                    project.CurrentUser = project.Database.UserGet(item.ProjectUserId);
                    CasDynamicBinWatcherManager watchers = new CasDynamicBinWatcherManager(project);
                    project.DynamicBinMngr = watchers;
                    projects[guid] = new Registered { Project = project, Watchers = watchers };
                    return ok();
                case "IsProjectRegistered":
                    return new APIResponseMessage<bool> { IsSuccess = true, Data = registered != null };
            }
            if (registered == null)
                return failed("The project is not registered: " + guid);
            int binID = (int?)request["BinId"] ?? 0;
            IDynamicBinWatcher watcher = registered.Watchers.AllWatchers[binID] as IDynamicBinWatcher;
            switch (method)
            {
                case "RemoveProject":
                    registered.Watchers.Dispose();
                    registered.Project.Dispose();
                    projects.Remove(guid);
                    return ok();
                case "ChangeProjectUser":
                    registered.Project.CurrentUser = registered.Project.Database.UserGet((string)request["ProjectUserId"]);
                    return ok();
                case "ReloadProject":
                case "ReloadProjectSettings":
                    registered.Project.Load();
                    return ok();
                case "ManagerAddBin":
                    CasObject bin = registered.Project.Database.ObjectGet(binID);
                    if (bin == null)
                        return failed("No bin " + binID);
                    bin.OwnerProject = registered.Project;
                    bin.LoadMetadata();
                    registered.Watchers.Add(bin, (string)request["DirectoryPath"], (bool)request["CheckPath"]);
                    return registered.Watchers.AllWatchers.ContainsKey(binID) ? ok() : failed("The folder can't be watched: " + request["DirectoryPath"]);
                case "ManagerRemoveBin":
                    if (watcher != null)
                        registered.Watchers.Remove(watcher.OwnerObject);
                    return ok();
                case "ManagerIndexFileExists":
                    return new APIResponseMessage<bool> { IsSuccess = true, Data = registered.Watchers.IndexFileExists((string)request["FileSignature"]) };
            }
            if (watcher == null)
                return failed("The bin is not watched: " + binID);
            switch (method)
            {
                case "WatcherSetPath":
                    watcher.SetPath((string)request["DirectoryPath"]);
                    return ok();
                case "WatcherScan":
                    watcher.Scan();
                    return ok();
                case "WatcherStopScanning":
                    watcher.StopScanning();
                    return ok();
                case "WatcherStartWatching":
                    watcher.StartWatching();
                    return watcher.IsWatching ? ok() : failed("The folder can't be watched: " + watcher.TargetFolderPath);
                case "WatcherStopWatching":
                    watcher.StopWatching();
                    return ok();
                case "GetBinInfo":
                    return new APIResponseMessage<BinInfo>
                    {
                        IsSuccess = true,
                        Data = new BinInfo { IsWatching = watcher.IsWatching, IsScanning = watcher.IsScaning, QueueCount = watcher.QueuePaths.Count, IndexCount = watcher.IndexFiles.Count }
                    };
            }
            return failed("Unknown method " + method);
        }

        private static APIResponseMessage ok()
        {
            return new APIResponseMessage { IsSuccess = true };
        }

        private static APIResponseMessage failed(string message)
        {
            return new APIResponseMessage { IsSuccess = false, Message = message };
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
