namespace Elnenor.Library
{
    /// <summary>
    /// The client's options, set by the application when it loads its settings file.
    /// </summary>
    public static class MLSettings
    {
        public const string View_MaxSearchResultCount = "View_MaxSearchResultCount";

        public static CasAppOptions Options { get; set; }
    }
}
