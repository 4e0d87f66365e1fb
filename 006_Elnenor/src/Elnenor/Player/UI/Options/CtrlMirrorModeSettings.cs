using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Elnenor.Player.RemoteControl;
using Elnenor.Player.RemoteControl.Mirror;
using Elnenor.Player.Settings;

using Elnenor.Forms.Controls;
using Elnenor.Forms;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Options page for the mirror mode settings.
	/// </summary>
	public class CtrlMirrorModeSettings : MtsUserControl, IApplicationSettingsPage
	{
		#region Private variables

		private Boolean isInitialized;
		private Boolean isSettingsChanged;
		private MirrorModeSettings moModeSettings = MirrorModeSettings.Instance;

		#endregion

		#region Component Fields (UI Objects)

		private IContainer components = null;
		private ObmenoPanel mtsPanel1;
		private ObmenoCheckBox chkChkUseMirror;
		private ObmenoTextBox txtSignalPort;
		private ObmenoCheckBox chkClearEditedOrder;
		private ObmenoLabel mtsLabel4;
		private ObmenoTextBox txtMirrorModeClientIP;

		#endregion

		#region Initialization routine

		/// <summary>
		/// Initializes a new instance of the <see cref="CtrlMirrorModeSettings"/> class.
		/// </summary>
		public CtrlMirrorModeSettings()
		{
			// Required for designer support.
			InitializeComponent();
		}

		private void InitUI()
		{
			// Stored values are copied into the controls only on the first load, so reopening the
			// page keeps edits made since then.
			if (isInitialized == false)
			{
				this.chkChkUseMirror.Checked = moModeSettings.Get<bool>(RegKeys.IsMirrorModeEnabled);
				this.txtMirrorModeClientIP.Text = moModeSettings.Get<String>(RegKeys.MirrorModeClientIP);
				// The port is stored as an integer and shown as text; ApplyChanges parses it back.
				this.txtSignalPort.Text = moModeSettings.Get<int>(RegKeys.MirrorModeSignalPort).ToString();
				this.chkClearEditedOrder.Checked = moModeSettings.Get<bool>(RegKeys.ClearEditedOrder);

				isInitialized = true;
			}
		}
		#endregion

		#region IApplicationSetttingsPage Interface members

		/// <summary>
		/// Gets a value indicating whether the settings of the page have been changed.
		/// </summary>
		/// <value>
		/// <c>true</c> if the settings are changed; otherwise, <c>false</c>.
		/// </value>
		public Boolean IsSettingsChanged
		{
			get { return this.isSettingsChanged; }
		}


		/// <summary>
		/// Loads current settings from persistence storage.
		/// </summary>
		public void LoadSettings()
		{
			this.InitUI();
			// The flag is cleared after InitUI because filling the controls raises the change
			// handlers that set it.
			this.isSettingsChanged = false;
		}

		/// <summary>
		/// Method for applying changes that the user made in the page.
		/// </summary>
		/// <returns>
		/// true, if changes were made in the page; otherwise, false.
		/// </returns>
		public Boolean ApplyChanges()
		{
			moModeSettings.Set(RegKeys.IsMirrorModeEnabled, this.chkChkUseMirror.Checked);
			moModeSettings.Set(RegKeys.MirrorModeClientIP, this.txtMirrorModeClientIP.Text);
			int signalPort;
			// Port text that does not parse as an integer, such as an empty box or "80a", is not
			// written. The stored port keeps its old value while the other settings are still
			// saved.
			if (Int32.TryParse(this.txtSignalPort.Text, out signalPort))
			{
				moModeSettings.Set(RegKeys.MirrorModeSignalPort, signalPort);
			}
			moModeSettings.Set(RegKeys.ClearEditedOrder, this.chkClearEditedOrder.Checked);
			// All values are set first and then written together in one Save.
			moModeSettings.Save();

			return true;
		}

		/// <summary>
		/// Cancel (discard) any changed settings.
		/// </summary>
		public void CancelChanges()
		{
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Only this checkbox and the port text mark the page as changed. The client IP and
		/// clear-edited-order values are still written by ApplyChanges.
		/// </summary>
		private void chkChkUseMirror_CheckedChanged(object sender, EventArgs e)
		{
			this.isSettingsChanged = true;
		}

		private void txtSignalPort_TextChanged(object sender, EventArgs e)
		{
			this.isSettingsChanged = true;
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
			this.chkChkUseMirror = new ObmenoCheckBox();
			this.mtsLabel4 = new ObmenoLabel();
			this.txtMirrorModeClientIP = new ObmenoTextBox();
			this.txtSignalPort = new ObmenoTextBox();
			this.chkClearEditedOrder = new ObmenoCheckBox();
			this.mtsPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mtsPanel1
			// 
			this.mtsPanel1.Controls.Add(this.chkChkUseMirror);
			this.mtsPanel1.Controls.Add(this.mtsLabel4);
			this.mtsPanel1.Controls.Add(this.txtMirrorModeClientIP);
			this.mtsPanel1.Controls.Add(this.txtSignalPort);
			this.mtsPanel1.Controls.Add(this.chkClearEditedOrder);
			this.mtsPanel1.Dock = DockStyle.Fill;
			this.mtsPanel1.Location = new Point(0, 0);
			this.mtsPanel1.Name = "mtsPanel1";
			this.mtsPanel1.Size = new Size(420, 160);
			this.mtsPanel1.TabIndex = 0;
			// 
			// chkChkUseMirror
			// 
			this.chkChkUseMirror.Location = new Point(16, 16);
			this.chkChkUseMirror.Name = "chkChkUseMirror";
			this.chkChkUseMirror.Size = new Size(280, 24);
			this.chkChkUseMirror.TabIndex = 0;
			this.chkChkUseMirror.Text = "Use mirror mode";
			this.chkChkUseMirror.CheckedChanged += new EventHandler(this.chkChkUseMirror_CheckedChanged);
			// 
			// mtsLabel4
			// 
			this.mtsLabel4.Location = new Point(16, 52);
			this.mtsLabel4.Name = "mtsLabel4";
			this.mtsLabel4.Size = new Size(160, 23);
			this.mtsLabel4.TabIndex = 1;
			this.mtsLabel4.Text = "Client IP / signal port:";
			// 
			// txtMirrorModeClientIP
			// 
			this.txtMirrorModeClientIP.Location = new Point(180, 52);
			this.txtMirrorModeClientIP.Name = "txtMirrorModeClientIP";
			this.txtMirrorModeClientIP.Size = new Size(140, 23);
			this.txtMirrorModeClientIP.TabIndex = 2;
			// 
			// txtSignalPort
			// 
			this.txtSignalPort.Location = new Point(330, 52);
			this.txtSignalPort.Name = "txtSignalPort";
			this.txtSignalPort.Size = new Size(70, 23);
			this.txtSignalPort.TabIndex = 3;
			this.txtSignalPort.TextChanged += new EventHandler(this.txtSignalPort_TextChanged);
			// 
			// chkClearEditedOrder
			// 
			this.chkClearEditedOrder.Location = new Point(16, 88);
			this.chkClearEditedOrder.Name = "chkClearEditedOrder";
			this.chkClearEditedOrder.Size = new Size(280, 24);
			this.chkClearEditedOrder.TabIndex = 4;
			this.chkClearEditedOrder.Text = "Clear edited order";
			// 
			// CtrlMirrorModeSettings
			// 
			this.Controls.Add(this.mtsPanel1);
			this.Name = "CtrlMirrorModeSettings";
			this.Size = new Size(420, 160);
			this.mtsPanel1.ResumeLayout(false);
			this.mtsPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
