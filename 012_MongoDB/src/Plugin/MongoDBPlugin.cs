/*
 * Plugin entry point. When the host initializes it, it registers the MongoDB thumbnail database
 * builder and the data transfer builder with the host's factories, so MongoDB appears as a choice
 * in both. The builders hold no state; connection details reach them later as configuration
 * strings.
 */
using Elnenor.MAM;
using Elnenor.MAM.Plugins;
using Elnenor.MAM.Services;


using Elnenor.Library.Database;
using MongoDB.Thumbnails;

using Elnenor.Library.Database.DataTransfer;
using MongoDB.DbTransfer;


namespace MongoDB.Plugin {
    public class MongoDBPlugin : IPlugin, IMAMComponent {
        IPluginHost                         m_PluginHost;

        // IPlugin members.
        public string                       Identity                            { get; private set; }
        public string                       Name                                { get; private set; }
        public string                       Description                         { get; private set; }


        // IPlugin methods.
        //---------------------------------------------------------------------
        public MongoDBPlugin()
        {
            Identity                            = "{EBB0494E-5255-4518-915C-9ABB97C282FF}";
            Name                                = "MAM.MongoDB";
            Description                         = "MAM MongoDB plugin";
        } // CTOR


        // Initialize
        //---------------------------------------------------------------------
        public void                         Initialize                          (IPluginHost host)
        {
            m_PluginHost                        = host;

            // Each factory is looked up on its own. If the host does not provide one, that
            // registration is skipped silently and the other still happens.
            IThumbnailDatabaseFactory              dbThumbnailFactory  = host.ServiceLocator.GetService<IThumbnailDatabaseFactory>();
            if (dbThumbnailFactory != null)
                dbThumbnailFactory.RegisterBuilder(new ThumbnailDbBuilder());

            // data transfer builders
            var                                 transfererFactory       = host.ServiceLocator.GetService<IDataTransfererFactory>();
            if (transfererFactory != null)
                transfererFactory.RegisterBuilder(new DataTransfererBuilder());
        } // Initialize


        /// <summary>
        /// Nothing to release: the plugin keeps only the host reference and opens no connections
        /// itself.
        /// </summary>
        public void                         ShutDown()
        {
        } // ShutDown


    } // class MongoDBPlugin
} // namespace MongoDB.Plugin
