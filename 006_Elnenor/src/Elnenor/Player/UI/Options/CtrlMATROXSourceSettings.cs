using System;
using System.Windows.Forms;
using System.Globalization;

using Elnenor.Player.MATROXSource;
using Elnenor.Player.Logging;
using Elnenor.Player.Settings;
using Elnenor.Player.Services;

using Elnenor.Forms.Controls;
using Elnenor.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Summary description for Options_MTSource_Settings.
	/// </summary>
	public class CtrlMATROXSourceSettings : MtsUserControl, IApplicationSettingsPage
	{
		#region Private class variables

		private static readonly ILogger Log = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(CtrlMATROXSourceSettings));
		private bool isInitialized;
		private bool isSettingsChanged;
		private MATROXSourceSettings moMatroxSourceSettings = new MATROXSourceSettings();

		#endregion
		#region Component Fields(UI Objects)

		private IContainer components = null;
		private ObmenoPanel mtsPanel1;
		private ObmenoCheckBox chkCheckBoxMatroxSource;
		private ObmenoLabel label1;
		private ObmenoLabel label2;
		private ObmenoNumericUpDown matroxSourcePadding;
		private ObmenoLabel lblMatroxSrcPadding;

		#endregion
		#region Initialization Routine

		/// <summary>
		/// Initializes a new instance of the <see cref="CtrlMATROXSourceSettings"/> class.
		/// </summary>
		public CtrlMATROXSourceSettings()
		{
			// Required for designer support.
			InitializeComponent();
		}

		private void InitUI()
		{
			if(isInitialized == false)
			{
				// Stored values are copied into the controls only on the first load, so reopening
				// the page keeps edits made since then.
				this.chkCheckBoxMatroxSource.Checked = moMatroxSourceSettings.Get<bool>(RegKeys.SqueezeNormalizedVideo);
				//Convert number to string
				string num = String.Format(CultureInfo.CurrentCulture, moMatroxSourceSettings.Get<int>(RegKeys.SrcPadding).ToString());
				//Convert number to decimal value
				Decimal Value = Convert.ToDecimal(num, CultureInfo.CurrentCulture.NumberFormat);

				// The lower bound is the calculator's millisecond value for -20 frames, so padding
				// may be negative down to that amount.
				RalrotecCalc calc = new RalrotecCalc();
				
				// Set minimum and maximum values for user control
				//	-30 frame is already Sony Screen Plus limit as per UI but for Matrox its -20 frame 
				calc.FrameValue = -20;
				// Minimum must be set before Value. With the designer's default minimum of zero, a
				// stored negative padding would make NumericUpDown throw
				// ArgumentOutOfRangeException. The maximum stays at 10000 from the designer.
				this.matroxSourcePadding.Minimum = calc.MilliSecondsValue;
				
				//Set padding value into the user control
				this.matroxSourcePadding.Value = Value;
				
				isInitialized = true;
			}

		}


		#endregion

		#region IApplicationSetttingsPage Interface members

		/// <summary>
		/// Gets a value indicating whether the settings of the page were changed.
		/// </summary>
		/// <remarks>
		/// The application settings UI always calls <see cref="LoadSettings"/> first.
		/// After that the user modifies settings on multiple pages.
		/// After the user finishes dialog by pressing <i>OK</i>, <see cref="ApplyChanges"/>
		/// method is called for each page. If user clicks <i>Cancel</i> then <see cref="CancelChanges"/> is called.
		/// 
		/// The <see cref="IsSettingsChanged"/> property can be polled to determine whether any changes where made.
		/// The extension class calling this class might continue running in other thread then the UI. That's why
		/// we need property for determine if some modifications were made.
		/// </remarks>
		/// <value>
		/// <c>true</c> if the settings changed; otherwise, <c>false</c>.
		/// </value>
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
			// The flag is cleared after InitUI because setting the padding value raises the
			// handler that sets it.
			this.isSettingsChanged = false;
		}


		/// <summary>
		/// Method for applying changes that the user made in the page.
		/// </summary>
		/// <remarks>
		/// Applying changes means that the setting values should be stored into persistence storage.
		/// 
		/// If this method returns false, the whole settings dialog will be cancelled (<see cref="CancelChanges"/> method called for all pages).
		/// At the moment we return always true.
		/// </remarks>
		/// <returns>
		/// true, if changest was made in the page; otherwise, false.
		/// </returns>
		public Boolean ApplyChanges()
		{
			moMatroxSourceSettings.Set(RegKeys.SqueezeNormalizedVideo,this.chkCheckBoxMatroxSource.Checked);
			// Decimal.ToInt32 drops any fractional part, so the stored padding is a whole number
			// of milliseconds.
			moMatroxSourceSettings.Set(RegKeys.SrcPadding,Decimal.ToInt32(this.matroxSourcePadding.Value));
			
			// Both values are set first and then written in one Save.
			moMatroxSourceSettings.Save();

			return true;
		}


		/// <summary>
		/// Cancel (dicard) any changed settings.
		/// </summary>
		public void CancelChanges()
		{
		}
		#endregion

		#region Event handlers

		/// <summary>
		/// Only the padding value marks the page as changed. The squeeze checkbox is saved by
		/// ApplyChanges but does not set the flag.
		/// </summary>
		private void matroxSourcePadding_ValueChanged(object sender, EventArgs e)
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
			this.chkCheckBoxMatroxSource = new ObmenoCheckBox();
			this.label1 = new ObmenoLabel();
			this.label2 = new ObmenoLabel();
			this.matroxSourcePadding = new ObmenoNumericUpDown();
			this.lblMatroxSrcPadding = new ObmenoLabel();
			this.mtsPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mtsPanel1
			// 
			this.mtsPanel1.Controls.Add(this.label1);
			this.mtsPanel1.Controls.Add(this.chkCheckBoxMatroxSource);
			this.mtsPanel1.Controls.Add(this.lblMatroxSrcPadding);
			this.mtsPanel1.Controls.Add(this.matroxSourcePadding);
			this.mtsPanel1.Controls.Add(this.label2);
			this.mtsPanel1.Dock = DockStyle.Fill;
			this.mtsPanel1.Location = new Point(0, 0);
			this.mtsPanel1.Name = "mtsPanel1";
			this.mtsPanel1.Size = new Size(420, 140);
			this.mtsPanel1.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new Size(280, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Matrox source";
			// 
			// chkCheckBoxMatroxSource
			// 
			this.chkCheckBoxMatroxSource.Location = new Point(16, 48);
			this.chkCheckBoxMatroxSource.Name = "chkCheckBoxMatroxSource";
			this.chkCheckBoxMatroxSource.Size = new Size(280, 24);
			this.chkCheckBoxMatroxSource.TabIndex = 1;
			this.chkCheckBoxMatroxSource.Text = "Squeeze normalized video";
			// 
			// lblMatroxSrcPadding
			// 
			this.lblMatroxSrcPadding.Location = new Point(16, 84);
			this.lblMatroxSrcPadding.Name = "lblMatroxSrcPadding";
			this.lblMatroxSrcPadding.Size = new Size(140, 23);
			this.lblMatroxSrcPadding.TabIndex = 2;
			this.lblMatroxSrcPadding.Text = "Source padding:";
			// 
			// matroxSourcePadding
			// 
			this.matroxSourcePadding.Location = new Point(160, 84);
			this.matroxSourcePadding.Maximum = new decimal(10000);
			this.matroxSourcePadding.Name = "matroxSourcePadding";
			this.matroxSourcePadding.Size = new Size(100, 23);
			this.matroxSourcePadding.TabIndex = 3;
			this.matroxSourcePadding.ValueChanged += new EventHandler(this.matroxSourcePadding_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new Point(270, 84);
			this.label2.Name = "label2";
			this.label2.Size = new Size(60, 23);
			this.label2.TabIndex = 4;
			this.label2.Text = "ms";
			// 
			// CtrlMATROXSourceSettings
			// 
			this.Controls.Add(this.mtsPanel1);
			this.Name = "CtrlMATROXSourceSettings";
			this.Size = new Size(420, 140);
			this.mtsPanel1.ResumeLayout(false);
			this.mtsPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
