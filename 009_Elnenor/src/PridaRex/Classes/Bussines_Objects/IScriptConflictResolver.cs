/*
 * Chooses one Importer from a list of conflicting importers.
 */
using System.Collections.Generic;
using Elnenor.ImporterDSL;

namespace PridaRex.Classes.Bussines_Objects
{
    public interface IScriptConflictResolver
    {
        Importer Resolve(List<Importer> conflictingImporters);
    }
}
