// Example host of the MAM.MongoDB plug-in (012_MongoDB). It does the host's part that no program of
// this repo does: a service locator holding 009's thumbnail-database and data-transfer factories, the
// plug-in loaded from its assembly and initialized, the thumbnail database built from the plug-in's
// settings, and its jobs run.
//   mono examples/MongoDBHost/bin/Debug/net48/MongoDBHost.exe [mongodb://127.0.0.1:27018]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Database.DataTransfer;
using Elnenor.Library.Enums;
using Elnenor.MAM.Collections;
using Elnenor.MAM.Plugins;
using Elnenor.MAM.Services;
using MongoDB.Bson;

namespace MongoDBHost
{
    /// <summary>
    /// Loads plug-ins and hands them the service locator with the factories they register with.
    /// </summary>
    public class PluginHost : IPluginHost
    {
        /// <summary>
        /// Plug-ins in the order they were loaded. ShutDown calls each one's ShutDown in that order
        /// and then empties the list, so a second ShutDown reaches none of them.
        /// </summary>
        readonly List<IPlugin> m_Plugins = new List<IPlugin>();

        public PluginHost()
        {
            // Both factories are registered before any plug-in is loaded, because LoadPlugin hands
            // this host, and with it this locator, to each plug-in's Initialize.
            ServiceLocator = new MtsServiceLocator();
            ServiceLocator.RegisterService<IThumbnailDatabaseFactory>(new ThumbnailDatabaseFactory());
            ServiceLocator.RegisterService<IDataTransfererFactory>(new DataTransfererFactory());
        }

        public IServiceLocator ServiceLocator { get; }

        /// <summary>
        /// This host gives its plug-ins no property bag, so a plug-in that reads Properties gets
        /// null.
        /// </summary>
        public IPropertyBag Properties => null;

        /// <summary>
        /// Assembly.LoadFrom throws when the file is missing. Main does not catch that, so the
        /// program then ends with the exception.
        /// </summary>
        public bool LoadModule(string filePath) => LoadModule(Assembly.LoadFrom(filePath));

        public bool LoadModule(Assembly asm)
        {
            bool loaded = false;
            // Every non-abstract type assignable to IPlugin is created through its parameterless
            // constructor, and interfaces count as abstract, so they are skipped. The result is
            // true once any plug-in loads; an assembly with none gives false, which Main ignores.
            foreach (Type type in asm.GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                loaded |= LoadPlugin((IPlugin)Activator.CreateInstance(type));
            return loaded;
        }

        public bool LoadPlugin(IPlugin plugin)
        {
            // Initialize runs before the plug-in is kept. If it throws, the plug-in is not in
            // m_Plugins and ShutDown never reaches it.
            plugin.Initialize(this);
            m_Plugins.Add(plugin);
            return true;
        }

        public void ShutDown()
        {
            foreach (IPlugin plugin in m_Plugins)
                plugin.ShutDown();
            m_Plugins.Clear();
        }

        /// <summary>
        /// The plug-in's default settings, pointed at the server of a mongodb:// URL.
        /// </summary>
        public static string Settings(string defaultConfig, string url, string database)
        {
            var uri = new Uri(url);
            var settings = BsonDocument.Parse(defaultConfig);
            settings["Server"] = uri.Host;
            settings["Port"] = uri.Port;
            settings["Database"] = database;
            return settings.ToJson();
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            // The command-line argument comes first, then the environment variable, then a server
            // on the local machine at port 27018.
            string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ELNENOR_MONGO_URL") ?? "mongodb://127.0.0.1:27018";

            var host = new PluginHost();
            host.LoadModule(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MAM.MongoDB.dll"));
            var factory = host.ServiceLocator.GetService<IThumbnailDatabaseFactory>();
            // Single throws unless loading the plug-in left exactly one builder in this factory.
            // The same holds for the data-transfer factory read on the next line.
            IThumbnailDbBuilder builder = factory.Builders.Single();
            Console.WriteLine("loaded: " + builder.DisplayName + ", transfer: " + host.ServiceLocator.GetService<IDataTransfererFactory>().Builders.Single().DisplayName);

            string config = PluginHost.Settings(builder.GetDefaultConfig(), url, "MAM_Example");
            // The using block disposes the database before host.ShutDown, so no plug-in is shut
            // down while its database is still open.
            using (IThumbnailDatabase db = factory.Create(builder.DbTypeName, config))
            {
                db.Connect();
                // This writes a three-byte thumbnail for object 1 and reads it back, so the next
                // line prints the length of the buffer that was read.
                db.ThumbWrite(1, new CasThumbnail(new byte[] { 1, 2, 3 }) { TimeCode = new CasTimeCode("00:00:01.00") });
                Console.WriteLine("thumbnail of object 1: " + db.ThumbRead(1).Buffer.Length + " bytes");

                var storyboard = new CasStoryboard();
                // Each of the three frames gets a one-byte buffer (0, 1, 2) and a time code
                // (00:00:00.00, 00:00:01.00, 00:00:02.00). The string concatenation gives a valid
                // time code only while i stays below 10.
                for (int i = 0; i < 3; ++i)
                    storyboard.Add(new CasThumbnail(new byte[] { (byte)i }) { TimeCode = new CasTimeCode("00:00:0" + i + ".00"), Type = CasStoryboardType.Interval });
                db.StoryWrite(1, storyboard, true, CasStoryboardType.All);
                Console.WriteLine("storyboard of object 1: " + db.StoryRead(1).Count + " frames");

                using (IDbItemEnumerator<CasThumbnail> thumbnails = db.GetThumbnailsEnumerator())
                {
                    // Open is called before TotalCount is read.
                    thumbnails.Open();
                    Console.WriteLine("thumbnails stored: " + thumbnails.TotalCount);
                }
                // The operands are evaluated left to right, so the thumbnail of object 1 is
                // deleted before its storyboard.
                Console.WriteLine("deleted: " + db.ThumbDelete(1) + " thumbnail, " + db.StoryDelete(1) + " frames");
            }
            host.ShutDown();
            return 0;
        }
    }
}
