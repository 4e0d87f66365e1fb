/*
 * String constants naming the option keys; each value is the same text as the constant's name, and
 * a keyed store matches the text rather than the name, so options saved under a key are found
 * again only while its text stays the same.
 */
namespace Elnenor.Library
{
    /// <summary>
    /// Keys of the project options (MLProject.ProjectInfo and the project file).
    /// </summary>
    public static class MtsProjectPropertyKeys
    {
        /// <summary>
        /// Each key is a compile-time const, so other assemblies copy its text when they are built
        /// and keep the old text until they are rebuilt.
        /// </summary>
        public const string ID = "ID";
        public const string GUID = "GUID";
        public const string Name = "Name";
        public const string Type = "Type";
        public const string Path = "Path";
        public const string Version = "Version";
        public const string WindowsOwner = "WindowsOwner";
        public const string CreatedDate = "CreatedDate";
        public const string ProjectAdmin = "ProjectAdmin";
        public const string DbType = "DbType";
        public const string DbLocation = "DbLocation";
        public const string DbUsername = "DbUsername";
        public const string DbPassword = "DbPassword";
        public const string DbConnStr = "DbConnStr";
        public const string TemplateGuid = "TemplateGuid";
        public const string TemplateLastSynchDate = "TemplateLastSynchDate";
        public const string TemplatePath = "TemplatePath";
        public const string EnableMultiLanguages = "EnableMultiLanguages";
        public const string ExtractTextFromDocuments = "ExtractTextFromDocuments";
        /// <summary>
        /// JoinMarkerInOutPairs does not read this option: it adds the marker out column whatever
        /// the option holds.
        /// </summary>
        public const string ShowMarkerOutAsColumn = "ShowMarkerOutAsColumn";
        public const string AlwaysForceFullTextSearch = "AlwaysForceFullTextSearch";
        public const string SessionExpireExceptionList = "SessionExpireExceptionList";

        /// <summary>
        /// Field property holding the column field IDs of a list field.
        /// </summary>
        public const string ListTypeFieldColums = "ListTypeFieldColums";
    }
}
