/*
 * Builds a throwaway PostgreSQL database on the test server, loads a minimal version 2 schema into
 * it, points an encrypted project file at it and imports its users, groups and categories into a
 * fresh PgProject. The project file is the only link between the importer and the source database:
 * its ID and GUID must match the OBJECTS row that the script inserts, and its connection string
 * must name the new database. The source database is dropped in a finally block after the
 * connection pools are cleared, whether or not the import succeeds, and Dispose deletes the
 * project file.
 */
using System;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Npgsql;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// An older (version 2) project opened from its project file (options of CasAppOptions, saved
    /// encrypted), whose PostgreSQL database the importer reads through CasML2PostgresqlDatabase.
    /// </summary>
    public class OlderProjectTests : IDisposable
    {
        /// <summary>
        /// The .mlp file name is unique to each test instance; Dispose removes it, and File.Delete
        /// does nothing when the file was never written.
        /// </summary>
        private readonly string m_File = Path.Combine(Path.GetTempPath(), "elnenor_project_" + Guid.NewGuid().ToString("N") + ".mlp");

        public void Dispose()
        {
            File.Delete(m_File);
        }

        /// <summary>
        /// The few tables and functions of a version 2 database that the importer reads to open
        /// the project and take its users, groups and categories (one with no colour).
        /// </summary>
        private const string Ml2Schema = @"
CREATE TABLE ""OBJECTS"" (""ObjectID"" int, ""GUID"" varchar(40), ""Name"" varchar(255), ""ObjectType"" smallint, ""SubType"" smallint DEFAULT 0,
  ""AssetType"" smallint DEFAULT 0, ""AssetFormat"" smallint DEFAULT 0, ""HasSecurity"" boolean DEFAULT false, ""SecurityTFU"" boolean DEFAULT false, ""Status"" int DEFAULT 0);
CREATE TABLE ""FIELDS"" (""ID"" int, ""GUID"" varchar(40), ""ParentID"" int, ""Name"" varchar(255), ""DisplayName"" varchar(255), ""Type"" int, ""ControlType"" int DEFAULT 0,
  ""Version"" varchar(20), ""Description"" text, ""Visible"" boolean DEFAULT true, ""ReadOnly"" boolean DEFAULT false, ""IsDefault"" boolean DEFAULT true,
  ""SelectedValue"" text, ""Hidden"" boolean DEFAULT false, ""Copyable"" boolean DEFAULT true, ""ForFile"" boolean DEFAULT false, ""NotSaveable"" boolean DEFAULT false,
  ""CopyToArchive"" boolean DEFAULT true, ""Bold"" boolean, ""ColumnCount"" int, ""DecimalDigits"" int, ""Color"" int, ""DefaultValues"" text, ""ObjectsApplied"" text);
CREATE TABLE ""USERS"" (""ID"" varchar(40), ""Username"" varchar(100), ""Password"" varchar(255), ""DomainName"" text, ""FullName"" text, ""Description"" text,
  ""Department"" text, ""Notes"" text, ""CreationDate"" timestamp DEFAULT now(), ""IsActive"" boolean DEFAULT true, ""IsSystem"" boolean DEFAULT false, ""CreatedBy"" varchar(40));
CREATE TABLE ""GROUPS"" (""ID"" varchar(40), ""Name"" varchar(100), ""Description"" text);
CREATE TABLE ""GROUPUSERS"" (""GroupID"" varchar(40), ""UserID"" varchar(40));
CREATE TABLE ""CATEGORIES"" (""ID"" int, ""GUID"" varchar(40), ""ParentID"" int, ""Name"" varchar(255), ""Description"" text, ""IsImported"" boolean DEFAULT false, ""Color"" int);
CREATE FUNCTION objectget(p_pobjectid integer) RETURNS SETOF ""OBJECTS"" LANGUAGE sql AS $$ SELECT * FROM ""OBJECTS"" WHERE ""ObjectID"" = p_pobjectid $$;
CREATE FUNCTION objectpropertiesgetall(p_pobjectid text) RETURNS TABLE(""Key"" text, ""ValueStr"" text, ""ValueImg"" bytea) LANGUAGE sql AS $$ SELECT NULL::text, NULL::text, NULL::bytea WHERE false $$;
CREATE FUNCTION permissionsget(p_pobjectid integer) RETURNS TABLE(""UserID"" text, ""IsGroup"" boolean, ""Read"" boolean, ""Add"" boolean, ""Edit"" boolean,
  ""Delete"" boolean, ""Retrieve"" boolean, ""Request"" boolean, ""Admin"" boolean) LANGUAGE sql AS $$ SELECT NULL::text, false, false, false, false, false, false, false, false WHERE false $$;
CREATE FUNCTION fieldget(p_pid integer) RETURNS SETOF ""FIELDS"" LANGUAGE sql AS $$ SELECT * FROM ""FIELDS"" WHERE ""ID"" = p_pid $$;
CREATE FUNCTION fieldgetchilds(p_pid integer) RETURNS SETOF ""FIELDS"" LANGUAGE sql AS $$ SELECT * FROM ""FIELDS"" WHERE ""ParentID"" = p_pid $$;
CREATE FUNCTION usergetall() RETURNS SETOF ""USERS"" LANGUAGE sql AS $$ SELECT * FROM ""USERS"" $$;
CREATE FUNCTION userbyidget(p_pid varchar) RETURNS SETOF ""USERS"" LANGUAGE sql AS $$ SELECT * FROM ""USERS"" WHERE ""ID"" = p_pid $$;
CREATE FUNCTION groupgetall() RETURNS SETOF ""GROUPS"" LANGUAGE sql AS $$ SELECT * FROM ""GROUPS"" $$;
CREATE FUNCTION groupgetuserlist(p_pgroupid varchar) RETURNS SETOF ""GROUPUSERS"" LANGUAGE sql AS $$ SELECT * FROM ""GROUPUSERS"" WHERE ""GroupID"" = p_pgroupid $$;
CREATE FUNCTION categoriesgetany(p_pid integer) RETURNS SETOF ""CATEGORIES"" LANGUAGE sql AS $$ SELECT * FROM ""CATEGORIES"" WHERE ""ID"" = p_pid $$;
CREATE FUNCTION categoriesgetchilds(p_pid integer, p_pisimported boolean) RETURNS SETOF ""CATEGORIES"" LANGUAGE sql AS $$ SELECT * FROM ""CATEGORIES"" WHERE ""ParentID"" = p_pid $$;
INSERT INTO ""OBJECTS"" (""ObjectID"", ""GUID"", ""Name"", ""ObjectType"") VALUES (1, 'ml2-project', 'Old news', 0);
INSERT INTO ""FIELDS"" (""ID"", ""GUID"", ""ParentID"", ""Name"", ""DisplayName"", ""Type"") VALUES (1000, 'fields', 0, 'Fields', 'Fields', 0);
INSERT INTO ""USERS"" (""ID"", ""Username"", ""Password"", ""FullName"", ""CreatedBy"") VALUES ('u-1', 'archivist', 'secret', 'The Archivist', 'u-1');
INSERT INTO ""GROUPS"" VALUES ('g-1', 'Archive', 'old hands');
INSERT INTO ""GROUPUSERS"" VALUES ('g-1', 'u-1');
INSERT INTO ""CATEGORIES"" (""ID"", ""GUID"", ""ParentID"", ""Name"", ""Color"") VALUES (1, 'c-1', 0, 'All', 0), (2, 'c-2', 1, 'Project', 0), (3, 'c-3', 1, 'Imported', 0), (4, 'c-4', 2, 'Sport', NULL);";

        /// <summary>
        /// Needs a reachable PostgreSQL server at PgProject.Server with the right to create and
        /// drop databases.
        /// </summary>
        [Fact]
        public void OlderProjectOnPostgreSqlImportsItsUsersAndGroups()
        {
            // A GUID in "N" form is hex digits only, so the name works inside the quoted
            // identifier below and differs on every run.
            string name = "elnenor_ml2_" + Guid.NewGuid().ToString("N");
            // Same server and credentials as PgProject.Server with only the database swapped, so
            // the connection string written into the project file reaches the new database.
            NpgsqlConnectionStringBuilder source = new NpgsqlConnectionStringBuilder(PgProject.Server) { Database = name };
            using (NpgsqlConnection server = new NpgsqlConnection(PgProject.Server))
            {
                server.Open();
                // The new database doesn't exist yet, so it is created over a connection to the
                // server's default database, with the statement run on its own.
                new NpgsqlCommand("CREATE DATABASE \"" + name + "\"", server).ExecuteNonQuery();
            }
            // From here on the database exists, so the finally block drops it on every path.
            try
            {
                using (NpgsqlConnection connection = new NpgsqlConnection(source.ConnectionString))
                {
                    connection.Open();
                    // The whole script goes in as one command and Npgsql sends all of its
                    // statements, so a failure in any of them stops the test before the import
                    // starts.
                    new NpgsqlCommand(Ml2Schema, connection).ExecuteNonQuery();
                }
                // The target is a fresh project of its own, kept apart from the source database.
                using (PgProject target = new PgProject())
                {
                    // The values set here are what the importer finds when it opens the file; ID 1
                    // and GUID ml2-project are the single OBJECTS row that objectget returns.
                    CasAppOptions file = new CasAppOptions(m_File);
                    file.SetValue(MtsProjectPropertyKeys.Version, "2.5");
                    file.SetValue(MtsProjectPropertyKeys.ID, 1);
                    file.SetValue(MtsProjectPropertyKeys.GUID, "ml2-project");
                    file.SetValue(MtsProjectPropertyKeys.DbConnStr, source.ConnectionString);
                    Assert.True(file.SaveAsEncrypted());
                    // Reading the encrypted file back yields ObjectID 1, the ID written to it and
                    // the only row in OBJECTS.
                    Assert.Equal(1, MLProject.LoadML2Project(m_File).ObjectID);
                    // The two flags are combined, so a single transfer brings over both the users
                    // and groups and the category tree.
                    ImportProjectParams import = new ImportProjectParams { SourceProjectPath = m_File, TargetProject = target.Project, ImportSections = ImportableProjectSections.UsersAndGroups | ImportableProjectSections.Categories, Progress = new MtsProgressArg() };
                    // StartTransfer completes the transfer before returning, as the reads that
                    // follow rely on; the importer is disposed right after it.
                    using (MtsProjectImporter importer = MtsProjectImporter.CreateImporter(import))
                        importer.StartTransfer();

                    CasUser archivist = target.Db.UserGetByUserName("archivist");
                    // The password comes across as stored in the source row, "secret", unchanged
                    // by the import.
                    Assert.Equal("secret", target.Db.UserGet(archivist.UserID).Password);
                    // Membership travels through GROUPUSERS: g-1 holds u-1, so the archivist's
                    // first group is Archive.
                    Assert.Equal("Archive", target.Db.UserMemberOf(archivist)[0].GroupName);
                    // Category 4 is two levels below All, under Project, and has a NULL colour;
                    // reading it by ID shows that the child walk reached it despite the missing
                    // colour.
                    Assert.Equal("Sport", target.Db.CategoryGet(4).Name);
                }
            }
            finally
            {
                // Pooled connections keep sessions open on the source database; clearing the pools
                // first lets DROP DATABASE go ahead, and WITH (FORCE) ends any session still left.
                NpgsqlConnection.ClearAllPools();
                using (NpgsqlConnection server = new NpgsqlConnection(PgProject.Server))
                {
                    server.Open();
                    new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)", server).ExecuteNonQuery();
                }
            }
        }
    }
}
