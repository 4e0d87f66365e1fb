using Elnenor.Player.Localization;
using Elnenor.Player.Services;

namespace Elnenor.Player.ML
{
    /// <summary>
    /// The current language for code that holds no provider: the texts of the application by key.
    /// </summary>
    internal static class MultiLanguage
    {
        /// <summary>
        /// The text under the key in the current language package, the key itself when there is
        /// none.
        /// </summary>
        public static string GetAppString(string key)
        {
            return ServiceLocator.GetService<IMultiLanguageProvider>().GetString(key) ?? key;
        }

        /// <summary>
        /// Puts an LTC layout in the current language. Its framebuffer names are format names
        /// (RGB24, RGB32), the same in every language, so nothing changes.
        /// </summary>
        public static void SetCulture(LTCLayout layout)
        {
        }
    }
}
