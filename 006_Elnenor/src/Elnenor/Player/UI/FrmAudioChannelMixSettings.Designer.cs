using System;
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Forms.Controls;

namespace Elnenor.Player.UI
{
  public partial class FrmAudioChannelMixSettings
  {
    /// <summary>
    /// The mix grid: a row for each of the sixteen inputs, a check box column for each output
    /// channel, the input's gain in dB and its delay; below it the channel count, mute all and the buttons.
    /// A changed check box or gain goes into the settings at once, as mute all and the count do.
    /// </summary>
    private void InitializeComponents()
    {
      this.components = new System.ComponentModel.Container();
      this.dgvMixProfile = new ObmenoDataGridView();
      this.lblMixProfile = new ObmenoLabel();
      this.lblConfigChannelCount = new ObmenoLabel();
      this.udConfigChannelCount = new NumericUpDown();
      this.lblMuteAll = new ObmenoLabel();
      this.chbMuteAll = new CheckBox();
      this.pnlButtons = new ObmenoPanel();
      this.btnOkay = new ObmenoButton();
      this.btnCancel = new ObmenoButton();
      this.colInput = new ObmenoDataGridViewTextBoxColumn();
      var outputs = new ObmenoDataGridViewCheckBoxColumn[16];
      for (int i = 0; i < outputs.Length; i++)
        outputs[i] = new ObmenoDataGridViewCheckBoxColumn { HeaderText = (i + 1).ToString("00"), Name = "colCh" + (i + 1).ToString("00"), Width = 30 };
      this.colCh01 = outputs[0]; this.colCh02 = outputs[1]; this.colCh03 = outputs[2]; this.colCh04 = outputs[3];
      this.colCh05 = outputs[4]; this.colCh06 = outputs[5]; this.colCh07 = outputs[6]; this.colCh08 = outputs[7];
      this.colCh09 = outputs[8]; this.colCh10 = outputs[9]; this.colCh11 = outputs[10]; this.colCh12 = outputs[11];
      this.colCh13 = outputs[12]; this.colCh14 = outputs[13]; this.colCh15 = outputs[14]; this.colCh16 = outputs[15];
      ((System.ComponentModel.ISupportInitialize)this.dgvMixProfile).BeginInit();
      ((System.ComponentModel.ISupportInitialize)this.udConfigChannelCount).BeginInit();
      this.SuspendLayout();
      // 
      // lblMixProfile
      // 
      this.lblMixProfile.Dock = DockStyle.Top;
      this.lblMixProfile.Height = 22;
      this.lblMixProfile.Text = "Mix: inputs (rows) to output channels (columns)";
      // 
      // dgvMixProfile
      // 
      this.dgvMixProfile.AllowUserToAddRows = false;
      this.dgvMixProfile.AllowUserToDeleteRows = false;
      this.dgvMixProfile.Columns.AddRange(outputs);
      this.colInput.HeaderText = "Gain (dB)";
      this.colInput.Name = "colInput";
      this.colInput.ValueType = typeof(double);
      this.dgvMixProfile.Columns.Add(this.colInput);
      this.dgvMixProfile.Columns.Add(new ObmenoDataGridViewTextBoxColumn { HeaderText = "Delay (ms)", Name = "colDelay", ValueType = typeof(int) });
      this.dgvMixProfile.Dock = DockStyle.Fill;
      this.dgvMixProfile.Name = "dgvMixProfile";
      this.dgvMixProfile.RowHeadersWidth = 60;
      this.dgvMixProfile.Rows.Add(16);
      for (int i = 0; i < 16; i++)
        this.dgvMixProfile.Rows[i].HeaderCell.Value = "In " + (i + 1).ToString("00");
      this.dgvMixProfile.CellValueChanged += new DataGridViewCellEventHandler(this.dgvMixProfile_CellValueChanged);
      this.dgvMixProfile.CurrentCellDirtyStateChanged += (sender, e) => this.dgvMixProfile.CommitEdit(DataGridViewDataErrorContexts.Commit);
      // 
      // pnlButtons
      // 
      this.pnlButtons.Dock = DockStyle.Bottom;
      this.pnlButtons.Height = 40;
      this.lblConfigChannelCount.SetBounds(8, 10, 110, 20);
      this.lblConfigChannelCount.Text = "Output channels:";
      this.udConfigChannelCount.SetBounds(120, 8, 50, 20);
      this.udConfigChannelCount.Minimum = 1;
      this.udConfigChannelCount.Maximum = 16;
      this.udConfigChannelCount.Value = 8;
      this.lblMuteAll.SetBounds(190, 10, 60, 20);
      this.lblMuteAll.Text = "Mute all:";
      this.chbMuteAll.SetBounds(250, 8, 20, 20);
      this.chbMuteAll.CheckedChanged += new EventHandler(this.chbMuteAll_CheckedChanged);
      this.btnOkay.SetBounds(440, 8, 75, 24);
      this.btnOkay.Name = "btnOkay";
      this.btnOkay.Text = "OK";
      this.btnOkay.Click += new EventHandler(this.btnOkay_Click);
      this.btnCancel.SetBounds(525, 8, 75, 24);
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      this.pnlButtons.Controls.AddRange(new Control[] { this.lblConfigChannelCount, this.udConfigChannelCount, this.lblMuteAll, this.chbMuteAll, this.btnOkay, this.btnCancel });
      // 
      // FrmAudioChannelMixSettings
      // 
      this.AcceptButton = this.btnOkay;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new Size(610, 460);
      this.Controls.Add(this.dgvMixProfile);
      this.Controls.Add(this.lblMixProfile);
      this.Controls.Add(this.pnlButtons);
      this.Name = "FrmAudioChannelMixSettings";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Audio channel mix";
      ((System.ComponentModel.ISupportInitialize)this.dgvMixProfile).EndInit();
      ((System.ComponentModel.ISupportInitialize)this.udConfigChannelCount).EndInit();
      this.udConfigChannelCount.ValueChanged += new EventHandler(this.udConfigChannelCount_ValueChanged);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Shows the output columns up to the last configured channel (0-based) and hides the rest.
    /// </summary>
    private void UpdatePostGainDB(int lastChannelIndex)
    {
      for (int i = 0; i < 16; i++)
        this.dgvMixProfile.Columns[i].Visible = i <= lastChannelIndex;
    }

    private void FinishChannelDescEdit()
    {
      this.tbMultiDesc.Visible = false;
    }

    /// <summary>
    /// A check box sets or clears the input's bit for that output; then come its gain and delay.
    /// </summary>
    private void dgvMixProfile_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      var inputs = this.m_AudioMixerSettings == null ? null : this.m_AudioMixerSettings.MixerInputArray;
      if (inputs == null || e.RowIndex < 0 || e.RowIndex >= inputs.Length)
        return;
      object value = this.dgvMixProfile.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
      if (e.ColumnIndex < 16)
      {
        if (Convert.ToBoolean(value))
          inputs[e.RowIndex].OutputSwitch |= 1 << e.ColumnIndex;
        else
          inputs[e.RowIndex].OutputSwitch &= ~(1 << e.ColumnIndex);
      }
      else if (e.ColumnIndex == 16)
        inputs[e.RowIndex].PostGainDB = Convert.ToDouble(value);
      else
        inputs[e.RowIndex].DelayMS = Convert.ToInt32(value);
    }
  }
}
