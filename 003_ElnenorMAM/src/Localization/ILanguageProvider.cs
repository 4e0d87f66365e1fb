namespace Elnenor.MAM.Localization
{
    /// <summary>
    /// Language providerin sahip olduğu propertyler
    /// </summary>
    public interface ILanguageProvider
    {
        string LanguageCode { get; }
        string LanguageName { get; }

        /// <summary>
        /// Both lookups take a group or pack name plus a key. TryGetStatement adds a returnKey
        /// flag.
        /// </summary>
        string GetStatement(string grp, string key);
        string TryGetStatement(string pack, string key, bool returnKey);
    }
}
