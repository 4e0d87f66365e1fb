/*
 * Describes a project properties page, says whether it fits a project, and creates the page.
 */
namespace Elnenor.MAM.UI
{
    public interface IProjectPropertiesPageExtension
    {
        string Name { get; }

        string Text { get; set; }

        bool IsApplicableTo(object project);

        IProjectPropertiesPage CreatePage();
    }
}
