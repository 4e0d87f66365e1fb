-- Elnenor project database for PostgreSQL (15): the tables and every function that
-- CasPostgresqlDatabase calls by name. CasPostgresqlDatabase.CreateSqlDatabase creates the
-- database and runs this whole file as one command (scriptPath).
--
-- Conventions the C# relies on:
-- * A function that may find nothing returns no row (SETOF), so the code's ExecuteScalar gets null.
-- * Functions are called as "SELECT * FROM name(p_x := ...)" (Npgsql 6, CommandType.StoredProcedure),
--   so parameter names match the p_* names of the code and optional ones have defaults.
-- * A function whose result the code reads with commandExecuteIntScalar returns an integer:
--   a new ID, a count of changed rows, or 1 for done.
-- * Dates are "timestamp without time zone"; metadata dates and times are .NET ticks in
--   "Value_Number" (and their text in "Value_String").
-- * Metadata is one table per language: "METADATA_0".."METADATA_5" are the partitions of
--   "METADATA" by "LanguageIndex". A value's text (numbers included) is in "Value_String",
--   which the readers return as "VALUE".
-- * Names and descriptions of fields and categories are kept per language slot 0..5
--   ("Name_0".."Name_5", "Description_0".."Description_5") and come back with each field or
--   category row.
-- Enum values stored here follow the order the code lists them in where the code does not fix
-- them: VersionType AssetVersion = 0, MetadataVersion = 1, SourceFileVersion = 2;
-- RequestGroupType ByUser = 0, ByObject = 1, ByType = 2.

-- ---------------------------------------------------------------- tables

CREATE TABLE "OBJECTS" (
    "ObjectID" serial PRIMARY KEY,
    "GUID" varchar(40),
    "ParentObjectID" integer NOT NULL DEFAULT 0,
    "ObjectType" smallint NOT NULL DEFAULT 0,
    "SubType" smallint NOT NULL DEFAULT 0,
    "AssetType" smallint NOT NULL DEFAULT 0,
    "AssetFormat" smallint NOT NULL DEFAULT 0,
    "Status" integer NOT NULL DEFAULT 0,
    "SubStatus" integer NOT NULL DEFAULT 0,
    "IsLocked" boolean NOT NULL DEFAULT false,
    "IsProtected" boolean NOT NULL DEFAULT false,
    "IsDeleted" boolean NOT NULL DEFAULT false,
    "HasSecurity" boolean NOT NULL DEFAULT false,
    "SecurityTFU" boolean NOT NULL DEFAULT false,
    "FileSignature" varchar(64),
    "OriginalFileSignature" varchar(64),
    "ObjectOrder" double precision NOT NULL DEFAULT 0,
    "CreationDate" timestamp NOT NULL DEFAULT localtimestamp,
    "ModifyDate" timestamp
);
CREATE INDEX ON "OBJECTS" ("ParentObjectID");
CREATE INDEX ON "OBJECTS" ("GUID");
CREATE INDEX ON "OBJECTS" ("FileSignature");

CREATE TABLE "METADATA" (
    "ObjectID" integer NOT NULL,
    "FieldID" integer NOT NULL,
    "SubFieldID" integer NOT NULL,
    "RowID" integer NOT NULL DEFAULT -1,
    "LanguageIndex" smallint NOT NULL,
    "Value_String" text,
    "Value_Number" double precision,
    "Value_Formatted" text,
    fulltext_index tsvector GENERATED ALWAYS AS (to_tsvector('simple', coalesce("Value_String", ''))) STORED
) PARTITION BY LIST ("LanguageIndex");
CREATE TABLE "METADATA_0" PARTITION OF "METADATA" FOR VALUES IN (0);
CREATE TABLE "METADATA_1" PARTITION OF "METADATA" FOR VALUES IN (1);
CREATE TABLE "METADATA_2" PARTITION OF "METADATA" FOR VALUES IN (2);
CREATE TABLE "METADATA_3" PARTITION OF "METADATA" FOR VALUES IN (3);
CREATE TABLE "METADATA_4" PARTITION OF "METADATA" FOR VALUES IN (4);
CREATE TABLE "METADATA_5" PARTITION OF "METADATA" FOR VALUES IN (5);
CREATE INDEX ON "METADATA" ("ObjectID", "FieldID");
CREATE INDEX ON "METADATA" ("FieldID", "Value_String");
CREATE INDEX ON "METADATA" USING gin (fulltext_index);

CREATE TABLE "LANGUAGES" ("ID" integer PRIMARY KEY, "Language" varchar(50));

CREATE SEQUENCE "FIELDS_ID_seq" START WITH 1000000;
CREATE TABLE "FIELDS" (
    "ID" integer PRIMARY KEY DEFAULT nextval('"FIELDS_ID_seq"'),
    "GUID" varchar(255),
    "Version" varchar(10),
    "ParentID" integer NOT NULL DEFAULT 0,
    "Unit" integer NOT NULL DEFAULT 0,
    "Type" smallint NOT NULL DEFAULT 0,
    "ObjectsApplied" varchar(100),
    "ControlType" smallint NOT NULL DEFAULT 0,
    "SelectedValue" varchar(1024),
    "SystemField" boolean NOT NULL DEFAULT false,
    "Visible" boolean NOT NULL DEFAULT true,
    "ReadOnly" boolean NOT NULL DEFAULT false,
    "Hidden" boolean NOT NULL DEFAULT false,
    "Copyable" boolean NOT NULL DEFAULT true,
    "Bold" boolean NOT NULL DEFAULT false,
    "ColumnCount" smallint NOT NULL DEFAULT 1,
    "DecimalDigits" smallint NOT NULL DEFAULT 0,
    "Color" integer NOT NULL DEFAULT 0,
    "ForFile" boolean NOT NULL DEFAULT false,
    "NotSaveable" boolean NOT NULL DEFAULT false,
    "CopyToArchive" boolean NOT NULL DEFAULT false,
    "IsForWeb" boolean NOT NULL DEFAULT false,
    "IsFavorite" boolean NOT NULL DEFAULT false,
    "IsSynchronized" boolean NOT NULL DEFAULT false,
    "BoundParentFieldID" integer NOT NULL DEFAULT 0,
    "DefinitionPackID" integer NOT NULL DEFAULT 0,
    "ShowRowCount" boolean NOT NULL DEFAULT false,
    "MaxLength" integer NOT NULL DEFAULT 0,
    "Order" double precision NOT NULL DEFAULT 0
);
ALTER SEQUENCE "FIELDS_ID_seq" OWNED BY "FIELDS"."ID";
CREATE TABLE "FIELD_LANG" (
    "FieldID" integer PRIMARY KEY,
    "Name_0" text, "Name_1" text, "Name_2" text, "Name_3" text, "Name_4" text, "Name_5" text,
    "Description_0" text, "Description_1" text, "Description_2" text,
    "Description_3" text, "Description_4" text, "Description_5" text
);
CREATE TABLE "FIELD_PROPERTIES" ("FieldID" integer, "Key" varchar(255), "ValueStr" text, "ValueImg" bytea, PRIMARY KEY ("FieldID", "Key"));
CREATE TABLE "BOUND_FIELDS" ("FieldID" integer, "BoundFieldID" integer, PRIMARY KEY ("FieldID", "BoundFieldID"));
CREATE TABLE "FIELD_SECURITY" ("FieldID" integer, "UserID" varchar(40), "Read" boolean, "Edit" boolean, "Delete" boolean, PRIMARY KEY ("FieldID", "UserID"));
CREATE TABLE "CRITERIA_FIELDS" ("FieldID" integer PRIMARY KEY);
CREATE TABLE "UNIT_CATEGORIES" ("ID" smallint PRIMARY KEY, "Name" varchar(50));
CREATE TABLE "UNITS" (
    "ID" integer PRIMARY KEY, "Name" varchar(25), "Description" varchar(100), "Category" smallint,
    "Primary" boolean NOT NULL DEFAULT false, "IsSystemUnit" boolean NOT NULL DEFAULT false, "Factor" double precision NOT NULL DEFAULT 1
);

CREATE TABLE "FIELD_DEFINITION_PACKAGES" (
    "PackageID" serial PRIMARY KEY, "Name" text, "ContentType" integer, "Type" integer,
    "IsSystem" boolean NOT NULL DEFAULT false, "IsHidden" boolean NOT NULL DEFAULT false, "IsEditable" boolean NOT NULL DEFAULT true
);
-- "ID", value and description stay the first three columns (read by position).
CREATE TABLE "FIELD_DEFINITIONS" ("ID" serial PRIMARY KEY, "ValueStr" text, "Description" text, "ValueImg" bytea, "PackageID" integer NOT NULL);
CREATE TABLE "FIELD_DEFINITION_RELATIONS" ("DefinitionID" integer, "PackageID" integer, "ParentDefinitionID" integer, PRIMARY KEY ("DefinitionID", "ParentDefinitionID"));

CREATE TABLE "CATEGORIES" (
    "ID" serial PRIMARY KEY, "GUID" varchar(40), "ParentID" integer NOT NULL DEFAULT 0,
    "IsImported" boolean NOT NULL DEFAULT false, "Color" integer NOT NULL DEFAULT 0,
    "Visible" boolean NOT NULL DEFAULT true, "Tag" text
);
CREATE TABLE "CATEGORY_LANG" (
    "CategoryID" integer PRIMARY KEY,
    "Name_0" text, "Name_1" text, "Name_2" text, "Name_3" text, "Name_4" text, "Name_5" text,
    "Description_0" text, "Description_1" text, "Description_2" text,
    "Description_3" text, "Description_4" text, "Description_5" text
);
CREATE TABLE "CATEGORIED_OBJECTS" ("ObjectID" integer, "CategoryID" integer, "Selected" boolean NOT NULL DEFAULT true, PRIMARY KEY ("ObjectID", "CategoryID"));

CREATE TABLE "USERS" (
    "ID" varchar(40) PRIMARY KEY, "Username" varchar(100), "Password" varchar(100), "DomainName" varchar(100),
    "SecurityLevel" smallint NOT NULL DEFAULT 0, "FullName" varchar(100), "Description" varchar(255),
    "Department" varchar(100), "Notes" varchar(1000), "CreatedBy" varchar(40),
    "CreationDate" timestamp NOT NULL DEFAULT localtimestamp,
    "IsActive" boolean NOT NULL DEFAULT true, "IsSystem" boolean NOT NULL DEFAULT false, "IsDeleted" boolean NOT NULL DEFAULT false,
    "Email" varchar(100), "Status" integer, "CityID" smallint, "Address" varchar(200), "Phone" varchar(15),
    "BirthDate" bigint, "PasswordResetDate" timestamp, "IsFromActiveDirectory" boolean NOT NULL DEFAULT false,
    "Gender" smallint NOT NULL DEFAULT 0, "IsTwoFactorAuthenticationEnabled" boolean NOT NULL DEFAULT false,
    "TwoFactorAuthenticationRecoveryCode" varchar(100)
);
CREATE TABLE "GROUPS" ("ID" varchar(40) PRIMARY KEY, "Name" varchar(100), "Description" varchar(255), "IsFromActiveDirectory" boolean NOT NULL DEFAULT false, "DomainName" varchar(100));
CREATE TABLE "GROUP_USERS" ("GroupID" varchar(40), "UserID" varchar(40), PRIMARY KEY ("GroupID", "UserID"));
CREATE TABLE "PERMISSIONS" (
    "ObjectID" integer, "UserID" varchar(40), "IsGroup" boolean NOT NULL DEFAULT false,
    "Read" boolean NOT NULL DEFAULT false, "Add" boolean NOT NULL DEFAULT false, "Edit" boolean NOT NULL DEFAULT false,
    "Delete" boolean NOT NULL DEFAULT false, "Retrieve" boolean NOT NULL DEFAULT false, "Request" boolean NOT NULL DEFAULT false,
    "Admin" boolean NOT NULL DEFAULT false,
    "ValidUntilAdd" timestamp, "ValidUntilEdit" timestamp, "ValidUntilDelete" timestamp, "ValidUntilRead" timestamp,
    "ValidUntilRetrieve" timestamp, "ValidUntilRequest" timestamp, "ValidUntilAdmin" timestamp,
    PRIMARY KEY ("ObjectID", "UserID")
);
CREATE TABLE "CHECKOUTS" ("ObjectID" integer, "UserGUID" varchar(40), "Date" timestamp NOT NULL DEFAULT localtimestamp, PRIMARY KEY ("ObjectID", "UserGUID"));

CREATE TABLE "OBJECT_PROPERTIES" ("ObjectID" varchar(255), "Key" varchar(255), "ValueStr" text, "ValueImg" bytea, PRIMARY KEY ("ObjectID", "Key"));
CREATE TABLE "SUPPORTED_FILES" (
    "Extension" varchar(10), "Type" integer, "Format" integer, "Description" varchar(255),
    "System" boolean NOT NULL DEFAULT false, "OpenWithExternal" boolean NOT NULL DEFAULT false,
    PRIMARY KEY ("Type", "Format", "Extension")
);
CREATE TABLE "ACTION_HISTORY" (
    "ID" bigserial PRIMARY KEY, "UserID" varchar(40), "UserLevel" smallint, "Group" smallint, "ObjectName" text,
    "Action" smallint, "Description" text, "ObjectID" integer, "SystemInfo" varchar(255),
    "ActionDate" timestamp NOT NULL DEFAULT localtimestamp
);
CREATE TABLE "TASKS" (
    "TaskID" serial PRIMARY KEY, "Creator" varchar(40), "Title" varchar(100), "Task" varchar(1000), "Priority" smallint,
    "CreatedDate" timestamp, "DueDate" timestamp, "UpdatedDate" timestamp, "UpdaterID" varchar(40)
);
CREATE TABLE "GIVEN_TASKS" (
    "TaskID" integer, "UserID" varchar(40), "Assigner" varchar(40), "Status" smallint NOT NULL DEFAULT 1,
    "Percent" smallint NOT NULL DEFAULT 0, "AssignedDate" timestamp, "CompletedDate" timestamp,
    "TrackFlags" integer NOT NULL DEFAULT 0, PRIMARY KEY ("TaskID", "UserID")
);
CREATE TABLE "IMAGES" ("ImageID" serial PRIMARY KEY, "ObjectID" integer, "Image" bytea, "Description" text);
CREATE TABLE "THUMBNAIL" ("GUID" varchar(40), "ObjectID" integer, "Thumbnail" bytea, "TimeCode" varchar(11), "Type" smallint NOT NULL DEFAULT 0);
CREATE TABLE "STORYBOARD" ("GUID" varchar(40), "ObjectID" integer, "Thumbnail" bytea, "TimeCode" varchar(11), "Type" smallint NOT NULL DEFAULT 0);
CREATE INDEX ON "THUMBNAIL" ("ObjectID");
CREATE INDEX ON "STORYBOARD" ("ObjectID");

CREATE TABLE "VERSIONS" (
    "ID" serial PRIMARY KEY, "ObjectID" integer, "VersionType" smallint, "ParentObjectID" integer,
    "ModifiedBy" varchar(50), "Date" timestamp NOT NULL DEFAULT localtimestamp
);
CREATE TABLE "VERSION_METADATA" (
    "VersionID" integer, "ObjectID" integer, "FieldID" integer, "SubFieldID" integer, "RowID" integer,
    "LanguageIndex" smallint, "Value_String" text, "Value_Number" double precision, "Value_Formatted" text
);
CREATE TABLE "VERSION_IMAGES" ("VersionID" integer, "ImageID" integer, "ObjectID" integer, "Image" bytea, "Description" text);
CREATE TABLE "VERSION_THUMBNAIL" ("VersionID" integer, "ObjectID" integer, "Thumbnail" bytea, "TimeCode" varchar(11));

CREATE TABLE "REQUESTS" (
    "GUID" varchar(40) PRIMARY KEY, "ActionType" smallint, "ObjectGUID" varchar(40), "SecondaryObjectGUID" varchar(40),
    "UserID" varchar(40), "Property" bytea, "Comment" varchar(255), "Priority" smallint, "Status" smallint, "DateCreatedTicks" bigint
);
CREATE TABLE "REQUEST_ACTIONS" (
    "GUID" varchar(40) PRIMARY KEY, "OwnerRequestGUID" varchar(40), "EditType" smallint, "OnChangeID" integer,
    "Value" text, "OldValue" text, "FieldStatus" smallint, "Status" smallint, "DateCreatedTicks" bigint
);
CREATE TABLE "PLAYLIST_ITEMS" (
    "ID" serial PRIMARY KEY, "Version" double precision, "EntryID" varchar(50), "ItemType" integer, "SubType" integer,
    "AssetID" integer, "AssetType" integer, "OwnerPlaylistID" integer, "Track" integer, "ItemOrder" integer,
    "InTime" bigint, "OutTime" bigint, "NoteText" varchar(500), "AdditionalData" text, "CustomMetadata" bytea
);
CREATE TABLE "OBJECT_ATTACHMENTS" (
    "ID" serial PRIMARY KEY, "GUID" varchar(40), "ObjectID" integer, "Name" varchar(256), "AssetType" smallint, "AssetFormat" smallint,
    "FileLocalPath" varchar(1024), "FileUNCPath" varchar(1024), "DiskSerialNumber" bigint NOT NULL DEFAULT 0,
    "CreationDateTime" timestamp NOT NULL DEFAULT localtimestamp, "FileSize" bigint, "Tag" text, "Thumbnail" bytea, "Checksum" varchar(256)
);
CREATE TABLE "OCR_TEMPLATES" ("ID" serial PRIMARY KEY, "TemplateName" text, "TemplateFilePath" text);
CREATE TABLE "OCR_TEMPLATE_MATCHES" ("TemplateID" integer, "BlockName" text, "FieldID" integer);
CREATE TABLE "AUTO_NUMBERS" ("ID" serial PRIMARY KEY, "FieldID" integer UNIQUE, "StartValue" bigint, "Value" bigint, "Increment" integer);
CREATE TABLE "ASSET_LENGTHS" ("AssetType" smallint PRIMARY KEY, "TotalLength" bigint NOT NULL DEFAULT 0);
CREATE TABLE "RESTORED_PATHS" ("ID" bigserial PRIMARY KEY, "ObjectID" integer, "FilePath" varchar(400), "Date" timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE "ARCHIVE_JOB_IDS" ("JobID" text PRIMARY KEY, "DateTicks" bigint);
CREATE TABLE "CARTRIDGES" ("CartridgeID" varchar(255) PRIMARY KEY, "CartridgeName" varchar(255));
CREATE TABLE "OBJECT_INDEXES" ("ObjectID" integer, "IndexName" text);
CREATE TABLE "WORD_INDEX" ("Word" text PRIMARY KEY);
CREATE TABLE "SPEECH_TO_TEXT_TASKS" (
    "Id" bigserial PRIMARY KEY, "AssetId" integer, "LanguageCode" text, "OutputFormats" text,
    "AddedAt" timestamp, "AddedBy" text, "AssignedServiceName" text, "AssignedAt" timestamp, "CompletedAt" timestamp,
    "Status" integer NOT NULL DEFAULT 0
);
CREATE VIEW "View_SPEECH_TO_TEXT_TASKS" AS
    SELECT t."Id", t."AssetId",
           (SELECT m."Value_String" FROM "METADATA_0" m WHERE m."ObjectID" = t."AssetId" AND m."FieldID" = 1009 AND m."RowID" = -1 LIMIT 1) AS "AssetName",
           t."LanguageCode", t."OutputFormats", t."AddedAt", t."AddedBy", t."AssignedServiceName", t."AssignedAt", t."CompletedAt", t."Status"
    FROM "SPEECH_TO_TEXT_TASKS" t;

-- The project object, the root field and the three root categories (master, project, imported).
INSERT INTO "OBJECTS" ("ObjectID", "GUID", "ParentObjectID", "ObjectType", "SubType") VALUES (1, gen_random_uuid()::text, 0, 2, 2);
SELECT setval('"OBJECTS_ObjectID_seq"', 1);
INSERT INTO "FIELDS" ("ID", "GUID", "Version", "ParentID", "Type", "SystemField") VALUES (1000, gen_random_uuid()::text, '1', 0, 0, true);
-- The deleted date (3151) that moving an object to the recycle bin writes.
INSERT INTO "FIELDS" ("ID", "GUID", "Version", "ParentID", "Type", "ControlType", "SystemField", "ReadOnly", "Order")
VALUES (3151, gen_random_uuid()::text, '1', 1000, 2, 4, true, true, 3151);
INSERT INTO "FIELD_LANG" ("FieldID", "Name_0") VALUES (1000, 'FIELDS'), (3151, 'Deleted Date');
INSERT INTO "CATEGORIES" ("ID", "GUID", "ParentID") VALUES (1, gen_random_uuid()::text, 0), (2, gen_random_uuid()::text, 0), (3, gen_random_uuid()::text, 0);
UPDATE "CATEGORIES" SET "IsImported" = true WHERE "ID" = 3;
INSERT INTO "CATEGORY_LANG" ("CategoryID", "Name_0") VALUES (1, 'Categories'), (2, 'Project Categories'), (3, 'Imported Categories');
SELECT setval('"CATEGORIES_ID_seq"', 3);

-- Rows as the field and category readers get them: the table's columns and the language slots.
CREATE VIEW "FIELDS_VIEW" AS
    SELECT f.*, l."Name_0", l."Name_1", l."Name_2", l."Name_3", l."Name_4", l."Name_5",
           l."Description_0", l."Description_1", l."Description_2", l."Description_3", l."Description_4", l."Description_5"
    FROM "FIELDS" f LEFT JOIN "FIELD_LANG" l ON l."FieldID" = f."ID";
CREATE VIEW "CATEGORIES_VIEW" AS
    SELECT c.*, l."Name_0", l."Name_1", l."Name_2", l."Name_3", l."Name_4", l."Name_5",
           l."Description_0", l."Description_1", l."Description_2", l."Description_3", l."Description_4", l."Description_5"
    FROM "CATEGORIES" c LEFT JOIN "CATEGORY_LANG" l ON l."CategoryID" = c."ID";

-- ---------------------------------------------------------------- general

CREATE FUNCTION getserverdatetime() RETURNS timestamp LANGUAGE sql AS $$ SELECT localtimestamp::timestamp $$;

CREATE FUNCTION languagesload() RETURNS SETOF "LANGUAGES" LANGUAGE sql AS $$ SELECT * FROM "LANGUAGES" ORDER BY "ID" $$;
CREATE FUNCTION languagesset(p_pid integer, p_planguage text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "LANGUAGES" VALUES (p_pid, p_planguage) ON CONFLICT ("ID") DO UPDATE SET "Language" = excluded."Language";
    SELECT 1 $$;

-- ---------------------------------------------------------------- objects

CREATE FUNCTION objectadd(p_pguid text, p_pparentobjectid integer, p_pobjecttype integer, p_passettype integer,
    p_passetformat integer, p_pobjectsubtype integer, p_pstatus integer, p_psubstatus integer, p_pislocked boolean,
    p_pisprotected boolean, p_pfilesignature text, p_poriginalfilesignature text, p_porder double precision,
    p_psecuritytfu boolean) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "OBJECTS" ("GUID", "ParentObjectID", "ObjectType", "AssetType", "AssetFormat", "SubType", "Status", "SubStatus",
        "IsLocked", "IsProtected", "FileSignature", "OriginalFileSignature", "ObjectOrder", "SecurityTFU")
    VALUES (p_pguid, p_pparentobjectid, p_pobjecttype, p_passettype, p_passetformat, p_pobjectsubtype, p_pstatus, p_psubstatus,
        p_pislocked, p_pisprotected, p_pfilesignature, p_poriginalfilesignature, coalesce(p_porder, 0), coalesce(p_psecuritytfu, false))
    RETURNING "ObjectID" $$;

CREATE FUNCTION objectupdate(p_pobjectid integer, p_psubtype integer, p_passettype integer, p_passetformat integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "SubType" = p_psubtype, "AssetType" = p_passettype, "AssetFormat" = p_passetformat,
        "ModifyDate" = localtimestamp WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectupdatestatus(p_pobjectid integer, p_pstatus integer, p_psubstatus integer, p_pcanupdate integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "Status" = p_pstatus, "SubStatus" = p_psubstatus WHERE "ObjectID" = p_pobjectid RETURNING 1)
    SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectupdatesecuritypart(p_pobjectid integer, p_phassecurity boolean, p_psecuritytfu boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "HasSecurity" = p_phassecurity, "SecurityTFU" = p_psecuritytfu WHERE "ObjectID" = p_pobjectid RETURNING 1)
    SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectsetprotect(p_pobjectid integer, p_pisprotected boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "IsProtected" = p_pisprotected WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectsetfilesignature(p_pobjectid integer, p_pfilesignature text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "FileSignature" = p_pfilesignature WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectcheckinout(p_pobjectid integer, p_pislocked boolean, p_pensureupdate boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "IsLocked" = p_pislocked,
        "ModifyDate" = CASE WHEN p_pensureupdate THEN localtimestamp ELSE "ModifyDate" END
        WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectmove(p_pobjectid integer, p_pparentobjectid integer, p_porder double precision) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "ParentObjectID" = p_pparentobjectid, "ObjectOrder" = p_porder
        WHERE "ObjectID" = p_pobjectid AND p_pobjectid <> p_pparentobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectchangeorder(p_pobjectid integer, p_porder double precision) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "ObjectOrder" = p_porder WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectgetorder(p_pobjectid integer) RETURNS double precision LANGUAGE sql AS $$
    SELECT "ObjectOrder" FROM "OBJECTS" WHERE "ObjectID" = p_pobjectid $$;

-- With p_pisdeleted the object (already in the recycle bin) and everything under it is removed
-- for good; otherwise it is moved to the recycle bin.
CREATE FUNCTION objectdelete(p_pobjectid integer, p_pguid text, p_pisdeleted boolean) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE n integer; ids integer[];
BEGIN
    IF NOT p_pisdeleted THEN
        UPDATE "OBJECTS" SET "IsDeleted" = true WHERE "ObjectID" = p_pobjectid;
        GET DIAGNOSTICS n = ROW_COUNT;
        RETURN n;
    END IF;
    ids := ARRAY(WITH RECURSIVE t AS (
        SELECT "ObjectID" FROM "OBJECTS" WHERE "ObjectID" = p_pobjectid
        UNION SELECT o."ObjectID" FROM "OBJECTS" o JOIN t ON o."ParentObjectID" = t."ObjectID")
        SELECT "ObjectID" FROM t);
    DELETE FROM "METADATA" WHERE "ObjectID" = ANY (ids);
    DELETE FROM "CATEGORIED_OBJECTS" WHERE "ObjectID" = ANY (ids);
    DELETE FROM "PERMISSIONS" WHERE "ObjectID" = ANY (ids);
    DELETE FROM "CHECKOUTS" WHERE "ObjectID" = ANY (ids);
    DELETE FROM "IMAGES" WHERE "ObjectID" = ANY (ids);
    DELETE FROM "OBJECT_PROPERTIES" WHERE "ObjectID" = ANY (ids::text[]);
    DELETE FROM "OBJECTS" WHERE "ObjectID" = ANY (ids);
    GET DIAGNOSTICS n = ROW_COUNT;
    RETURN n;
END $$;

CREATE FUNCTION objectrecover(p_pguid text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "IsDeleted" = false WHERE "GUID" = trim(p_pguid) RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectget(p_pobjectid integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ObjectID" = p_pobjectid $$;
CREATE FUNCTION objectgetwithguid(p_pguid text) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "GUID" = trim(p_pguid) ORDER BY "ObjectID" LIMIT 1 $$;
CREATE FUNCTION objectgetparent(p_pobjectid integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT p.* FROM "OBJECTS" o JOIN "OBJECTS" p ON p."ObjectID" = o."ParentObjectID" WHERE o."ObjectID" = p_pobjectid $$;
CREATE FUNCTION objectgetparentid(p_pobjectid integer) RETURNS SETOF integer LANGUAGE sql AS $$
    SELECT "ParentObjectID" FROM "OBJECTS" WHERE "ObjectID" = p_pobjectid $$;

CREATE FUNCTION objectgetchilds(p_pobjectid integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND NOT "IsDeleted" AND "ObjectID" <> p_pobjectid
    ORDER BY "ObjectOrder", "ObjectID" $$;
CREATE FUNCTION objectgetchildsincludingdeleted(p_pobjectid integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND "ObjectID" <> p_pobjectid ORDER BY "ObjectOrder", "ObjectID" $$;
CREATE FUNCTION objectgetchildsbytype(p_pobjectid integer, p_ptype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND "ObjectType" = p_ptype AND NOT "IsDeleted"
    ORDER BY "ObjectOrder", "ObjectID" $$;
CREATE FUNCTION objectgetchildcount(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND NOT "IsDeleted" AND "ObjectID" <> p_pobjectid $$;
CREATE FUNCTION objectgetchildscountbytype(p_pobjectid integer, p_ptype integer) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND "ObjectType" = p_ptype AND NOT "IsDeleted" $$;
CREATE FUNCTION objectgetchildscountbyassettype(p_pobjectid integer, p_passettype integer) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND "AssetType" = p_passettype AND NOT "IsDeleted" $$;
CREATE FUNCTION objectgetchildrenids(p_pobjectid integer) RETURNS TABLE ("ObjectID" integer, "ObjectType" smallint, "AssetType" smallint) LANGUAGE sql AS $$
    SELECT "ObjectID", "ObjectType", "AssetType" FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND NOT "IsDeleted" ORDER BY "ObjectOrder", "ObjectID" $$;
CREATE FUNCTION objectgetchildrenidsbyassettype(p_pobjectid integer, p_passettype integer) RETURNS TABLE ("ObjectID" integer, "ObjectType" smallint, "AssetType" smallint) LANGUAGE sql AS $$
    SELECT "ObjectID", "ObjectType", "AssetType" FROM "OBJECTS"
    WHERE "ParentObjectID" = p_pobjectid AND "AssetType" = p_passettype AND NOT "IsDeleted" ORDER BY "ObjectOrder", "ObjectID" $$;
CREATE FUNCTION objectgetsbysubtype(p_psubtype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "SubType" = p_psubtype AND NOT "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION objectgetbytype(p_pobjecttype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ObjectType" = p_pobjecttype AND NOT "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION objectgetcountbytype(p_pobjecttype integer, p_ptype integer) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "OBJECTS" WHERE "ObjectType" = p_pobjecttype AND "AssetType" = p_ptype AND NOT "IsDeleted" $$;
CREATE FUNCTION objectgetcountandsum(p_passettype integer, p_pfieldid integer) RETURNS TABLE ("Count" integer, "Sum" bigint) LANGUAGE sql AS $$
    SELECT count(DISTINCT o."ObjectID")::int, sum(m."Value_Number")::bigint FROM "OBJECTS" o
    LEFT JOIN "METADATA_0" m ON m."ObjectID" = o."ObjectID" AND m."FieldID" = p_pfieldid AND m."RowID" = -1
    WHERE o."AssetType" = p_passettype AND o."ObjectType" IN (4, 23) AND NOT o."IsDeleted" $$;
CREATE FUNCTION objectgetcountandduration(p_passettype integer) RETURNS TABLE ("Count" integer, "Duration" double precision) LANGUAGE sql AS $$
    SELECT count(DISTINCT o."ObjectID")::int, sum(m."Value_Number") FROM "OBJECTS" o
    LEFT JOIN "METADATA_0" m ON m."ObjectID" = o."ObjectID" AND m."FieldID" = 1081 AND m."RowID" = -1
    WHERE o."AssetType" = p_passettype AND o."ObjectType" IN (4, 23) AND NOT o."IsDeleted" $$;

CREATE FUNCTION objectgetdeletedobjects() RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION objectgetdeletedobjectswithmaxcount(p_pmaxcount integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "IsDeleted" ORDER BY "ObjectID" LIMIT p_pmaxcount $$;
CREATE FUNCTION objectgetdeletedobjectids() RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT "ObjectID" FROM "OBJECTS" WHERE "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION objectgetdeletedobjectscount() RETURNS bigint LANGUAGE sql AS $$
    SELECT count(*) FROM "OBJECTS" WHERE "IsDeleted" $$;

CREATE FUNCTION objectchecknameexists(p_pparentid integer, p_pname text, p_planguageindex integer) RETURNS boolean LANGUAGE sql AS $$
    SELECT EXISTS (SELECT 1 FROM "OBJECTS" o JOIN "METADATA" m ON m."ObjectID" = o."ObjectID"
        WHERE o."ParentObjectID" = p_pparentid AND NOT o."IsDeleted" AND m."FieldID" = 1009 AND m."RowID" = -1
        AND m."LanguageIndex" = p_planguageindex AND m."Value_String" = p_pname) $$;

CREATE FUNCTION objectgetbypropertiesvalue(p_pkey text, p_pval text) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT o.* FROM "OBJECTS" o JOIN "OBJECT_PROPERTIES" p ON p."ObjectID" = o."ObjectID"::text
    WHERE p."Key" = p_pkey AND p."ValueStr" = p_pval ORDER BY o."ObjectID" $$;
-- A path is the file path (1033) or the local file path (1034) of an object.
CREATE FUNCTION objectgetbypath(p_ppath text) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT o.* FROM "OBJECTS" o WHERE NOT o."IsDeleted" AND o."ObjectID" IN
        (SELECT "ObjectID" FROM "METADATA_0" WHERE "FieldID" IN (1033, 1034) AND "RowID" = -1 AND "Value_String" = p_ppath)
    ORDER BY o."ObjectID" $$;
CREATE FUNCTION objectgetchildbypath(p_pparentobjectid integer, p_ppath text) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM objectgetbypath(p_ppath) WHERE "ParentObjectID" = p_pparentobjectid $$;

CREATE FUNCTION objectfilesignatureexitswithoutmetadata(p_pfilesignature text) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "FileSignature" = p_pfilesignature AND NOT "IsDeleted" ORDER BY "ObjectID" LIMIT 1 $$;
CREATE FUNCTION objectfilesignatureexitswithoutmetadatainparent(p_pfilesignature text, p_pparentobjectid integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "FileSignature" = p_pfilesignature AND "ParentObjectID" = p_pparentobjectid AND NOT "IsDeleted"
    ORDER BY "ObjectID" LIMIT 1 $$;
CREATE FUNCTION objectfilesignatureexits(p_pfilesignature text, p_pfieldidoflocalpath integer, p_pfieldidofdiskserialnumber integer,
    p_pobjecttype integer) RETURNS TABLE ("ObjectID" integer, "LocalPath" text, "DiskSerialNumber" bigint) LANGUAGE sql AS $$
    SELECT o."ObjectID",
        coalesce((SELECT m."Value_String" FROM "METADATA_0" m WHERE m."ObjectID" = o."ObjectID" AND m."FieldID" = p_pfieldidoflocalpath AND m."RowID" = -1 LIMIT 1), ''),
        coalesce((SELECT m."Value_Number" FROM "METADATA_0" m WHERE m."ObjectID" = o."ObjectID" AND m."FieldID" = p_pfieldidofdiskserialnumber AND m."RowID" = -1 LIMIT 1), 0)::bigint
    FROM "OBJECTS" o WHERE o."FileSignature" = p_pfilesignature AND o."ObjectType" = p_pobjecttype AND NOT o."IsDeleted" ORDER BY o."ObjectID" $$;

CREATE FUNCTION masterassetexists(p_pfilesignature text, p_pobjecttype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "FileSignature" = p_pfilesignature AND "ObjectType" = p_pobjecttype AND NOT "IsDeleted" ORDER BY "ObjectID" LIMIT 1 $$;
CREATE FUNCTION objectgetrelatedassets(p_pfilesignature text, p_pobjecttype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE ("FileSignature" = p_pfilesignature OR "OriginalFileSignature" = p_pfilesignature)
        AND "ObjectType" = p_pobjecttype AND NOT "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION masterassetgetbysize(p_pminsize bigint, p_pmaxsize bigint, p_pobjecttype integer, p_pfieldid integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT o.* FROM "OBJECTS" o WHERE o."ObjectType" = p_pobjecttype AND NOT o."IsDeleted" AND o."ObjectID" IN
        (SELECT "ObjectID" FROM "METADATA_0" WHERE "FieldID" = p_pfieldid AND "RowID" = -1 AND "Value_Number" >= p_pminsize AND "Value_Number" < p_pmaxsize)
    ORDER BY o."ObjectID" $$;
CREATE FUNCTION masterassetgetbytype(p_passettype integer, p_pobjecttype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "AssetType" = p_passettype AND "ObjectType" = p_pobjecttype AND NOT "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION masterassetgetbydate(p_pmin bigint, p_pmax bigint, p_pfieldid integer, p_pobjecttype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT o.* FROM "OBJECTS" o WHERE o."ObjectType" = p_pobjecttype AND NOT o."IsDeleted" AND o."ObjectID" IN
        (SELECT "ObjectID" FROM "METADATA_0" WHERE "FieldID" = p_pfieldid AND "RowID" = -1 AND "Value_Number" >= p_pmin AND "Value_Number" < p_pmax)
    ORDER BY o."ObjectID" $$;
CREATE FUNCTION masterassetgetbydatecount(p_pmin bigint, p_pmax bigint, p_pfieldid integer, p_pobjecttype integer) RETURNS bigint LANGUAGE sql AS $$
    SELECT count(*) FROM masterassetgetbydate(p_pmin, p_pmax, p_pfieldid, p_pobjecttype) $$;
CREATE FUNCTION getoldestdate(p_pfieldid integer, p_pobjecttype integer) RETURNS bigint LANGUAGE sql AS $$
    SELECT min(m."Value_Number")::bigint FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" = p_pfieldid AND m."RowID" = -1 AND o."ObjectType" = p_pobjecttype AND NOT o."IsDeleted" $$;
CREATE FUNCTION getnewestdate(p_pfieldid integer, p_pobjecttype integer) RETURNS bigint LANGUAGE sql AS $$
    SELECT max(m."Value_Number")::bigint FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" = p_pfieldid AND m."RowID" = -1 AND o."ObjectType" = p_pobjecttype AND NOT o."IsDeleted" $$;

CREATE FUNCTION templateget(p_ptype integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ObjectType" = 15 AND "SubType" = p_ptype AND NOT "IsDeleted" ORDER BY "ObjectID" LIMIT 1 $$;
CREATE FUNCTION templatechangetypeall(p_ptype integer, p_poldtype integer, p_pobjecttype integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "SubType" = p_ptype WHERE "SubType" = p_poldtype AND "ObjectType" = p_pobjecttype RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION templatechangetype(p_pobjectid integer, p_ptype integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECTS" SET "SubType" = p_ptype WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION objectgetarchivefailedobjects(p_pstatus integer) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT "ObjectID" FROM "OBJECTS" WHERE "Status" = p_pstatus AND NOT "IsDeleted" ORDER BY "ObjectID" $$;
CREATE FUNCTION objectgetindexedmasters() RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT DISTINCT "ObjectID" FROM "OBJECT_INDEXES" ORDER BY "ObjectID" $$;
CREATE FUNCTION getallindexes() RETURNS TABLE ("IndexName" text) LANGUAGE sql AS $$
    SELECT DISTINCT "IndexName" FROM "OBJECT_INDEXES" ORDER BY 1 $$;
CREATE FUNCTION getassetandallindexes() RETURNS TABLE ("ObjectID" integer, "IndexName" text) LANGUAGE sql AS $$
    SELECT "ObjectID", "IndexName" FROM "OBJECT_INDEXES" ORDER BY 1, 2 $$;

-- Objects whose kill date has passed, or whose creation date plus life time (days) has passed.
CREATE FUNCTION checklifetimeandkilldate(p_pnow bigint, p_pfieldidofcreationdate integer, p_pfieldidoflifetime integer,
    p_pfieldidofkilldate integer) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT DISTINCT o."ObjectID" FROM "OBJECTS" o
    LEFT JOIN "METADATA_0" k ON k."ObjectID" = o."ObjectID" AND k."FieldID" = p_pfieldidofkilldate AND k."RowID" = -1
    LEFT JOIN "METADATA_0" c ON c."ObjectID" = o."ObjectID" AND c."FieldID" = p_pfieldidofcreationdate AND c."RowID" = -1
    LEFT JOIN "METADATA_0" l ON l."ObjectID" = o."ObjectID" AND l."FieldID" = p_pfieldidoflifetime AND l."RowID" = -1
    WHERE NOT o."IsDeleted" AND ((k."Value_Number" > 0 AND k."Value_Number" <= p_pnow)
        OR (l."Value_Number" > 0 AND c."Value_Number" + l."Value_Number" * 864000000000 <= p_pnow)) $$;

CREATE FUNCTION projectmaintenancecheck() RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT o."ObjectID" FROM "OBJECTS" o WHERE o."ParentObjectID" <> 0
        AND NOT EXISTS (SELECT 1 FROM "OBJECTS" p WHERE p."ObjectID" = o."ParentObjectID") ORDER BY 1 $$;

CREATE FUNCTION getchildobjectcountbytype(p_pobjectid integer) RETURNS TABLE ("ObjectType" smallint, "Count" integer) LANGUAGE sql AS $$
    SELECT "ObjectType", count(*)::int FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND NOT "IsDeleted" GROUP BY 1 ORDER BY 1 $$;
CREATE FUNCTION getchildbincountbytype(p_pobjectid integer) RETURNS TABLE ("SubType" smallint, "Count" integer) LANGUAGE sql AS $$
    SELECT "SubType", count(*)::int FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND "ObjectType" = 5 AND NOT "IsDeleted" GROUP BY 1 ORDER BY 1 $$;
CREATE FUNCTION getchildnonbincountbytype(p_pobjectid integer) RETURNS TABLE ("AssetType" smallint, "Count" integer) LANGUAGE sql AS $$
    SELECT "AssetType", count(*)::int FROM "OBJECTS" WHERE "ParentObjectID" = p_pobjectid AND "ObjectType" <> 5 AND NOT "IsDeleted" GROUP BY 1 ORDER BY 1 $$;
CREATE FUNCTION getfieldsummary(p_pparentobjectid integer, p_pfieldid integer) RETURNS TABLE ("VALUE" text, "Count" integer) LANGUAGE sql AS $$
    SELECT m."Value_String", count(*)::int FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE o."ParentObjectID" = p_pparentobjectid AND NOT o."IsDeleted" AND m."FieldID" = p_pfieldid AND m."RowID" = -1
    GROUP BY 1 ORDER BY 1 $$;

-- ---------------------------------------------------------------- object properties

CREATE FUNCTION objectpropertiesset(p_pobjectid text, p_pkey text, p_pvaluestr text, p_pvalueimg bytea) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "OBJECT_PROPERTIES" VALUES (p_pobjectid, p_pkey, p_pvaluestr, p_pvalueimg)
    ON CONFLICT ("ObjectID", "Key") DO UPDATE SET "ValueStr" = excluded."ValueStr", "ValueImg" = excluded."ValueImg";
    SELECT 1 $$;
CREATE FUNCTION objectpropertiesget(p_pobjectid text, p_pkey text) RETURNS SETOF "OBJECT_PROPERTIES" LANGUAGE sql AS $$
    SELECT * FROM "OBJECT_PROPERTIES" WHERE "ObjectID" = p_pobjectid AND "Key" = p_pkey $$;
CREATE FUNCTION objectpropertiesgetall(p_pobjectid text) RETURNS SETOF "OBJECT_PROPERTIES" LANGUAGE sql AS $$
    SELECT * FROM "OBJECT_PROPERTIES" WHERE "ObjectID" = p_pobjectid ORDER BY "Key" $$;
CREATE FUNCTION objectpropertiesgetkeys(p_pobjectid text) RETURNS TABLE ("Key" varchar) LANGUAGE sql AS $$
    SELECT "Key" FROM "OBJECT_PROPERTIES" WHERE "ObjectID" = p_pobjectid ORDER BY "Key" $$;
CREATE FUNCTION objectpropertiesdelete(p_pobjectid text, p_pkey text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "OBJECT_PROPERTIES" WHERE "ObjectID" = p_pobjectid AND "Key" = p_pkey RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION objectpropertiesdeleteall(p_pobjectid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "OBJECT_PROPERTIES" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION updateobjectpropertiesid(p_poldid text, p_pnewid text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECT_PROPERTIES" SET "ObjectID" = p_pnewid WHERE "ObjectID" = p_poldid RETURNING 1) SELECT count(*)::int FROM u $$;

-- ---------------------------------------------------------------- metadata

-- One value: a field of an object (RowID -1), or one cell (SubFieldID, RowID) of a list field.
-- Adding and updating both leave exactly one row for the key.
CREATE FUNCTION metadataadd(p_pobjectid integer, p_pfieldid integer, p_psubfieldid integer, p_prowid integer,
    p_pvalue_string text, p_pvalue_number double precision, p_pvalue_formatted text, p_planguageindex integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "METADATA" WHERE "ObjectID" = p_pobjectid AND "FieldID" = p_pfieldid AND "SubFieldID" = p_psubfieldid
        AND "RowID" = p_prowid AND "LanguageIndex" = p_planguageindex;
    INSERT INTO "METADATA" ("ObjectID", "FieldID", "SubFieldID", "RowID", "LanguageIndex", "Value_String", "Value_Number", "Value_Formatted")
    VALUES (p_pobjectid, p_pfieldid, p_psubfieldid, p_prowid, p_planguageindex, p_pvalue_string, p_pvalue_number, p_pvalue_formatted);
    SELECT 1 $$;
CREATE FUNCTION metadataupdate(p_pobjectid integer, p_pfieldid integer, p_psubfieldid integer, p_prowid integer,
    p_pvalue_string text, p_pvalue_number double precision, p_pvalue_formatted text, p_planguageindex integer) RETURNS integer LANGUAGE sql AS $$
    SELECT metadataadd(p_pobjectid, p_pfieldid, p_psubfieldid, p_prowid, p_pvalue_string, p_pvalue_number, p_pvalue_formatted, p_planguageindex) $$;

CREATE FUNCTION metadatagets(p_pobjectid integer, p_planguageindex integer)
    RETURNS TABLE ("ObjectID" integer, "FieldID" integer, "SubFieldID" integer, "RowID" integer, "VALUE" text, "Value_Formatted" text) LANGUAGE sql AS $$
    SELECT "ObjectID", "FieldID", "SubFieldID", "RowID", "Value_String", "Value_Formatted" FROM "METADATA"
    WHERE "ObjectID" = p_pobjectid AND "LanguageIndex" = p_planguageindex ORDER BY "FieldID", "RowID", "SubFieldID" $$;
CREATE FUNCTION metadatagetswithoutlistmetadata(p_pobjectid integer, p_planguageindex integer)
    RETURNS TABLE ("ObjectID" integer, "FieldID" integer, "SubFieldID" integer, "RowID" integer, "VALUE" text, "Value_Formatted" text) LANGUAGE sql AS $$
    SELECT * FROM metadatagets(p_pobjectid, p_planguageindex) WHERE "RowID" = -1 $$;
CREATE FUNCTION metadataget(p_pobjectid integer, p_pfieldid integer, p_planguageindex integer) RETURNS SETOF text LANGUAGE sql AS $$
    SELECT "Value_String" FROM "METADATA" WHERE "ObjectID" = p_pobjectid AND "FieldID" = p_pfieldid AND "RowID" = -1
        AND "LanguageIndex" = p_planguageindex LIMIT 1 $$;
CREATE FUNCTION metadatagetformattedvalue(p_pobjectid integer, p_pfieldid integer) RETURNS SETOF text LANGUAGE sql AS $$
    SELECT "Value_Formatted" FROM "METADATA" WHERE "ObjectID" = p_pobjectid AND "FieldID" = p_pfieldid AND "RowID" = -1
        AND "Value_Formatted" IS NOT NULL ORDER BY "LanguageIndex" LIMIT 1 $$;
CREATE FUNCTION metadatagetlistfieldrowid(p_pobjectid integer, p_pfieldid integer, p_planguageindex integer) RETURNS integer LANGUAGE sql AS $$
    SELECT max("RowID") + 1 FROM "METADATA" WHERE "ObjectID" = p_pobjectid AND "FieldID" = p_pfieldid AND "LanguageIndex" = p_planguageindex $$;

CREATE FUNCTION metadatadelete(p_pobjectid integer, p_pfieldid integer, p_planguageindex integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "METADATA" WHERE "ObjectID" = p_pobjectid AND "FieldID" = p_pfieldid AND "LanguageIndex" = p_planguageindex RETURNING 1)
    SELECT count(*)::int FROM d $$;
CREATE FUNCTION metadatalistdelete(p_pobjectid integer, p_pfieldid integer, p_prowid integer, p_planguageindex integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "METADATA" WHERE "ObjectID" = p_pobjectid AND "FieldID" = p_pfieldid AND "RowID" = p_prowid
        AND "LanguageIndex" = p_planguageindex RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION metadatadeleteafterremovecolumnfromlistfield(p_pfieldid integer, p_psubfieldid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "METADATA" WHERE "FieldID" = p_pfieldid AND "SubFieldID" = p_psubfieldid AND "RowID" <> -1 RETURNING 1)
    SELECT count(*)::int FROM d $$;
CREATE FUNCTION metadatadeleteobjmetadata(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "METADATA" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION metadataofthisfielddelete(p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "METADATA" WHERE "FieldID" = p_pfieldid OR "SubFieldID" = p_pfieldid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION metadatahas(p_pfieldid integer) RETURNS boolean LANGUAGE sql AS $$
    SELECT EXISTS (SELECT 1 FROM "METADATA" WHERE "FieldID" = p_pfieldid OR "SubFieldID" = p_pfieldid) $$;
CREATE FUNCTION metadatafilelengthexits(p_pfieldid integer, p_plength bigint) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT "ObjectID" FROM "METADATA_0" WHERE "FieldID" = p_pfieldid AND "RowID" = -1 AND "Value_Number" = p_plength $$;

-- A definition-package value was renamed: values of the fields bound to that package follow.
CREATE FUNCTION metadataupdatedefinitionpackagevalue(p_pdefinitionpackageid integer, p_pvalue_stringold text, p_pvalue_stringnew text,
    p_pvalue_numberold double precision, p_pvalue_numbernew double precision) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "METADATA" SET
        "Value_String" = CASE WHEN p_pvalue_stringold IS NOT NULL THEN p_pvalue_stringnew ELSE p_pvalue_numbernew::text END,
        "Value_Number" = CASE WHEN p_pvalue_stringold IS NOT NULL THEN "Value_Number" ELSE p_pvalue_numbernew END
        WHERE "SubFieldID" IN (SELECT "ID" FROM "FIELDS" WHERE "DefinitionPackID" = p_pdefinitionpackageid)
        AND ((p_pvalue_stringold IS NOT NULL AND "Value_String" = p_pvalue_stringold)
          OR (p_pvalue_stringold IS NULL AND "Value_Number" = p_pvalue_numberold)) RETURNING 1)
    SELECT count(*)::int FROM u $$;

CREATE FUNCTION isfileused(p_ppath text, p_pfilepathfieldid integer, p_plocalfilepathfieldid integer) RETURNS integer LANGUAGE sql AS $$
    SELECT m."ObjectID" FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" IN (p_pfilepathfieldid, p_plocalfilepathfieldid) AND m."RowID" = -1 AND m."Value_String" = p_ppath
    AND NOT o."IsDeleted" LIMIT 1 $$;
CREATE FUNCTION objectgetidlistbyfilepath(p_pfieldid integer, p_pfilepath text) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT m."ObjectID" FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" = p_pfieldid AND m."RowID" = -1 AND m."Value_String" = p_pfilepath AND NOT o."IsDeleted" ORDER BY 1 $$;
CREATE FUNCTION filenamecount(p_pfilename text) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" = 1029 AND m."RowID" = -1 AND m."Value_String" = p_pfilename AND NOT o."IsDeleted" $$;
CREATE FUNCTION getarchivelocalpathfromfilename(p_pfieldidoffilename integer, p_pfieldidoflocalpath integer,
    p_pfieldidofdiskserialnumber integer, p_pfilename text) RETURNS TABLE ("FileName" text, "LocalPath" text, "DiskSerialNumber" text) LANGUAGE sql AS $$
    SELECT f."Value_String", l."Value_String", d."Value_String" FROM "METADATA_0" f
    LEFT JOIN "METADATA_0" l ON l."ObjectID" = f."ObjectID" AND l."FieldID" = p_pfieldidoflocalpath AND l."RowID" = -1
    LEFT JOIN "METADATA_0" d ON d."ObjectID" = f."ObjectID" AND d."FieldID" = p_pfieldidofdiskserialnumber AND d."RowID" = -1
    WHERE f."FieldID" = p_pfieldidoffilename AND f."RowID" = -1 AND f."Value_String" = p_pfilename ORDER BY f."ObjectID" $$;
CREATE FUNCTION isobjectfilearchived(p_pname text, p_pfieldid integer) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT m."ObjectID" FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" = p_pfieldid AND m."RowID" = -1 AND m."Value_String" = p_pname AND NOT o."IsDeleted" ORDER BY 1 $$;
CREATE FUNCTION objectgetonarchivedisk(p_pdiskserialnumber bigint, p_pdiskserialnumberid integer, p_pdoublecopdiskserialnumberid integer)
    RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT DISTINCT "ObjectID" FROM "METADATA_0" WHERE "FieldID" IN (p_pdiskserialnumberid, p_pdoublecopdiskserialnumberid)
        AND "RowID" = -1 AND "Value_Number" = p_pdiskserialnumber ORDER BY 1 $$;
CREATE FUNCTION objectgetoldassetsonarchivedisk(p_pdiskserialnumber bigint, p_pdiskserialnumberid integer) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT m."ObjectID" FROM "METADATA_0" m JOIN "OBJECTS" o ON o."ObjectID" = m."ObjectID"
    WHERE m."FieldID" = p_pdiskserialnumberid AND m."RowID" = -1 AND m."Value_Number" = p_pdiskserialnumber AND NOT o."IsDeleted"
    ORDER BY o."CreationDate", o."ObjectID" $$;
CREATE FUNCTION objectgetoldassets(p_plimit integer, p_ptype integer) RETURNS TABLE ("ObjectID" integer) LANGUAGE sql AS $$
    SELECT "ObjectID" FROM "OBJECTS" WHERE "ObjectType" = p_ptype AND NOT "IsDeleted" ORDER BY "CreationDate", "ObjectID" LIMIT p_plimit $$;
CREATE FUNCTION getmovingpaths(p_pfieldid integer) RETURNS TABLE ("Value_String" text) LANGUAGE sql AS $$
    SELECT DISTINCT "Value_String" FROM "METADATA_0" WHERE "FieldID" = p_pfieldid AND "RowID" = -1 AND "Value_String" IS NOT NULL ORDER BY 1 $$;
-- Paths under p_poldpath move to p_pnewpath; their local paths to p_pnewlocalpath.
CREATE FUNCTION updatemovingpaths(p_poldpath text, p_pnewpath text, p_pnewlocalpath text, p_ppathfieldid integer, p_plocalpathfieldid integer)
    RETURNS integer LANGUAGE plpgsql AS $$
DECLARE n integer; ids integer[];
BEGIN
    ids := ARRAY(SELECT "ObjectID" FROM "METADATA" WHERE "FieldID" = p_ppathfieldid AND "RowID" = -1
        AND left("Value_String", length(p_poldpath)) = p_poldpath);
    UPDATE "METADATA" SET "Value_String" = p_pnewlocalpath || substr("Value_String", length(p_poldpath) + 1)
        WHERE "FieldID" = p_plocalpathfieldid AND "RowID" = -1 AND "ObjectID" = ANY (ids);
    UPDATE "METADATA" SET "Value_String" = p_pnewpath || substr("Value_String", length(p_poldpath) + 1)
        WHERE "FieldID" = p_ppathfieldid AND "RowID" = -1 AND "ObjectID" = ANY (ids);
    GET DIAGNOSTICS n = ROW_COUNT;
    RETURN n;
END $$;
CREATE FUNCTION updatemetadataachiveservername(p_poldname text, p_pnewname text, p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "METADATA" SET "Value_String" = p_pnewname WHERE "FieldID" = p_pfieldid AND "Value_String" = p_poldname RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION updatecartridgename(p_pcartridgeid text, p_pcartridgename text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "CARTRIDGES" VALUES (p_pcartridgeid, p_pcartridgename)
    ON CONFLICT ("CartridgeID") DO UPDATE SET "CartridgeName" = excluded."CartridgeName";
    SELECT 1 $$;
-- Paths of the form \\oldip\... or \\computername\... become \\newip\...
CREATE FUNCTION replaceip(p_poldip text, p_pnewip text, p_pcomputername text) RETURNS integer LANGUAGE sql AS $$
    WITH h AS (SELECT unnest(ARRAY[p_poldip, nullif(p_pcomputername, '')]) AS host),
    u AS (UPDATE "METADATA" m SET "Value_String" = '\\' || p_pnewip || substr(m."Value_String", length(h.host) + 3)
        FROM h WHERE h.host IS NOT NULL AND lower(left(m."Value_String", length(h.host) + 3)) = lower('\\' || h.host || '\') RETURNING 1)
    SELECT count(*)::int FROM u $$;

CREATE FUNCTION popularitygetreference() RETURNS TABLE ("ViewCount" integer, "RetrieveCount" integer) LANGUAGE sql AS $$
    SELECT (SELECT max("Value_Number")::int FROM "METADATA_0" WHERE "FieldID" = 1018 AND "RowID" = -1),
           (SELECT max("Value_Number")::int FROM "METADATA_0" WHERE "FieldID" = 1195 AND "RowID" = -1) $$;

-- Running totals of asset lengths per asset type (Video 9, Audio 8, Image 10, Document 11, Data 25, Sequence 26).
CREATE FUNCTION assetlengthupdateonadd(p_pobjectid integer, p_passettype integer, p_plength bigint) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "ASSET_LENGTHS" VALUES (p_passettype, p_plength)
    ON CONFLICT ("AssetType") DO UPDATE SET "TotalLength" = "ASSET_LENGTHS"."TotalLength" + excluded."TotalLength";
    SELECT 1 $$;
CREATE FUNCTION assetlengthupdateondelete(p_passettype integer, p_plength bigint) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "ASSET_LENGTHS" SET "TotalLength" = greatest("TotalLength" - p_plength, 0) WHERE "AssetType" = p_passettype RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION assetlengthgetreference() RETURNS TABLE ("MaxVideoLength" bigint, "MaxAudioLength" bigint, "MaxImageLength" bigint, "MaxDocLength" bigint) LANGUAGE sql AS $$
    SELECT (SELECT sum("TotalLength")::bigint FROM "ASSET_LENGTHS" WHERE "AssetType" = 9),
           (SELECT sum("TotalLength")::bigint FROM "ASSET_LENGTHS" WHERE "AssetType" = 8),
           (SELECT sum("TotalLength")::bigint FROM "ASSET_LENGTHS" WHERE "AssetType" IN (10, 26)),
           (SELECT sum("TotalLength")::bigint FROM "ASSET_LENGTHS" WHERE "AssetType" IN (11, 25)) $$;

-- ---------------------------------------------------------------- images, thumbnails, storyboards

CREATE FUNCTION imageadd(p_pobjectid integer, p_pimage bytea, p_pdescription text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "IMAGES" ("ObjectID", "Image", "Description") VALUES (p_pobjectid, p_pimage, p_pdescription) RETURNING "ImageID" $$;
CREATE FUNCTION imagedelete(p_pobjectid integer, p_pimageid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "IMAGES" WHERE "ObjectID" = p_pobjectid AND "ImageID" = p_pimageid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION imageget(p_pobjectid integer, p_pimageid integer) RETURNS TABLE ("Image" bytea, "ImageID" integer, "Description" text) LANGUAGE sql AS $$
    SELECT "Image", "ImageID", coalesce("Description", '') FROM "IMAGES" WHERE "ImageID" = p_pimageid $$;

CREATE FUNCTION thumbnailthumbadd(p_pobjectid integer, p_pimage bytea, p_ptimecode text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "THUMBNAIL" ("GUID", "ObjectID", "Thumbnail", "TimeCode") VALUES (gen_random_uuid()::text, p_pobjectid, p_pimage, p_ptimecode);
    SELECT 1 $$;
CREATE FUNCTION thumbnailthumbget(p_pobjectid integer) RETURNS TABLE ("Thumbnail" bytea, "TimeCode" varchar) LANGUAGE sql AS $$
    SELECT "Thumbnail", "TimeCode" FROM "THUMBNAIL" WHERE "ObjectID" = p_pobjectid LIMIT 1 $$;
CREATE FUNCTION thumbnailthumbdelete(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "THUMBNAIL" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION thumbnailthumbdeletewithtimecode(p_pobjectid integer, p_ptimecode text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "THUMBNAIL" WHERE "ObjectID" = p_pobjectid AND "TimeCode" = p_ptimecode RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION storyboardthumbadd(p_pobjectid integer, p_pimage bytea, p_ptimecode text, p_pguid text, p_ptype integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "STORYBOARD" ("GUID", "ObjectID", "Thumbnail", "TimeCode", "Type")
    VALUES (coalesce(p_pguid, gen_random_uuid()::text), p_pobjectid, p_pimage, p_ptimecode, p_ptype);
    SELECT 1 $$;
CREATE FUNCTION storyboardthumbget(p_pobjectid integer) RETURNS TABLE ("Thumbnail" bytea, "TimeCode" varchar) LANGUAGE sql AS $$
    SELECT "Thumbnail", "TimeCode" FROM "STORYBOARD" WHERE "ObjectID" = p_pobjectid ORDER BY "TimeCode" LIMIT 1 $$;
CREATE FUNCTION storyboardstoryget(p_pobjectid integer) RETURNS TABLE ("GUID" varchar, "Thumbnail" bytea, "TimeCode" varchar, "Type" integer) LANGUAGE sql AS $$
    SELECT "GUID", "Thumbnail", "TimeCode", "Type"::int FROM "STORYBOARD" WHERE "ObjectID" = p_pobjectid ORDER BY "TimeCode", "GUID" $$;
-- The generated storyboard goes; manual and marker thumbnails stay.
CREATE FUNCTION storyboardthumbdelete(p_pobjectid integer, p_ptypemanual integer, p_ptypemarker integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "STORYBOARD" WHERE "ObjectID" = p_pobjectid AND "Type" NOT IN (p_ptypemanual, p_ptypemarker) RETURNING 1)
    SELECT count(*)::int FROM d $$;
CREATE FUNCTION storyboardthumbdeleteall(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "STORYBOARD" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION storyboardthumbdeletewithid(p_pguid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "STORYBOARD" WHERE "GUID" = p_pguid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION storyboardthumbdeletewithtimecode(p_pobjectid integer, p_ptimecode text, p_ptype integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "STORYBOARD" WHERE "ObjectID" = p_pobjectid AND "TimeCode" = p_ptimecode AND "Type" = p_ptype RETURNING 1)
    SELECT count(*)::int FROM d $$;

-- ---------------------------------------------------------------- fields

CREATE FUNCTION fieldaddwithid(p_pid integer, p_pguid text, p_pversion text, p_pparentid integer, p_punit integer, p_ptype integer,
    p_pobjectsapplied text, p_pcontroltype integer, p_pselectedvalue text, p_psystemfield boolean, p_pvisible boolean,
    p_preadonly boolean, p_phidden boolean, p_pcopyable boolean, p_pbold boolean, p_pcolumncount integer, p_pdecimaldigits integer,
    p_pcolor integer, p_pforfile boolean, p_pnotsaveable boolean, p_pcopytoarchive boolean, p_pisforweb boolean, p_pisfavorite boolean,
    p_pissynchronized boolean, p_pboundparentfieldid integer, p_pdefinitionpackid integer, p_pshowrowcount boolean, p_pmaxlength integer)
    RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELDS" ("ID", "GUID", "Version", "ParentID", "Unit", "Type", "ObjectsApplied", "ControlType", "SelectedValue",
        "SystemField", "Visible", "ReadOnly", "Hidden", "Copyable", "Bold", "ColumnCount", "DecimalDigits", "Color", "ForFile",
        "NotSaveable", "CopyToArchive", "IsForWeb", "IsFavorite", "IsSynchronized", "BoundParentFieldID", "DefinitionPackID",
        "ShowRowCount", "MaxLength", "Order")
    VALUES (coalesce(p_pid, nextval('"FIELDS_ID_seq"')::int), p_pguid, p_pversion, coalesce(p_pparentid, 0), coalesce(p_punit, 0), p_ptype,
        p_pobjectsapplied, coalesce(p_pcontroltype, 0), p_pselectedvalue, coalesce(p_psystemfield, false), coalesce(p_pvisible, true),
        coalesce(p_preadonly, false), coalesce(p_phidden, false), coalesce(p_pcopyable, true), coalesce(p_pbold, false),
        coalesce(p_pcolumncount, 1), coalesce(p_pdecimaldigits, 0), coalesce(p_pcolor, 0), coalesce(p_pforfile, false),
        coalesce(p_pnotsaveable, false), coalesce(p_pcopytoarchive, false), coalesce(p_pisforweb, false), coalesce(p_pisfavorite, false),
        coalesce(p_pissynchronized, false), coalesce(p_pboundparentfieldid, 0), coalesce(p_pdefinitionpackid, 0),
        coalesce(p_pshowrowcount, false), coalesce(p_pmaxlength, 0), 0)
    RETURNING "ID" $$;
-- A new field's sort order is its ID.
CREATE FUNCTION fieldadd(p_pguid text, p_pversion text, p_pparentid integer, p_punit integer, p_ptype integer,
    p_pobjectsapplied text, p_pcontroltype integer, p_pselectedvalue text, p_psystemfield boolean, p_pvisible boolean,
    p_preadonly boolean, p_phidden boolean, p_pcopyable boolean, p_pbold boolean, p_pcolumncount integer, p_pdecimaldigits integer,
    p_pcolor integer, p_pforfile boolean, p_pnotsaveable boolean, p_pcopytoarchive boolean, p_pisforweb boolean, p_pisfavorite boolean,
    p_pissynchronized boolean, p_pboundparentfieldid integer, p_pdefinitionpackid integer, p_pshowrowcount boolean, p_pmaxlength integer)
    RETURNS integer LANGUAGE plpgsql AS $$
DECLARE id integer;
BEGIN
    id := fieldaddwithid(NULL, p_pguid, p_pversion, p_pparentid, p_punit, p_ptype, p_pobjectsapplied, p_pcontroltype,
        p_pselectedvalue, p_psystemfield, p_pvisible, p_preadonly, p_phidden, p_pcopyable, p_pbold, p_pcolumncount, p_pdecimaldigits,
        p_pcolor, p_pforfile, p_pnotsaveable, p_pcopytoarchive, p_pisforweb, p_pisfavorite, p_pissynchronized, p_pboundparentfieldid,
        p_pdefinitionpackid, p_pshowrowcount, p_pmaxlength);
    UPDATE "FIELDS" SET "Order" = id WHERE "ID" = id;
    RETURN id;
END $$;
CREATE FUNCTION fieldupdate(p_pid integer, p_pguid text, p_pversion text, p_pparentid integer, p_punit integer, p_ptype integer,
    p_pobjectsapplied text, p_pcontroltype integer, p_pselectedvalue text, p_psystemfield boolean, p_pvisible boolean,
    p_preadonly boolean, p_phidden boolean, p_pcopyable boolean, p_pbold boolean, p_pcolumncount integer, p_pdecimaldigits integer,
    p_pcolor integer, p_pforfile boolean, p_pnotsaveable boolean, p_pcopytoarchive boolean, p_pisforweb boolean, p_pisfavorite boolean,
    p_pissynchronized boolean, p_pboundparentfieldid integer, p_pdefinitionpackid integer, p_pshowrowcount boolean, p_pmaxlength integer)
    RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "FIELDS" SET "GUID" = p_pguid, "Version" = p_pversion, "ParentID" = coalesce(p_pparentid, 0), "Unit" = coalesce(p_punit, 0),
        "Type" = p_ptype, "ObjectsApplied" = p_pobjectsapplied, "ControlType" = coalesce(p_pcontroltype, 0), "SelectedValue" = p_pselectedvalue,
        "SystemField" = coalesce(p_psystemfield, false), "Visible" = coalesce(p_pvisible, true), "ReadOnly" = coalesce(p_preadonly, false),
        "Hidden" = coalesce(p_phidden, false), "Copyable" = coalesce(p_pcopyable, true), "Bold" = coalesce(p_pbold, false),
        "ColumnCount" = coalesce(p_pcolumncount, 1), "DecimalDigits" = coalesce(p_pdecimaldigits, 0), "Color" = coalesce(p_pcolor, 0),
        "ForFile" = coalesce(p_pforfile, false), "NotSaveable" = coalesce(p_pnotsaveable, false), "CopyToArchive" = coalesce(p_pcopytoarchive, false),
        "IsForWeb" = coalesce(p_pisforweb, false), "IsFavorite" = coalesce(p_pisfavorite, false), "IsSynchronized" = coalesce(p_pissynchronized, false),
        "BoundParentFieldID" = coalesce(p_pboundparentfieldid, 0), "DefinitionPackID" = coalesce(p_pdefinitionpackid, 0),
        "ShowRowCount" = coalesce(p_pshowrowcount, false), "MaxLength" = coalesce(p_pmaxlength, 0)
        WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION fieldlangset(p_pfieldid integer, p_pname_0 text, p_pname_1 text, p_pname_2 text, p_pname_3 text, p_pname_4 text, p_pname_5 text,
    p_pdescription_0 text, p_pdescription_1 text, p_pdescription_2 text, p_pdescription_3 text, p_pdescription_4 text, p_pdescription_5 text)
    RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELD_LANG" VALUES (p_pfieldid, p_pname_0, p_pname_1, p_pname_2, p_pname_3, p_pname_4, p_pname_5,
        p_pdescription_0, p_pdescription_1, p_pdescription_2, p_pdescription_3, p_pdescription_4, p_pdescription_5)
    ON CONFLICT ("FieldID") DO UPDATE SET "Name_0" = excluded."Name_0", "Name_1" = excluded."Name_1", "Name_2" = excluded."Name_2",
        "Name_3" = excluded."Name_3", "Name_4" = excluded."Name_4", "Name_5" = excluded."Name_5",
        "Description_0" = excluded."Description_0", "Description_1" = excluded."Description_1", "Description_2" = excluded."Description_2",
        "Description_3" = excluded."Description_3", "Description_4" = excluded."Description_4", "Description_5" = excluded."Description_5";
    SELECT 1 $$;
CREATE FUNCTION fieldget(p_pid integer) RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$ SELECT * FROM "FIELDS_VIEW" WHERE "ID" = p_pid $$;
CREATE FUNCTION fieldgetwithguid(p_pguid text) RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "FIELDS_VIEW" WHERE "GUID" = p_pguid ORDER BY "ID" LIMIT 1 $$;
CREATE FUNCTION fieldgetchilds(p_pid integer) RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "FIELDS_VIEW" WHERE "ParentID" = p_pid AND "ID" <> p_pid ORDER BY "Order", "ID" $$;
CREATE FUNCTION fieldgetall() RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$ SELECT * FROM "FIELDS_VIEW" ORDER BY "Order", "ID" $$;
CREATE FUNCTION fieldgetfilefields() RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$ SELECT * FROM "FIELDS_VIEW" WHERE "ForFile" ORDER BY "Order", "ID" $$;
-- "ObjectsApplied" is a comma-separated list of object types.
CREATE FUNCTION fieldgetsbyobjecttype(p_pobjecttype text) RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "FIELDS_VIEW" WHERE trim(p_pobjecttype) = ANY (string_to_array(replace(coalesce("ObjectsApplied", ''), ' ', ''), ','))
    ORDER BY "Order", "ID" $$;
CREATE FUNCTION fieldgetboundfields() RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "FIELDS_VIEW" WHERE "ID" IN (SELECT "FieldID" FROM "BOUND_FIELDS") ORDER BY "Order", "ID" $$;
CREATE FUNCTION fieldmove(p_pid integer, p_pparentid integer, p_porder double precision) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "FIELDS" SET "ParentID" = p_pparentid, "Order" = p_porder WHERE "ID" = p_pid AND p_pid <> p_pparentid RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION fielddelete(p_pid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "FIELD_LANG" WHERE "FieldID" = p_pid;
    DELETE FROM "FIELD_PROPERTIES" WHERE "FieldID" = p_pid;
    DELETE FROM "FIELD_SECURITY" WHERE "FieldID" = p_pid;
    DELETE FROM "BOUND_FIELDS" WHERE "FieldID" = p_pid OR "BoundFieldID" = p_pid;
    DELETE FROM "CRITERIA_FIELDS" WHERE "FieldID" = p_pid;
    WITH d AS (DELETE FROM "FIELDS" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION fielddeleteall() RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "FIELD_LANG"; DELETE FROM "FIELD_PROPERTIES"; DELETE FROM "FIELD_SECURITY"; DELETE FROM "BOUND_FIELDS"; DELETE FROM "CRITERIA_FIELDS";
    WITH d AS (DELETE FROM "FIELDS" RETURNING 1) SELECT count(*)::int FROM d $$;

CREATE FUNCTION fieldpropertiesset(p_pfieldid integer, p_pkey text, p_pvaluestr text, p_pvalueimg bytea) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELD_PROPERTIES" VALUES (p_pfieldid, p_pkey, p_pvaluestr, p_pvalueimg)
    ON CONFLICT ("FieldID", "Key") DO UPDATE SET "ValueStr" = excluded."ValueStr", "ValueImg" = excluded."ValueImg";
    SELECT 1 $$;
CREATE FUNCTION fieldpropertiesget(p_pfieldid integer, p_pkey text) RETURNS SETOF "FIELD_PROPERTIES" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_PROPERTIES" WHERE "FieldID" = p_pfieldid AND "Key" = p_pkey $$;
CREATE FUNCTION fieldpropertiesgetall(p_pfieldid integer) RETURNS SETOF "FIELD_PROPERTIES" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_PROPERTIES" WHERE "FieldID" = p_pfieldid ORDER BY "Key" $$;
CREATE FUNCTION fieldpropertiesdelete(p_pfieldid integer, p_pkey text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "FIELD_PROPERTIES" WHERE "FieldID" = p_pfieldid AND "Key" = p_pkey RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION fieldpropertiesdeleteall(p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "FIELD_PROPERTIES" WHERE "FieldID" = p_pfieldid RETURNING 1) SELECT count(*)::int FROM d $$;

-- Clearing a bound field's list always succeeds, so that an empty list can be filled.
CREATE FUNCTION boundfieldsdelete(p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "BOUND_FIELDS" WHERE "FieldID" = p_pfieldid; SELECT 1 $$;
CREATE FUNCTION boundfieldsadd(p_pfieldid integer, p_pboundfieldid integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "BOUND_FIELDS" VALUES (p_pfieldid, p_pboundfieldid) ON CONFLICT DO NOTHING; SELECT 1 $$;
CREATE FUNCTION boundfieldsget(p_pfieldid integer) RETURNS SETOF "FIELDS_VIEW" LANGUAGE sql AS $$
    SELECT f.* FROM "FIELDS_VIEW" f JOIN "BOUND_FIELDS" b ON b."BoundFieldID" = f."ID" WHERE b."FieldID" = p_pfieldid ORDER BY f."Order", f."ID" $$;

CREATE FUNCTION fieldsecurityset(p_pfieldid integer, p_puserid text, p_pread boolean, p_pedit boolean, p_pdelete boolean) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELD_SECURITY" VALUES (p_pfieldid, p_puserid, p_pread, p_pedit, p_pdelete)
    ON CONFLICT ("FieldID", "UserID") DO UPDATE SET "Read" = excluded."Read", "Edit" = excluded."Edit", "Delete" = excluded."Delete";
    SELECT 1 $$;
CREATE FUNCTION fieldsecurityget(p_pfieldid integer, p_puserguid text) RETURNS SETOF "FIELD_SECURITY" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_SECURITY" WHERE "FieldID" = p_pfieldid AND "UserID" = p_puserguid $$;
-- The user's own rows and the rows of the groups the user belongs to.
CREATE FUNCTION fieldsecuritygetuser(p_puserguid text) RETURNS SETOF "FIELD_SECURITY" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_SECURITY" WHERE "UserID" = p_puserguid
        OR "UserID" IN (SELECT "GroupID" FROM "GROUP_USERS" WHERE "UserID" = p_puserguid) ORDER BY "FieldID", "UserID" $$;

CREATE FUNCTION criteriafieldsadd(p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "CRITERIA_FIELDS" VALUES (p_pfieldid) ON CONFLICT DO NOTHING; SELECT 1 $$;
CREATE FUNCTION criteriafieldsdelete() RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "CRITERIA_FIELDS" RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION criteriafieldsgetall() RETURNS SETOF "CRITERIA_FIELDS" LANGUAGE sql AS $$ SELECT * FROM "CRITERIA_FIELDS" ORDER BY "FieldID" $$;

-- Units come back under the names the unit reader uses.
CREATE VIEW "UNITS_VIEW" AS SELECT "ID" AS "UnitID", "Name" AS "UnitName", "Description" AS "UnitDescription", "Category" AS "UnitCategory",
    "Primary" AS "IsPrimaryUnit", "IsSystemUnit", "Factor" AS "UnitFactor" FROM "UNITS";
CREATE FUNCTION unitadd(p_pid integer, p_pname text, p_pdescription text, p_pcategory integer, p_pprimary boolean,
    p_pissystemunit boolean, p_pfactor double precision) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "UNITS" VALUES (p_pid, p_pname, p_pdescription, p_pcategory, p_pprimary, p_pissystemunit, p_pfactor)
    ON CONFLICT ("ID") DO UPDATE SET "Name" = excluded."Name", "Description" = excluded."Description", "Category" = excluded."Category",
        "Primary" = excluded."Primary", "IsSystemUnit" = excluded."IsSystemUnit", "Factor" = excluded."Factor";
    SELECT 1 $$;
CREATE FUNCTION unitupdate(p_pid integer, p_pname text, p_pdescription text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "UNITS" SET "Name" = p_pname, "Description" = p_pdescription WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION unitget(p_pid integer) RETURNS SETOF "UNITS_VIEW" LANGUAGE sql AS $$ SELECT * FROM "UNITS_VIEW" WHERE "UnitID" = p_pid $$;
CREATE FUNCTION unitgetall() RETURNS SETOF "UNITS_VIEW" LANGUAGE sql AS $$ SELECT * FROM "UNITS_VIEW" ORDER BY "UnitID" $$;
CREATE FUNCTION unitgetbycategory(p_pcategoryid integer) RETURNS SETOF "UNITS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "UNITS_VIEW" WHERE "UnitCategory" = p_pcategoryid ORDER BY "UnitID" $$;
CREATE FUNCTION unitcategoryadd(p_pid integer, p_pname text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "UNIT_CATEGORIES" VALUES (p_pid, p_pname) ON CONFLICT ("ID") DO UPDATE SET "Name" = excluded."Name"; SELECT 1 $$;
CREATE FUNCTION unitcategoryget() RETURNS SETOF "UNIT_CATEGORIES" LANGUAGE sql AS $$ SELECT * FROM "UNIT_CATEGORIES" ORDER BY "ID" $$;

-- ---------------------------------------------------------------- field definition packages

CREATE FUNCTION fielddefpackagesadd(p_pname text, p_pcontenttype integer, p_ptype integer, p_pissystem boolean, p_pishidden boolean,
    p_piseditable boolean) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELD_DEFINITION_PACKAGES" ("Name", "ContentType", "Type", "IsSystem", "IsHidden", "IsEditable")
    VALUES (p_pname, p_pcontenttype, p_ptype, p_pissystem, p_pishidden, p_piseditable) RETURNING "PackageID" $$;
CREATE FUNCTION fielddefpackagesupdate(p_ppackageid integer, p_pname text, p_pcontenttype integer, p_ptype integer, p_pissystem boolean,
    p_pishidden boolean, p_piseditable boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "FIELD_DEFINITION_PACKAGES" SET "Name" = p_pname, "ContentType" = p_pcontenttype, "Type" = p_ptype,
        "IsSystem" = p_pissystem, "IsHidden" = p_pishidden, "IsEditable" = p_piseditable WHERE "PackageID" = p_ppackageid RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION fielddefpackagesdelete(p_ppackageid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "FIELD_DEFINITION_RELATIONS" WHERE "PackageID" = p_ppackageid;
    DELETE FROM "FIELD_DEFINITIONS" WHERE "PackageID" = p_ppackageid;
    WITH d AS (DELETE FROM "FIELD_DEFINITION_PACKAGES" WHERE "PackageID" = p_ppackageid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION fielddefpackagesget(p_ppackageid integer) RETURNS SETOF "FIELD_DEFINITION_PACKAGES" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_DEFINITION_PACKAGES" WHERE "PackageID" = p_ppackageid $$;
CREATE FUNCTION fielddefpackagesgetall() RETURNS SETOF "FIELD_DEFINITION_PACKAGES" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_DEFINITION_PACKAGES" ORDER BY "PackageID" $$;
CREATE FUNCTION fielddefpackagesgetallbytype(p_pcontenttype integer) RETURNS SETOF "FIELD_DEFINITION_PACKAGES" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_DEFINITION_PACKAGES" WHERE "ContentType" = p_pcontenttype ORDER BY "PackageID" $$;

CREATE FUNCTION fielddefinitionadd(p_ppackageid integer, p_pdescription text, p_pvaluestr text, p_pvalueimg bytea) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELD_DEFINITIONS" ("ValueStr", "Description", "ValueImg", "PackageID")
    VALUES (p_pvaluestr, p_pdescription, p_pvalueimg, p_ppackageid) RETURNING "ID" $$;
CREATE FUNCTION fielddefinitionupdate(p_pid integer, p_pvaluestr text, p_pvalueimg bytea, p_pdescription text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "FIELD_DEFINITIONS" SET "ValueStr" = p_pvaluestr, "ValueImg" = p_pvalueimg, "Description" = p_pdescription
        WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION fielddefinitiondelete(p_pid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "FIELD_DEFINITION_RELATIONS" WHERE "DefinitionID" = p_pid OR "ParentDefinitionID" = p_pid;
    WITH d AS (DELETE FROM "FIELD_DEFINITIONS" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION fielddefinitiongetbyname(p_ppackageid integer, p_pname text) RETURNS TABLE ("ID" integer, "ValueStr" text, "Description" text) LANGUAGE sql AS $$
    SELECT "ID", "ValueStr", "Description" FROM "FIELD_DEFINITIONS" WHERE "PackageID" = p_ppackageid AND "ValueStr" = p_pname ORDER BY "ID" LIMIT 1 $$;
CREATE FUNCTION fielddefinitionsget(p_ppackageid integer) RETURNS SETOF "FIELD_DEFINITIONS" LANGUAGE sql AS $$
    SELECT * FROM "FIELD_DEFINITIONS" WHERE "PackageID" = p_ppackageid ORDER BY "ID" $$;
CREATE FUNCTION fielddefinitionsgetchildren(p_ppackageid integer, p_pparentid integer) RETURNS SETOF "FIELD_DEFINITIONS" LANGUAGE sql AS $$
    SELECT d.* FROM "FIELD_DEFINITIONS" d JOIN "FIELD_DEFINITION_RELATIONS" r ON r."DefinitionID" = d."ID"
    WHERE r."ParentDefinitionID" = p_pparentid AND d."PackageID" = p_ppackageid ORDER BY d."ID" $$;
CREATE FUNCTION fielddefinitionsgetchildrenbyname(p_ppackageid integer, p_pparentpackageid integer, p_pparentname text) RETURNS SETOF "FIELD_DEFINITIONS" LANGUAGE sql AS $$
    SELECT d.* FROM "FIELD_DEFINITIONS" d JOIN "FIELD_DEFINITION_RELATIONS" r ON r."DefinitionID" = d."ID"
    JOIN "FIELD_DEFINITIONS" p ON p."ID" = r."ParentDefinitionID"
    WHERE p."PackageID" = p_pparentpackageid AND p."ValueStr" = p_pparentname AND d."PackageID" = p_ppackageid ORDER BY d."ID" $$;
CREATE FUNCTION fielddefinitionrelationadd(p_pdefinitionid integer, p_ppackageid integer, p_pparentdefinitionid integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "FIELD_DEFINITION_RELATIONS" VALUES (p_pdefinitionid, p_ppackageid, p_pparentdefinitionid) ON CONFLICT DO NOTHING; SELECT 1 $$;
CREATE FUNCTION fielddefinitionrelationdelete(p_pparentdefinitionid integer, p_pdefinitionid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "FIELD_DEFINITION_RELATIONS" WHERE "ParentDefinitionID" = p_pparentdefinitionid AND "DefinitionID" = p_pdefinitionid
        RETURNING 1) SELECT count(*)::int FROM d $$;

-- ---------------------------------------------------------------- categories

CREATE FUNCTION categoriesaddwithid(p_pid integer, p_pguid text, p_pparentid integer, p_pisimported boolean, p_pcolor integer,
    p_pvisible boolean, p_ptag text DEFAULT NULL) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "CATEGORIES" ("ID", "GUID", "ParentID", "IsImported", "Color", "Visible", "Tag")
    VALUES (coalesce(p_pid, nextval('"CATEGORIES_ID_seq"')::int), p_pguid, p_pparentid, p_pisimported, p_pcolor, p_pvisible, p_ptag)
    RETURNING "ID" $$;
CREATE FUNCTION categoriesadd(p_pguid text, p_pparentid integer, p_pisimported boolean, p_pcolor integer, p_pvisible boolean,
    p_ptag text DEFAULT NULL) RETURNS integer LANGUAGE sql AS $$
    SELECT categoriesaddwithid(NULL, p_pguid, p_pparentid, p_pisimported, p_pcolor, p_pvisible, p_ptag) $$;
CREATE FUNCTION categoriesupdate(p_pid integer, p_pguid text, p_pparentid integer, p_pisimported boolean, p_pcolor integer,
    p_pvisible boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "CATEGORIES" SET "GUID" = p_pguid, "ParentID" = p_pparentid, "IsImported" = p_pisimported, "Color" = p_pcolor,
        "Visible" = p_pvisible WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION categorylangset(p_pcategoryid integer, p_pname_0 text, p_pname_1 text, p_pname_2 text, p_pname_3 text, p_pname_4 text,
    p_pname_5 text, p_pdescription_0 text, p_pdescription_1 text, p_pdescription_2 text, p_pdescription_3 text, p_pdescription_4 text,
    p_pdescription_5 text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "CATEGORY_LANG" VALUES (p_pcategoryid, p_pname_0, p_pname_1, p_pname_2, p_pname_3, p_pname_4, p_pname_5,
        p_pdescription_0, p_pdescription_1, p_pdescription_2, p_pdescription_3, p_pdescription_4, p_pdescription_5)
    ON CONFLICT ("CategoryID") DO UPDATE SET "Name_0" = excluded."Name_0", "Name_1" = excluded."Name_1", "Name_2" = excluded."Name_2",
        "Name_3" = excluded."Name_3", "Name_4" = excluded."Name_4", "Name_5" = excluded."Name_5",
        "Description_0" = excluded."Description_0", "Description_1" = excluded."Description_1", "Description_2" = excluded."Description_2",
        "Description_3" = excluded."Description_3", "Description_4" = excluded."Description_4", "Description_5" = excluded."Description_5";
    SELECT 1 $$;
CREATE FUNCTION categoriesdelete(p_pid integer, p_pisimported boolean) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "CATEGORIED_OBJECTS" WHERE "CategoryID" = p_pid;
    DELETE FROM "CATEGORY_LANG" WHERE "CategoryID" = p_pid;
    WITH d AS (DELETE FROM "CATEGORIES" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION categoriesdeleteall() RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "CATEGORIED_OBJECTS"; DELETE FROM "CATEGORY_LANG";
    WITH d AS (DELETE FROM "CATEGORIES" RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION categoriesget(p_pid integer, p_pisimported boolean) RETURNS SETOF "CATEGORIES_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "CATEGORIES_VIEW" WHERE "ID" = p_pid AND "IsImported" = p_pisimported $$;
CREATE FUNCTION categoriesgetany(p_pid integer) RETURNS SETOF "CATEGORIES_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "CATEGORIES_VIEW" WHERE "ID" = p_pid $$;
CREATE FUNCTION categoriesgetwithguid(p_pguid text) RETURNS SETOF "CATEGORIES_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "CATEGORIES_VIEW" WHERE "GUID" = p_pguid ORDER BY "ID" LIMIT 1 $$;
CREATE FUNCTION categoriesgetchilds(p_pid integer, p_pisimported boolean) RETURNS SETOF "CATEGORIES_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "CATEGORIES_VIEW" WHERE "ParentID" = p_pid AND "ID" <> p_pid ORDER BY "ID" $$;
CREATE FUNCTION categoriesmove(p_pid integer, p_pisimported boolean, p_pparentid integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "CATEGORIES" SET "ParentID" = p_pparentid WHERE "ID" = p_pid AND p_pid <> p_pparentid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION categoriesisused(p_pid integer) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "CATEGORIED_OBJECTS" WHERE "CategoryID" = p_pid $$;

CREATE FUNCTION categoriedobjectsadd(p_pobjectid integer, p_pcategoryid integer, p_pselected boolean) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "CATEGORIED_OBJECTS" VALUES (p_pobjectid, p_pcategoryid, p_pselected)
    ON CONFLICT ("ObjectID", "CategoryID") DO UPDATE SET "Selected" = excluded."Selected";
    SELECT 1 $$;
CREATE FUNCTION categoriedobjectsdelete(p_pobjectid integer, p_pcategoryid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "CATEGORIED_OBJECTS" WHERE "ObjectID" = p_pobjectid AND "CategoryID" = p_pcategoryid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION categoriedobjectdeletecategories(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "CATEGORIED_OBJECTS" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
-- With p_pall the unselected links come back too.
CREATE FUNCTION categoriedobjectsgetcategories(p_pobjectid integer, p_pall boolean) RETURNS SETOF "CATEGORIED_OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "CATEGORIED_OBJECTS" WHERE "ObjectID" = p_pobjectid AND (p_pall OR "Selected") ORDER BY "CategoryID" $$;

-- ---------------------------------------------------------------- users and groups

CREATE FUNCTION useradd(p_pid text, p_pusername text, p_ppassword text, p_pdomainname text, p_psecuritylevel integer, p_pfullname text,
    p_pdescription text, p_pdepartment text, p_pnotes text, p_pcreatedby text, p_pisactive boolean, p_pissystem boolean, p_pemail text,
    p_pstatus integer, p_pcityid integer, p_paddress text, p_pphone text, p_pbirthdate bigint, p_pisfromactivedirectory boolean,
    p_pgender integer, p_pistwofactorauthenticationenabled boolean, p_ptwofactorauthenticationrecoverycode text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "USERS" ("ID", "Username", "Password", "DomainName", "SecurityLevel", "FullName", "Description", "Department", "Notes",
        "CreatedBy", "IsActive", "IsSystem", "Email", "Status", "CityID", "Address", "Phone", "BirthDate", "IsFromActiveDirectory", "Gender",
        "IsTwoFactorAuthenticationEnabled", "TwoFactorAuthenticationRecoveryCode")
    VALUES (p_pid, p_pusername, p_ppassword, p_pdomainname, coalesce(p_psecuritylevel, 0), p_pfullname, p_pdescription, p_pdepartment, p_pnotes,
        p_pcreatedby, coalesce(p_pisactive, true), coalesce(p_pissystem, false), p_pemail, p_pstatus, p_pcityid, p_paddress, p_pphone,
        p_pbirthdate, coalesce(p_pisfromactivedirectory, false), coalesce(p_pgender, 0), coalesce(p_pistwofactorauthenticationenabled, false),
        p_ptwofactorauthenticationrecoverycode);
    SELECT 1 $$;
CREATE FUNCTION userupdate(p_pid text, p_pusername text, p_ppassword text, p_pdomainname text, p_psecuritylevel integer, p_pfullname text,
    p_pdescription text, p_pdepartment text, p_pnotes text, p_pcreatedby text, p_pisactive boolean, p_pissystem boolean, p_pemail text,
    p_pstatus integer, p_pcityid integer, p_paddress text, p_pphone text, p_pbirthdate bigint, p_pisfromactivedirectory boolean,
    p_pgender integer, p_pistwofactorauthenticationenabled boolean, p_ptwofactorauthenticationrecoverycode text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "USERS" SET "Username" = p_pusername, "Password" = p_ppassword, "DomainName" = p_pdomainname,
        "SecurityLevel" = coalesce(p_psecuritylevel, 0), "FullName" = p_pfullname, "Description" = p_pdescription, "Department" = p_pdepartment,
        "Notes" = p_pnotes, "CreatedBy" = p_pcreatedby, "IsActive" = coalesce(p_pisactive, true), "IsSystem" = coalesce(p_pissystem, false),
        "Email" = p_pemail, "Status" = p_pstatus, "CityID" = p_pcityid, "Address" = p_paddress, "Phone" = p_pphone, "BirthDate" = p_pbirthdate,
        "IsFromActiveDirectory" = coalesce(p_pisfromactivedirectory, false), "Gender" = coalesce(p_pgender, 0),
        "IsTwoFactorAuthenticationEnabled" = coalesce(p_pistwofactorauthenticationenabled, false),
        "TwoFactorAuthenticationRecoveryCode" = p_ptwofactorauthenticationrecoverycode
        WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION userchangepassword(p_pid text, p_ppassword text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "USERS" SET "Password" = p_ppassword, "PasswordResetDate" = localtimestamp WHERE "ID" = p_pid RETURNING 1)
    SELECT count(*)::int FROM u $$;
-- Users are only marked deleted; the row keeps their ID taken.
CREATE FUNCTION userdelete(p_pid text) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "GROUP_USERS" WHERE "UserID" = p_pid;
    WITH u AS (UPDATE "USERS" SET "IsDeleted" = true WHERE "ID" = p_pid AND NOT "IsDeleted" RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION userdeleteall() RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "GROUP_USERS";
    WITH d AS (DELETE FROM "USERS" RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION userbyidget(p_pid text) RETURNS SETOF "USERS" LANGUAGE sql AS $$ SELECT * FROM "USERS" WHERE "ID" = p_pid $$;
CREATE FUNCTION userbynameget(p_pusername text) RETURNS SETOF "USERS" LANGUAGE sql AS $$
    SELECT * FROM "USERS" WHERE lower("Username") = lower(p_pusername) AND NOT "IsDeleted" $$;
CREATE FUNCTION userbynamepassget(p_pusername text, p_ppassword text) RETURNS SETOF "USERS" LANGUAGE sql AS $$
    SELECT * FROM "USERS" WHERE lower("Username") = lower(p_pusername) AND "Password" = p_ppassword AND NOT "IsDeleted" $$;
CREATE FUNCTION userbyemailandgroupget(p_pemail text, p_pgroupid text) RETURNS SETOF "USERS" LANGUAGE sql AS $$
    SELECT u.* FROM "USERS" u JOIN "GROUP_USERS" g ON g."UserID" = u."ID"
    WHERE lower(u."Email") = lower(p_pemail) AND g."GroupID" = p_pgroupid AND NOT u."IsDeleted" $$;
CREATE FUNCTION usergetall() RETURNS SETOF "USERS" LANGUAGE sql AS $$ SELECT * FROM "USERS" WHERE NOT "IsDeleted" ORDER BY "Username" $$;
CREATE FUNCTION usercontainsusername(p_pusername text) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "USERS" WHERE lower("Username") = lower(p_pusername) AND NOT "IsDeleted" $$;
CREATE FUNCTION userisidexists(p_pid text) RETURNS integer LANGUAGE sql AS $$ SELECT count(*)::int FROM "USERS" WHERE "ID" = p_pid $$;
CREATE FUNCTION usermemberof(p_puserid text) RETURNS SETOF "GROUPS" LANGUAGE sql AS $$
    SELECT g.* FROM "GROUPS" g JOIN "GROUP_USERS" gu ON gu."GroupID" = g."ID" WHERE gu."UserID" = p_puserid ORDER BY g."Name" $$;

-- Row type of a page of users.
CREATE VIEW "USERS_PAGE" AS SELECT u.*, 0 AS "TotalCount" FROM "USERS" u WHERE false;
-- One page of users (p_ppageno from 1) of a group (all users for an empty group), sorted by the
-- named column ("Username DESC" style); "TotalCount" is the number of users before paging.
CREATE FUNCTION usergetallbysearchparameters(p_pgroupid text, p_ppagesize integer, p_ppageno integer, p_psortexpression text,
    p_psearchexpression text, p_pusername boolean, p_pfullname boolean, p_pemail boolean)
    RETURNS SETOF "USERS_PAGE" LANGUAGE plpgsql AS $$
DECLARE sortcol text := split_part(trim(coalesce(p_psortexpression, '')), ' ', 1);
        sortdir text := CASE WHEN upper(trim(coalesce(p_psortexpression, ''))) LIKE '% DESC' THEN 'DESC' ELSE 'ASC' END;
BEGIN
    IF sortcol = '' OR NOT EXISTS (SELECT 1 FROM information_schema.columns WHERE table_name = 'USERS' AND column_name = sortcol) THEN
        sortcol := 'Username';
    END IF;
    RETURN QUERY EXECUTE format('SELECT u.*, (count(*) OVER ())::int FROM "USERS" u WHERE NOT u."IsDeleted"
        AND ($1 IS NULL OR $1 = '''' OR u."ID" IN (SELECT "UserID" FROM "GROUP_USERS" WHERE "GroupID" = $1))
        AND ($2 IS NULL OR $2 = '''' OR ($3 AND u."Username" ILIKE ''%%'' || $2 || ''%%'') OR ($4 AND u."FullName" ILIKE ''%%'' || $2 || ''%%'')
             OR ($5 AND u."Email" ILIKE ''%%'' || $2 || ''%%''))
        ORDER BY u.%I %s LIMIT $6 OFFSET $7', sortcol, sortdir)
    USING p_pgroupid, p_psearchexpression, coalesce(p_pusername, false), coalesce(p_pfullname, false), coalesce(p_pemail, false),
        CASE WHEN p_ppagesize > 0 THEN p_ppagesize END, greatest(coalesce(p_ppageno, 1) - 1, 0) * greatest(coalesce(p_ppagesize, 0), 0);
END $$;
CREATE FUNCTION usergetallbyparameters(p_pgroupid text, p_ppagesize integer, p_ppageno integer, p_psortexpression text)
    RETURNS SETOF "USERS_PAGE" LANGUAGE sql AS $$
    SELECT * FROM usergetallbysearchparameters(p_pgroupid, p_ppagesize, p_ppageno, p_psortexpression, NULL, false, false, false) $$;

CREATE FUNCTION groupadd(p_pid text, p_pname text, p_pdescription text, p_pisfromactivedirectory boolean, p_pdomainname text DEFAULT NULL)
    RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "GROUPS" VALUES (p_pid, p_pname, p_pdescription, coalesce(p_pisfromactivedirectory, false), p_pdomainname); SELECT 1 $$;
CREATE FUNCTION groupupdate(p_pid text, p_pname text, p_pdescription text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "GROUPS" SET "Name" = p_pname, "Description" = p_pdescription WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION groupdelete(p_pid text) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "GROUP_USERS" WHERE "GroupID" = p_pid;
    DELETE FROM "PERMISSIONS" WHERE "UserID" = p_pid AND "IsGroup";
    WITH d AS (DELETE FROM "GROUPS" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION groupdeleteall() RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "GROUP_USERS";
    WITH d AS (DELETE FROM "GROUPS" RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION groupdeleteallusers(p_pgroupid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "GROUP_USERS" WHERE "GroupID" = p_pgroupid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION groupadduser(p_pgroupid text, p_puserid text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "GROUP_USERS" VALUES (p_pgroupid, p_puserid) ON CONFLICT DO NOTHING; SELECT 1 $$;
CREATE FUNCTION groupremoveuser(p_pgroupid text, p_puserid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "GROUP_USERS" WHERE "GroupID" = p_pgroupid AND "UserID" = p_puserid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION groupget(p_pid text) RETURNS SETOF "GROUPS" LANGUAGE sql AS $$ SELECT * FROM "GROUPS" WHERE "ID" = p_pid $$;
CREATE FUNCTION groupgetall() RETURNS SETOF "GROUPS" LANGUAGE sql AS $$ SELECT * FROM "GROUPS" ORDER BY "Name" $$;
CREATE FUNCTION groupgetuserlist(p_pgroupid text) RETURNS TABLE ("UserID" varchar) LANGUAGE sql AS $$
    SELECT gu."UserID" FROM "GROUP_USERS" gu JOIN "USERS" u ON u."ID" = gu."UserID" WHERE gu."GroupID" = p_pgroupid AND NOT u."IsDeleted"
    ORDER BY u."Username" $$;
CREATE FUNCTION groupisnameexists(p_pname text) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "GROUPS" WHERE lower("Name") = lower(p_pname) $$;
CREATE FUNCTION groupisidexists(p_pid text) RETURNS integer LANGUAGE sql AS $$ SELECT count(*)::int FROM "GROUPS" WHERE "ID" = p_pid $$;
CREATE FUNCTION grouphasuser(p_pgroupid text, p_puserid text) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "GROUP_USERS" WHERE "GroupID" = p_pgroupid AND "UserID" = p_puserid $$;

-- ---------------------------------------------------------------- permissions and check-out

CREATE FUNCTION permissionsadd(p_pobjectid integer, p_puserid text, p_pisgroup boolean, p_pread boolean, p_padd boolean, p_pedit boolean,
    p_pdelete boolean, p_pretrieve boolean, p_prequest boolean, p_padmin boolean,
    p_pvaliduntiladd timestamp DEFAULT NULL, p_pvaliduntiledit timestamp DEFAULT NULL, p_pvaliduntildelete timestamp DEFAULT NULL,
    p_pvaliduntilread timestamp DEFAULT NULL, p_pvaliduntilretrieve timestamp DEFAULT NULL, p_pvaliduntilrequest timestamp DEFAULT NULL,
    p_pvaliduntiladmin timestamp DEFAULT NULL) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "PERMISSIONS" VALUES (p_pobjectid, p_puserid, p_pisgroup, p_pread, p_padd, p_pedit, p_pdelete, p_pretrieve, p_prequest, p_padmin,
        p_pvaliduntiladd, p_pvaliduntiledit, p_pvaliduntildelete, p_pvaliduntilread, p_pvaliduntilretrieve, p_pvaliduntilrequest, p_pvaliduntiladmin)
    ON CONFLICT ("ObjectID", "UserID") DO UPDATE SET "IsGroup" = excluded."IsGroup", "Read" = excluded."Read", "Add" = excluded."Add",
        "Edit" = excluded."Edit", "Delete" = excluded."Delete", "Retrieve" = excluded."Retrieve", "Request" = excluded."Request",
        "Admin" = excluded."Admin", "ValidUntilAdd" = excluded."ValidUntilAdd", "ValidUntilEdit" = excluded."ValidUntilEdit",
        "ValidUntilDelete" = excluded."ValidUntilDelete", "ValidUntilRead" = excluded."ValidUntilRead",
        "ValidUntilRetrieve" = excluded."ValidUntilRetrieve", "ValidUntilRequest" = excluded."ValidUntilRequest",
        "ValidUntilAdmin" = excluded."ValidUntilAdmin";
    SELECT 1 $$;
CREATE FUNCTION permissionupdate(p_pobjectid integer, p_puserid text, p_pisgroup boolean, p_pread boolean, p_padd boolean, p_pedit boolean,
    p_pdelete boolean, p_pretrieve boolean, p_prequest boolean, p_padmin boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "PERMISSIONS" SET "IsGroup" = p_pisgroup, "Read" = p_pread, "Add" = p_padd, "Edit" = p_pedit, "Delete" = p_pdelete,
        "Retrieve" = p_pretrieve, "Request" = p_prequest, "Admin" = p_padmin WHERE "ObjectID" = p_pobjectid AND "UserID" = p_puserid RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION permissionsget(p_pobjectid integer) RETURNS SETOF "PERMISSIONS" LANGUAGE sql AS $$
    SELECT * FROM "PERMISSIONS" WHERE "ObjectID" = p_pobjectid ORDER BY "UserID" $$;
CREATE FUNCTION permissionsgetuser(p_puserguid text) RETURNS SETOF "PERMISSIONS" LANGUAGE sql AS $$
    SELECT * FROM "PERMISSIONS" WHERE "UserID" = p_puserguid ORDER BY "ObjectID" $$;
CREATE FUNCTION permissionget(p_puserid text, p_pobjectid integer) RETURNS SETOF "PERMISSIONS" LANGUAGE sql AS $$
    SELECT * FROM "PERMISSIONS" WHERE "ObjectID" = p_pobjectid AND "UserID" = p_puserid $$;
CREATE FUNCTION permissionsdelete(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "PERMISSIONS" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION permissiondelete(p_pobjectid integer, p_puserid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "PERMISSIONS" WHERE "ObjectID" = p_pobjectid AND "UserID" = p_puserid RETURNING 1) SELECT count(*)::int FROM d $$;

CREATE FUNCTION checkoutadd(p_pobjectid integer, p_puserguid text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "CHECKOUTS" VALUES (p_pobjectid, p_puserguid, localtimestamp)
    ON CONFLICT ("ObjectID", "UserGUID") DO UPDATE SET "Date" = excluded."Date";
    SELECT 1 $$;
CREATE FUNCTION checkoutdelete(p_pobjectid integer, p_puserguid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "CHECKOUTS" WHERE "ObjectID" = p_pobjectid AND "UserGUID" = p_puserguid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION checkoutadmindelete(p_pobjectid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "CHECKOUTS" WHERE "ObjectID" = p_pobjectid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION checkoutget(p_pobjectid integer) RETURNS SETOF text LANGUAGE sql AS $$
    SELECT "UserGUID" FROM "CHECKOUTS" WHERE "ObjectID" = p_pobjectid ORDER BY "Date" DESC LIMIT 1 $$;
CREATE FUNCTION checkoutgetinfo(p_pobjectid integer) RETURNS TABLE ("UserGUID" varchar, "UserName" varchar, "Date" timestamp) LANGUAGE sql AS $$
    SELECT c."UserGUID", u."Username", c."Date" FROM "CHECKOUTS" c LEFT JOIN "USERS" u ON u."ID" = c."UserGUID"
    WHERE c."ObjectID" = p_pobjectid ORDER BY c."Date" DESC LIMIT 1 $$;

-- ---------------------------------------------------------------- supported files, history, tasks

CREATE FUNCTION supportedfilesadd(p_ptype integer, p_pformat integer, p_pextension text, p_pdescription text, p_psystem boolean,
    p_popenwithexternal boolean) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "SUPPORTED_FILES" VALUES (p_pextension, p_ptype, p_pformat, p_pdescription, coalesce(p_psystem, false), coalesce(p_popenwithexternal, false))
    ON CONFLICT ("Type", "Format", "Extension") DO UPDATE SET "Description" = excluded."Description", "System" = excluded."System",
        "OpenWithExternal" = excluded."OpenWithExternal";
    SELECT 1 $$;
CREATE FUNCTION supportedfilesupdate(p_poldtype integer, p_poldformat integer, p_poldextension text, p_pnewextension text,
    p_pnewdescription text, p_pnewopenwithexternal boolean) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "SUPPORTED_FILES" SET "Extension" = p_pnewextension, "Description" = p_pnewdescription,
        "OpenWithExternal" = coalesce(p_pnewopenwithexternal, false)
        WHERE "Type" = p_poldtype AND "Format" = p_poldformat AND "Extension" = p_poldextension RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION supportedfilesdelete(p_ptype integer, p_pformat integer, p_pextension text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "SUPPORTED_FILES" WHERE "Type" = p_ptype AND "Format" = p_pformat AND "Extension" = p_pextension RETURNING 1)
    SELECT count(*)::int FROM d $$;
CREATE FUNCTION supportedfilesdeleteall() RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "SUPPORTED_FILES" RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION supportedfilesgetall() RETURNS SETOF "SUPPORTED_FILES" LANGUAGE sql AS $$
    SELECT * FROM "SUPPORTED_FILES" ORDER BY "Type", "Format", "Extension" $$;

CREATE FUNCTION actionadd(p_puserid text, p_puserlevel integer, p_pgroup integer, p_pobjectname text, p_paction integer, p_pdescription text,
    p_pobjectid integer, p_psysteminfo text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "ACTION_HISTORY" ("UserID", "UserLevel", "Group", "ObjectName", "Action", "Description", "ObjectID", "SystemInfo")
    VALUES (p_puserid, p_puserlevel, p_pgroup, p_pobjectname, p_paction, p_pdescription, p_pobjectid, p_psysteminfo);
    SELECT 1 $$;
CREATE FUNCTION actiondeletebyid(p_pid bigint) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "ACTION_HISTORY" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
-- One page (p_ppageno from 1) of a user's actions between two dates, newest first unless a column is named.
CREATE FUNCTION actiongetbyuseridanddatetime(p_puserid text, p_pdate1 timestamp, p_pdate2 timestamp, p_ppageno integer, p_ppagesize integer,
    p_psortexpression text) RETURNS SETOF "ACTION_HISTORY" LANGUAGE plpgsql AS $$
DECLARE sortcol text := split_part(trim(coalesce(p_psortexpression, '')), ' ', 1);
        sortdir text := CASE WHEN upper(trim(coalesce(p_psortexpression, ''))) LIKE '% ASC' THEN 'ASC' ELSE 'DESC' END;
BEGIN
    IF sortcol = '' OR NOT EXISTS (SELECT 1 FROM information_schema.columns WHERE table_name = 'ACTION_HISTORY' AND column_name = sortcol) THEN
        sortcol := 'ActionDate';
    END IF;
    RETURN QUERY EXECUTE format('SELECT * FROM "ACTION_HISTORY" WHERE ($1 IS NULL OR $1 = '''' OR "UserID" = $1)
        AND "ActionDate" >= $2 AND "ActionDate" <= $3 ORDER BY %I %s, "ID" LIMIT $4 OFFSET $5', sortcol, sortdir)
    USING p_puserid, p_pdate1, p_pdate2, CASE WHEN p_ppagesize > 0 THEN p_ppagesize END,
        greatest(coalesce(p_ppageno, 1) - 1, 0) * greatest(coalesce(p_ppagesize, 0), 0);
END $$;

CREATE FUNCTION tasksadd(p_pcreator text, p_ptitle text, p_ptask text, p_ppriority integer, p_pcreateddate timestamp, p_pduedate timestamp)
    RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "TASKS" ("Creator", "Title", "Task", "Priority", "CreatedDate", "DueDate")
    VALUES (p_pcreator, p_ptitle, p_ptask, p_ppriority, p_pcreateddate, p_pduedate) RETURNING "TaskID" $$;
CREATE FUNCTION tasksupdatetask(p_ptaskid integer, p_ptitle text, p_ptask text, p_ppriority integer, p_pduedate timestamp) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "TASKS" SET "Title" = p_ptitle, "Task" = p_ptask, "Priority" = p_ppriority, "DueDate" = p_pduedate,
        "UpdatedDate" = localtimestamp WHERE "TaskID" = p_ptaskid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION tasksdelete(p_ptaskid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "GIVEN_TASKS" WHERE "TaskID" = p_ptaskid;
    WITH d AS (DELETE FROM "TASKS" WHERE "TaskID" = p_ptaskid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION tasksassign(p_ptaskid integer, p_puserid text, p_passignerid text, p_passigneddate timestamp) RETURNS integer LANGUAGE sql AS $$
    WITH i AS (INSERT INTO "GIVEN_TASKS" ("TaskID", "UserID", "Assigner", "AssignedDate")
        SELECT "TaskID", p_puserid, p_passignerid, p_passigneddate FROM "TASKS" WHERE "TaskID" = p_ptaskid
        ON CONFLICT ("TaskID", "UserID") DO UPDATE SET "Assigner" = excluded."Assigner", "AssignedDate" = excluded."AssignedDate" RETURNING 1)
    SELECT count(*)::int FROM i $$;
CREATE FUNCTION tasksunassign(p_ptaskid integer, p_puserid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "GIVEN_TASKS" WHERE "TaskID" = p_ptaskid AND "UserID" = p_puserid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION tasksupdateusertaskstatus(p_puserid text, p_ptaskid integer, p_pstatus integer, p_ppercent integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "GIVEN_TASKS" SET "Status" = p_pstatus, "Percent" = p_ppercent WHERE "TaskID" = p_ptaskid AND "UserID" = p_puserid RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION taskssettaskcompleted(p_puserid text, p_ptaskid integer, p_pstatus integer, p_ppercent integer, p_pcompleteddate timestamp)
    RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "GIVEN_TASKS" SET "Status" = p_pstatus, "Percent" = p_ppercent, "CompletedDate" = p_pcompleteddate
        WHERE "TaskID" = p_ptaskid AND "UserID" = p_puserid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION tasksgettask(p_ptaskid integer) RETURNS SETOF "TASKS" LANGUAGE sql AS $$ SELECT * FROM "TASKS" WHERE "TaskID" = p_ptaskid $$;
CREATE FUNCTION tasksgetalltasks() RETURNS SETOF "TASKS" LANGUAGE sql AS $$ SELECT * FROM "TASKS" ORDER BY "TaskID" $$;
CREATE FUNCTION tasksgetexpiredtasks(p_pdate timestamp) RETURNS SETOF "TASKS" LANGUAGE sql AS $$
    SELECT * FROM "TASKS" WHERE "DueDate" < p_pdate ORDER BY "DueDate", "TaskID" $$;
CREATE FUNCTION tasksgetcurrenttasks(p_pdate timestamp) RETURNS SETOF "TASKS" LANGUAGE sql AS $$
    SELECT * FROM "TASKS" WHERE "DueDate" IS NULL OR "DueDate" >= p_pdate ORDER BY "DueDate", "TaskID" $$;
-- A user's assignment rows with the task's own columns beside them.
CREATE VIEW "USER_TASKS_VIEW" AS
    SELECT g.*, t."Creator", t."Title", t."Task", t."Priority", t."CreatedDate", t."DueDate", t."UpdatedDate", t."UpdaterID"
    FROM "GIVEN_TASKS" g JOIN "TASKS" t ON t."TaskID" = g."TaskID";
CREATE FUNCTION tasksgetusertask(p_ptaskid integer, p_puserid text) RETURNS SETOF "USER_TASKS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "USER_TASKS_VIEW" WHERE "TaskID" = p_ptaskid AND "UserID" = p_puserid $$;
CREATE FUNCTION tasksgetallusertasks(p_puserid text) RETURNS SETOF "USER_TASKS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "USER_TASKS_VIEW" WHERE "UserID" = p_puserid ORDER BY "TaskID" $$;
CREATE FUNCTION tasksgetgiventasks(p_puserid text, p_pstatus integer) RETURNS SETOF "USER_TASKS_VIEW" LANGUAGE sql AS $$
    SELECT * FROM "USER_TASKS_VIEW" WHERE "UserID" = p_puserid AND "Status" = p_pstatus ORDER BY "TaskID" $$;
CREATE FUNCTION tasksgetassignedusers(p_ptaskid integer) RETURNS TABLE ("UserID" varchar) LANGUAGE sql AS $$
    SELECT "UserID" FROM "GIVEN_TASKS" WHERE "TaskID" = p_ptaskid ORDER BY "UserID" $$;

-- ---------------------------------------------------------------- versions

-- A version keeps a snapshot of the object's metadata, images and thumbnail.
CREATE FUNCTION versionscreate(p_pobjectid integer, p_pversiontype integer, p_pparentobjectid integer, p_pmodifiedby text)
    RETURNS SETOF "VERSIONS" LANGUAGE plpgsql AS $$
DECLARE v integer;
BEGIN
    INSERT INTO "VERSIONS" ("ObjectID", "VersionType", "ParentObjectID", "ModifiedBy")
    VALUES (p_pobjectid, p_pversiontype, p_pparentobjectid, p_pmodifiedby) RETURNING "ID" INTO v;
    PERFORM versionsrestoremetadatasnapshot(p_pofobjectid := p_pobjectid, p_pversionid := v, p_psavethumbnail := true);
    RETURN QUERY SELECT * FROM "VERSIONS" WHERE "ID" = v;
END $$;
CREATE FUNCTION versionscreateassetversion(p_pobjectid integer, p_pparentobjectid integer, p_pmodifiedby text) RETURNS SETOF "VERSIONS" LANGUAGE sql AS $$
    SELECT * FROM versionscreate(p_pobjectid, 0, p_pparentobjectid, p_pmodifiedby) $$;
CREATE FUNCTION versionscreatemetadataversion(p_pobjectid integer, p_pmodifiedby text) RETURNS SETOF "VERSIONS" LANGUAGE sql AS $$
    SELECT * FROM versionscreate(p_pobjectid, 1, NULL, p_pmodifiedby) $$;
CREATE FUNCTION versionscreatesourcefileversion(p_pobjectid integer, p_pmodifiedby text) RETURNS SETOF "VERSIONS" LANGUAGE sql AS $$
    SELECT * FROM versionscreate(p_pobjectid, 2, NULL, p_pmodifiedby) $$;

-- Given p_pofobjectid: store that object's current metadata (and thumbnail) as the snapshot of
-- version p_pversionid. Given p_ptoobjectid: put the snapshot of the version back onto that
-- object, and drop the snapshot when p_pdeletesnapshot is set.
CREATE FUNCTION versionsrestoremetadatasnapshot(p_pofobjectid integer DEFAULT NULL, p_pversionid integer DEFAULT NULL,
    p_psavethumbnail boolean DEFAULT false, p_ptoobjectid integer DEFAULT NULL, p_pdeletesnapshot boolean DEFAULT false)
    RETURNS integer LANGUAGE plpgsql AS $$
BEGIN
    IF p_ptoobjectid IS NULL THEN
        DELETE FROM "VERSION_METADATA" WHERE "VersionID" = p_pversionid;
        INSERT INTO "VERSION_METADATA" SELECT p_pversionid, "ObjectID", "FieldID", "SubFieldID", "RowID", "LanguageIndex", "Value_String",
            "Value_Number", "Value_Formatted" FROM "METADATA" WHERE "ObjectID" = p_pofobjectid;
        DELETE FROM "VERSION_IMAGES" WHERE "VersionID" = p_pversionid;
        INSERT INTO "VERSION_IMAGES" SELECT p_pversionid, "ImageID", "ObjectID", "Image", "Description" FROM "IMAGES" WHERE "ObjectID" = p_pofobjectid;
        IF p_psavethumbnail THEN
            DELETE FROM "VERSION_THUMBNAIL" WHERE "VersionID" = p_pversionid;
            INSERT INTO "VERSION_THUMBNAIL" SELECT p_pversionid, "ObjectID", "Thumbnail", "TimeCode" FROM "THUMBNAIL" WHERE "ObjectID" = p_pofobjectid;
        END IF;
    ELSE
        DELETE FROM "METADATA" WHERE "ObjectID" = p_ptoobjectid;
        INSERT INTO "METADATA" ("ObjectID", "FieldID", "SubFieldID", "RowID", "LanguageIndex", "Value_String", "Value_Number", "Value_Formatted")
        SELECT p_ptoobjectid, "FieldID", "SubFieldID", "RowID", "LanguageIndex", "Value_String", "Value_Number", "Value_Formatted"
        FROM "VERSION_METADATA" WHERE "VersionID" = p_pversionid;
        IF EXISTS (SELECT 1 FROM "VERSION_THUMBNAIL" WHERE "VersionID" = p_pversionid) THEN
            DELETE FROM "THUMBNAIL" WHERE "ObjectID" = p_ptoobjectid;
            INSERT INTO "THUMBNAIL" ("GUID", "ObjectID", "Thumbnail", "TimeCode")
            SELECT gen_random_uuid()::text, p_ptoobjectid, "Thumbnail", "TimeCode" FROM "VERSION_THUMBNAIL" WHERE "VersionID" = p_pversionid;
        END IF;
        IF p_pdeletesnapshot THEN
            DELETE FROM "VERSION_METADATA" WHERE "VersionID" = p_pversionid;
            DELETE FROM "VERSION_IMAGES" WHERE "VersionID" = p_pversionid;
            DELETE FROM "VERSION_THUMBNAIL" WHERE "VersionID" = p_pversionid;
        END IF;
    END IF;
    RETURN 1;
END $$;
-- The current metadata of one object replaces that of another.
CREATE FUNCTION versionsrestorelatestmetadata(p_pofobjectid integer, p_ptoobjectid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "METADATA" WHERE "ObjectID" = p_ptoobjectid;
    INSERT INTO "METADATA" ("ObjectID", "FieldID", "SubFieldID", "RowID", "LanguageIndex", "Value_String", "Value_Number", "Value_Formatted")
    SELECT p_ptoobjectid, "FieldID", "SubFieldID", "RowID", "LanguageIndex", "Value_String", "Value_Number", "Value_Formatted"
    FROM "METADATA" WHERE "ObjectID" = p_pofobjectid;
    SELECT 1 $$;
CREATE FUNCTION versionsdelete(p_pversionid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "VERSION_METADATA" WHERE "VersionID" = p_pversionid;
    DELETE FROM "VERSION_IMAGES" WHERE "VersionID" = p_pversionid;
    DELETE FROM "VERSION_THUMBNAIL" WHERE "VersionID" = p_pversionid;
    WITH d AS (DELETE FROM "VERSIONS" WHERE "ID" = p_pversionid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION versionsget(p_pobjectid integer) RETURNS SETOF "VERSIONS" LANGUAGE sql AS $$
    SELECT * FROM "VERSIONS" WHERE "ObjectID" = p_pobjectid AND "VersionType" <> 2 ORDER BY "ID" DESC $$;
CREATE FUNCTION versionsgetsourcefiles(p_pobjectid integer) RETURNS SETOF "VERSIONS" LANGUAGE sql AS $$
    SELECT * FROM "VERSIONS" WHERE "ObjectID" = p_pobjectid AND "VersionType" = 2 ORDER BY "ID" DESC $$;
CREATE FUNCTION versionscount(p_pobjectid integer, p_pversiontype integer) RETURNS integer LANGUAGE sql AS $$
    SELECT count(*)::int FROM "VERSIONS" WHERE "ObjectID" = p_pobjectid AND "VersionType" = p_pversiontype $$;
CREATE FUNCTION versionsmetadatagets(p_pversionid integer, p_planguageindex integer)
    RETURNS TABLE ("ObjectID" integer, "FieldID" integer, "SubFieldID" integer, "RowID" integer, "VALUE" text, "Value_Formatted" text) LANGUAGE sql AS $$
    SELECT "ObjectID", "FieldID", "SubFieldID", "RowID", "Value_String", "Value_Formatted" FROM "VERSION_METADATA"
    WHERE "VersionID" = p_pversionid AND "LanguageIndex" = p_planguageindex ORDER BY "FieldID", "RowID", "SubFieldID" $$;
CREATE FUNCTION versionsgetimages(p_pversionid integer) RETURNS TABLE ("Image" bytea, "ImageID" integer, "Description" text) LANGUAGE sql AS $$
    SELECT "Image", "ImageID", coalesce("Description", '') FROM "VERSION_IMAGES" WHERE "VersionID" = p_pversionid ORDER BY "ImageID" $$;
CREATE FUNCTION versionsimageget(p_pversionid integer, p_pimageid integer) RETURNS TABLE ("Image" bytea, "ImageID" integer, "Description" text) LANGUAGE sql AS $$
    SELECT "Image", "ImageID", coalesce("Description", '') FROM "VERSION_IMAGES" WHERE "VersionID" = p_pversionid AND "ImageID" = p_pimageid $$;
-- Source-file versions whose snapshot holds this path in the given field, with the disk (2009) they were on.
CREATE FUNCTION versionscountsourcefileversions(p_pfullpath text, p_pfullpath_fieldid integer) RETURNS TABLE ("ID" integer, "DiskID" bigint) LANGUAGE sql AS $$
    SELECT v."ID", coalesce((SELECT d."Value_Number" FROM "VERSION_METADATA" d WHERE d."VersionID" = v."ID" AND d."FieldID" = 2009
        AND d."RowID" = -1 LIMIT 1), 0)::bigint
    FROM "VERSIONS" v WHERE v."VersionType" = 2 AND EXISTS (SELECT 1 FROM "VERSION_METADATA" m WHERE m."VersionID" = v."ID"
        AND m."FieldID" = p_pfullpath_fieldid AND m."RowID" = -1 AND m."Value_String" = p_pfullpath) $$;

-- ---------------------------------------------------------------- requests

CREATE FUNCTION requestobjectadd(p_pguid text, p_pactiontype integer, p_pobjectguid text, p_psecondaryobjectguid text, p_puserid text,
    p_pproperty bytea, p_pcomment text, p_ppriority integer, p_pstatus integer, p_pdatecreatedticks bigint) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "REQUESTS" VALUES (p_pguid, p_pactiontype, p_pobjectguid, p_psecondaryobjectguid, p_puserid, p_pproperty, p_pcomment,
        p_ppriority, p_pstatus, p_pdatecreatedticks);
    SELECT 1 $$;
CREATE FUNCTION requestobjectdelete(p_pguid text) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "REQUEST_ACTIONS" WHERE "OwnerRequestGUID" = p_pguid;
    WITH d AS (DELETE FROM "REQUESTS" WHERE "GUID" = p_pguid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION requestactionadd(p_pguid text, p_pownerrequestguid text, p_pedittype integer, p_ponchangeid integer, p_pvalue text,
    p_poldvalue text, p_pfieldstatus integer, p_pstatus integer, p_pdatecreatedticks bigint) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "REQUEST_ACTIONS" VALUES (p_pguid, p_pownerrequestguid, p_pedittype, p_ponchangeid, p_pvalue, p_poldvalue, p_pfieldstatus,
        p_pstatus, p_pdatecreatedticks);
    SELECT 1 $$;
CREATE FUNCTION requestactiondelete(p_pguid text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "REQUEST_ACTIONS" WHERE "GUID" = p_pguid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION requestupdatestatus(p_pguid text, p_pstatus integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "REQUESTS" SET "Status" = p_pstatus WHERE "GUID" = p_pguid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION requestsget() RETURNS SETOF "REQUESTS" LANGUAGE sql AS $$ SELECT * FROM "REQUESTS" ORDER BY "DateCreatedTicks" $$;
CREATE FUNCTION requestgetbyguid(p_pguid text) RETURNS SETOF "REQUESTS" LANGUAGE sql AS $$ SELECT * FROM "REQUESTS" WHERE "GUID" = trim(p_pguid) $$;
CREATE FUNCTION requestgetuserrequests(p_puserid text) RETURNS SETOF "REQUESTS" LANGUAGE sql AS $$
    SELECT * FROM "REQUESTS" WHERE "UserID" = p_puserid ORDER BY "DateCreatedTicks" $$;
CREATE FUNCTION requestgetrequestsbyobject(p_pobjectguid text, p_pstatus integer) RETURNS SETOF "REQUESTS" LANGUAGE sql AS $$
    SELECT * FROM "REQUESTS" WHERE "ObjectGUID" = trim(p_pobjectguid) AND "Status" = p_pstatus ORDER BY "DateCreatedTicks" $$;
CREATE FUNCTION requestgetrequestsbytype(p_pactiontype integer, p_pstatus integer) RETURNS SETOF "REQUESTS" LANGUAGE sql AS $$
    SELECT * FROM "REQUESTS" WHERE "ActionType" = p_pactiontype AND "Status" = p_pstatus ORDER BY "DateCreatedTicks" $$;
CREATE FUNCTION requestgetrequestsbyuser(p_puserid text, p_pstatus integer) RETURNS SETOF "REQUESTS" LANGUAGE sql AS $$
    SELECT * FROM "REQUESTS" WHERE "UserID" = trim(p_puserid) AND "Status" = p_pstatus ORDER BY "DateCreatedTicks" $$;
CREATE FUNCTION requestdeleteobjectrequests(p_pobjectguid text) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "REQUEST_ACTIONS" WHERE "OwnerRequestGUID" IN (SELECT "GUID" FROM "REQUESTS" WHERE "ObjectGUID" = p_pobjectguid);
    WITH d AS (DELETE FROM "REQUESTS" WHERE "ObjectGUID" = p_pobjectguid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION requestgetrequestactions(p_prequestguid text) RETURNS SETOF "REQUEST_ACTIONS" LANGUAGE sql AS $$
    SELECT * FROM "REQUEST_ACTIONS" WHERE "OwnerRequestGUID" = p_prequestguid ORDER BY "DateCreatedTicks" $$;
-- The distinct users (0), objects (1) or request types (2) among the requests with a status.
CREATE FUNCTION requestgetgroups(p_penumgrouptype integer, p_pstatus integer) RETURNS TABLE ("GroupKey" text) LANGUAGE sql AS $$
    SELECT DISTINCT CASE p_penumgrouptype WHEN 0 THEN "UserID" WHEN 1 THEN "ObjectGUID" ELSE "ActionType"::text END
    FROM "REQUESTS" WHERE "Status" = p_pstatus ORDER BY 1 $$;
-- Requests of a type older than p_plifetime days at p_pnow (ticks).
CREATE FUNCTION checklifetimeofrequest(p_pnow bigint, p_plifetime integer, p_prequesttype integer) RETURNS TABLE ("GUID" varchar) LANGUAGE sql AS $$
    SELECT "GUID" FROM "REQUESTS" WHERE "ActionType" = p_prequesttype AND "DateCreatedTicks" + p_plifetime::bigint * 864000000000 <= p_pnow
    ORDER BY "DateCreatedTicks" $$;

-- ---------------------------------------------------------------- playlists

CREATE FUNCTION playlistadditem(p_pversion double precision, p_pentryid text, p_pitemtype integer, p_psubtype integer, p_passetid integer,
    p_passettype integer, p_pownerplaylistid integer, p_ptrack integer, p_pitemorder integer, p_pintime bigint, p_pouttime bigint,
    p_pnotetext text, p_padditionaldata text, p_pcustommetadata bytea) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "PLAYLIST_ITEMS" ("Version", "EntryID", "ItemType", "SubType", "AssetID", "AssetType", "OwnerPlaylistID", "Track", "ItemOrder",
        "InTime", "OutTime", "NoteText", "AdditionalData", "CustomMetadata")
    VALUES (p_pversion, p_pentryid, p_pitemtype, p_psubtype, p_passetid, p_passettype, p_pownerplaylistid, p_ptrack, p_pitemorder,
        p_pintime, p_pouttime, p_pnotetext, p_padditionaldata, p_pcustommetadata) RETURNING "ID" $$;
CREATE FUNCTION playlistupdateitem(p_pid integer, p_pversion double precision, p_pentryid text, p_pitemtype integer, p_psubtype integer,
    p_passetid integer, p_passettype integer, p_pownerplaylistid integer, p_ptrack integer, p_pitemorder integer, p_pintime bigint,
    p_pouttime bigint, p_pnotetext text, p_padditionaldata text, p_pcustommetadata bytea) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "PLAYLIST_ITEMS" SET "Version" = p_pversion, "EntryID" = p_pentryid, "ItemType" = p_pitemtype, "SubType" = p_psubtype,
        "AssetID" = p_passetid, "AssetType" = p_passettype, "OwnerPlaylistID" = p_pownerplaylistid, "Track" = p_ptrack,
        "ItemOrder" = p_pitemorder, "InTime" = p_pintime, "OutTime" = p_pouttime, "NoteText" = p_pnotetext,
        "AdditionalData" = p_padditionaldata, "CustomMetadata" = p_pcustommetadata WHERE "ID" = p_pid RETURNING 1)
    SELECT count(*)::int FROM u $$;
CREATE FUNCTION playlistdeleteitem(p_pid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "PLAYLIST_ITEMS" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
-- Emptying a playlist always succeeds, so that deleting an empty playlist does too.
CREATE FUNCTION playlistdeleteallitems(p_pplaylistid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "PLAYLIST_ITEMS" WHERE "OwnerPlaylistID" = p_pplaylistid; SELECT 1 $$;
CREATE FUNCTION playlistgetallitems(p_pplaylistid integer) RETURNS SETOF "PLAYLIST_ITEMS" LANGUAGE sql AS $$
    SELECT * FROM "PLAYLIST_ITEMS" WHERE "OwnerPlaylistID" = p_pplaylistid ORDER BY "Track", "ItemOrder", "ID" $$;
-- The playlists (19) under a playout server whose status is the play state.
CREATE FUNCTION playoutgetserverplaylists(p_pserverid integer, p_pplstate integer) RETURNS SETOF "OBJECTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECTS" WHERE "ParentObjectID" = p_pserverid AND "ObjectType" = 19 AND "Status" = p_pplstate AND NOT "IsDeleted"
    ORDER BY "ObjectOrder", "ObjectID" $$;

-- ---------------------------------------------------------------- attachments, OCR, auto numbers, misc

CREATE FUNCTION objectattachmentaddorupdate(p_pid integer, p_pobjectid integer, p_pguid text, p_pname text, p_passetformat integer,
    p_passettype integer, p_pfilelocalpath text, p_pfileuncpath text, p_pdiskserialnumber bigint, p_pthumbnail bytea, p_ptag text,
    p_pfilesize bigint, p_pchecksum text) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE id integer;
BEGIN
    UPDATE "OBJECT_ATTACHMENTS" SET "ObjectID" = p_pobjectid, "GUID" = trim(p_pguid), "Name" = p_pname, "AssetFormat" = p_passetformat,
        "AssetType" = p_passettype, "FileLocalPath" = p_pfilelocalpath, "FileUNCPath" = p_pfileuncpath,
        "DiskSerialNumber" = coalesce(p_pdiskserialnumber, 0), "Thumbnail" = p_pthumbnail, "Tag" = p_ptag, "FileSize" = p_pfilesize,
        "Checksum" = p_pchecksum WHERE "ID" = p_pid RETURNING "ID" INTO id;
    IF id IS NULL THEN
        INSERT INTO "OBJECT_ATTACHMENTS" ("GUID", "ObjectID", "Name", "AssetType", "AssetFormat", "FileLocalPath", "FileUNCPath",
            "DiskSerialNumber", "FileSize", "Tag", "Thumbnail", "Checksum")
        VALUES (trim(p_pguid), p_pobjectid, p_pname, p_passettype, p_passetformat, p_pfilelocalpath, p_pfileuncpath,
            coalesce(p_pdiskserialnumber, 0), p_pfilesize, p_ptag, p_pthumbnail, p_pchecksum) RETURNING "ID" INTO id;
    END IF;
    RETURN id;
END $$;
CREATE FUNCTION objectattachmentget(p_pattachmentid integer) RETURNS SETOF "OBJECT_ATTACHMENTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECT_ATTACHMENTS" WHERE "ID" = p_pattachmentid $$;
CREATE FUNCTION objectattachmentgetall(p_pobjectid integer) RETURNS SETOF "OBJECT_ATTACHMENTS" LANGUAGE sql AS $$
    SELECT * FROM "OBJECT_ATTACHMENTS" WHERE "ObjectID" = p_pobjectid ORDER BY "ID" $$;
CREATE FUNCTION objectattachmentdelete(p_pattachmentid integer) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "OBJECT_ATTACHMENTS" WHERE "ID" = p_pattachmentid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION objectattachmentsetchecksum(p_pattachmentid integer, p_pchecksum text) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "OBJECT_ATTACHMENTS" SET "Checksum" = p_pchecksum WHERE "ID" = p_pattachmentid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION attachmentsgetsummary() RETURNS TABLE ("TotalCount" integer, "TotalSize" bigint) LANGUAGE sql AS $$
    SELECT count(*)::int, coalesce(sum("FileSize"), 0)::bigint FROM "OBJECT_ATTACHMENTS" $$;

CREATE FUNCTION ocrtemplateadd(p_ptemplatename text, p_ptemplatefilepath text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "OCR_TEMPLATES" ("TemplateName", "TemplateFilePath") VALUES (p_ptemplatename, p_ptemplatefilepath) RETURNING "ID" $$;
CREATE FUNCTION ocrtemplateaddmatch(p_ptemplateid integer, p_pblockname text, p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "OCR_TEMPLATE_MATCHES" VALUES (p_ptemplateid, p_pblockname, p_pfieldid); SELECT 1 $$;
CREATE FUNCTION ocrtemplatedelete(p_ptemplateid integer) RETURNS integer LANGUAGE sql AS $$
    DELETE FROM "OCR_TEMPLATE_MATCHES" WHERE "TemplateID" = p_ptemplateid;
    WITH d AS (DELETE FROM "OCR_TEMPLATES" WHERE "ID" = p_ptemplateid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION ocrtemplatesget() RETURNS SETOF "OCR_TEMPLATES" LANGUAGE sql AS $$ SELECT * FROM "OCR_TEMPLATES" ORDER BY "ID" $$;
CREATE FUNCTION ocrtemplatesgetmatches(p_ptemplateid integer) RETURNS SETOF "OCR_TEMPLATE_MATCHES" LANGUAGE sql AS $$
    SELECT * FROM "OCR_TEMPLATE_MATCHES" WHERE "TemplateID" = p_ptemplateid $$;

-- A counter per field: next hands out the current value and moves it on by the increment.
CREATE FUNCTION autonumbercreate(p_pfieldid integer, p_pstartvalue bigint, p_pincrement integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "AUTO_NUMBERS" ("FieldID", "StartValue", "Value", "Increment") VALUES (p_pfieldid, p_pstartvalue, p_pstartvalue, p_pincrement)
    ON CONFLICT ("FieldID") DO UPDATE SET "StartValue" = excluded."StartValue", "Value" = excluded."Value", "Increment" = excluded."Increment"
    RETURNING "ID" $$;
CREATE FUNCTION autonumbernext(p_pfieldid integer) RETURNS bigint LANGUAGE sql AS $$
    UPDATE "AUTO_NUMBERS" SET "Value" = "Value" + "Increment" WHERE "FieldID" = p_pfieldid RETURNING "Value" - "Increment" $$;
CREATE FUNCTION autonumberreset(p_pfieldid integer) RETURNS integer LANGUAGE sql AS $$
    WITH u AS (UPDATE "AUTO_NUMBERS" SET "Value" = "StartValue" WHERE "FieldID" = p_pfieldid RETURNING 1) SELECT count(*)::int FROM u $$;
CREATE FUNCTION autonumbergetall() RETURNS TABLE ("ID" integer, "FieldID" integer, "StartValue" bigint, "Value" bigint, "Increment" integer) LANGUAGE sql AS $$
    SELECT "ID", "FieldID", "StartValue", "Value", "Increment" FROM "AUTO_NUMBERS" ORDER BY "ID" $$;

CREATE FUNCTION restoredpathsadd(p_pobjectid integer, p_ppath text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO "RESTORED_PATHS" ("ObjectID", "FilePath") VALUES (p_pobjectid, p_ppath); SELECT 1 $$;
CREATE FUNCTION restoredpathsdelete(p_pid bigint) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "RESTORED_PATHS" WHERE "ID" = p_pid RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION restoredpathsgetall() RETURNS SETOF "RESTORED_PATHS" LANGUAGE sql AS $$ SELECT * FROM "RESTORED_PATHS" ORDER BY "ID" $$;

CREATE FUNCTION deleteoldarchivejobids(p_pdate bigint) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "ARCHIVE_JOB_IDS" WHERE "DateTicks" < p_pdate RETURNING 1) SELECT count(*)::int FROM d $$;
CREATE FUNCTION wordindexreset(p_pjobname text) RETURNS integer LANGUAGE sql AS $$
    WITH d AS (DELETE FROM "WORD_INDEX" RETURNING 1) SELECT count(*)::int FROM d $$;
