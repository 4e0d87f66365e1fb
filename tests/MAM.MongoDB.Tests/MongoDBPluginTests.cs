/*
 * Tests the MongoDB thumbnail store as a host program reaches it: the example host loads the
 * plug-in once, its service locator supplies the database and data-transfer factories, and each
 * test works on a database of its own. Settings for every store are built from the builder's
 * default config plus the server address and a database name. Stores are opened and connected
 * before use. The transfer test also creates a PostgreSQL project database, fills its store and
 * copies it into a fresh MongoDB database, then drops it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Elnenor;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Database.DataTransfer;
using Elnenor.Library.Enums;
using Elnenor.MAM.Enums;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDBHost;
using Npgsql;
using Xunit;

namespace MAM.MongoDB.Tests
{
    // Runs against the MongoDB replacement in stubs/ (.ci/run starts it); the address comes from
    // ELNENOR_MONGO_URL. The plug-in is loaded through the example host, as a host program loads it.
    public class MongoDBPluginTests
    {
        /// <summary>
        /// Read once per test run; without the environment variable the tests use a local server.
        /// </summary>
        static readonly string Url = Environment.GetEnvironmentVariable("ELNENOR_MONGO_URL") ?? "mongodb://127.0.0.1:27018";
        /// <summary>
        /// Shared by every test, so the module is loaded once; LoadModule is asserted so a failed
        /// load stops the test at this point.
        /// </summary>
        static readonly PluginHost Host = LoadHost();
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own database name
        /// and finds it empty.
        /// </summary>
        readonly string database = "T" + Guid.NewGuid().ToString("N");

        static PluginHost LoadHost()
        {
            var host = new PluginHost();
            Assert.True(host.LoadModule(typeof(global::MongoDB.Plugin.MongoDBPlugin).Assembly.Location));
            return host;
        }

        /// <summary>
        /// Single throws unless exactly one registered builder has the type name "MongoDB".
        /// </summary>
        static IThumbnailDbBuilder Builder => Host.ServiceLocator.GetService<IThumbnailDatabaseFactory>().Builders.Single(b => b.DbTypeName == "MongoDB");

        string Config(string db) => PluginHost.Settings(Builder.GetDefaultConfig(), Url, db);

        IThumbnailDatabase Open(string db = null)
        {
            // Falls back to the test's own database; Connect is asserted so later failures are not
            // blamed on a missing connection.
            IThumbnailDatabase thumbnails = Host.ServiceLocator.GetService<IThumbnailDatabaseFactory>().Create("MongoDB", Config(db ?? database));
            Assert.True(thumbnails.Connect());
            return thumbnails;
        }

        /// <summary>
        /// The one-byte buffer is what the assertions use to tell stored thumbnails apart.
        /// </summary>
        static CasThumbnail Thumb(byte b, string tc, CasStoryboardType type = CasStoryboardType.Interval) =>
            new CasThumbnail(new byte[] { b }) { TimeCode = new CasTimeCode(tc), Type = type };

        [Fact]
        public void ConnectCreatesCollectionsAndUniqueIndexOnce()
        {
            Open().Dispose();
            // The second connect meets the collections and index already made by the first.
            Open().Dispose();
            var mongo = new MongoClient(Url).GetDatabase(database);
            Assert.Equal(new[] { "Storyboards", "Thumbnails" }, mongo.ListCollectionNames().ToList().OrderBy(n => n));
            var indexes = mongo.GetCollection<BsonDocument>("Thumbnails").Indexes.List().ToList();
            // One unique index on ObjectID after two connects shows that connecting does not add
            // it again.
            Assert.Single(indexes, i => i["name"] == "ObjectID_1" && i.GetValue("unique", false) == true);
            var thumbnails = mongo.GetCollection<BsonDocument>("Thumbnails");
            thumbnails.InsertOne(new BsonDocument { { "_id", "a" }, { "ObjectID", 1 } });
            // A second document with the same ObjectID is refused, so the index really enforces
            // uniqueness.
            Assert.Throws<MongoWriteException>(() => thumbnails.InsertOne(new BsonDocument { { "_id", "b" }, { "ObjectID", 1 } }));
        }

        [Fact]
        public void ThumbnailIsWrittenReadOverwrittenAndDeleted()
        {
            IThumbnailDatabase db = Open();
            Assert.Null(db.ThumbRead(5));
            Assert.True(db.ThumbWrite(5, Thumb(1, "00:00:01.00")));
            Assert.Equal(new byte[] { 1 }, db.ThumbRead(5).Buffer);

            // A new thumbnail for the same object replaces the data of the stored one.
            Assert.True(db.ThumbWrite(5, Thumb(2, "00:00:02.00")));
            CasThumbnail read = db.ThumbRead(5);
            Assert.Equal(new byte[] { 2 }, read.Buffer);
            // Read-back thumbnails carry FromDB, which later deletes and rewrites may rely on.
            Assert.True(read.FromDB);

            // The timecode differs from the stored one, so nothing matches and the count is 0;
            // deletion keys on timecode, not just the object.
            Assert.Equal(0, db.ThumbDelete(5, Thumb(2, "00:00:09.00")));
            Assert.Equal(1, db.ThumbDelete(5, read));
            Assert.Null(db.ThumbRead(5));
            db.ThumbWrite(5, Thumb(3, "00:00:01.00"));
            // ThumbDeleteAll removes by object alone and returns how many went: one here.
            Assert.Equal(1, db.ThumbDeleteAll(5));
        }

        [Fact]
        public void StoryboardIsWrittenReadAndDeleted()
        {
            IThumbnailDatabase db = Open();
            var storyboard = new CasStoryboard();
            storyboard.Add(Thumb(1, "00:00:01.00"));
            storyboard.Add(Thumb(2, "00:00:02.00", CasStoryboardType.Shot));
            storyboard.Add(Thumb(3, "00:00:03.00"));

            // Only frames of the asked type are written; All writes every frame not yet stored.
            Assert.True(db.StoryWrite(7, storyboard, true, CasStoryboardType.Interval));
            // Frames 1 and 3 are Interval; the Shot frame is left out, giving 2.
            Assert.Equal(2, db.StoryRead(7).Count);
            Assert.True(db.StoryWrite(7, storyboard, false, CasStoryboardType.All));
            CasStoryboard read = db.StoryRead(7);
            // Sorted before comparing because the read order is not relied on.
            Assert.Equal(new byte[] { 1, 2, 3 }, Enumerable.Range(0, 3).Select(i => read[i].Buffer[0]).OrderBy(b => b));

            // A chapter thumbnail is deleted by its GUID, another frame by object, timecode and type.
            CasThumbnail chapter = Thumb(4, "00:00:04.00", CasStoryboardType.MAM_STORYBOARD_CHAPTER_THUMB);
            var chapters = new CasStoryboard();
            chapters.Add(chapter);
            Assert.True(db.StoryWrite(7, chapters, false, CasStoryboardType.MAM_STORYBOARD_CHAPTER_THUMB));
            Assert.Equal(1, db.ThumbDelete(7, chapter));
            // Taken from the storyboard read back from the store, so it is deleted as the database
            // holds it.
            CasThumbnail shot = Enumerable.Range(0, 3).Select(i => read[i]).Single(t => t.Type == CasStoryboardType.Shot);
            Assert.Equal(1, db.ThumbDelete(7, shot));

            // Of the four frames written, the chapter and the shot are already gone, so
            // StoryDelete reports the two Interval frames.
            Assert.Equal(2, db.StoryDelete(7));
            // With no frames left, StoryRead returns null rather than an empty storyboard.
            Assert.Null(db.StoryRead(7));
        }

        [Fact]
        public void RewritingALoadedStoryboardOfOneTypeKeepsItsFramesAndOtherTypes()
        {
            IThumbnailDatabase db = Open();
            var storyboard = new CasStoryboard();
            storyboard.Add(Thumb(1, "00:00:01.00"));
            storyboard.Add(Thumb(2, "00:00:02.00", CasStoryboardType.Shot));
            Assert.True(db.StoryWrite(7, storyboard, true, CasStoryboardType.All));

            CasStoryboard read = db.StoryRead(7);
            read.Add(Thumb(3, "00:00:03.00"));
            // The read storyboard holds a stored Interval frame, a stored Shot frame and one new
            // Interval frame; writing only the Interval type must add frame 3 without dropping the
            // stored Interval frame or the Shot frame.
            Assert.True(db.StoryWrite(7, read, true, CasStoryboardType.Interval));
            CasStoryboard again = db.StoryRead(7);
            Assert.Equal(new byte[] { 1, 2, 3 }, Enumerable.Range(0, again.Count).Select(i => again[i].Buffer[0]).OrderBy(b => b));
        }

        [Fact]
        public void ThumbnailsAndStoryboardFramesAreEnumerated()
        {
            IThumbnailDatabase db = Open();
            db.ThumbWrite(1, Thumb(1, "00:00:01.00"));
            db.ThumbWrite(2, Thumb(2, "00:00:01.00"));
            var storyboard = new CasStoryboard();
            for (int i = 0; i < 150; ++i)      // more than the server's first batch
                storyboard.Add(Thumb((byte)i, "00:00:01.00"));
            db.StoryWrite(3, storyboard, true, CasStoryboardType.All);

            // The two plain thumbnails come back once each; storyboard frames are not part of this
            // enumeration.
            Assert.Equal(new[] { 1, 2 }, Enumerate(db.GetThumbnailsEnumerator(), 2).Select(t => t.ObjectID).OrderBy(i => i));
            List<CasThumbnail> frames = Enumerate(db.GetStoryboardThumbnailsEnumerator(), 150);
            Assert.All(frames, t => Assert.Equal(3, t.ObjectID));
            // 150 distinct buffers show every frame arrived once, past the first batch.
            Assert.Equal(150, frames.Select(t => t.Buffer[0]).Distinct().Count());
        }

        /// <summary>
        /// Open must come before TotalCount is read; GetNext returns null at the end, and
        /// CurrentIndex must then equal the total. The using block disposes the enumerator even
        /// when an assertion fails.
        /// </summary>
        static List<CasThumbnail> Enumerate(IDbItemEnumerator<CasThumbnail> items, long total)
        {
            var list = new List<CasThumbnail>();
            using (items)
            {
                items.Open();
                Assert.Equal(total, items.TotalCount);
                for (CasThumbnail t = items.GetNext(); t != null; t = items.GetNext())
                    list.Add(t);
                Assert.Equal(total, items.CurrentIndex);
            }
            return list;
        }

        [Fact]
        public void ProjectThumbnailsAndStoryboardsAreTransferredWithEventsAndCancel()
        {
            // A throwaway PostgreSQL project database, opened as a project; its thumbnails and
            // storyboards go through its own store, the project's THUMBNAIL and STORYBOARD tables.
            var server = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("ELNENOR_PG_CONNECTION")
                ?? "Host=127.0.0.1;Port=5432;Username=elnenor;Password=elnenor;Database=postgres");
            // Only hex digits after a fixed prefix, so the quoted name in the DROP statement needs
            // no escaping.
            string name = "elnenor_test_" + Guid.NewGuid().ToString("N");
            var created = new CasPostgresqlDatabase();
            Assert.Equal(0, created.CreateSqlDatabase(AuthenticationMode.SQLServer, name, server.Host + ":" + server.Port, server.Username,
                server.Password, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "CreateDatabase.sql"), new MtsProgressArg()));
            // Returns the project opened on the new database; its Database property is what
            // Transfer copies from.
            MLProject opened = MLProject.LoadByConnectionString(created.ConnectionString, server.Host, null);
            try
            {
                Transfer(opened.Database);
            }
            finally
            {
                opened.Dispose();
                // Pooled connections stay open after Dispose; clearing the pools lets DROP run,
                // and WITH (FORCE) ends any other sessions still on the database.
                NpgsqlConnection.ClearAllPools();
                using (var connection = new NpgsqlConnection(server.ConnectionString))
                {
                    connection.Open();
                    new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)", connection).ExecuteNonQuery();
                }
            }
        }

        void Transfer(ICasProjectDatabase project)
        {
            IThumbnailDatabase source = project.ThumbnailDatabase;
            Assert.True(source.ThumbWrite(1, Thumb(1, "00:00:01.00")));
            Assert.True(source.ThumbWrite(2, Thumb(2, "00:00:01.00")));
            var storyboard = new CasStoryboard();
            storyboard.Add(Thumb(3, "00:00:05.00", CasStoryboardType.Shot));
            // One Shot frame for object 1 gives the Storyboards section a count of 1.
            Assert.True(source.StoryWrite(1, storyboard, true, CasStoryboardType.All));
            var factory = Host.ServiceLocator.GetService<IDataTransfererFactory>();
            var sections = new List<DatabaseSection> { DatabaseSection.Thumbnails, DatabaseSection.Storyboards };

            string target = "T" + Guid.NewGuid().ToString("N");
            IDataTransferer transferer = factory.Create("MongoDB", Config(target));
            var events = new List<string>();
            var done = new ManualResetEventSlim();
            // The handlers lock the list because the transfer may raise events on another thread;
            // Completed releases the wait below.
            transferer.StatusChanged += (s, status) => { lock (events) events.Add(status.ToString()); if (status == MtsOperationStatus.Completed) done.Set(); };
            transferer.BeginTransferSection += (s, section, total) => { lock (events) events.Add("begin " + section + " " + total); };
            transferer.TransferProgressChanged += (s, section, count) => { lock (events) events.Add(section + " " + count); };
            transferer.EndTransferSection += (s, section, total) => { lock (events) events.Add("end " + section); };
            transferer.StartTransfer(project, sections);
            // Waits at most 30 seconds, so a transfer that never completes fails the test instead
            // of hanging it.
            Assert.True(done.Wait(30000));
            Assert.Equal(MtsOperationResult.Succeded, transferer.Result);
            // Expected order: Running, then for each section its begin with the item count, one
            // progress event per item with a running count, its end, and finally Completed.
            Assert.Equal(new[] { "Running", "begin Thumbnails 2", "Thumbnails 1", "Thumbnails 2", "end Thumbnails",
                                 "begin Storyboards 1", "Storyboards 1", "end Storyboards", "Completed" }, events);
            IThumbnailDatabase copy = Open(target);
            Assert.Equal(new byte[] { 2 }, copy.ThumbRead(2).Buffer);
            Assert.Equal(new byte[] { 1 }, copy.ThumbRead(1).Buffer);
            CasStoryboard frames = copy.StoryRead(1);
            Assert.Equal(1, frames.Count);
            CasThumbnail frame = frames[0];
            Assert.Equal(new byte[] { 3 }, frame.Buffer);
            Assert.Equal(CasStoryboardType.Shot, frame.Type);
            // The copy keeps buffer, type and timecode: the Shot frame at 00:00:05.00 comes back
            // unchanged.
            Assert.Equal("00:00:05.00", frame.TimeCode.ToString());

            // Cancelled at the first section: nothing is copied and the storyboards are skipped.
            target = "T" + Guid.NewGuid().ToString("N");
            // A fresh target and a fresh transferer, so the first transferer's handlers play no
            // part here.
            transferer = factory.Create("MongoDB", Config(target));
            // The same event is reused, so it must be reset or the wait would return at once.
            done.Reset();
            var ended = new List<DatabaseSection>();
            // Cancel is called from inside the first BeginTransferSection, before any item is
            // copied.
            transferer.BeginTransferSection += (s, section, total) => transferer.Cancel();
            transferer.EndTransferSection += (s, section, total) => ended.Add(section);
            transferer.StatusChanged += (s, status) => { if (status == MtsOperationStatus.Completed) done.Set(); };
            transferer.StartTransfer(project, sections);
            Assert.True(done.Wait(30000));
            Assert.Equal(MtsOperationResult.Cancelled, transferer.Result);
            // Thumbnails still gets its end event; Storyboards never begins, so it is the only
            // section ended.
            Assert.Equal(DatabaseSection.Thumbnails, Assert.Single(ended));
            Assert.Null(Open(target).ThumbRead(1));
        }

        [Fact]
        public void SettingsAreSavedAndReadBackByTheSettingsPage()
        {
            var panel = Builder.GetSettingsPanel();
            string saved = "{ \"Server\" : \"db.example\", \"Port\" : 27100, \"Database\" : \"MAM\", \"Authenticate\" : true, \"UserName\" : \"u\", \"Password\" : \" p \" }";
            panel.LoadSettingsFromString(saved);
            // Comparing as BSON documents ignores spacing and key order; the password keeps its
            // surrounding spaces through the round trip.
            Assert.Equal(BsonDocument.Parse(saved), BsonDocument.Parse(panel.GetSettingsString()));

            // Without authentication the credentials are neither read nor written.
            panel = Builder.GetSettingsPanel();
            panel.LoadSettingsFromString(saved.Replace("true", "false"));
            // Authenticate itself is dropped along with the user name and password, leaving only
            // server, port and database.
            Assert.Equal(BsonDocument.Parse("{ \"Server\" : \"db.example\", \"Port\" : 27100, \"Database\" : \"MAM\" }"), BsonDocument.Parse(panel.GetSettingsString()));
            panel.LoadSettingsFromString("");
            // An empty string gives the builder's default config.
            Assert.Equal(BsonDocument.Parse(Builder.GetDefaultConfig()), BsonDocument.Parse(panel.GetSettingsString()));
        }
    }
}
