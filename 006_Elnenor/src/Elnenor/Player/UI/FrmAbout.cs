/*
 * Shows an about dialog whose version label is filled in at construction. It gets the executing
 * assembly's last write time, a fixed suffix and the control server's endpoint URL. Both link
 * handlers mark a left-clicked link as visited, and one of them also opens a fixed web page
 * through the shell. Escape closes the form, and the license text is kept as one hard-coded string
 * with \n line breaks.
 */
using Elnenor.Player.Utility;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace Elnenor.Player.UI
{
  public partial class FrmAbout : Form
  {
    private IContainer components;
    private Label lblVersion;
    private Label lblCopyright;
    private LinkLabel lnkLicence;
    private LinkLabel lnkEmail;
    private Panel panel1;
    private RichTextBox txtDescription;

    public FrmAbout()
    {
      InitializeComponent();
      ApplyUILanguage();
      // The version text is skipped when DesignMode is true, so the designer never touches the
      // file system or Global.
      if (DesignMode)
        return;

      // The label's current text, as left by InitializeComponent and ApplyUILanguage, is the
      // format string, so it must hold a {0} placeholder. A {1} or higher would throw
      // FormatException, because only one argument is passed.
      lblVersion.Text = String.Format(lblVersion.Text,
        File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString()+"打包"
        + ", " +
        Global.ControlServerClient.EndPointUrl);
    }
    private void VisitClickLink(object sender, LinkLabelLinkClickedEventArgs e)
    {
      var link = (LinkLabel)sender;
      // Only a left click counts, and other buttons return before the link is marked visited.
      // Nothing is opened in this handler.
      if (e.Button != System.Windows.Forms.MouseButtons.Left)
        return;
      link.LinkVisited = true;
    }
    private string GetLicenseText()
    {
      return "MIT License\n\nCopyright © Elnenor 2013 Corporation Limited.\n\nPermission is hereby granted, free of charge, to any person obtaining a copy of this software and associated documentation files (the \"Software\"), to deal in the Software without restriction, including without limitation the rights to use, copy, modify, merge, publish, distribute, sublicense, and/or sell copies of the Software, and to permit persons to whom the Software is furnished to do so, subject to the following conditions:\n\nThe above copyright notice and this permission notice shall be included in all copies or substantial portions of the Software.\n\nTHE SOFTWARE IS PROVIDED \"AS IS\", WITHOUT WARRANTY OF ANY KIND, EXPRESS OR IMPLIED, INCLUDING BUT NOT LIMITED TO THE WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE AND NONINFRINGEMENT. IN NO EVENT SHALL THE AUTHORS OR COPYRIGHT HOLDERS BE LIABLE FOR ANY CLAIM, DAMAGES OR OTHER LIABILITY, WHETHER IN AN ACTION OF CONTRACT, TORT OR OTHERWISE, ARISING FROM, OUT OF OR IN CONNECTION WITH THE SOFTWARE OR THE USE OR OTHER DEALINGS IN THE SOFTWARE.";
    }

    private void VisitClick(object sender, LinkLabelLinkClickedEventArgs e)
    {
      var link = (LinkLabel)sender;
      // Any exception, including a failure from Process.Start to launch a handler, is swallowed,
      // so the dialog stays open with no message.
      try
      {
        if (e.Button != System.Windows.Forms.MouseButtons.Left)
          return;
        link.LinkVisited = true;
        string url = "https://code.example/player-hosting";
        // Passing a URL to Process.Start asks the shell to open it with the default handler.
        System.Diagnostics.Process.Start(url);
      }
      catch (Exception)
      {
      }
    }
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // The key is read from the message's WParam, not from keyData. Returning true for every key
      // marks all command keys as handled, so none reach the base class handling.
      if (msg.WParam.ToInt32() == (int)Keys.Escape)
        this.Close();
      return true;
    }

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Dispose
  }
}
