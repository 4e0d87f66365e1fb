using System.Collections.Generic;
using Elnenor.Player.Localization;
using Elnenor.Player.Services;

namespace Elnenor.Player.UI.Options
{
    /// <summary>
    /// The options texts by number: from the current language package's "Lang" group, else the
    /// English text, else the number itself.
    /// </summary>
    public static class Lang
    {
        private static readonly Dictionary<int, string> English = new Dictionary<int, string>
        {
            { 21204, "Miscellaneous" },
            { 21205, "Language" },
            { 1057000, "MATROX Source" },
            { 1061000, "MOS Control" },
            { 1062000, "Mirror Mode" },
            { 1062006, "Proxy" },
            { 35292, "Playout Immediate" },
            { 35230, "Optimized Cue" },
            { 35229, "Loose Cue" }
        };

        public static string GetText(int id)
        {
            string text = ServiceLocator.GetService<IMultiLanguageProvider>().GetString("Lang", id.ToString());
            if (text == null && !English.TryGetValue(id, out text))
                text = id.ToString();
            return text;
        }
    }
}
