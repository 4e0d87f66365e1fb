/*
 * Shows sixteen VU channels, Ch01 to Ch16, and each is visible only if its zero-based index
 * appears in the configured output channel list. Level updates arrive as PropertyChanged events
 * from the view model and are moved onto the UI thread. Each one becomes a channel number, an
 * attribute read and a SetLevel call.
 */
namespace VuMeters
{
  using Elnenor.Player.UI;
  using Elnenor.Player.UI.Controls;
  using Elnenor.Player.Utility;
  using Elnenor.Player.VuMeter;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Forms;

  internal partial class VuMeterPanel : UserControl
  {
    VUMeterGroup m_VUMeterGroup;
    private IVuMeterViewModel m_ViewModel;
    private Action<PropertyChangedEventArgs> m_VUUpdated;
    private System.ComponentModel.IContainer components = null;

    #region init...
    public VuMeterPanel()
    {
      InitializeComponent();
      m_VUMeterGroup.Channels = new List<VUChannel>();
      int cha = 0;
      while (cha < 16) 
      {
        m_VUMeterGroup.Channels.Add(new VUChannel
        {
          Name = $"Ch{cha + 1:d2}",
          AudioChannelIndex = cha,
          Level = 0,
          Visible = Global.con.audProp.ChannelOut.Contains(cha)
        });
        cha++;
      }
      m_ViewModel = Global.con.GetService<IVuMeterViewModel>();
      // The delegate is built once so each event can reuse it for Invoke.
      m_VUUpdated = new Action<PropertyChangedEventArgs>(VUMeter_AudioLevelChanged);
      this.m_ViewModel.PropertyChanged += new PropertyChangedEventHandler(this.Audio_PropertyChanged);
    }
    #endregion init...

    #region update...
    private void VUMeter_AudioLevelChanged(PropertyChangedEventArgs args)
    {
      var p = args.PropertyName;
      if (p.Contains($"CH0"))
      {
        double v = -100;
        // For a name like "CH05", everything after the first three characters is parsed as the
        // number, so c is 5 and the attribute read is "AUD_CH05". A non-numeric tail throws
        // FormatException.
        var c = Convert.ToInt32(p.Substring(3));
        m_ViewModel.TryGetMediaAttribute("AUD_CH0" + c, out v);
        // Only exactly -60 and -100 map to 0. Any other value is cast to int, truncating toward
        // zero, so -12.7 becomes -12.
        switch (v)
        {
          case -60:
          case -100:
            v = 0;
            break;
        }
        m_VUMeterGroup.SetLevel(c, (int)v);
      }
    }
    // Hook to the AudioLevelChanged events...
    private void Audio_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Events may arrive on another thread. Invoke runs the cached delegate on the UI thread and
      // blocks until it finishes.
      if (this.InvokeRequired)
      {
        this.Invoke(this.m_VUUpdated, new object[] { e });
      }
      else
      {
        this.m_VUUpdated(e);
      }
    }
    #endregion update...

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
