using System;
using System.Collections;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Constants and process wide values of the library: the fixed IDs of the root categories
    /// and fields, property keys, separators, the built-in users and groups and the projects
    /// open in this process.
    /// </summary>
    public static class CasStatics
    {
        #region Application

        public const string ApplicationName = "Elnenor";

        /// <summary>
        /// The name of this computer, as other machines reach it.
        /// </summary>
        public static readonly string PC_FULLNAME = Environment.MachineName;

        /// <summary>
        /// The account the client works with when an object has no stored network credentials.
        /// </summary>
        public static string USERNAME = Environment.UserName;

        public static string PASSWORD = string.Empty;

        /// <summary>
        /// True when the library runs inside the web application rather than a desktop client.
        /// </summary>
        public static bool IsElnenorOnline;

        /// <summary>
        /// The licensed limits of this process. A new session allows nothing; the licence check
        /// fills it in.
        /// </summary>
        public static MtsSession Session = new MtsSession();

        /// <summary>
        /// The projects open in this process; index by project GUID to find one.
        /// </summary>
        public static readonly CasObjectCollection OpenProjects = new CasObjectCollection();

        /// <summary>
        /// The language index names, descriptions and metadata are read in.
        /// </summary>
        public static int LANGUAGE_INDEX = 0;

        #endregion

        #region Fixed IDs

        public const int ROOT_FIELD_ID = CFields.FIELDS;
        public const int ROOT_CAT_ID = 1;
        public const int ROOT_PRJCAT_ID = 2;
        public const int ROOT_IMPCAT_ID = 3;

        #endregion

        #region Built-in users and groups

        public static readonly CasUser AnonymousUser = new CasUser
        {
            UserID = "00000000-0000-0000-0000-000000000000",
            Username = "Anonymous",
            FullName = "Anonymous",
            SystemUser = true,
            SecurityLevel = CasSecurityLevel.Guest
        };

        /// <summary>
        /// The user the archive server's lifecycle manager works as.
        /// </summary>
        public static readonly CasUser ILMUser = new CasUser
        {
            UserID = "00000000-0000-0000-0000-000000000001",
            Username = "ILM",
            FullName = "ILM",
            SystemUser = true,
            SecurityLevel = CasSecurityLevel.Administrator
        };

        public static readonly CasGroup Everyone = new CasGroup
        {
            GroupID = "00000000-0000-0000-0000-000000000100",
            GroupName = "Everyone"
        };

        #endregion

        #region Separators and sizes

        public const char STRING_SEPERATOR_CHAR = '|';
        public const char TAB_STRING_SEPERATOR_CHAR = '\t';
        public const long DAYTICKS = TimeSpan.TicksPerDay;
        public const int MAX_ROW_COUNT = 1000;
        public const int Default_Thumb_Width = 160;
        public const long Default_Thumb_Offset = 0;

        #endregion

        #region Names and property keys

        public const string MISSING_FIELD_NAME = "Missing Field";
        public const string FIELDS_EXPORT_NAME = "Fields";
        public const string CATEGORIES_EXPORT_NAME = "Categories";

        /// <summary>
        /// Object IDs under which project wide lists are kept in the object properties.
        /// </summary>
        public const string AV_TRANSCODE_PROFILE = "AV_TRANSCODE_PROFILE";
        public const string IMAGE_TRANSCODE_PROFILE = "IMAGE_TRANSCODE_PROFILE";
        public const string FORMATTING_TEMPLATE = "FORMATTING_TEMPLATE";
        public const string PLAYLISTMETADATA_TEMPLATE = "PLAYLISTMETADATA_TEMPLATE";

        public const string PROCESS_SERVER_NAMES = "PROCESS_SERVER_NAMES";
        public const string PROCESS_SERVER_ALTERNATIVEIPS = "PROCESS_SERVER_ALTERNATIVEIPS";
        public const string SYNCH_STATUS = "SYNCH_STATUS";
        public const string SYNCH_SOURCE_FILE_HEADER = "SYNCH_SOURCE_";
        public const string SYNCH_PROXY_FILE_HEADER = "SYNCH_PROXY_";

        /// <summary>
        /// The cartridge ID written to an asset until the XenData archive reports the real one.
        /// </summary>
        public const string XenDataTempCartridgeID = "XENDATA_TEMP";

        /// <summary>
        /// The value column that text search reads, on SQL Server and on PostgreSQL.
        /// </summary>
        public const string MetadataValueColumString = "M.Value_String";
        public const string MetadataValueColumStringForPostgreSQL = "\"M\".\"Value_String\"";

        #endregion
    }
}

namespace Elnenor.Library
{
    /// <summary>
    /// Object IDs no stored object has (stored IDs start at 1), given to virtual items.
    /// </summary>
    public static class MtsReservedIDs
    {
        /// <summary>The ID of the virtual item that stands for a pending request in a tree.</summary>
        public const int GeneralRequestID = -100;

        public static bool IsReserved(int objectID)
        {
            return objectID == GeneralRequestID;
        }
    }
}
