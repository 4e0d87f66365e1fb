/*
 * Holds the connection settings for a MongoDB server and converts them to and from a JSON string
 * built as a BSON document. Serializing always writes server, port and database, and writes
 * credentials only when Authenticate is true. Deserializing reads back whichever keys are present
 * and leaves absent ones at their defaults.
 */
using MongoDB.Bson;

namespace MongoDB
{
    class MongoDbSettings
    {
        public string ServerAddress { set; get; }

        public int PortNo { set; get; }

        public string DatabaseName { set; get; }

        public bool Authenticate { set; get; }

        public string UserName { set; get; }

        public string Password { set; get; }

        /// <summary>
        /// In the defaults, Authenticate stays false and the credentials stay null.
        /// </summary>
        public static MongoDbSettings GetDefaultSettings()
        {
            return new MongoDbSettings
            {
                ServerAddress = "localhost",
                PortNo = 27017,
                DatabaseName = "MAM_ProjectDatabase"
            };
        }

        #region Serialization

        public string SerializeToString()
        {
            MongoDB.Bson.BsonDocument bsd = new MongoDB.Bson.BsonDocument();
            bsd.Add("Server", ServerAddress);
            bsd.Add("Port", PortNo);
            bsd.Add("Database", DatabaseName);
            // When this is false, the Authenticate key and both credentials are left out entirely,
            // so a round trip yields null UserName and Password.
            if (Authenticate)
            {
                bsd.Add("Authenticate", Authenticate);
                bsd.Add("UserName", UserName);
                bsd.Add("Password", Password);
            }

            return bsd.ToJson();
        }

        public static MongoDbSettings DeserializeFromString(string strSettings)
        {
            MongoDbSettings mds = new MongoDbSettings();
            MongoDB.Bson.BsonDocument bsd = MongoDB.Bson.BsonDocument.Parse(strSettings);
            MongoDB.Bson.BsonValue val;
            if (bsd.TryGetValue("Server", out val))
            {
                mds.ServerAddress = val.AsString;
            }
            if (bsd.TryGetValue("Port", out val))
            {
                // AsInt32 throws if Port was stored as another BSON type, such as a double.
                mds.PortNo = val.AsInt32;
            }
            if (bsd.TryGetValue("Database", out val))
            {
                mds.DatabaseName = val.AsString;
            }
            if (bsd.TryGetValue("Authenticate", out val))
            {
                // A BSON null reads as false instead of throwing.
                mds.Authenticate =  val.IsBsonNull?false:val.AsBoolean;
            }
            // Credentials in the string are ignored unless Authenticate was present and true.
            if (mds.Authenticate)
            {
                if (bsd.TryGetValue("UserName", out val))
                {
                    mds.UserName = val.AsString;
                }
                if (bsd.TryGetValue("Password", out val))
                {
                    mds.Password = val.AsString;
                }
            }
            return mds;
        }
        #endregion
    }
}
