using System.Collections.Generic;

namespace Elnenor.Utility.ExportTemplate.Types;

/// <summary>
/// Provides the methods for excuting actions before/after excution.
/// </summary>
public interface IElnenorTemplateEnginePostAction
{
	/// <summary>
	/// Executes the the action after GenerateTemplate(MtsTemplateEngineContextCollection).
	/// </summary>
	/// <param name="information"></param>
	void Execute(MtsTemplateEngineActionRegistry information);
}

/// <summary>
/// Provides the methods for excuting actions before/after excution.
/// </summary>
public interface IElnenorTemplateEnginePreAction
{
	/// <summary>
	/// Executes the the action after GenerateTemplate(MtsTemplateEngineContextCollection).
	/// </summary>
	/// <param name="templateContext"></param>
	void Execute(IDictionary<string, object> templateContext);
}
