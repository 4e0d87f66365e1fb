/*
 * Holds the registered project properties page extensions and shows the properties window.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.UI
{
    public interface IProjectPropertiesWindowManager
    {
        IList<IProjectPropertiesPageExtension> RegisteredPages { get; }

        void RegisterPage(IProjectPropertiesPageExtension pg);

        void ShowSettingsWindow();
    }
}
