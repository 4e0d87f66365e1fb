/*
 * Keeps the registered settings page extensions and shows the settings window.
 */
using System.Collections.Generic;

namespace Elnenor.Player.Settings
{
	public interface IApplicationSettingsWindowManager
	{
		IList<IApplicationSettingsPageExtension> RegisteredPages { get; }

		void RegisterPage(IApplicationSettingsPageExtension pg);

		void ShowSettingsWindow();
	}
}
