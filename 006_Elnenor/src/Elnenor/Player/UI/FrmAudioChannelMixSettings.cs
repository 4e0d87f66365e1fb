/*
 * Edits an AudioMixerSettings object passed in by the caller, shown as a grid with one row per
 * mixer input. Each row holds sixteen output flags taken from the input's OutputSwitch bitmask,
 * then its post gain in dB and its delay in ms. The mute-all checkbox and the channel-count
 * spinner write into the settings object as soon as they change. OK and Cancel only set
 * DialogResult and close, so the caller's object carries those edits either way. A hidden
 * borderless text box inside the grid ends a description edit when it loses focus.
 */
using Elnenor.Forms.Controls;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Localization;
using Elnenor.Player.Utility;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Elnenor.Player.UI
{
  public partial class FrmAudioChannelMixSettings : Form
  {
    private AudioMixerSettings m_AudioMixerSettings;
    private IMultiLanguageProvider m_LangSettings;
    private IContainer components;
    private ObmenoDataGridView dgvMixProfile;
    private ObmenoLabel lblMixProfile;
    private ObmenoLabel lblConfigChannelCount;
    private ObmenoButton btnOkay;
    private ObmenoButton btnCancel;
    private ObmenoLabel lblMuteAll;
    private ObmenoPanel pnlButtons;
    private ObmenoDataGridViewTextBoxColumn colInput;
    private ObmenoDataGridViewCheckBoxColumn colCh01;
    private ObmenoDataGridViewCheckBoxColumn colCh02;
    private ObmenoDataGridViewCheckBoxColumn colCh03;
    private ObmenoDataGridViewCheckBoxColumn colCh04;
    private ObmenoDataGridViewCheckBoxColumn colCh05;
    private ObmenoDataGridViewCheckBoxColumn colCh06;
    private ObmenoDataGridViewCheckBoxColumn colCh07;
    private ObmenoDataGridViewCheckBoxColumn colCh08;
    private ObmenoDataGridViewCheckBoxColumn colCh09;
    private ObmenoDataGridViewCheckBoxColumn colCh10;
    private ObmenoDataGridViewCheckBoxColumn colCh11;
    private ObmenoDataGridViewCheckBoxColumn colCh12;
    private ObmenoDataGridViewCheckBoxColumn colCh13;
    private ObmenoDataGridViewCheckBoxColumn colCh14;
    private ObmenoDataGridViewCheckBoxColumn colCh15;
    private ObmenoDataGridViewCheckBoxColumn colCh16;
    private NumericUpDown udConfigChannelCount;
    private TextBox tbMultiDesc;
    private CheckBox chbMuteAll;

    #region init...
    public FrmAudioChannelMixSettings(AudioMixerSettings settings, IMultiLanguageProvider lang)
    {
      // Order matters here. The text box is added to the grid that the designer code creates, and
      // the values step reads m_AudioMixerSettings, so it must follow that assignment or it hits a
      // null reference.
      InitializeComponents();
      InitializeChildComponents();
      this.m_AudioMixerSettings = settings;
      this.m_LangSettings = lang;
      InitializeChildControlValues();
    }

    /// <summary>
    /// 从其他设置窗体初始化二级控件状态.
    /// </summary>
    private void InitializeChildControlValues()
    {
      this.chbMuteAll.Checked = m_AudioMixerSettings.MuteAllChannel;
      // A null or empty input array leaves the grid untouched. Otherwise the grid must already
      // have at least as many rows as the array, because Rows[rowIndex] throws for a missing row.
      if (null != m_AudioMixerSettings.MixerInputArray
                  && m_AudioMixerSettings.MixerInputArray.Length > 0)
        for (int loop = 0; loop < m_AudioMixerSettings.MixerInputArray.Length; loop++)
          InitializeInputDataGridViewRow(loop);
      // This passes a zero-based index, so a spinner value of 8 gives 7.
      this.UpdatePostGainDB((int)this.udConfigChannelCount.Value - 1);
    }

    /// <summary>
    /// 初始化子控件.
    /// </summary>
    private void InitializeChildComponents()
    {
      this.tbMultiDesc = new TextBox();
      this.tbMultiDesc.Visible = false;
      this.tbMultiDesc.Dock = DockStyle.Fill;
      this.tbMultiDesc.BorderStyle = BorderStyle.None;
      this.tbMultiDesc.LostFocus += new EventHandler(tbMultiDesc_LostFocus);
      // The text box is added to the grid's own Controls, so when shown it fills and overlays the
      // grid.
      this.dgvMixProfile.Controls.Add(this.tbMultiDesc);
    }
    #endregion init...

    #region DataGridView
    /// <summary>
    /// 使用指定索引初始化输入矩阵列.
    /// </summary>
    private void InitializeInputDataGridViewRow(int rowIndex)
    {
      var dgvr = this.dgvMixProfile.Rows[rowIndex];
      // Values go into the row's cells in column order, and bit n of OutputSwitch gives the
      // (n+1)th value. For example, OutputSwitch 5 (binary 101) makes the first and third values
      // true and the other fourteen false. PostGainDB and DelayMS come seventeenth and eighteenth.
      dgvr.SetValues(new object[]
      {
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 0)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 1)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 2)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 3)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 4)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 5)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 6)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 7)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 8)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 9)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 10)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 11)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 12)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 13)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 14)) != 0,
        (m_AudioMixerSettings.MixerInputArray[rowIndex].OutputSwitch & (1 << 15)) != 0,
        m_AudioMixerSettings.MixerInputArray[rowIndex].PostGainDB,
        m_AudioMixerSettings.MixerInputArray[rowIndex].DelayMS
      });
    }
    #endregion DataGridView

    #region Other event handler...
    private void tbMultiDesc_LostFocus(object sender, EventArgs e)
    {
      // Losing focus is what commits the description edit; the text box has no other exit path in
      // the shown code.
      this.FinishChannelDescEdit();
    }

    private void chbMuteAll_CheckedChanged(object sender, EventArgs e)
    {
      // The value is written through at once, not held until OK.
      this.m_AudioMixerSettings.MuteAllChannel = this.chbMuteAll.Checked;
    }

    private void udConfigChannelCount_ValueChanged(object sender, EventArgs e)
    {
      // The decimal spinner value is truncated to int before it is stored. The gain update again
      // receives the zero-based index.
      this.m_AudioMixerSettings.ConfigChannelCount = (int)this.udConfigChannelCount.Value;
      this.UpdatePostGainDB((int)this.udConfigChannelCount.Value - 1);
    }

    private void btnOkay_Click(object sender, EventArgs e)
    {
      // Setting DialogResult ends a modal form by itself, and Close also covers the case where the
      // form was shown modelessly.
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }
    #endregion Other event handler...

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
          // Nulling components makes a repeated Dispose call skip it.
          this.components = null;
        }
      }
      base.Dispose(disposing);
    }

    #endregion Dispose
  }
}
