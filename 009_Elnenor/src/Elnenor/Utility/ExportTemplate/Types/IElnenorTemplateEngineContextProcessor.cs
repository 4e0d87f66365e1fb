/*
 * Declares one step that takes a template context dictionary and returns a dictionary.
 */
using System.Collections.Generic;

namespace Elnenor.Utility.ExportTemplate.Types;

public interface IElnenorTemplateEngineContextProcessor
{
    IDictionary<string, object> Process(IDictionary<string, object> context);
}
