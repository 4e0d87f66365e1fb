/*
 * Edits manual proxy settings: a manual-proxy switch, a server, a port, a proceed-if-no-connection
 * flag and an authentication check box. LoadSettings runs InitUI once, which reads the stored
 * values into the controls and applies the same enable and visibility rules as the switch's
 * CheckedChanged handler, then clears the change flag. ApplyChanges writes the switch, proceed
 * flag, server and port back to the ProxyDetectionSettings object and saves it; the authentication
 * box is neither read nor stored. Only port edits set the change flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Elnenor.Player.Settings;
using Elnenor.Player.Proxy;

using Elnenor.Forms.Controls;
using Elnenor.Forms;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Summary description for Options_Proxy_Settings.
	/// </summary>
	public class CtrlProxySettings : MtsUserControl, IApplicationSettingsPage
	{
		#region private class variables

		private Boolean isInitialized;
		private Boolean isSettingsChanged;
		private ProxyDetectionSettings moProxyDetectionSettings = new ProxyDetectionSettings();

		#endregion

		#region Component Fields(UI Objects)

		private IContainer components = null;
		private ObmenoPanel mtsPanel1;
		private ObmenoCheckBox chkProxyEnabled;
		private ObmenoTextBox txtProxyServer;
		private ObmenoLabel lblproxyserver;
		private ObmenoCheckBox chkProxyProceedIfNoConnecttion;
		private ObmenoCheckBox chkProxyAuthUser;
		private ObmenoLabel lblProxyPort;	
		private ObmenoNumericUpDown numProxyPort;	
		private ObmenoLabel mtsLabel1;

		#endregion
		#region Initialization routine

		/// <summary>
		/// Initializes a new instance of the <see cref="CtrlProxySettings"/> class.
		/// </summary>
		public CtrlProxySettings()
		{
			// Required for designer support.
			InitializeComponent();
		}

		private void InitUI()
		{
			if (isInitialized == false)
			{
				this.chkProxyEnabled.Checked = this.moProxyDetectionSettings.Get<Boolean>(RegKeys.IsProxyTypeManual);
				this.chkProxyProceedIfNoConnecttion.Checked = this.moProxyDetectionSettings.Get<Boolean>(RegKeys.ProceedIfNoConnection);
				// The rules are applied here explicitly because assigning Checked above raises
				// CheckedChanged only when the value changes; for a stored false the handler never
				// runs.
				if (chkProxyEnabled.Checked == false)
				{
					this.chkProxyProceedIfNoConnecttion.Visible = false;
					this.lblproxyserver.Enabled = false;
					this.txtProxyServer.Enabled = false;
					this.chkProxyAuthUser.Enabled = false;
					this.lblProxyPort.Enabled = false;
					this.numProxyPort.Enabled = false;
				}

				if (chkProxyEnabled.Checked)
				{
					chkProxyProceedIfNoConnecttion.Visible = true;
					this.lblproxyserver.Enabled = true;
					this.txtProxyServer.Enabled = true;
					this.lblProxyPort.Enabled = true;
					this.numProxyPort.Enabled = true;
					chkProxyAuthUser.Checked = false;
				}
				this.txtProxyServer.Text = this.moProxyDetectionSettings.Get<string>(RegKeys.ProxyServer);
				/** Setting proxy port **/
				this.numProxyPort.Minimum = 1; 
				// Maximum is raised before Value is set, because NumericUpDown throws outside
				// Minimum..Maximum and the default maximum of 100 would reject a stored port such
				// as 8080. Raising Minimum to 1 moves a Value of 0 up to 1, which fires
				// ValueChanged; LoadSettings clears the resulting flag afterwards.
				this.numProxyPort.Maximum = UInt16.MaxValue;
				this.numProxyPort.Value = this.moProxyDetectionSettings.Get<decimal>(RegKeys.ProxyPort);

				this.isInitialized = true;
			}
		}

		#endregion

		#region IApplicationSetttingsPage Interface members

		/// <summary>
		/// Gets a value indicating whether the settings of the page were changed.
		/// </summary>
		public Boolean IsSettingsChanged
		{
			get { return this.isSettingsChanged; }
		}


		/// <summary>
		/// Load current settings from persistence storage.
		/// </summary>
		public void LoadSettings()
		{
			this.InitUI();
			// Cleared after InitUI because setting the port range and value there fires
			// ValueChanged, which sets the flag.
			this.isSettingsChanged = false;
		}
		/// <summary>
		/// Method for applying changes that the user made in the page.
		/// </summary>
		public Boolean ApplyChanges()
		{
			this.moProxyDetectionSettings.Set(RegKeys.IsProxyTypeManual, this.chkProxyEnabled.Checked);
		
			// With the manual proxy off, the proceed flag is stored as false whatever the hidden
			// check box holds. The server and port are stored in both cases.
			if (chkProxyEnabled.Checked)
			{
				this.moProxyDetectionSettings.Set(RegKeys.ProceedIfNoConnection, this.chkProxyProceedIfNoConnecttion.Checked);
			}
			else
			{
				this.chkProxyProceedIfNoConnecttion.Visible = false;
				moProxyDetectionSettings.Set(RegKeys.ProceedIfNoConnection, false);
			}
			
			this.moProxyDetectionSettings.Set(RegKeys.ProxyServer, this.txtProxyServer.Text);
			// Decimal.ToInt32 truncates toward zero. The control's default of zero decimal places
			// keeps the value whole, so nothing is lost for ports 1 to 65535.
			this.moProxyDetectionSettings.Set(RegKeys.ProxyPort, Decimal.ToInt32(this.numProxyPort.Value));
			this.moProxyDetectionSettings.Save();

			return true;
		}


		/// <summary>
		/// Cancel (dicard) any changed settings.
		/// </summary>
		public void CancelChanges()
		{
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Dispose of resources being used by the designer.
		/// </summary>
		/// <param name="disposing">
		/// <code>True</code> when managed resources should be disposed.
		/// </param>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mtsPanel1 = new ObmenoPanel();
			this.chkProxyEnabled = new ObmenoCheckBox();
			this.txtProxyServer = new ObmenoTextBox();
			this.lblproxyserver = new ObmenoLabel();
			this.chkProxyProceedIfNoConnecttion = new ObmenoCheckBox();
			this.chkProxyAuthUser = new ObmenoCheckBox();
			this.lblProxyPort = new ObmenoLabel();
			this.numProxyPort = new ObmenoNumericUpDown();
			this.mtsLabel1 = new ObmenoLabel();
			this.mtsPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mtsPanel1
			// 
			this.mtsPanel1.Controls.Add(this.mtsLabel1);
			this.mtsPanel1.Controls.Add(this.chkProxyEnabled);
			this.mtsPanel1.Controls.Add(this.lblproxyserver);
			this.mtsPanel1.Controls.Add(this.txtProxyServer);
			this.mtsPanel1.Controls.Add(this.lblProxyPort);
			this.mtsPanel1.Controls.Add(this.numProxyPort);
			this.mtsPanel1.Controls.Add(this.chkProxyAuthUser);
			this.mtsPanel1.Controls.Add(this.chkProxyProceedIfNoConnecttion);
			this.mtsPanel1.Dock = DockStyle.Fill;
			this.mtsPanel1.Location = new Point(0, 0);
			this.mtsPanel1.Name = "mtsPanel1";
			this.mtsPanel1.Size = new Size(420, 230);
			this.mtsPanel1.TabIndex = 0;
			// 
			// mtsLabel1
			// 
			this.mtsLabel1.Location = new Point(16, 16);
			this.mtsLabel1.Name = "mtsLabel1";
			this.mtsLabel1.Size = new Size(300, 23);
			this.mtsLabel1.TabIndex = 0;
			this.mtsLabel1.Text = "Proxy";
			// 
			// chkProxyEnabled
			// 
			this.chkProxyEnabled.Location = new Point(16, 48);
			this.chkProxyEnabled.Name = "chkProxyEnabled";
			this.chkProxyEnabled.Size = new Size(300, 24);
			this.chkProxyEnabled.TabIndex = 1;
			this.chkProxyEnabled.Text = "Use manual proxy";
			this.chkProxyEnabled.CheckedChanged += new EventHandler(this.chkProxyEnabled_CheckedChanged);
			// 
			// lblproxyserver
			// 
			this.lblproxyserver.Location = new Point(16, 84);
			this.lblproxyserver.Name = "lblproxyserver";
			this.lblproxyserver.Size = new Size(120, 23);
			this.lblproxyserver.TabIndex = 2;
			this.lblproxyserver.Text = "Proxy server:";
			// 
			// txtProxyServer
			// 
			this.txtProxyServer.Location = new Point(140, 84);
			this.txtProxyServer.Name = "txtProxyServer";
			this.txtProxyServer.Size = new Size(200, 23);
			this.txtProxyServer.TabIndex = 3;
			// 
			// lblProxyPort
			// 
			this.lblProxyPort.Location = new Point(16, 116);
			this.lblProxyPort.Name = "lblProxyPort";
			this.lblProxyPort.Size = new Size(120, 23);
			this.lblProxyPort.TabIndex = 4;
			this.lblProxyPort.Text = "Port:";
			// 
			// numProxyPort
			// 
			this.numProxyPort.Location = new Point(140, 116);
			this.numProxyPort.Name = "numProxyPort";
			this.numProxyPort.Size = new Size(100, 23);
			this.numProxyPort.TabIndex = 5;
			this.numProxyPort.ValueChanged += new EventHandler(this.numProxyPort_ValueChanged);
			// 
			// chkProxyAuthUser
			// 
			this.chkProxyAuthUser.Location = new Point(16, 152);
			this.chkProxyAuthUser.Name = "chkProxyAuthUser";
			this.chkProxyAuthUser.Size = new Size(300, 24);
			this.chkProxyAuthUser.TabIndex = 6;
			this.chkProxyAuthUser.Text = "Authenticate user";
			// 
			// chkProxyProceedIfNoConnecttion
			// 
			this.chkProxyProceedIfNoConnecttion.Location = new Point(16, 184);
			this.chkProxyProceedIfNoConnecttion.Name = "chkProxyProceedIfNoConnecttion";
			this.chkProxyProceedIfNoConnecttion.Size = new Size(300, 24);
			this.chkProxyProceedIfNoConnecttion.TabIndex = 7;
			this.chkProxyProceedIfNoConnecttion.Text = "Proceed if no connection";
			// 
			// CtrlProxySettings
			// 
			this.Controls.Add(this.mtsPanel1);
			this.Name = "CtrlProxySettings";
			this.Size = new Size(420, 230);
			this.mtsPanel1.ResumeLayout(false);
			this.mtsPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
		#region Event Handlers

		private void chkProxyEnabled_CheckedChanged(object sender, EventArgs e)
		{
			if (chkProxyEnabled.Checked == false)
			{
				this.chkProxyProceedIfNoConnecttion.Visible = false;
				this.lblproxyserver.Enabled = false;
				this.txtProxyServer.Enabled = false;
				this.chkProxyAuthUser.Enabled = false;
				this.lblProxyPort.Enabled = false;
				this.numProxyPort.Enabled = false;
			}

			// On re-ticking, the authentication box is unticked but its Enabled state is not
			// restored. Once the branch above has disabled it, it stays disabled.
			if (chkProxyEnabled.Checked)
			{
				chkProxyProceedIfNoConnecttion.Visible = true;
				this.lblproxyserver.Enabled = true;
				this.txtProxyServer.Enabled = true;
				this.lblProxyPort.Enabled = true;
				this.numProxyPort.Enabled = true;
				chkProxyAuthUser.Checked = false;
			}
		}
		private void numProxyPort_ValueChanged(object sender, EventArgs e)
		{
			this.isSettingsChanged = true;
		}

		#endregion
	}
}
