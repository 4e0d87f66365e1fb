/*
 * Integration tests for the project database layer against a live PostgreSQL server. Each test
 * builds a PgProject, which creates a uniquely named database from the SQL script, opens it as an
 * MLProject and drops it on Dispose, so no test sees another's rows. Most checks go through
 * PgProject.Db, the project's ICasProjectDatabase, and read stored state back with fresh queries
 * rather than in-memory objects. Other tests go through CasSearch, ProjectInfo, the thumbnail
 * database and the request manager. Every test needs the server named by ELNENOR_PG_CONNECTION, or
 * the local default, with rights to create and drop databases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Elnenor.Extensions;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM.Services;
using Moq;
using Npgsql;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// A new project database on the PostgreSQL server of ELNENOR_PG_CONNECTION, made by
    /// CasPostgresqlDatabase.CreateSqlDatabase with sql/CreateDatabase.sql and opened as a project;
    /// dropped again on Dispose.
    /// </summary>
    public sealed class PgProject : IDisposable
    {
        /// <summary>
        /// Points at the server's maintenance database, not a project one. It is parsed for host,
        /// port and credentials when creating the project, and used for the connection that drops
        /// it, since PostgreSQL cannot drop the database a session is connected to.
        /// </summary>
        public static readonly string Server = Environment.GetEnvironmentVariable("ELNENOR_PG_CONNECTION")
            ?? "Host=127.0.0.1;Port=5432;Username=elnenor;Password=elnenor;Database=postgres";

        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so the name is only lowercase
        /// letters, digits and underscores, and differs per instance.
        /// </summary>
        public readonly string Name = "elnenor_test_" + Guid.NewGuid().ToString("N");
        public readonly CasPostgresqlDatabase Database = new CasPostgresqlDatabase();
        /// <summary>
        /// CreateSqlDatabase's return code; the first test expects 0 after a successful create and
        /// 1 when the name is already taken.
        /// </summary>
        public readonly int CreateResult;
        public readonly MLProject Project;

        public PgProject()
        {
            NpgsqlConnectionStringBuilder server = new NpgsqlConnectionStringBuilder(Server);
            // The server is passed as "host:port". The script is looked up under the test output
            // directory, so sql/CreateDatabase.sql has to be copied there.
            CreateResult = Database.CreateSqlDatabase(AuthenticationMode.SQLServer, Name, server.Host + ":" + server.Port,
                server.Username, server.Password, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "CreateDatabase.sql"), new MtsProgressArg());
            // Must follow CreateSqlDatabase, because Database.ConnectionString is read only after
            // that call has created the database.
            Project = MLProject.LoadByConnectionString(Database.ConnectionString, server.Host, null);
        }

        public ICasProjectDatabase Db { get { return Project.Database; } }

        /// <summary>A saved object of the given type under parent (the project when null).</summary>
        public CasObject Add(string name, CasObjectType type, CasObject parent = null)
        {
            // A null parent falls back to the project, so objects land at top level. Save is
            // asserted here, so a failed insert stops the test at the call site.
            CasObject obj = new CasObject(name) { OwnerProject = Project, ParentObject = parent ?? Project, ObjectType = type };
            Assert.True(obj.Save());
            return obj;
        }

        public CasObject Reload(int objectID)
        {
            // Reads the row again by ID, so callers assert on what was persisted, not on the
            // object they still hold. The project is attached before LoadMetadata runs.
            CasObject obj = Db.ObjectGet(objectID);
            obj.OwnerProject = Project;
            obj.LoadMetadata();
            return obj;
        }

        /// <summary>
        /// Order matters. The project is disposed first and ClearAllPools closes pooled idle
        /// connections; WITH (FORCE) then ends any session still open. IF EXISTS keeps Dispose from
        /// throwing when creation never happened.
        /// </summary>
        public void Dispose()
        {
            if (Project != null)
                Project.Dispose();
            NpgsqlConnection.ClearAllPools();
            using (NpgsqlConnection connection = new NpgsqlConnection(Server))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)", connection).ExecuteNonQuery();
            }
        }
    }

    public class ProjectDatabaseTests
    {
        /// <summary>
        /// A fresh database reports 0 and opens as an object of type Project. Creating it again
        /// under the same name must report 1.
        /// </summary>
        [Fact]
        public void CreateProjectDatabaseAndOpenIt()
        {
            using (PgProject p = new PgProject())
            {
                Assert.Equal(0, p.CreateResult);
                Assert.NotNull(p.Project);
                Assert.Equal(CasObjectType.Project, p.Project.ObjectType);
                NpgsqlConnectionStringBuilder server = new NpgsqlConnectionStringBuilder(PgProject.Server);
                // the name is taken now: any failure of CREATE DATABASE is reported as 1
                Assert.Equal(1, new CasPostgresqlDatabase().CreateSqlDatabase(AuthenticationMode.SQLServer, p.Name, server.Host + ":" + server.Port,
                    server.Username, server.Password, "unused.sql", new MtsProgressArg()));
            }
        }

        /// <summary>
        /// Walks one asset through the object lifecycle: create in a bin, read back by ID and by
        /// GUID, rename, copy, move, soft delete, then hard delete.
        /// </summary>
        [Fact]
        public void ObjectsAreAddedRenamedMovedAndDeleted()
        {
            using (PgProject p = new PgProject())
            {
                CasObject bin = p.Add("Bin A", CasObjectType.Bin);
                CasObject other = p.Add("Bin B", CasObjectType.Bin);
                CasObject asset = p.Add("Clip", CasObjectType.Asset, bin);

                CasObject read = p.Reload(asset.ObjectID);
                Assert.Equal("Clip", read.ObjectName);
                Assert.Equal(bin.ObjectID, p.Db.ObjectGetParentID(asset.ObjectID));
                // Lookup by GUID must resolve to the same row as lookup by ID.
                Assert.Equal(asset.ObjectID, p.Db.ObjectGet(asset.GUID).ObjectID);

                // A rename is done by writing the Elnenor_Name metadata item and saving. The
                // reload then shows it as ObjectName, and the name-and-parent lookup finds it
                // under the new name.
                read.Metadata.AddItem(CFields.Elnenor_Name, "Clip renamed");
                Assert.True(read.Save());
                Assert.Equal("Clip renamed", p.Reload(asset.ObjectID).ObjectName);
                Assert.Equal(asset.ObjectID, p.Db.ObjectGetByNameAndParentObjectID("Clip renamed", bin.ObjectID).ObjectID);

                // The saved copy gets its own ID but keeps the renamed name. It is deleted at once
                // so it does not count in the deleted and child totals checked below.
                CasObject copy = read.Copy(true, false);
                Assert.True(copy.Save());
                Assert.NotEqual(asset.ObjectID, copy.ObjectID);
                Assert.Equal("Clip renamed", p.Reload(copy.ObjectID).ObjectName);
                Assert.True(copy.Delete(true));

                // After the move, the parent ID points at the other bin and the first bin has no
                // children left.
                Assert.True(read.MoveTo(other));
                Assert.Equal(other.ObjectID, p.Db.ObjectGetParentID(asset.ObjectID));
                Assert.Equal(0, p.Db.ObjectGetChildCount(bin.ObjectID));

                // Delete(false) leaves the object counted as deleted while removing it from its
                // bin's children. The later Delete(true) removes the row and its Elnenor_Name
                // metadata, so both lookups return null.
                Assert.True(read.Delete(false));
                Assert.Equal(1, p.Db.ObjectGetDeletedObjectsCount());
                Assert.Equal(0, p.Db.ObjectGetChildCount(other.ObjectID));
                Assert.True(read.Delete(true));
                Assert.Null(p.Db.ObjectGet(asset.ObjectID));
                Assert.Null(p.Db.MetadataGet(asset.ObjectID, CFields.Elnenor_Name));
            }
        }

        /// <summary>
        /// Check-out bookkeeping is per object. CheckAdd records the user, CheckOutGet returns that
        /// user's ID, and after CheckDelete and CheckIn it returns null.
        /// </summary>
        [Fact]
        public void CheckOutCheckInAndVersions()
        {
            using (PgProject p = new PgProject())
            {
                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                CasUser user = new CasUser { UserID = Guid.NewGuid().ToString(), Username = "editor" };
                Assert.True(p.Db.CheckAdd(asset, user));
                Assert.True(p.Db.CheckOut(asset));
                Assert.Equal(user.UserID, p.Db.CheckOutGet(asset));
                Assert.True(p.Db.CheckDelete(asset, user));
                Assert.True(p.Db.CheckIn(asset));
                Assert.Null(p.Db.CheckOutGet(asset));

                // The -1 argument is passed as is. The returned table's first row carries the new
                // version's ID, which the restore below needs.
                DataTable version = p.Db.CreateVersion(VersionType.MetadataVersion, "editor", asset, -1);
                int versionID = Convert.ToInt32(version.Rows[0]["ID"]);
                Assert.Equal(1, p.Db.VersionsCount(asset.ObjectID, VersionType.MetadataVersion));
                CasObject read = p.Reload(asset.ObjectID);
                // The snapshot was taken while the name was "Clip". Renaming to "Changed" and then
                // restoring must bring "Clip" back, which shows the restore rewrites stored
                // metadata. This Save's result is not asserted.
                read.Metadata.AddItem(CFields.Elnenor_Name, "Changed");
                read.Save();
                p.Db.RestoreMetadataSnapshot(versionID, asset.ObjectID, false);
                Assert.Equal("Clip", p.Reload(asset.ObjectID).ObjectName);
            }
        }

        [Fact]
        public void MetadataIsKeptPerLanguage()
        {
            using (PgProject p = new PgProject())
            {
                // Multi-language is switched on before any metadata is written. The two items
                // below differ only in LanguageIndex, and both must be kept.
                p.Project.ProjectInfo.SetValue(MtsProjectPropertyKeys.EnableMultiLanguages, true);
                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                CasField text = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = CasFieldType.Text };
                text.Names[0] = "Summary";
                // FieldAdd fills in text.ID, which the metadata items and the lookups below depend
                // on.
                Assert.True(p.Db.FieldAdd(text));
                CasMetadataItem english = new CasMetadataItem(text, "good morning") { ObjectID = asset.ObjectID, LanguageIndex = 0 };
                CasMetadataItem second = new CasMetadataItem(text, "guten Morgen") { ObjectID = asset.ObjectID, LanguageIndex = 1 };
                Assert.True(p.Db.MetadataAdd(english));
                Assert.True(p.Db.MetadataAdd(second));
                // Each language index returns its own value. For example, index 1 yields "guten
                // Morgen", not the index 0 text.
                Assert.Equal("good morning", p.Db.MetadataGet(asset.ObjectID, text.ID, 0).Value);
                Assert.Equal("guten Morgen", p.Db.MetadataGet(asset.ObjectID, text.ID, 1).Value);
            }
        }

        [Fact]
        public void FieldsUnitsDefinitionPackagesAndFieldSecurity()
        {
            using (PgProject p = new PgProject())
            {
                // DataTable.Columns.Add(name) makes string columns, so the ID 7 and factor 0.001
                // are stored in the row as text. UnitAdd has to accept that form.
                DataTable units = new DataTable();
                foreach (string column in new[] { "ID", "Name", "Description", "Category", "Primary", "IsSystemUnit", "Factor" })
                    units.Columns.Add(column);
                units.Rows.Add(7, "ms", "millisecond", 2, false, false, 0.001);
                Assert.True(p.Db.UnitAdd(units));
                Assert.Equal("ms", p.Db.UnitGet(7).Name);

                // The field refers to unit 7 by ID. FieldGet by GUID must then return the joined
                // unit with its factor of 0.001.
                CasField duration = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = CasFieldType.Number, UnitID = 7 };
                duration.Names[0] = "Duration";
                Assert.True(p.Db.FieldAdd(duration));
                CasField read = p.Db.FieldGet(duration.GUID);
                Assert.Equal(duration.ID, read.ID);
                Assert.Equal("Duration", read.Names[0]);
                Assert.Equal(0.001, read.Unit.Factor);

                MtsFieldDefinitionPackage package = new MtsFieldDefinitionPackage(0, "Genres", MtsDefPackageContentType.String, MtsDefPackageType.Local, false);
                Assert.True(p.Db.FieldDefPackagesAdd(package));
                Assert.True(p.Db.FieldDefinitionAdd(new MtsFieldDefinition { OwnerPackage = package, Value = "News" }));
                // A second definition with the same value in the same package is refused, so the
                // reload below finds a single "News".
                Assert.False(p.Db.FieldDefinitionAdd(new MtsFieldDefinition { OwnerPackage = package, Value = "News" }));
                // Fills package.Definitions in place rather than returning a list.
                p.Db.FieldDefinitionsGet(package);
                Assert.Single(package.Definitions);

                string userID = Guid.NewGuid().ToString();
                // Security is stored per field and user pair. Read true with Edit false must come
                // back unchanged, which checks that each flag is stored separately.
                p.Db.FieldSecuritySet(new CasFieldSecurity(duration.ID, userID) { Read = true, Edit = false, Delete = false });
                CasFieldSecurity security = p.Db.FieldSecurityGet(duration.ID, userID);
                Assert.True(security.Read);
                Assert.False(security.Edit);
            }
        }

        [Fact]
        public void CategoriesAreAssignedToObjects()
        {
            using (PgProject p = new PgProject())
            {
                CasCategory news = new CasCategory { ParentCategory = p.Project.ProjectRootCategory, Color = Color.Red };
                news.Names[0] = "News";
                // CategoryAdd assigns news.ID. CategoriesGetAll then repopulates the root's
                // ChildCategories in place, where the new category must appear with its name.
                Assert.True(p.Db.CategoryAdd(news));
                p.Db.CategoriesGetAll(p.Project.ProjectRootCategory);
                Assert.Contains(p.Project.ProjectRootCategory.ChildCategories, c => c.ID == news.ID && c.Names[0] == "News");

                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                // Assignments are taken from the asset's Categories list. CategoriesIsUsed becomes
                // true once they are written, and CategoriedObjectsGetCategories reloads them into
                // that same list.
                asset.Categories = new System.Collections.ArrayList { new CasObjectCategory(news.ID, true) };
                p.Db.CategoriedObjectsAddCategories(asset);
                Assert.True(p.Db.CategoriesIsUsed(news.ID));
                p.Db.CategoriedObjectsGetCategories(asset, false);
                Assert.Equal(news.ID, ((CasObjectCategory)asset.Categories[0]).ID);
            }
        }

        [Fact]
        public void UsersGroupsPermissionsAndAuthentication()
        {
            using (PgProject p = new PgProject())
            {
                CasUser editor = new CasUser { Username = "editor", Password = "secret", FullName = "An Editor", SecurityLevel = CasSecurityLevel.User };
                CasUser guest = new CasUser { Username = "guest", Password = "guest", SecurityLevel = CasSecurityLevel.User };
                Assert.True(p.Db.UserAdd(editor));
                Assert.True(p.Db.UserAdd(guest));
                // A second user named "editor" is refused, even with a different password.
                Assert.False(p.Db.UserAdd(new CasUser { Username = "editor", Password = "x" }));
                Assert.Equal(editor.UserID, p.Db.UserGetByUserName("editor").UserID);
                // The stored password reads back as given. The name and password lookup returns
                // the user only for the matching password and null otherwise.
                Assert.Equal("secret", p.Db.UserGet(editor.UserID).Password);
                Assert.Equal(editor.UserID, p.Db.UserGet("editor", "secret").UserID);
                Assert.Null(p.Db.UserGet("editor", "wrong"));

                CasGroup group = new CasGroup { GroupName = "Editors" };
                group.GroupUsers.Add(editor);
                Assert.True(p.Db.GroupAddWithUsers(group));
                // The group is saved together with its members, so the editor's memberships list
                // "Editors".
                Assert.Equal("Editors", p.Db.UserMemberOf(editor)[0].GroupName);
                CasUserCollection page = new CasUserCollection();
                // Expects 2 back and guest as the first entry, although "editor" sorts before
                // "guest" by Username. The test therefore pins how the arguments 1 and 2 and the
                // sort column select the page.
                Assert.Equal(2, p.Db.UsersGetAll(page, "", 1, 2, "Username"));
                Assert.Equal("guest", page[0].Username);

                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                // The permission is granted to the group, not to a user. The editor passes Edit
                // through membership and gets 1, while the guest, in no group, gets 0.
                Assert.True(p.Db.AddPermission(new CasPermission(asset.ObjectID, group.GroupID, true, true, false, true, false, false, false, false)));
                Assert.Equal(1, p.Project.Authenticate(new CasAuthenticateParam(asset, CasPermissionType.Edit, true, false, true) { User = editor }));
                Assert.Equal(0, p.Project.Authenticate(new CasAuthenticateParam(asset, CasPermissionType.Edit, true, false, true) { User = guest }));
            }
        }

        [Fact]
        public void ObjectAndProjectProperties()
        {
            using (PgProject p = new PgProject())
            {
                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                // Object properties are keyed by the object ID as a string. Values may be strings
                // or byte arrays, and the byte array comes back byte for byte from the full
                // property map.
                string id = asset.ObjectID.ToString();
                Assert.True(p.Db.ObjectPropertiesSet(id, "Origin", "camera 2"));
                Assert.True(p.Db.ObjectPropertiesSet(id, "Raw", new byte[] { 1, 2, 3 }));
                Assert.Equal("camera 2", p.Db.ObjectPropertiesGet(id, "Origin"));
                Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])p.Db.ObjectPropertiesGetAll(id)["Raw"]);
                Assert.Equal(asset.ObjectID, p.Db.ObjectGetByPropertiesValue("Origin", "camera 2").ObjectID);
                // Writing an empty string clears the property, so the read below returns null
                // rather than "".
                p.Db.ObjectPropertiesSet(id, "Origin", "");
                Assert.Null(p.Db.ObjectPropertiesGet(id, "Origin"));

                p.Project.ProjectInfo.SetValue("Owner", "newsroom");
                p.Project.ProjectInfo.SetValue("Flag", true);
                p.Project.ProjectInfo.SetValue("Count", 42);
                // Values of three types are written and saved, then read by a second MLProject on
                // the same connection string. Typed getters must return "newsroom", true and 42.
                Assert.True(p.Project.ProjectInfo.SaveToDatabase());
                MLProject reopened = MLProject.LoadByConnectionString(p.Database.ConnectionString, null, null);
                Assert.Equal("newsroom", reopened.ProjectInfo.GetStrValue("Owner"));
                Assert.True(reopened.ProjectInfo.GetBooleanValue("Flag"));
                Assert.Equal(42, reopened.ProjectInfo.GetIntValue("Count"));
                // The reopened project is outside the using block, so it is disposed here before
                // the test goes on.
                reopened.Dispose();

                // a saved search profile comes back with both values of its Between criterion
                CasField takes = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = CasFieldType.Number };
                takes.Names[0] = "Takes";
                Assert.True(p.Db.FieldAdd(takes));
                // Saves one Between criterion on the new number field under a profile name, and
                // loads it back by that name.
                p.Project.SaveSearchCriterias("Takes 2-5", new List<CasCriteria> { new CasCriteria { Field = takes, CriteriaType = CasCriteriaType.Between, FirstValue = 2, SecondValue = 5 } });
                CasCriteria profile = Assert.Single(p.Project.LoadSearchCriterias("Takes 2-5"));
                // Joining the two values into a string lets the check pass whether they come back
                // as numbers or text; 2 and 5 give "2-5" either way.
                Assert.Equal("2-5", profile.FirstValue + "-" + profile.SecondValue);
            }
        }

        [Fact]
        public void ThumbnailsAndStoryboardsThroughTheThumbnailDatabase()
        {
            using (PgProject p = new PgProject())
            using (Bitmap image = new Bitmap(8, 8))
            using (MemoryStream png = new MemoryStream())
            {
                // An 8 by 8 bitmap saved as PNG gives real image bytes. The thumbnail round trip
                // must return exactly these bytes.
                image.Save(png, ImageFormat.Png);
                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                // Thumbnails and storyboards go through the database's ThumbnailDatabase, not
                // through the project's Db.
                IThumbnailDatabase thumbs = p.Database.ThumbnailDatabase;
                Assert.True(thumbs.ThumbWrite(asset.ObjectID, new CasThumbnail(png.ToArray())));
                Assert.Equal(png.ToArray(), thumbs.ThumbRead(asset.ObjectID).Buffer);

                CasStoryboard story = new CasStoryboard();
                // Two frames at one and two seconds with different types, so the order and type of
                // each frame can be checked after rewrites.
                story.Add(new CasThumbnail(png.ToArray(), new CasTimeCode("00:00:01.00")) { GUID = Guid.NewGuid().ToString(), Type = CasStoryboardType.Auto });
                story.Add(new CasThumbnail(png.ToArray(), new CasTimeCode("00:00:02.00")) { GUID = Guid.NewGuid().ToString(), Type = CasStoryboardType.Manual });
                Assert.True(thumbs.StoryWrite(asset.ObjectID, story, true, CasStoryboardType.All));
                Assert.Equal(2, thumbs.StoryRead(asset.ObjectID).Count);
                // rewriting the loaded storyboard with bDelOld keeps each frame once
                Assert.True(thumbs.StoryWrite(asset.ObjectID, thumbs.StoryRead(asset.ObjectID), true, CasStoryboardType.All));
                CasStoryboard stored = thumbs.StoryRead(asset.ObjectID);
                Assert.Equal(2, stored.Count);
                // After the rewrite, the frames keep their order and types, Auto first and Manual
                // second.
                Assert.Equal(CasStoryboardType.Auto, stored[0].Type);
                Assert.Equal(CasStoryboardType.Manual, stored[1].Type);
                // StoryDelete leaves one frame, and which one is not asserted. StoryDeleteAll
                // reports 1 and StoryRead then returns null rather than an empty storyboard.
                thumbs.StoryDelete(asset.ObjectID);
                Assert.Equal(1, thumbs.StoryRead(asset.ObjectID).Count);
                Assert.Equal(1, thumbs.StoryDeleteAll(asset.ObjectID));
                Assert.Null(thumbs.StoryRead(asset.ObjectID));
            }
        }

        [Fact]
        public void SearchThroughThePostgreSqlBuilder()
        {
            using (PgProject p = new PgProject())
            {
                CasObject asset = p.Add("Harbour at night", CasObjectType.Asset);
                // Add saved the asset before its type was set, so it is saved again as a video.
                // Without that, the videos-only search would not find it.
                asset.AssetType = CasObjectType.Video;
                asset.Save();
                CasObject market = p.Add("Market", CasObjectType.Asset);
                market.AssetType = CasObjectType.Video;
                market.Save();
                CasSearch search = new CasSearch { InputText = "harbour", CriteriaList = new System.Collections.ArrayList(), ProjectsToSearch = new CasObjectCollection { p.Project } };
                search.Options.SearchVideos = true;
                // The lowercase text "harbour" must match "Harbour at night" and not "Market";
                // only videos are searched.
                search.Search();
                Assert.Single(search.ResultList);
                Assert.Equal(asset.ObjectID, search.ResultList[0].ObjectID);

                CasCategory night = new CasCategory { ParentCategory = p.Project.ProjectRootCategory };
                night.Names[0] = "Night";
                Assert.True(p.Db.CategoryAdd(night));
                asset.Categories = new System.Collections.ArrayList { new CasObjectCategory(night.ID, true) };
                p.Db.CategoriedObjectsAddCategories(asset);
                // A category search lists the category IDs to match and finds only the asset
                // assigned to "Night".
                search = new CasSearch { SearchType = CasSearchType.Category, CategoryList = new System.Collections.ArrayList { night.ID },
                    CriteriaList = new System.Collections.ArrayList(), ProjectsToSearch = new CasObjectCollection { p.Project } };
                search.Options.SearchVideos = true;
                search.Search();
                Assert.Equal(asset.ObjectID, Assert.Single(search.ResultList).ObjectID);

                // only the asset without a category is found
                CasObject ferry = p.Add("Ferry", CasObjectType.Asset);
                ferry.AssetType = CasObjectType.Video;
                ferry.Save();
                ferry.Categories = new System.Collections.ArrayList { new CasObjectCategory(night.ID, true) };
                p.Db.CategoriedObjectsAddCategories(ferry);
                search = new CasSearch { SearchType = CasSearchType.Category, SearchForNonCategorizedObjects = true, CategoryList = new System.Collections.ArrayList(),
                    CriteriaList = new System.Collections.ArrayList(), ProjectsToSearch = new CasObjectCollection { p.Project } };
                search.Options.SearchVideos = true;
                search.Search();
                Assert.Equal(market.ObjectID, Assert.Single(search.ResultList).ObjectID);
            }
        }

        [Fact]
        public void SearchInABinWithEveryObjectTypeDeletedAndMasterAssets()
        {
            using (PgProject p = new PgProject())
            {
                // One asset is in the bin and another matching one is at project level. With every
                // type and the deleted, master and specific-bin options on, the search must still
                // return only the asset in the bin given in BinsToSearch.
                CasObject bin = p.Add("Rushes", CasObjectType.Bin);
                CasObject asset = p.Add("Harbour at night", CasObjectType.Asset, bin);
                asset.AssetType = CasObjectType.Video;
                asset.Save();
                p.Add("Harbour by day", CasObjectType.Asset).Save();
                CasSearch search = new CasSearch { InputText = "harbour", CriteriaList = new System.Collections.ArrayList(), ProjectsToSearch = new CasObjectCollection { p.Project },
                    BinsToSearch = new CasObjectCollection { bin } };
                CasSearchOptipons o = search.Options;
                o.SearchBins = o.SearchPlayList = o.SearchPlayoutServer = o.SearchAudios = o.SearchVideos = o.SearchImages = o.SearchDocuments = o.SearchData = o.SearchSequence = true;
                o.SearchDeletedAssets = o.SearchMasterAssets = o.SearchSpecificBins = true;
                search.Search();
                Assert.Equal(asset.ObjectID, Assert.Single(search.ResultList).ObjectID);
            }
        }

        [Fact]
        public void CommandListRunsWhollyOrNotAtAll()
        {
            // ServiceLocator is cleared first so no earlier registration remains. A Moq
            // IApplicationInformer is then registered before the project is created.
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
            using (PgProject p = new PgProject())
            {
                // count(*) is bigint in PostgreSQL, so ExecuteScalar returns a boxed long, and the
                // expected values are written as 0L and 2L.
                string count = "SELECT count(*) FROM \"LANGUAGES\" WHERE \"ID\" IN (90, 91)";
                // the second statement fails: the first one's row is not left behind
                Assert.False(p.Db.RunInTranscation(new List<string> { "INSERT INTO \"LANGUAGES\" VALUES (90, 'Latin')", "INSERT INTO \"LANGUAGES\" VALUES (90, 'Again')" }, new MtsProgressArg()));
                Assert.Equal(0L, p.Db.ExecuteScalar(count));
                // An empty statement in the list is tolerated. Both real inserts are committed,
                // which gives a count of 2.
                Assert.True(p.Db.RunInTranscation(new List<string> { "INSERT INTO \"LANGUAGES\" VALUES (90, 'Latin')", "", "INSERT INTO \"LANGUAGES\" VALUES (91, 'Greek')" }, new MtsProgressArg()));
                Assert.Equal(2L, p.Db.ExecuteScalar(count));
            }
        }

        [Fact]
        public void TasksAndRequests()
        {
            using (PgProject p = new PgProject())
            {
                ObmenoProjectTask task = new ObmenoProjectTask { CreatorID = "boss", Title = "Cut", TaskContent = "Cut the trailer", Priority = CasTaskPriority.High, CreatedDate = DateTime.Now, DueDate = DateTime.Now.AddDays(1) };
                Assert.True(p.Db.TasksAddNew(task));
                // The fresh database holds only this task, so index 0 is the one just added and
                // gives its generated TaskID.
                int taskID = p.Db.TasksGetAll()[0].TaskID;
                Assert.True(p.Db.TasksAssignTask(taskID, "editor", "boss"));
                // Assigning a task ID that does not exist returns false instead of throwing.
                Assert.False(p.Db.TasksAssignTask(99999, "editor", "boss"));
                Assert.True(p.Db.TasksSetTaskCompleted("editor", taskID));
                // Completion is recorded per user. The editor's user task shows Completed and
                // links back to the task titled "Cut".
                ObmenoUserTask mine = p.Db.TasksGetAllUserTasks("editor")[0];
                Assert.Equal(CasTaskStatus.Completed, mine.Status);
                Assert.Equal("Cut", mine.Task.Title);

                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                MtsRequestManager requests = new MtsRequestManager(p.Project);
                MtsRequest request = new MtsRequest(requests) { GUID = Guid.NewGuid().ToString(), ObjectGUID = asset.GUID, UserID = "editor", RequestType = RequestType.Delete, Status = RequestStatus.Pending, Comment = "old", CreatedDateTicks = DateTime.Now.Ticks };
                Assert.True(p.Db.RequestObjectAdd(request));
                // The status change is written to the database. RequestsGet then reloads the
                // manager's ChildRequests, where the only request must read Approved.
                p.Db.RequestUpdateStatus(RequestStatus.Approved, request);
                p.Db.RequestsGet(requests);
                Assert.Equal(RequestStatus.Approved, requests.ChildRequests[0].Status);
                // The lookup by GUID returns the stored comment, not just the status.
                Assert.Equal("old", p.Db.RequestGetByGuid(request.GUID).Comment);
            }
        }
    }
}
