/*
 * Declares access to application settings: getters for folders, paths, locale and formats, the
 * AppSettings object itself, and Initialize, LoadFromFile and SaveToFile to fill it or write it
 * out at a given path.
 */
using Elnenor.Player.Settings;

namespace Clips
{
    /// <summary>
    /// Represents a settings store.
    /// </summary>
    internal interface ISettingsStore
    {
        int GetMaxHistoryCount();

        string GetApplicationName();

        string GetDefaultFolder();

        string GetLogFilePath();

        string GetTempFolder();

        string GetLanguage();

        string GetCultureName();

        string GetRegionName();

        string GetDateFormat();

        string GetTimeFormat();

        string GetRecentFolder();

        string GetBackupFolder();

        AppSettings Settings { get; }

        void Initialize();

        void LoadFromFile(string filePath);

        void SaveToFile(string filePath);
    }
}
