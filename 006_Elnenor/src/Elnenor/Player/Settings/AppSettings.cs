using Elnenor.MAM.Collections;

namespace Elnenor.Player.Settings
{
	/// <summary>
	/// The application's named settings values.
	/// </summary>
	internal interface AppSettings : IPropertyBag
	{
		bool GetBool(string name, bool defvalue = false);
	}
}
