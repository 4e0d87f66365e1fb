/*
 * Lists the language packages returned by the localization service in a combo box and preselects
 * the one whose two-letter code matches the system UI language. The host calls LoadSettings, which
 * fills the list once and clears the change flag. ApplyChanges only returns true and CancelChanges
 * does nothing, so this class does not store the selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Elnenor.Player.Services;
using Elnenor.Player.Settings;
using Elnenor.Player.Localization;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Options page for selecting the user interface language.
	/// </summary>
	public class CtrlLanguage : UserControl, IApplicationSettingsPage
	{
		#region private class variables

		private Boolean isInitialized;
		private Boolean isSettingsChanged;

		#endregion

		#region public class variables (UI Objects)

		public  ComboBox	m_cmbLanguages;
		private Label		label1;
		private Label		label2;

		#endregion

		#region Component designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion


		#region Constructor and OnLoad

		public CtrlLanguage()
		{
			// Required for designer support.
			InitializeComponent();
		}

		/// <summary>
		/// Returns true regardless of the isSettingsChanged field, so any caller polling this page
		/// sees it as changed.
		/// </summary>
		public bool IsSettingsChanged
		{
			get
			{
				return true;
			}
		}

		public void LoadSettings()
		{
			this.InitUI();

			this.isSettingsChanged = false;
		}



		/// <summary>
		/// initializes the UI by filling the combo box with all the languages
		/// available in the system
		/// </summary>
		private void InitUI()
		{
			// The guard stops later LoadSettings calls from clearing and refilling the list, which
			// would replace the user's current selection with the default again.
			if (isInitialized == false)
			{
				ILocalizationService localizationService =
					ServiceLocator.GetService<ILocalizationService>();

				List<ILanguagePackage> langPacks=
					new List<ILanguagePackage>(localizationService.GetAvailableLocalizationPacks());

				m_cmbLanguages.Items.Clear();
				m_cmbLanguages.Items.AddRange(langPacks.ToArray());

				//
				// load the default language with the installed languages
				//
				string LanguageCode = null;
				// With no packages the code stays null and nothing is selected. FindIndex yields
				// -1 when no package has the system code, and assigning -1 leaves the combo box
				// with no selection.
				if (this.m_cmbLanguages.Items.Count > 0)
				{
					LanguageCode = localizationService.GetSystemCurrentUILanguageTwoLetter();
					// selecting default langpack
					m_cmbLanguages.SelectedIndex =
						langPacks.
						FindIndex(pack => pack.LanguageTwoLetterIdentifier == LanguageCode);
				}

				isInitialized = true;
			}
		}

		public bool ApplyChanges()
		{
			return true;
		}

		public void CancelChanges()
		{
		}

	#endregion

	#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	#endregion

	#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CtrlLanguage));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.m_cmbLanguages = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
			this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// label2
			// 
			this.label2.AccessibleDescription = resources.GetString("label2.AccessibleDescription");
			this.label2.AccessibleName = resources.GetString("label2.AccessibleName");
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label2.Anchor")));
			this.label2.AutoSize = ((bool)(resources.GetObject("label2.AutoSize")));
			this.label2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label2.Dock")));
			this.label2.Enabled = ((bool)(resources.GetObject("label2.Enabled")));
			this.label2.Font = ((System.Drawing.Font)(resources.GetObject("label2.Font")));
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.ImageAlign")));
			this.label2.ImageIndex = ((int)(resources.GetObject("label2.ImageIndex")));
			this.label2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label2.ImeMode")));
			this.label2.Location = ((System.Drawing.Point)(resources.GetObject("label2.Location")));
			this.label2.Name = "label2";
			this.label2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label2.RightToLeft")));
			this.label2.Size = ((System.Drawing.Size)(resources.GetObject("label2.Size")));
			this.label2.TabIndex = ((int)(resources.GetObject("label2.TabIndex")));
			this.label2.Text = resources.GetString("label2.Text");
			this.label2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.TextAlign")));
			this.label2.Visible = ((bool)(resources.GetObject("label2.Visible")));
			// 
			// m_cmbLanguages
			// 
			this.m_cmbLanguages.AccessibleDescription = resources.GetString("m_cmbLanguages.AccessibleDescription");
			this.m_cmbLanguages.AccessibleName = resources.GetString("m_cmbLanguages.AccessibleName");
			this.m_cmbLanguages.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cmbLanguages.Anchor")));
			this.m_cmbLanguages.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cmbLanguages.BackgroundImage")));
			this.m_cmbLanguages.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cmbLanguages.Dock")));
			this.m_cmbLanguages.DropDownWidth = ((int)(resources.GetObject("m_cmbLanguages.DropDownWidth")));
			this.m_cmbLanguages.Enabled = ((bool)(resources.GetObject("m_cmbLanguages.Enabled")));
			this.m_cmbLanguages.Font = ((System.Drawing.Font)(resources.GetObject("m_cmbLanguages.Font")));
			this.m_cmbLanguages.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cmbLanguages.ImeMode")));
			this.m_cmbLanguages.IntegralHeight = ((bool)(resources.GetObject("m_cmbLanguages.IntegralHeight")));
			this.m_cmbLanguages.ItemHeight = ((int)(resources.GetObject("m_cmbLanguages.ItemHeight")));
			this.m_cmbLanguages.Location = ((System.Drawing.Point)(resources.GetObject("m_cmbLanguages.Location")));
			this.m_cmbLanguages.MaxDropDownItems = ((int)(resources.GetObject("m_cmbLanguages.MaxDropDownItems")));
			this.m_cmbLanguages.MaxLength = ((int)(resources.GetObject("m_cmbLanguages.MaxLength")));
			this.m_cmbLanguages.Name = "m_cmbLanguages";
			this.m_cmbLanguages.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cmbLanguages.RightToLeft")));
			this.m_cmbLanguages.Size = ((System.Drawing.Size)(resources.GetObject("m_cmbLanguages.Size")));
			this.m_cmbLanguages.TabIndex = ((int)(resources.GetObject("m_cmbLanguages.TabIndex")));
			this.m_cmbLanguages.Text = resources.GetString("m_cmbLanguages.Text");
			this.m_cmbLanguages.Visible = ((bool)(resources.GetObject("m_cmbLanguages.Visible")));
			this.m_cmbLanguages.SelectedIndexChanged += new System.EventHandler(this.cmbLanguages_SelectedIndexChanged);
			// 
			// CtrlLanguage
			// 
			this.Controls.Add(this.m_cmbLanguages);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "CtrlLanguage";
			this.Tag = "Language";
			this.ResumeLayout(false);
		}
		#endregion

	#region Event Handlers

		private void cmbLanguages_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

	#endregion
	}
}
