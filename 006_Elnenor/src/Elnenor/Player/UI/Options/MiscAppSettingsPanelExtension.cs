using Elnenor.Player.Settings;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Implements the extension for app settings panel.
	/// </summary>
	public class MiscAppSettingsPanelExtension : IApplicationSettingsPageExtension
	{
		// Name of application settings page.
		string	m_name	= "U71204," + AppSettingsPanel.DefaultTagName;

		/// <summary>
		/// The page name joins a resource identifier and the panel's default tag name with a comma.
		/// The caption shown for the page is read from the localized text table when the extension
		/// is built.
		/// </summary>
		public MiscAppSettingsPanelExtension()
		{
			// Text of application settings page.
			Text = Lang.GetText(21204);
		}

		public string Name
		{
			get { return m_name; }
			private set { m_name = value; }
		}

		public string Text { get; set; }
		
		/// <summary>
		/// Method for creating user control of the page.
		/// </summary>
		/// <returns>
		/// An instance of <see cref="IApplicationSettingsPage"/> interface.
		/// </returns>
		public IApplicationSettingsPage CreatePage()
		{
			return new CtrlMisc();
		}
	}
}
