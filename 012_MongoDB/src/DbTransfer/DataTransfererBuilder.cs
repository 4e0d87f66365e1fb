/*
 * Lets the host offer MongoDB as a data transfer target. It turns a configuration string into a
 * MongoDBDataTransferer, and supplies a default configuration and a settings panel, both seeded
 * from the MongoDbSettings defaults.
 */
using Elnenor.Library.Database.DataTransfer;
using Elnenor.MAM.UI;


namespace MongoDB.DbTransfer {
    class DataTransfererBuilder : IDataTransfererBuilder {
        public string                               DbTypeName                                  => "MongoDB";
        public string                               DisplayName                                 => "MongoDB";

        public override string                      ToString() => DisplayName;


        // IDataTransfererBuilder
        public IDataTransferer                      Build                                       (string configString)
        {
            // The transferer only stores the parsed settings. Nothing talks to MongoDB until
            // StartTransfer runs its thread, and each section then opens its own
            // ThumbnailDatabase.
            return new MongoDBDataTransferer(MongoDbSettings.DeserializeFromString(configString));
        } // Build


        public string                               GetDefaultConfig()
        {
            return MongoDbSettings.GetDefaultSettings().SerializeToString();
        } // GetDefaultConfig



        // IHasSettingsPanel
        //---------------------------------------------------------------------
        public IGenericSettingsPanel                        GetSettingsPanel()
        {
            return new UI.CtrlSettings() { DefaultSettings                                              = MongoDbSettings.GetDefaultSettings() };
        } // GetGenericSettingsPanel


    } // DataTransfererBuilder

} // namespace MongoDB.DbTransfer
