/*
 * Edits MongoDB connection settings on a panel that round-trips them through a serialized string.
 * LoadSettingsFromString fills the controls from the parsed string or, when it is empty or
 * unparsable, from DefaultSettings. GetSettingsString builds a fresh settings object from the
 * controls and serializes it. The authentication check box enables or disables the credential
 * fields.
 */
using System;
using System.Windows.Forms;

using Elnenor.MAM.UI;
using Elnenor.MAM.Services;
using Elnenor.MAM.Localization;

namespace MongoDB.UI
{
	internal partial class CtrlSettings : UserControl, IGenericSettingsPanel
	{
		#region Properties

		/// <summary>
		/// Fallback for LoadSettingsFromString; it must be set whenever the string may be empty or
		/// unparsable.
		/// </summary>
		internal MongoDbSettings DefaultSettings { get; set; }

		#endregion

		#region Constructor

		public CtrlSettings()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		#region IGenericSettingsPanel Members

		public void LoadSettingsFromString(string strSettings)
		{
			loadLanguageTexts();

			MongoDbSettings settings = null;

			if (!string.IsNullOrEmpty(strSettings))
			{
				settings = MongoDbSettings.DeserializeFromString(strSettings);
			}

			if (settings == null)
			{
				settings = this.DefaultSettings;
			}

			m_txtServer.Text = settings.ServerAddress;
			m_numPort.Value = settings.PortNo;
			m_txtDatabase.Text = settings.DatabaseName;

			m_chkEnableAuth.Checked = settings.Authenticate;

			// Credentials are copied only when authentication is on; otherwise the boxes keep
			// their earlier text.
			if (settings.Authenticate)
			{
				m_txtUserName.Text = settings.UserName;
				m_txtPassword.Text = settings.Password;
			}
		}

		public string GetSettingsString()
		{
			MongoDbSettings settings = new MongoDbSettings();

			// Server and user name are trimmed, while database name and password are kept as
			// typed.
			settings.ServerAddress = m_txtServer.Text.Trim();
			settings.PortNo = (int)m_numPort.Value;
			settings.DatabaseName = m_txtDatabase.Text;

			settings.Authenticate = m_chkEnableAuth.Checked;

			// With authentication off, typed credentials are not saved.
			if (m_chkEnableAuth.Checked)
			{
				settings.UserName = m_txtUserName.Text.Trim();
				settings.Password = m_txtPassword.Text;
			}

			return settings.SerializeToString();
		}
		
		public bool ValidateSettings()
		{
			return true;
		}

		#endregion

		private void loadLanguageTexts()
		{
			// Without a provider the designer texts stay.
			ILanguageProvider lp = ServiceLocator.GetService<ILanguageProvider>();

			if (lp == null)
			{
				return;
			}

			m_lblServer.Text = lp.GetStatement("General", "Server");
			m_lblPort.Text = lp.GetStatement("General", "Port");
			m_lblDatabase.Text = lp.GetStatement("General", "Database");

			m_chkEnableAuth.Text = lp.GetStatement("General", "Authenticate");
			m_lblUsername.Text = lp.GetStatement("General", "UserName");
			m_lblPassword.Text = lp.GetStatement("General", "Password");
		}
		
		private void m_chkEnableAuth_CheckedChanged(object sender, EventArgs e)
		{
			// Setting Checked during loading fires this handler when the value changes, so the
			// fields follow the loaded settings.
			m_lblUsername.Enabled = m_lblPassword.Enabled =
			m_txtUserName.Enabled = m_txtPassword.Enabled = m_chkEnableAuth.Checked;
		}

		#endregion
	}
}
