/*
 * Edits MOS control settings: the playlist update interval, the client port, a file name with its
 * on/off switch, the idle connection retry interval and two behaviour flags. LoadSettings fills
 * the controls once from a MOSControlSettings object and then clears the change flag. That order
 * matters because assigning values to the numeric controls raises ValueChanged, whose shared
 * handler sets the flag. ApplyChanges copies every control back into the same settings object and
 * saves it, whether or not the flag is set. Only the three numeric controls mark the page changed;
 * check box and text edits do not.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Elnenor.Player.RemoteControl.MOS;
using Elnenor.Player.Settings;

using Elnenor.Forms.Controls;
using Elnenor.Forms;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Summary description for Options_MOSControl_Settings.
	/// </summary>
	public class CtrlMOSControlSettings : MtsUserControl, IApplicationSettingsPage
	{
		#region Private variables

		private Boolean isInitialized;
		private Boolean isSettingsChanged;
		private Boolean isLoading;
		private MOSControlSettings moMOSControlSettings = new MOSControlSettings();

		#endregion

		#region Component Fields (UI Objects)
		private IContainer components = null;
		private ObmenoPanel mtsPanel1;
		private ObmenoNumericUpDown numTimeToMOSPlaylistUpdate;
		private ObmenoLabel lblTimeToMOSPlaylistUpdate;
		private ObmenoLabel lblMOSClientPort;
		private ObmenoNumericUpDown numMOSClientPort;
		private ObmenoCheckBox chkUseMOSFileName;
		private ObmenoTextBox txtMOSFileName;
		private ObmenoLabel lblMOSFileName;
		private ObmenoNumericUpDown numMOSIdleConRetryInterval;
		private ObmenoLabel lblMOSIdleConRetryInterval;
		private ObmenoCheckBox chkClearMOSItemsSSEntered;
		private ObmenoCheckBox chkSendItemReplace;
		private ObmenoLabel lblMinutes;
		private ObmenoLabel lblMilliseconds;
		private ObmenoLabel mtsLabel1;
		private ObmenoTextBox mtsTextBox1;
		private ObmenoLabel mtsLabel2;
		private ObmenoCheckBox mtsCheckBox1;
		#endregion

		#region Initialization routine

		/// <summary>
		/// Initializes a new instance of the <see cref="CtrlMOSControlSettings"/> class.
		/// </summary>
		public CtrlMOSControlSettings()
		{
			// Required for designer support.
			InitializeComponent();
		}

		/// <summary>
		/// Each numeric assignment needs the stored value to lie within that control's range, or
		/// NumericUpDown throws. The ranges are 0 to 100000 for the update interval, 1 to 65535 for
		/// the port and 0 to 1000 for the retry interval.
		/// </summary>
		private void InitUI()
		{
			// Runs once per instance, so later LoadSettings calls leave the controls untouched
			// rather than rereading storage.
			if (isInitialized == false)
			{
				/* Setting timeToMOSPlaylistUpdate */
				this.numTimeToMOSPlaylistUpdate.Value = this.moMOSControlSettings.Get<decimal>(RegKeys.TimeToMOSPlaylistUpdate);

				/* Setting mosClientPort number */
				this.numMOSClientPort.Minimum = 1;
				// Minimum and Maximum are set before Value; with the default maximum of 100, a
				// stored port such as 8080 would throw.
				this.numMOSClientPort.Maximum = UInt16.MaxValue;
				this.numMOSClientPort.Value = this.moMOSControlSettings.Get<decimal>(RegKeys.MOSClientPort);

				this.txtMOSFileName.Text = this.moMOSControlSettings.Get<string>(RegKeys.MOSFileName);

				/* Setting mosFileName */
				this.chkUseMOSFileName.Checked = this.moMOSControlSettings.Get<bool>(RegKeys.UseMOSFileName);
				this.txtMOSFileName.Text = this.moMOSControlSettings.Get<string>(RegKeys.MOSFileName);

				/* adding mosIdleConnectionRetyInterval*/
				this.numMOSIdleConRetryInterval.Value = this.moMOSControlSettings.Get<decimal>(RegKeys.MOSIdleConnectionRetryInterval);

				/* clear database while the mos controller starts */
				this.chkClearMOSItemsSSEntered.Checked = this.moMOSControlSettings.Get<bool>(RegKeys.MOSClearItemsInDatabase);

				/* while the mos connection is established should we send the unknown items as replace to the Tricaster */
				this.chkSendItemReplace.Checked = this.moMOSControlSettings.Get<bool>(RegKeys.MOSSendUnknownItemsAsReplace);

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
			get { return this.isSettingsChanged;}
		}


		/// <summary>
		/// Loads current settings from persistence storage.
		/// </summary>
		public void LoadSettings()
		{
			this.InitUI();
			// Cleared after InitUI because the value assignments there have already fired
			// ValueChanged and set the flag.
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
			// All seven settings are written unconditionally and then persisted together by Save.
			// The numeric ones are passed as decimal, matching the Get<decimal> reads in InitUI.
			moMOSControlSettings.Set(RegKeys.TimeToMOSPlaylistUpdate, this.numTimeToMOSPlaylistUpdate.Value);
			moMOSControlSettings.Set(RegKeys.MOSClientPort, this.numMOSClientPort.Value);
			moMOSControlSettings.Set(RegKeys.MOSFileName, this.txtMOSFileName.Text);
			moMOSControlSettings.Set(RegKeys.MOSIdleConnectionRetryInterval, this.numMOSIdleConRetryInterval.Value);
			moMOSControlSettings.Set(RegKeys.MOSClearItemsInDatabase, this.chkClearMOSItemsSSEntered.Checked);
			moMOSControlSettings.Set(RegKeys.UseMOSFileName, this.chkUseMOSFileName.Checked);
			moMOSControlSettings.Set(RegKeys.MOSSendUnknownItemsAsReplace, this.chkSendItemReplace.Checked);

			moMOSControlSettings.Save();

			return true;
		}


		/// <summary>
		/// Cancel (discard) any changed settings.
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
			this.numTimeToMOSPlaylistUpdate = new ObmenoNumericUpDown();
			this.lblTimeToMOSPlaylistUpdate = new ObmenoLabel();
			this.chkUseMOSFileName = new ObmenoCheckBox();
			this.txtMOSFileName = new ObmenoTextBox();
			this.lblMOSFileName = new ObmenoLabel();
			this.numMOSClientPort = new ObmenoNumericUpDown();
			this.lblMOSClientPort = new ObmenoLabel();
			this.lblMinutes = new ObmenoLabel();
			this.mtsTextBox1 = new ObmenoTextBox();
			this.mtsLabel1 = new ObmenoLabel();
			this.chkClearMOSItemsSSEntered = new ObmenoCheckBox();
			this.chkSendItemReplace = new ObmenoCheckBox();
			this.lblMilliseconds = new ObmenoLabel();
			this.numMOSIdleConRetryInterval = new ObmenoNumericUpDown();
			this.lblMOSIdleConRetryInterval = new ObmenoLabel();
			this.mtsCheckBox1 = new ObmenoCheckBox();
			this.mtsLabel2 = new ObmenoLabel();
			this.mtsPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mtsPanel1
			// 
			this.mtsPanel1.Controls.Add(this.lblTimeToMOSPlaylistUpdate);
			this.mtsPanel1.Controls.Add(this.numTimeToMOSPlaylistUpdate);
			this.mtsPanel1.Controls.Add(this.lblMilliseconds);
			this.mtsPanel1.Controls.Add(this.lblMOSClientPort);
			this.mtsPanel1.Controls.Add(this.numMOSClientPort);
			this.mtsPanel1.Controls.Add(this.mtsLabel1);
			this.mtsPanel1.Controls.Add(this.mtsTextBox1);
			this.mtsPanel1.Controls.Add(this.mtsLabel2);
			this.mtsPanel1.Controls.Add(this.chkUseMOSFileName);
			this.mtsPanel1.Controls.Add(this.lblMOSFileName);
			this.mtsPanel1.Controls.Add(this.txtMOSFileName);
			this.mtsPanel1.Controls.Add(this.lblMOSIdleConRetryInterval);
			this.mtsPanel1.Controls.Add(this.numMOSIdleConRetryInterval);
			this.mtsPanel1.Controls.Add(this.lblMinutes);
			this.mtsPanel1.Controls.Add(this.chkClearMOSItemsSSEntered);
			this.mtsPanel1.Controls.Add(this.chkSendItemReplace);
			this.mtsPanel1.Controls.Add(this.mtsCheckBox1);
			this.mtsPanel1.Dock = DockStyle.Fill;
			this.mtsPanel1.Location = new Point(0, 0);
			this.mtsPanel1.Name = "mtsPanel1";
			this.mtsPanel1.Size = new Size(440, 310);
			this.mtsPanel1.TabIndex = 0;
			// 
			// lblTimeToMOSPlaylistUpdate
			// 
			this.lblTimeToMOSPlaylistUpdate.Location = new Point(16, 16);
			this.lblTimeToMOSPlaylistUpdate.Name = "lblTimeToMOSPlaylistUpdate";
			this.lblTimeToMOSPlaylistUpdate.Size = new Size(200, 23);
			this.lblTimeToMOSPlaylistUpdate.TabIndex = 0;
			this.lblTimeToMOSPlaylistUpdate.Text = "Playlist update interval:";
			// 
			// numTimeToMOSPlaylistUpdate
			// 
			this.numTimeToMOSPlaylistUpdate.Location = new Point(220, 16);
			this.numTimeToMOSPlaylistUpdate.Maximum = new decimal(100000);
			this.numTimeToMOSPlaylistUpdate.Name = "numTimeToMOSPlaylistUpdate";
			this.numTimeToMOSPlaylistUpdate.Size = new Size(100, 23);
			this.numTimeToMOSPlaylistUpdate.TabIndex = 1;
			this.numTimeToMOSPlaylistUpdate.ValueChanged += new EventHandler(this.numTimeToMOSPlaylistUpdate_ValueChanged);
			// 
			// lblMilliseconds
			// 
			this.lblMilliseconds.Location = new Point(330, 16);
			this.lblMilliseconds.Name = "lblMilliseconds";
			this.lblMilliseconds.Size = new Size(90, 23);
			this.lblMilliseconds.TabIndex = 2;
			this.lblMilliseconds.Text = "milliseconds";
			// 
			// lblMOSClientPort
			// 
			this.lblMOSClientPort.Location = new Point(16, 48);
			this.lblMOSClientPort.Name = "lblMOSClientPort";
			this.lblMOSClientPort.Size = new Size(200, 23);
			this.lblMOSClientPort.TabIndex = 3;
			this.lblMOSClientPort.Text = "MOS client port:";
			// 
			// numMOSClientPort
			// 
			this.numMOSClientPort.Location = new Point(220, 48);
			this.numMOSClientPort.Name = "numMOSClientPort";
			this.numMOSClientPort.Size = new Size(100, 23);
			this.numMOSClientPort.TabIndex = 4;
			this.numMOSClientPort.ValueChanged += new EventHandler(this.numTimeToMOSPlaylistUpdate_ValueChanged);
			// 
			// mtsLabel1
			// 
			this.mtsLabel1.Location = new Point(16, 80);
			this.mtsLabel1.Name = "mtsLabel1";
			this.mtsLabel1.Size = new Size(200, 23);
			this.mtsLabel1.TabIndex = 5;
			// 
			// mtsTextBox1
			// 
			this.mtsTextBox1.Location = new Point(220, 80);
			this.mtsTextBox1.Name = "mtsTextBox1";
			this.mtsTextBox1.Size = new Size(100, 23);
			this.mtsTextBox1.TabIndex = 6;
			// 
			// mtsLabel2
			// 
			this.mtsLabel2.Location = new Point(330, 80);
			this.mtsLabel2.Name = "mtsLabel2";
			this.mtsLabel2.Size = new Size(90, 23);
			this.mtsLabel2.TabIndex = 7;
			// 
			// chkUseMOSFileName
			// 
			this.chkUseMOSFileName.Location = new Point(16, 112);
			this.chkUseMOSFileName.Name = "chkUseMOSFileName";
			this.chkUseMOSFileName.Size = new Size(300, 24);
			this.chkUseMOSFileName.TabIndex = 8;
			this.chkUseMOSFileName.Text = "Use MOS file name";
			this.chkUseMOSFileName.CheckedChanged += new EventHandler(this.chkUseMOSFileName_CheckedChanged);
			// 
			// lblMOSFileName
			// 
			this.lblMOSFileName.Location = new Point(16, 144);
			this.lblMOSFileName.Name = "lblMOSFileName";
			this.lblMOSFileName.Size = new Size(200, 23);
			this.lblMOSFileName.TabIndex = 9;
			this.lblMOSFileName.Text = "MOS file name:";
			// 
			// txtMOSFileName
			// 
			this.txtMOSFileName.Location = new Point(220, 144);
			this.txtMOSFileName.Name = "txtMOSFileName";
			this.txtMOSFileName.Size = new Size(200, 23);
			this.txtMOSFileName.TabIndex = 10;
			// 
			// lblMOSIdleConRetryInterval
			// 
			this.lblMOSIdleConRetryInterval.Location = new Point(16, 176);
			this.lblMOSIdleConRetryInterval.Name = "lblMOSIdleConRetryInterval";
			this.lblMOSIdleConRetryInterval.Size = new Size(200, 23);
			this.lblMOSIdleConRetryInterval.TabIndex = 11;
			this.lblMOSIdleConRetryInterval.Text = "Idle connection retry interval:";
			// 
			// numMOSIdleConRetryInterval
			// 
			this.numMOSIdleConRetryInterval.Location = new Point(220, 176);
			this.numMOSIdleConRetryInterval.Maximum = new decimal(1000);
			this.numMOSIdleConRetryInterval.Name = "numMOSIdleConRetryInterval";
			this.numMOSIdleConRetryInterval.Size = new Size(100, 23);
			this.numMOSIdleConRetryInterval.TabIndex = 12;
			this.numMOSIdleConRetryInterval.ValueChanged += new EventHandler(this.numTimeToMOSPlaylistUpdate_ValueChanged);
			// 
			// lblMinutes
			// 
			this.lblMinutes.Location = new Point(330, 176);
			this.lblMinutes.Name = "lblMinutes";
			this.lblMinutes.Size = new Size(90, 23);
			this.lblMinutes.TabIndex = 13;
			this.lblMinutes.Text = "minutes";
			// 
			// chkClearMOSItemsSSEntered
			// 
			this.chkClearMOSItemsSSEntered.Location = new Point(16, 208);
			this.chkClearMOSItemsSSEntered.Name = "chkClearMOSItemsSSEntered";
			this.chkClearMOSItemsSSEntered.Size = new Size(400, 24);
			this.chkClearMOSItemsSSEntered.TabIndex = 14;
			this.chkClearMOSItemsSSEntered.Text = "Clear MOS items in database on start";
			// 
			// chkSendItemReplace
			// 
			this.chkSendItemReplace.Location = new Point(16, 240);
			this.chkSendItemReplace.Name = "chkSendItemReplace";
			this.chkSendItemReplace.Size = new Size(400, 24);
			this.chkSendItemReplace.TabIndex = 15;
			this.chkSendItemReplace.Text = "Send unknown items as replace";
			// 
			// mtsCheckBox1
			// 
			this.mtsCheckBox1.Location = new Point(16, 272);
			this.mtsCheckBox1.Name = "mtsCheckBox1";
			this.mtsCheckBox1.Size = new Size(400, 24);
			this.mtsCheckBox1.TabIndex = 16;
			// 
			// CtrlMOSControlSettings
			// 
			this.Controls.Add(this.mtsPanel1);
			this.Name = "CtrlMOSControlSettings";
			this.Size = new Size(440, 310);
			this.mtsPanel1.ResumeLayout(false);
			this.mtsPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Keeps the file name box enabled only while the switch is ticked. Setting Checked in
		/// InitUI raises this only when the stored value differs from the current state, so a
		/// stored false leaves the box in its designer state.
		/// </summary>
		private void chkUseMOSFileName_CheckedChanged(object sender, EventArgs e)
		{
			this.txtMOSFileName.Enabled = this.chkUseMOSFileName.Checked;
		}

		/// <summary>
		/// Shared by all three numeric controls, so a change to any of them marks the page as
		/// changed.
		/// </summary>
		private void numTimeToMOSPlaylistUpdate_ValueChanged(object sender, EventArgs e)
		{
			this.isSettingsChanged = true;
		}

		#endregion
	}
}
