/*
 * A settings panel stored as one string: it loads from the string, validates, and gives the string
 * back.
 */
namespace Elnenor.MAM.UI
{
    public interface IGenericSettingsPanel 
    {
        void LoadSettingsFromString(string strSettings);

        string GetSettingsString();

        bool ValidateSettings();
    }
}
