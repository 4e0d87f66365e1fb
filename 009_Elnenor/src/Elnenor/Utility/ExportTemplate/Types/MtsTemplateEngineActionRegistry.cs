namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// What a template run hands to its post action. The template engine passes no details yet,
    /// so it carries no members.
    /// </summary>
    public class MtsTemplateEngineActionRegistry
    {
    }
}
