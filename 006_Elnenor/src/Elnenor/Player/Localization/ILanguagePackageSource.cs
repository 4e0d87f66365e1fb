/*
 * Source that lists every language package and loads a given one.
 */
using System.Collections.Generic;

namespace Elnenor.Player.Localization
{
	public interface ILanguagePackageSource
	{
		IList<ILanguagePackage> GetAllPackages();

		void LoadPackage(ILanguagePackage pack);
	}
}
