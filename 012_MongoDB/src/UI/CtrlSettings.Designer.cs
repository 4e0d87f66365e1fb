namespace MongoDB.UI
{
	partial class CtrlSettings
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.m_lblDatabase = new Elnenor.Forms.Controls.ObmenoLabel();
			this.m_txtDatabase = new Elnenor.Forms.Controls.ObmenoTextBox();
			this.m_lblPort = new Elnenor.Forms.Controls.ObmenoLabel();
			this.m_numPort = new Elnenor.Forms.Controls.ObmenoNumericUpDown();
			this.m_txtServer = new Elnenor.Forms.Controls.ObmenoTextBox();
			this.m_lblServer = new Elnenor.Forms.Controls.ObmenoLabel();
			this.m_chkEnableAuth = new Elnenor.Forms.Controls.ObmenoCheckBox();
			this.m_lblUsername = new Elnenor.Forms.Controls.ObmenoLabel();
			this.m_txtUserName = new Elnenor.Forms.Controls.ObmenoTextBox();
			this.m_lblPassword = new Elnenor.Forms.Controls.ObmenoLabel();
			this.m_txtPassword = new Elnenor.Forms.Controls.ObmenoTextBox();
			((System.ComponentModel.ISupportInitialize)(this.m_numPort)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblDatabase
			// 
			this.m_lblDatabase.AutoSize = true;
			this.m_lblDatabase.Location = new System.Drawing.Point(7, 73);
			this.m_lblDatabase.Name = "m_lblDatabase";
			this.m_lblDatabase.Size = new System.Drawing.Size(61, 16);
			this.m_lblDatabase.TabIndex = 5;
			this.m_lblDatabase.Text = "Database";
			// 
			// m_txtDatabase
			// 
			this.m_txtDatabase.Location = new System.Drawing.Point(111, 66);
			this.m_txtDatabase.Name = "m_txtDatabase";
			this.m_txtDatabase.Size = new System.Drawing.Size(195, 23);
			this.m_txtDatabase.TabIndex = 4;
			// 
			// m_lblPort
			// 
			this.m_lblPort.AutoSize = true;
			this.m_lblPort.Location = new System.Drawing.Point(7, 44);
			this.m_lblPort.Name = "m_lblPort";
			this.m_lblPort.Size = new System.Drawing.Size(31, 16);
			this.m_lblPort.TabIndex = 3;
			this.m_lblPort.Text = "Port";
			// 
			// m_numPort
			// 
			this.m_numPort.Location = new System.Drawing.Point(111, 37);
			this.m_numPort.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			this.m_numPort.Name = "m_numPort";
			this.m_numPort.Size = new System.Drawing.Size(120, 23);
			this.m_numPort.TabIndex = 2;
			// 
			// m_txtServer
			// 
			this.m_txtServer.Location = new System.Drawing.Point(111, 8);
			this.m_txtServer.Name = "m_txtServer";
			this.m_txtServer.Size = new System.Drawing.Size(195, 23);
			this.m_txtServer.TabIndex = 1;
			// 
			// m_lblServer
			// 
			this.m_lblServer.AutoSize = true;
			this.m_lblServer.Location = new System.Drawing.Point(7, 15);
			this.m_lblServer.Name = "m_lblServer";
			this.m_lblServer.Size = new System.Drawing.Size(46, 16);
			this.m_lblServer.TabIndex = 0;
			this.m_lblServer.Text = "Server";
			// 
			// m_chkEnableAuth
			// 
			this.m_chkEnableAuth.AutoSize = true;
			this.m_chkEnableAuth.Location = new System.Drawing.Point(111, 95);
			this.m_chkEnableAuth.Name = "m_chkEnableAuth";
			this.m_chkEnableAuth.Size = new System.Drawing.Size(150, 20);
			this.m_chkEnableAuth.TabIndex = 6;
			this.m_chkEnableAuth.Text = "Enable Authentication";
			this.m_chkEnableAuth.UseVisualStyleBackColor = true;
			this.m_chkEnableAuth.CheckedChanged += new System.EventHandler(this.m_chkEnableAuth_CheckedChanged);
			// 
			// m_lblUsername
			// 
			this.m_lblUsername.AutoSize = true;
			this.m_lblUsername.Enabled = false;
			this.m_lblUsername.Location = new System.Drawing.Point(7, 128);
			this.m_lblUsername.Name = "m_lblUsername";
			this.m_lblUsername.Size = new System.Drawing.Size(71, 16);
			this.m_lblUsername.TabIndex = 8;
			this.m_lblUsername.Text = "User Name";
			// 
			// m_txtUserName
			// 
			this.m_txtUserName.Enabled = false;
			this.m_txtUserName.Location = new System.Drawing.Point(111, 121);
			this.m_txtUserName.Name = "m_txtUserName";
			this.m_txtUserName.Size = new System.Drawing.Size(195, 23);
			this.m_txtUserName.TabIndex = 7;
			// 
			// m_lblPassword
			// 
			this.m_lblPassword.AutoSize = true;
			this.m_lblPassword.Enabled = false;
			this.m_lblPassword.Location = new System.Drawing.Point(7, 157);
			this.m_lblPassword.Name = "m_lblPassword";
			this.m_lblPassword.Size = new System.Drawing.Size(63, 16);
			this.m_lblPassword.TabIndex = 10;
			this.m_lblPassword.Text = "Password";
			// 
			// m_txtPassword
			// 
			this.m_txtPassword.Enabled = false;
			this.m_txtPassword.Location = new System.Drawing.Point(111, 150);
			this.m_txtPassword.Name = "m_txtPassword";
			this.m_txtPassword.PasswordChar = '*';
			this.m_txtPassword.Size = new System.Drawing.Size(195, 23);
			this.m_txtPassword.TabIndex = 9;
			// 
			// CtrlSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_lblPassword);
			this.Controls.Add(this.m_txtPassword);
			this.Controls.Add(this.m_lblUsername);
			this.Controls.Add(this.m_txtUserName);
			this.Controls.Add(this.m_chkEnableAuth);
			this.Controls.Add(this.m_lblDatabase);
			this.Controls.Add(this.m_txtDatabase);
			this.Controls.Add(this.m_lblPort);
			this.Controls.Add(this.m_numPort);
			this.Controls.Add(this.m_txtServer);
			this.Controls.Add(this.m_lblServer);
			this.Font = new System.Drawing.Font("Tahoma", 9.75F);
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.Name = "CtrlSettings";
			this.Size = new System.Drawing.Size(320, 181);
			((System.ComponentModel.ISupportInitialize)(this.m_numPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Elnenor.Forms.Controls.ObmenoLabel m_lblServer;
		private Elnenor.Forms.Controls.ObmenoTextBox m_txtServer;
		private Elnenor.Forms.Controls.ObmenoNumericUpDown m_numPort;
		private Elnenor.Forms.Controls.ObmenoLabel m_lblPort;
		private Elnenor.Forms.Controls.ObmenoTextBox m_txtDatabase;
		private Elnenor.Forms.Controls.ObmenoLabel m_lblDatabase;
		private Elnenor.Forms.Controls.ObmenoCheckBox m_chkEnableAuth;
		private Elnenor.Forms.Controls.ObmenoLabel m_lblUsername;
		private Elnenor.Forms.Controls.ObmenoTextBox m_txtUserName;
		private Elnenor.Forms.Controls.ObmenoLabel m_lblPassword;
		private Elnenor.Forms.Controls.ObmenoTextBox m_txtPassword;
	}
}
