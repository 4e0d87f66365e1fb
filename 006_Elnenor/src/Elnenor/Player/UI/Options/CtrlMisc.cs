/*
 * Lets the user pick the default clip action. InitUI fills a drop-down list with three localized
 * action names, once, and selects the one matching the stored value. ApplyChanges writes the
 * selected index back and saves it. The stored integer is thus read as an enum value but written
 * as a list index.
 */
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Player.Settings;

namespace Elnenor.Player.UI.Options
{
	/// <summary>
	/// Summary description for Options_Page_Misc.
	/// </summary>
	public class CtrlMisc : UserControl, IApplicationSettingsPage
	{
		#region private class variables

		private bool isInitialized;
		private bool isSettingsChanged;

		#endregion

		#region public class variables (UI Objects)

		private CheckBox chkSaveWindowSizes;
		public  ComboBox m_cmbDefaultClipAction;
		private Label label1;
		private CheckBox chkUpdateDb;

		#endregion

		#region Component designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructor and OnLoad

		public CtrlMisc()
		{
			// Required for designer support.
			this.InitializeComponent();
		}

		/// <summary>
		/// Only LoadSettings writes this flag, setting it to false.
		/// </summary>
		public bool IsSettingsChanged
		{
			get { return isSettingsChanged; }
		}

		public void LoadSettings()
		{
			this.InitUI();
			this.isSettingsChanged = false;
		}

		private void InitUI()
		{
			if(isInitialized == false)
			{
				Setting moSettings = new Setting("default");
				// the three default clip actions, in TypeOfDefaultClipAction order
				this.m_cmbDefaultClipAction.Items.Add(Lang.GetText(35292));//"Playout Immediate"
				this.m_cmbDefaultClipAction.Items.Add(Lang.GetText(35230));//"Optimized Cue"
				this.m_cmbDefaultClipAction.Items.Add(Lang.GetText(35229));//"Loose Cue"
				// The round trip relies on INSTANT_PLAYOUT, OPTIMIZED_CUE and LOOSE_CUE having the
				// values 0, 1 and 2, the indices of the items added above. For a DropDownList,
				// setting Text selects the item with that exact text.
				switch (moSettings.Get<int>(RegKeys.DefaultClipAction)) 
				{
					case (int) TypeOfDefaultClipAction.INSTANT_PLAYOUT:
						this.m_cmbDefaultClipAction.Text = Lang.GetText(35292);
						break;
					case (int) TypeOfDefaultClipAction.OPTIMIZED_CUE:
						this.m_cmbDefaultClipAction.Text = Lang.GetText(35230);
						break;
					case (int) TypeOfDefaultClipAction.LOOSE_CUE:
						this.m_cmbDefaultClipAction.Text = Lang.GetText(35229);
						break;

					// An unrecognized stored value, such as 7, shows the first action, so the next
					// ApplyChanges stores 0.
					default:
						this.m_cmbDefaultClipAction.Text = Lang.GetText(35292);
						break;
				}
				// The update-database box is disabled here and nothing in this class enables it
				// again.
				chkUpdateDb.Enabled = false;
				isInitialized = true;
			}
		}

		public bool ApplyChanges()
		{
			Setting setting = new Setting("default");

			// default clip action: the index in the list
			setting.Set(RegKeys.DefaultClipAction,m_cmbDefaultClipAction.SelectedIndex);

			setting.Save();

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
				if(components != null)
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
			this.chkSaveWindowSizes = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_cmbDefaultClipAction = new System.Windows.Forms.ComboBox();
			this.chkUpdateDb = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chkSaveWindowSizes
			// 
			this.chkSaveWindowSizes.Location = new Point(16, 16);
			this.chkSaveWindowSizes.Name = "chkSaveWindowSizes";
			this.chkSaveWindowSizes.Size = new Size(280, 24);
			this.chkSaveWindowSizes.TabIndex = 0;
			this.chkSaveWindowSizes.Text = "Save window sizes";
			// 
			// label1
			// 
			this.label1.Location = new Point(16, 52);
			this.label1.Name = "label1";
			this.label1.Size = new Size(140, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Default clip action:";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// m_cmbDefaultClipAction
			// 
			this.m_cmbDefaultClipAction.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_cmbDefaultClipAction.Location = new Point(160, 52);
			this.m_cmbDefaultClipAction.Name = "m_cmbDefaultClipAction";
			this.m_cmbDefaultClipAction.Size = new Size(180, 21);
			this.m_cmbDefaultClipAction.TabIndex = 2;
			// 
			// chkUpdateDb
			// 
			this.chkUpdateDb.Location = new Point(16, 88);
			this.chkUpdateDb.Name = "chkUpdateDb";
			this.chkUpdateDb.Size = new Size(280, 24);
			this.chkUpdateDb.TabIndex = 3;
			this.chkUpdateDb.Text = "Update database";
			// 
			// CtrlMisc
			// 
			this.Controls.Add(this.chkUpdateDb);
			this.Controls.Add(this.m_cmbDefaultClipAction);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkSaveWindowSizes);
			this.Name = "CtrlMisc";
			this.Size = new Size(360, 130);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
