/*
 * Builds a fill-docked tab control with three pages, OUTPUT, PLAYLIST and CLIP, and each page
 * wraps one child properties control that fills it. In the shown code, SetSelection is the only
 * way in from outside, and it hands a selection to the CLIP page's control. Dispose releases the
 * container and the tab control.
 */
namespace Elnenor.Player.UI
{
  using Crownwood.DotNetMagic.Controls;
  using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
  using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
  using System.Drawing;
  using System.Windows.Forms;

  public class CtrlProperties : UserControl
  {
    private TabPage tabPageOutput;
    private TabPage tabPagePlaylist;
    private TabPage tabPageClip;
    private CtrlOutputProperties ctrOutputProperties;
    private CtrlPlaylistProperties ctrPlaylistProperties;
    /// <summary>
    /// Despite its name, this field holds the CtrlClipInfo shown on the CLIP page, which is the
    /// control SetSelection talks to.
    /// </summary>
    private Elnenor.Player.UI.ClipInfo.CtrlClipInfo m_CtrlProperties;
    private System.ComponentModel.IContainer components;
    public TabControl m_TabControl;

    public CtrlProperties()
    {
      InitializeComponents();
    }

    private void InitializeComponents()
    {
      //
      // m_TabControl
      //
      this.m_TabControl = new TabControl();
      this.m_TabControl.BackColor = Color.FromKnownColor(KnownColor.WhiteSmoke);
      this.m_TabControl.Dock = DockStyle.Fill;
      //
      // tabPageOutput
      //
      this.tabPageOutput = new TabPage("OUTPUT", this.ctrOutputProperties = new CtrlOutputProperties());
      this.ctrOutputProperties.Dock = DockStyle.Fill;
      // Pages are added in this order, which fixes the tab order as OUTPUT, PLAYLIST, CLIP.
      this.m_TabControl.TabPages.Add(this.tabPageOutput);
      //
      // tabPagePlaylist
      //
      this.tabPagePlaylist = new TabPage("PLAYLIST", this.ctrPlaylistProperties = new CtrlPlaylistProperties());
      this.ctrPlaylistProperties.Dock = DockStyle.Fill;
      this.m_TabControl.TabPages.Add(this.tabPagePlaylist);
      //
      // tabPageClipInfo
      //
      this.tabPageClip = new TabPage("CLIP", this.m_CtrlProperties = new Elnenor.Player.UI.ClipInfo.CtrlClipInfo());
      this.m_CtrlProperties.Dock = DockStyle.Fill;
      this.m_TabControl.TabPages.Add(this.tabPageClip);
      // 
      // CtrlProperties
      // 
      this.Controls.Add(this.m_TabControl);
      this.Name = "CtrlProperties";
      this.Size = new System.Drawing.Size(400, 300);
    }

    /// <summary>
    /// The CLIP page shows the clip the selection holds.
    /// </summary>
    internal void SetSelection(Commands.ISelectionSource selection)
    {
      // The selection is passed straight through, and this control keeps no reference to it.
      this.m_CtrlProperties.SetSelectionSource(selection);
    }

    private void TabbedGroups_CloseRequest(TabbedGroups sender, TGCloseRequestEventArgs e)
    {
      // Setting Cancel on every close request stops the tabbed pages from being closed.
      e.Cancel = true;
    }

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
        if (this.m_TabControl != null)
        {
          m_TabControl.Dispose();
          // Clearing the field makes a second Dispose call skip the tab control instead of
          // disposing it again.
          m_TabControl = null;
        }
      }

      base.Dispose(disposing);
    }

    #endregion Dispose
  }
}
