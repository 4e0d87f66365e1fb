namespace Elnenor.Utility.ExportTemplate.Types;

/// <summary>
/// Naming hooks for export templates. One builds a file name for an object, and the other keeps
/// that name from clashing with files already in the target folder.
/// </summary>
public interface IElnenorTemplateEngineCustomNameRules
{
	/// <summary>
	/// Get the custom file name excuting the tempate.
	/// </summary>
	/// <param name="obj">The object whose custom file name is generated</param>
	/// <param name="targetFilePath">The target file path</param>
	/// <returns>Custom file name</returns>
	string GetCustomFileName(CasObjectProxy obj, string targetFilePath);

	/// <summary>
	/// Check the generated file name exists in the folder and returns new file name with number is added at the back of file name.
	/// </summary>
	/// <param name="targetFolder">The target folder for target file</param>
	/// <param name="targetName">The target file name to be checked</param>
	/// <returns>string</returns>
	string GetCustomTemplateFileName(string targetFolder, string targetName);
}
