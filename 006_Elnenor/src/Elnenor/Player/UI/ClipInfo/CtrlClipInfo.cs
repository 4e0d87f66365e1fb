/*
 * Shows a playlist clip's properties as parameter/value rows on three tabs (general, video and
 * audio) and switches them when the selection changes. CtrlClipInfo subscribes to an
 * ISelectionSource. When that source's SelectedItem property changes to a non-null clip, ShowClip
 * hands the clip to each tab's SetClip. The general tab fills its rows once per clip. The video
 * and audio tabs keep the clip, so that a stream picked from the value cell's combo box can reset
 * and reselect the clip's stream and rebuild their rows. No clip appears until SetSelectionSource
 * has been called and its source reports a selection.
 */
namespace Elnenor.Player.UI.ClipInfo
{
    using Commands;
    using Items;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
    using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

    public partial class CtrlAudioInfo : UserControl
    {
        /// <summary>
        /// The clip whose audio properties are listed, kept so that a stream change can re-read
        /// them; null until SetClip, and while null RefreshRows and OnStreamSelected do nothing.
        /// </summary>
        private PlaylistClip clip;
        private Font comboFont;
        private IContainer components;
        private DataGridView grid;
        private DataGridViewTextBoxColumn parameterColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private Panel panel;

        public CtrlAudioInfo()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the grid from the clip. Clearing first keeps repeated calls from stacking rows,
        /// and a null clip leaves the rows already shown. Bps rows read as number then name, so a
        /// value of 24 named N shows as "24 (N)".
        /// </summary>
        private void RefreshRows()
        {
            if (this.clip != null)
            {
                this.grid.Rows.Clear();
                this.grid.Rows.Add("Format (Main)", this.clip.GetFormat());
                this.grid.Rows.Add("Bps (Main)", $"{this.clip.GetMainBps()} ({this.clip.GetMainBpsName()})");
                this.grid.Rows.Add("Bps (LTC/AES)", $"{this.clip.GetLtcBps()} ({this.clip.GetLtcBpsName()})");
                this.grid.Rows.Add("Channels", this.clip.GetChannelCount().ToString());
            }
        }

        /// <summary>
        /// Stores the clip before refreshing, because RefreshRows reads only the field; passing
        /// null keeps the old rows on screen.
        /// </summary>
        internal void SetClip(PlaylistClip clip)
        {
            this.clip = clip;
            this.RefreshRows();
        }

        /// <summary>
        /// Only the first selected cell counts, and only when it lies in the value column and the
        /// clipboard holds text; otherwise nothing happens.
        /// </summary>
        private void PasteFromClipboard()
        {
            if (this.grid.SelectedCells.Count != 0)
            {
                DataGridViewCell cell = this.grid.SelectedCells[0];
                if ((cell.OwningColumn == this.valueColumn) && Clipboard.ContainsText())
                {
                    string text = Clipboard.GetText();
                    PasteCellText(text, null, cell);
                }
            }
        }

        /// <summary>
        /// Handles a stream picked by index. With more than one stream, the clip's stream is reset
        /// first. The rows are rebuilt only when SelectStream reports success, so a failed pick
        /// leaves the old values shown.
        /// </summary>
        private void OnStreamSelected(int i)
        {
            if (this.clip != null)
            {
                if (this.clip.GetStreamCount() > 1)
                {
                    this.clip.ResetStream();
                }
                if (this.clip.SelectStream(i))
                {
                    this.RefreshRows();
                }
            }
        }

        /// <summary>
        /// Turns the value cell's editor into a drop-down list (no typing) of the clip's stream
        /// names, added in stream order so that the combo's index equals the stream index given to
        /// OnStreamSelected; picking the second name passes 1.
        /// </summary>
        private void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (this.grid.CurrentCell.OwningColumn == this.valueColumn)
            {
                ComboBox control = e.Control as ComboBox;
                if (control == null)
                {
                    control = new ComboBox();
                }
                control.Name = "ob_combo_box";
                e.Control.Dispose();
                DataGridViewComboBoxCell currentCell = (DataGridViewComboBoxCell) this.grid.CurrentCell;
                control.Items.Clear();
                for (int i = 0; i < this.clip.GetStreamCount(); i++)
                {
                    control.Items.Add(this.clip.GetStreamName(i));
                }
                control.Text = currentCell.Value.ToString();
                // FindStringExact gives -1 when the cell text matches no stream name, which leaves
                // nothing selected.
                control.SelectedIndex = control.FindStringExact(control.Text);
                control.DropDownStyle = ComboBoxStyle.DropDownList;
                control.Font = this.comboFont;
                // Each change of the combo's text sends its SelectedIndex to OnStreamSelected,
                // which may rebuild the rows.
                control.TextChanged += delegate (object s, EventArgs args) {
                    if ((this.grid.CurrentRow.Cells["Value"].ColumnIndex == this.valueColumn.Index) && (control.Text != null))
                    {
                        this.OnStreamSelected(control.SelectedIndex);
                    }
                };
                e.CellStyle.BackColor = Color.Black;
                e.CellStyle.SelectionBackColor = Color.Black;
                e.CellStyle.SelectionForeColor = Color.White;
                e.CellStyle.ForeColor = Color.White;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a two-column read-only grid (Parameter, Value) docked to fill the control, with
        /// one selectable row at a time. Column and style settings sit between the grid's BeginInit
        /// and EndInit so they are applied as one batch.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.grid = new DataGridView();
            this.parameterColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            this.panel = new Panel();
            ((ISupportInitialize) this.grid).BeginInit();
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.grid.BorderStyle = BorderStyle.None;
            this.grid.Columns.AddRange(new DataGridViewColumn[] { this.parameterColumn, this.valueColumn });
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            DataGridViewCellStyle style3 = new DataGridViewCellStyle();
            DataGridViewCellStyle style2 = new DataGridViewCellStyle();
            style.BackColor = Color.Black;
            style.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            style.ForeColor = Color.Gainsboro;
            style.SelectionBackColor = Color.Black;
            style.SelectionForeColor = Color.Silver;
            this.grid.DefaultCellStyle = style;
            this.grid.Dock = DockStyle.Fill;
            style3.BackColor = SystemColors.Control;
            style3.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            style3.ForeColor = SystemColors.WindowText;
            style3.SelectionBackColor = SystemColors.Highlight;
            style3.SelectionForeColor = SystemColors.HighlightText;
            style3.WrapMode = DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = style3;
            this.grid.Location = new Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = "dataGridView1";
            this.grid.ReadOnly = true;
            style2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            style2.BackColor = Color.FromArgb(0x33, 0x33, 0x3b);
            style2.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            style2.ForeColor = SystemColors.WindowText;
            style2.SelectionBackColor = SystemColors.Highlight;
            style2.SelectionForeColor = SystemColors.HighlightText;
            style2.WrapMode = DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = style2;
            this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = ScrollBars.None;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new Size(0x123, 0xa8);
            this.grid.TabIndex = 0;
            this.parameterColumn.HeaderText = "Parameter";
            this.parameterColumn.Name = "Parameter";
            this.parameterColumn.ReadOnly = true;
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.Name = "Value";
            this.valueColumn.ReadOnly = true;
            this.panel.BackColor = Color.Black;
            this.panel.Dock = DockStyle.Fill;
            this.panel.ForeColor = Color.Gainsboro;
            this.panel.Location = new Point(0, 0x18);
            this.panel.Name = "Panel1";
            this.panel.Size = new Size(0xa8, 0xe8);
            this.panel.TabIndex = 20;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.grid);
            this.ForeColor = Color.Gainsboro;
            base.Name = "CtrlAudioInfo";
            base.Size = new Size(0x123, 0xa8);
            ((ISupportInitialize) this.grid).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }

    /// <summary>
    /// Lists a clip's general properties; unlike the video and audio tabs it keeps no clip and
    /// offers no stream choice, so its rows change only through SetClip.
    /// </summary>
    public class CtrlGeneralInfo : UserControl
    {
        private IContainer components;
        private DataGridView grid;
        private DataGridViewTextBoxColumn parameterColumn;
        private DataGridViewTextBoxColumn valueColumn;

        public CtrlGeneralInfo()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Replaces all rows with the given clip's values, and the clip must not be null because
        /// every row reads from it. Title, Id and Path come from the clip's info, each looked up by
        /// its own one-character key. Duration reads "D (F / T)" from the clip's duration, frame
        /// count and timecode.
        /// </summary>
        internal void SetClip(PlaylistClip clip)
        {
            this.grid.Rows.Clear();
            this.grid.Rows.Add("Title", clip.GetInfo().GetValue(new char[1]));
            this.grid.Rows.Add("Id", clip.GetInfo().GetValue(new char[] { '\x0003' }));
            this.grid.Rows.Add("Duration", $"{clip.GetDuration()} ({clip.GetDurationFrames()} / {clip.GetDurationTimecode()})");
            this.grid.Rows.Add("Path", clip.GetInfo().GetValue(new char[] { '\x0002' }));
            this.grid.Rows.Add("In", clip.GetIn().ToString());
            this.grid.Rows.Add("Out", clip.GetOut().ToString());
            this.grid.Rows.Add("Data Rate", clip.GetDataRate());
        }

        /// <summary>
        /// Same grid layout as the audio tab, except that body cells also wrap text and multiple
        /// selection is left at its default.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.grid = new DataGridView();
            this.parameterColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize) this.grid).BeginInit();
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.grid.BorderStyle = BorderStyle.None;
            this.grid.Columns.AddRange(new DataGridViewColumn[] { this.parameterColumn, this.valueColumn });
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            DataGridViewCellStyle style3 = new DataGridViewCellStyle();
            DataGridViewCellStyle style2 = new DataGridViewCellStyle();
            style.BackColor = Color.Black;
            style.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            style.ForeColor = Color.Gainsboro;
            style.SelectionBackColor = Color.Black;
            style.SelectionForeColor = Color.Silver;
            style.WrapMode = DataGridViewTriState.True;
            this.grid.DefaultCellStyle = style;
            this.grid.Dock = DockStyle.Fill;
            style3.BackColor = SystemColors.Control;
            style3.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            style3.ForeColor = SystemColors.WindowText;
            style3.SelectionBackColor = SystemColors.Highlight;
            style3.SelectionForeColor = SystemColors.HighlightText;
            style3.WrapMode = DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = style3;
            this.grid.Location = new Point(0, 0);
            this.grid.Name = "dataGridView1";
            this.grid.ReadOnly = true;
            style2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            style2.BackColor = Color.FromArgb(0x33, 0x33, 0x3b);
            style2.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            style2.ForeColor = SystemColors.WindowText;
            style2.SelectionBackColor = SystemColors.Highlight;
            style2.SelectionForeColor = SystemColors.HighlightText;
            style2.WrapMode = DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = style2;
            this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = ScrollBars.None;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new Size(0x128, 0xaa);
            this.grid.TabIndex = 0;
            this.parameterColumn.HeaderText = "Parameter";
            this.parameterColumn.Name = "Parameter";
            this.parameterColumn.ReadOnly = true;
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.Name = "Value";
            this.valueColumn.ReadOnly = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.grid);
            base.Name = "CtrlGeneralInfo";
            base.Size = new Size(0x128, 170);
            ((ISupportInitialize) this.grid).EndInit();
            base.ResumeLayout(false);
        }

        private void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }

    public partial class CtrlVideoInfo : UserControl
    {
        /// <summary>
        /// The clip whose video properties are shown, kept for stream changes; while null,
        /// refreshing and stream selection do nothing.
        /// </summary>
        private PlaylistClip clip;
        private Font comboFont;
        private IContainer components;
        private Panel panel;
        private DataGridView grid;
        private DataGridViewTextBoxColumn parameterColumn;
        private DataGridViewTextBoxColumn valueColumn;

        public CtrlVideoInfo()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clears then refills the rows from the clip. Fps is formatted to two decimals, so
        /// 29.97002997 shows as "29.97". Dimension joins width and height, so 1920 and 1080 give
        /// "1920 x 1080".
        /// </summary>
        private void RefreshRows()
        {
            if (this.clip != null)
            {
                this.grid.Rows.Clear();
                this.grid.Rows.Add("Bpp", this.clip.GetBpp());
                this.grid.Rows.Add("Fps", this.clip.GetFps().ToString("F2"));
                this.grid.Rows.Add("Format (Main)", this.clip.GetFormat());
                this.grid.Rows.Add("Dimension", $"{this.clip.GetWidth()} x {this.clip.GetHeight()}");
                this.grid.Rows.Add("Mux Path", this.clip.GetMuxPath());
                this.grid.Rows.Add("Aspect Ratio", this.clip.GetAspectRatio());
                this.grid.Rows.Add("Fps Mode", this.clip.GetFpsMode());
                this.grid.Rows.Add("Source", this.clip.GetSource().ToString());
            }
        }

        internal void SetClip(PlaylistClip clip)
        {
            this.clip = clip;
            this.RefreshRows();
        }

        private void PasteFromClipboard()
        {
            if (this.grid.SelectedCells.Count != 0)
            {
                DataGridViewCell cell = this.grid.SelectedCells[0];
                if ((cell.OwningColumn == this.valueColumn) && Clipboard.ContainsText())
                {
                    string text = Clipboard.GetText();
                    PasteCellText(text, null, cell);
                }
            }
        }

        /// <summary>
        /// Same rule as the audio tab: reset only when there are several streams, and refresh only
        /// on a successful select.
        /// </summary>
        private void OnStreamSelected(int i)
        {
            if (this.clip != null)
            {
                if (this.clip.GetStreamCount() > 1)
                {
                    this.clip.ResetStream();
                }
                if (this.clip.SelectStream(i))
                {
                    this.RefreshRows();
                }
            }
        }

        /// <summary>
        /// Fills the value cell's editor with the clip's stream names in index order and wires its
        /// text changes to OnStreamSelected, as the audio tab does.
        /// </summary>
        private void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (this.grid.CurrentCell.OwningColumn == this.valueColumn)
            {
                ComboBox control = e.Control as ComboBox;
                if (control == null)
                {
                    control = new ComboBox();
                }
                control.Name = "ob_combo_box";
                e.Control.Dispose();
                DataGridViewComboBoxCell currentCell = (DataGridViewComboBoxCell) this.grid.CurrentCell;
                control.Items.Clear();
                for (int i = 0; i < this.clip.GetStreamCount(); i++)
                {
                    control.Items.Add(this.clip.GetStreamName(i));
                }
                control.Text = currentCell.Value.ToString();
                control.SelectedIndex = control.FindStringExact(control.Text);
                control.DropDownStyle = ComboBoxStyle.DropDownList;
                control.Font = this.comboFont;
                control.TextChanged += delegate (object s, EventArgs args) {
                    if ((this.grid.CurrentRow.Cells["Value"].ColumnIndex == this.valueColumn.Index) && (control.Text != null))
                    {
                        this.OnStreamSelected(control.SelectedIndex);
                    }
                };
                e.CellStyle.BackColor = Color.Black;
                e.CellStyle.SelectionBackColor = Color.Black;
                e.CellStyle.SelectionForeColor = Color.White;
                e.CellStyle.ForeColor = Color.White;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.grid = new DataGridView();
            this.parameterColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            this.panel = new Panel();
            ((ISupportInitialize) this.grid).BeginInit();
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.grid.BorderStyle = BorderStyle.None;
            this.grid.Columns.AddRange(new DataGridViewColumn[] { this.parameterColumn, this.valueColumn });
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            DataGridViewCellStyle style3 = new DataGridViewCellStyle();
            DataGridViewCellStyle style2 = new DataGridViewCellStyle();
            style.BackColor = Color.Black;
            style.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            style.ForeColor = Color.Gainsboro;
            style.SelectionBackColor = Color.Black;
            style.SelectionForeColor = Color.Silver;
            this.grid.DefaultCellStyle = style;
            this.grid.Dock = DockStyle.Fill;
            style3.BackColor = SystemColors.Control;
            style3.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            style3.ForeColor = SystemColors.WindowText;
            style3.SelectionBackColor = SystemColors.Highlight;
            style3.SelectionForeColor = SystemColors.HighlightText;
            style3.WrapMode = DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = style3;
            this.grid.Location = new Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = "dataGridView1";
            this.grid.ReadOnly = true;
            style2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            style2.BackColor = Color.FromArgb(0x33, 0x33, 0x3b);
            style2.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            style2.ForeColor = SystemColors.WindowText;
            style2.SelectionBackColor = SystemColors.Highlight;
            style2.SelectionForeColor = SystemColors.HighlightText;
            style2.WrapMode = DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = style2;
            this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = ScrollBars.None;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new Size(0x129, 240);
            this.grid.TabIndex = 0;
            this.parameterColumn.HeaderText = "Parameter";
            this.parameterColumn.Name = "Parameter";
            this.parameterColumn.ReadOnly = true;
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.Name = "Value";
            this.valueColumn.ReadOnly = true;
            this.panel.BackColor = Color.Black;
            this.panel.Dock = DockStyle.Fill;
            this.panel.ForeColor = Color.Gainsboro;
            this.panel.Location = new Point(0, 0x18);
            this.panel.Name = "Panel1";
            this.panel.Size = new Size(0xa8, 0xe8);
            this.panel.TabIndex = 20;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.grid);
            this.ForeColor = Color.Gainsboro;
            base.Name = "CtrlVideoInfo";
            base.Size = new Size(0x129, 0xf0);
            ((ISupportInitialize) this.grid).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }

    public class CtrlClipInfo : UserControl
    {
        private TabPage generalPage;
        private TabPage videoPage;
        private TabPage audioPage;
        private CtrlGeneralInfo generalInfo;
        private CtrlVideoInfo videoInfo;
        private CtrlAudioInfo audioInfo;
        /// <summary>
        /// Source of the clip to show; set through SetSelectionSource and read again in the change
        /// handler for the current item.
        /// </summary>
        private ISelectionSource selectionSource;
        private IContainer components;
        public TabControl m_TabControl;

        public CtrlClipInfo()
        {
            this.InitializeComponent();
        }

        private void UpdateView()
        {
        }

        /// <summary>
        /// Docks each info control to fill its tab page and adds the tab strip, docked to the top,
        /// with pages in the order General, Video, Audio. Layout stays suspended on the pages, the
        /// strip and the control until all are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.audioInfo = new CtrlAudioInfo();
            this.videoInfo = new CtrlVideoInfo();
            this.generalInfo = new CtrlGeneralInfo();
            this.m_TabControl = new TabControl();
            this.generalPage = new TabPage();
            this.videoPage = new TabPage();
            this.audioPage = new TabPage();
            this.generalPage.SuspendLayout();
            this.videoPage.SuspendLayout();
            this.audioPage.SuspendLayout();
            this.m_TabControl.BeginInit();
            base.SuspendLayout();
            this.audioInfo.BackColor = Color.Black;
            this.audioInfo.Dock = DockStyle.Fill;
            this.audioInfo.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.audioInfo.ForeColor = Color.Gainsboro;
            this.audioInfo.Location = new Point(0, 0x18);
            this.audioInfo.Name = "m_tpg_audio";
            this.audioInfo.Size = new Size(0x125, 0xa8);
            this.audioInfo.TabIndex = 2;
            this.videoInfo.BackColor = Color.Black;
            this.videoInfo.Dock = DockStyle.Fill;
            this.videoInfo.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.videoInfo.ForeColor = Color.Gainsboro;
            this.videoInfo.Location = new Point(0, 0x18);
            this.videoInfo.Name = "m_tpg_video";
            this.videoInfo.Size = new Size(0x125, 0xf0);
            this.videoInfo.TabIndex = 1;
            this.generalInfo.BackColor = Color.Black;
            this.generalInfo.Dock = DockStyle.Fill;
            this.generalInfo.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.generalInfo.ForeColor = Color.Gainsboro;
            this.generalInfo.Location = new Point(0, 0x18);
            this.generalInfo.Name = "m_tpg_general";
            this.generalInfo.Size = new Size(0x125, 0xaa);
            this.generalInfo.TabIndex = 0;
            this.m_TabControl.Dock = DockStyle.Top;
            this.m_TabControl.Location = new Point(0, 0);
            this.m_TabControl.Name = "m_bar_tabs";
            this.m_TabControl.Size = new Size(0x125, 0x18);
            this.m_TabControl.TabIndex = 0;
            this.m_TabControl.TabPages.Add(this.generalPage);
            this.m_TabControl.TabPages.Add(this.videoPage);
            this.m_TabControl.TabPages.Add(this.audioPage);
            this.generalPage.Controls.Add(this.generalInfo);
            this.generalPage.Location = new Point(1, 0x18);
            this.generalPage.Name = "GeneralInfo";
            this.generalPage.Padding = new Padding(0, 0x18, 0, 0);
            this.generalPage.Size = new Size(0x125, 0xc2);
            this.generalPage.TabIndex = 0;
            this.generalPage.Title = "General";
            this.generalPage.Visible = false;
            this.videoPage.Controls.Add(this.videoInfo);
            this.videoPage.Location = new Point(1, 0x18);
            this.videoPage.Name = "VideoInfo";
            this.videoPage.Padding = new Padding(0, 0x18, 0, 0);
            this.videoPage.Size = new Size(0x125, 0x100);
            this.videoPage.TabIndex = 1;
            this.videoPage.Title = "Video";
            this.audioPage.Controls.Add(this.audioInfo);
            this.audioPage.Location = new Point(1, 0x18);
            this.audioPage.Name = "AudioInfo";
            this.audioPage.Padding = new Padding(0, 0x18, 0, 0);
            this.audioPage.Size = new Size(0x125, 0xb8);
            this.audioPage.TabIndex = 2;
            this.audioPage.Title = "Audio";
            this.audioPage.Visible = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.m_TabControl);
            base.Name = "CtrlClipInfo";
            base.Size = new Size(0x125, 0x100);
            this.generalPage.ResumeLayout(false);
            this.videoPage.ResumeLayout(false);
            this.audioPage.ResumeLayout(false);
            this.m_TabControl.EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The general, video and audio tabs are each given the clip.
        /// </summary>
        private void ShowClip(PlaylistClip clip)
        {
            this.generalInfo.SetClip(clip);
            this.videoInfo.SetClip(clip);
            this.audioInfo.SetClip(clip);
        }

        /// <summary>
        /// The selection whose clip this control shows, as it changes.
        /// </summary>
        internal void SetSelectionSource(ISelectionSource source)
        {
            // The handler is added to whichever source is passed; nothing shows until that source
            // raises a change for SelectedItem.
            this.selectionSource = source;
            this.selectionSource.PropertyChanged += this.OnSelectionPropertyChanged;
        }

        /// <summary>
        /// Reacts only to the SelectedItem property. When the selection becomes null the tabs keep
        /// the last clip, so CtrlGeneralInfo.SetClip is never handed null from here.
        /// </summary>
        private void OnSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem" && this.selectionSource.SelectedItem != null)
            {
                this.ShowClip(this.selectionSource.SelectedItem);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        private void ResetView()
        {
        }
    }
}
