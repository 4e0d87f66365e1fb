/*
 * Describes an application settings page by name and text, and creates the page.
 */
namespace Elnenor.MAM.UI
{
    public interface IApplicationSettingsPageExtension
    {
        string Name { get; }

        string Text { get; set; }

        IApplicationSettingsPage CreatePage();
    }
}
