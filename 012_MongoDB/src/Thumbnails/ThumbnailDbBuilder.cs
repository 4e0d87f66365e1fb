/*
 * Lets the host offer MongoDB as a thumbnail database. It parses a configuration string into
 * MongoDbSettings and builds a ThumbnailDatabase from it, and supplies default settings and a
 * settings panel from the same defaults used for data transfer.
 */
using Elnenor.Library.Database;
using Elnenor.MAM.UI;


namespace MongoDB.Thumbnails {
    class ThumbnailDbBuilder : IThumbnailDbBuilder {
        public string                       DbTypeName => "MongoDB";
        public string                       DisplayName => "MongoDB";
        public override string              ToString () => DisplayName;

        public string                       GetDefaultConfig()
        {
            return MongoDbSettings.GetDefaultSettings().SerializeToString();
        } // GetDefaultConfig


        // IDatabaseBuilder
        // Build
        //---------------------------------------------------------------------
        public IThumbnailDatabase               Build                               (string configString)
        {
            // The database is returned unconnected; Connect must be called before any read or
            // write.
            return new ThumbnailDatabase(MongoDbSettings.DeserializeFromString(configString));
        } // Build


        // GetSettingsPanel
        //---------------------------------------------------------------------
        public IGenericSettingsPanel        GetSettingsPanel()
        {
            return new UI.CtrlSettings() { DefaultSettings                      = MongoDbSettings.GetDefaultSettings() };
        } // getSettingsPanel
    } // class ThumbnailDbBuilder
} // namespace MongoDB.Thumbnails
