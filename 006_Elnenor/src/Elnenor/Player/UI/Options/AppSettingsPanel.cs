namespace Elnenor.Player.UI.Options
{
    /// <summary>
    /// The panel of the options window that shows the pages; a page's name is its resource
    /// identifier and the panel's tag name, joined with a comma.
    /// </summary>
    public static class AppSettingsPanel
    {
        public const string DefaultTagName = "AppSettings";
    }
}
