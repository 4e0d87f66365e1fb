using System.Drawing;
using System.Windows.Forms;
using System;
using System.Reflection;
using Playout;

namespace Elnenor.Player.UI
{
  public partial class FrmAbout
  {
    private void InitializeComponent()
    {
      this.lblVersion = new Label();
      this.lblCopyright = new Label();
      this.lnkLicence = new LinkLabel();
      this.lnkEmail = new LinkLabel();
      this.panel1 = new Panel();
      this.txtDescription = new RichTextBox();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // lblVersion: a format string; {0} gets the build time and the control server.
      // 
      this.lblVersion.Location = new Point(12, 12);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new Size(456, 34);
      this.lblVersion.Text = "Version " + typeof(FrmAbout).Assembly.GetName().Version + " ({0})";
      // 
      // lblCopyright
      // 
      this.lblCopyright.Location = new Point(12, 50);
      this.lblCopyright.Name = "lblCopyright";
      this.lblCopyright.Size = new Size(456, 20);
      // 
      // lnkLicence
      // 
      this.lnkLicence.Location = new Point(12, 74);
      this.lnkLicence.Name = "lnkLicence";
      this.lnkLicence.Size = new Size(220, 20);
      this.lnkLicence.LinkClicked += new LinkLabelLinkClickedEventHandler(this.VisitClickLink);
      // 
      // lnkEmail
      // 
      this.lnkEmail.Location = new Point(248, 74);
      this.lnkEmail.Name = "lnkEmail";
      this.lnkEmail.Size = new Size(220, 20);
      this.lnkEmail.LinkClicked += new LinkLabelLinkClickedEventHandler(this.VisitClick);
      // 
      // txtDescription
      // 
      this.txtDescription.Dock = DockStyle.Fill;
      this.txtDescription.Name = "txtDescription";
      this.txtDescription.ReadOnly = true;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.txtDescription);
      this.panel1.Location = new Point(12, 100);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(456, 230);
      // 
      // FrmAbout
      // 
      this.ClientSize = new Size(480, 342);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.lnkEmail);
      this.Controls.Add(this.lnkLicence);
      this.Controls.Add(this.lblCopyright);
      this.Controls.Add(this.lblVersion);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FrmAbout";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// The texts of the box: its title, the copyright, the links and the licence.
    /// </summary>
    private void ApplyUILanguage()
    {
      this.Text = "About " + ProductData.ProductNameShort;
      this.lblCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(typeof(FrmAbout).Assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
      this.lnkLicence.Text = "MIT License";
      this.lnkEmail.Text = "Player hosting";
      this.txtDescription.Text = GetLicenseText();
    }
  }
}
