/*
 * Holds the registered application settings page extensions and shows the settings window.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.UI
{
    public interface IApplicationSettingsWindowManager
    {
        IList<IApplicationSettingsPageExtension> RegisteredPages { get; }

        void RegisterPage(IApplicationSettingsPageExtension pg);

        void ShowSettingsWindow();

    }
}
