namespace VuMeters
{
  using System.Windows.Forms;
  using Elnenor.Player.UI.Controls;

  internal partial class VuMeterPanel
  {
    /// <summary>
    /// The meters fill the panel.
    /// </summary>
    private void InitializeComponent()
    {
      this.m_VUMeterGroup = new VUMeterGroup();
      this.SuspendLayout();
      this.m_VUMeterGroup.Dock = DockStyle.Fill;
      this.m_VUMeterGroup.Name = "m_VUMeterGroup";
      this.Controls.Add(this.m_VUMeterGroup);
      this.Name = "VuMeterPanel";
      this.Size = new System.Drawing.Size(200, 120);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Empties the meters.
    /// </summary>
    public void Reset()
    {
      this.m_VUMeterGroup.Reset();
    }

    /// <summary>
    /// The meters, for reading what they show.
    /// </summary>
    internal VUMeterGroup Meters
    {
      get { return this.m_VUMeterGroup; }
    }
  }
}
