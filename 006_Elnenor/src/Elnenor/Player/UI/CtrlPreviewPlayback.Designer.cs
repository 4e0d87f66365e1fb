using System;
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Forms.Controls;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.UI.Controls;

namespace Elnenor.Player.UI
{
    public partial class CtrlPreviewPlayback
    {
        /// <summary>
        /// A second at 25 fps: the rate whose hours are followed by ':' in the position label.
        /// </summary>
        private static readonly TimeCode LfFr25 = new TimeCode(25L);

        /// <summary>
        /// From the top: the cue range bar (milliseconds), the marks with their buttons, the
        /// transport buttons with the position, and the speed; the meters on the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mtsRangeTrackBar1 = new MtsRangeTrackBar();
            this.panelControls = new Panel();
            this.panelMarkers = new FlowLayoutPanel();
            this.lblCueinPosition = new Label();
            this.lblCueoutPosition = new Label();
            this.lblCueDuration = new Label();
            this.labelStartMark = new Label();
            this.labelEndMark = new Label();
            this.btnClearStartMark = Button("Clear in");
            this.btnClearEndMark = Button("Clear out");
            this.btnJumpClearStartMark = Button("|<");
            this.btnJumpClearEndMark = Button(">|");
            this.btnMergeIn = Button("Merge in");
            this.btnMergeOut = Button("Merge out");
            this.lblMarkerPreviewPosition = new Label();
            this.labelConfidence = new Label();
            this.btnPlayPositionStart = Button("|<<");
            this.btnStepBackward = Button(null);
            this.btnPlay = Button(null);
            this.btnStop = Button(null);
            this.btnStepForward = Button(null);
            this.btnLoop = Button(null);
            this.btnOpenAudioMixer = Button("Mix");
            this.lblCueInOut = new Label();
            this.lblPlayingPosSeconds = new Label();
            this.lblPlayingPosFrameNo = new Label();
            this._lblNextPlay = new Label();
            this._lblNextPlayValue = new Label();
            this.simpleTrackBarSpeed = new MtsSimpleTrackBar();
            this.checkBoxKeepPitch = new CheckBox();
            this.rateControl = new RateControl();
            this.vumeterGroup = new VUMeterGroup();
            var transport = new FlowLayoutPanel();
            this.SuspendLayout();

            this.panelControls.Dock = DockStyle.Top;
            this.panelControls.Height = 18;
            this.panelControls.Controls.AddRange(new Control[] { this.lblCueinPosition, this.lblCueoutPosition, this.lblCueDuration });
            foreach (var label in new[] { this.lblCueinPosition, this.lblCueoutPosition, this.lblCueDuration })
                label.AutoSize = true;

            this.mtsRangeTrackBar1.Dock = DockStyle.Top;
            this.mtsRangeTrackBar1.Height = 44;
            this.mtsRangeTrackBar1.Name = "mtsRangeTrackBar1";
            this.mtsRangeTrackBar1.ThumbDragMove += new EventHandler(this.rangeTrackBar_OnThumbChanging);
            this.mtsRangeTrackBar1.ThumbDragEnd += new EventHandler(this.mtsRangeTrackBar1_OnThumbChanged);
            this.mtsRangeTrackBar1.MaximumChanged += new EventHandler(this.mtsRangeTrackBar1_MaximumChanged);
            this.mtsRangeTrackBar1.ValueChanged += new EventHandler(this.mtsRangeTrackBar1_ValueChanged);
            this.mtsRangeTrackBar1.MouseUp += new MouseEventHandler(this.rangeTrackBar1_MouseUp);

            this.labelStartMark.AutoSize = this.labelEndMark.AutoSize = true;
            this.lblMarkerPreviewPosition.AutoSize = this.labelConfidence.AutoSize = true;
            this.panelMarkers.Dock = DockStyle.Top;
            this.panelMarkers.Height = 30;
            this.panelMarkers.Controls.AddRange(new Control[] { this.btnJumpClearStartMark, this.labelStartMark, this.btnClearStartMark, this.btnMergeIn, this.btnMergeOut, this.btnClearEndMark, this.labelEndMark, this.btnJumpClearEndMark, this.lblMarkerPreviewPosition, this.labelConfidence });
            this.btnJumpClearStartMark.Click += new EventHandler(this.btnJumpClearStartMark_Click);
            this.btnJumpClearEndMark.Click += new EventHandler(this.btnJumpClearEndMark_Click);

            this.lblCueInOut.Size = new Size(60, 24);
            this.lblCueInOut.Name = "lblCueInOut";
            this.lblPlayingPosSeconds.AutoSize = this.lblPlayingPosFrameNo.AutoSize = true;
            this.lblPlayingPosSeconds.Font = this.lblPlayingPosFrameNo.Font = new Font(FontFamily.GenericMonospace, 11f, FontStyle.Bold);
            this.lblPlayingPosSeconds.Text = "00:00.00.";
            this.lblPlayingPosFrameNo.Text = "00";
            this._lblNextPlay.AutoSize = this._lblNextPlayValue.AutoSize = true;
            this.simpleTrackBarSpeed.MinValue = 0;
            this.simpleTrackBarSpeed.MaxValue = (int)global::Data.PlaybackController.MaxSpeedFactor;
            this.simpleTrackBarSpeed.Value = 100;
            this.simpleTrackBarSpeed.Size = new Size(120, 24);
            this.simpleTrackBarSpeed.ValueChanged += new EventHandler(this.simpleTrackBarSpeed_ValueChanged);
            this.checkBoxKeepPitch.Text = "Keep pitch";
            this.checkBoxKeepPitch.AutoSize = true;
            this.checkBoxKeepPitch.CheckedChanged += new EventHandler(this.keepPitchCheckBox_CheckedChanged);
            this.rateControl.Size = new Size(50, 24);
            this.btnStepBackward.Image = Resources.DictionaryToolbarIcons["StepBackward"];
            this.btnPlay.Image = Resources.DictionaryToolbarIcons["PlayButtonIcon"];
            this.btnStop.Image = Resources.DictionaryToolbarIcons["StopButtonIcon"];
            this.btnStepForward.Image = Resources.DictionaryToolbarIcons["StepForward"];
            this.btnLoop.Image = Resources.DictionaryToolbarIcons["LoopButton"];
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            this.btnLoop.Click += new EventHandler(this.btnLoop_Click);
            this.btnStepForward.Click += new EventHandler(this.btnStepForward_Click);
            this.btnStepBackward.Click += new EventHandler(this.btnStepBackward_Click);
            transport.Dock = DockStyle.Fill;
            transport.Controls.AddRange(new Control[] { this.btnPlayPositionStart, this.btnStepBackward, this.btnPlay, this.btnStop, this.btnStepForward, this.btnLoop, this.lblCueInOut, this.lblPlayingPosSeconds, this.lblPlayingPosFrameNo, this._lblNextPlay, this._lblNextPlayValue, this.rateControl, this.simpleTrackBarSpeed, this.checkBoxKeepPitch, this.btnOpenAudioMixer });

            this.vumeterGroup.Dock = DockStyle.Right;
            this.vumeterGroup.Width = 90;
            this.vumeterGroup.Name = "vumeterGroup";

            this.Controls.Add(transport);
            this.Controls.Add(this.panelMarkers);
            this.Controls.Add(this.mtsRangeTrackBar1);
            this.Controls.Add(this.panelControls);
            this.Controls.Add(this.vumeterGroup);
            this.Name = "CtrlPreviewPlayback";
            this.Size = new Size(560, 180);
            this.ResumeLayout(false);
            InitializeComponentsEx();
        }

        private static Button Button(string text)
        {
            return new Button { Text = text, AutoSize = text != null, Size = new Size(32, 24) };
        }

        /// <summary>
        /// Plays the preview, or pauses it while it plays.
        /// </summary>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            if (!_model.Previewing)
                return;
            if (_model.MediaPreview.PlaybackState == PlayerState.Playing)
                _model.MediaPreview.Pause();
            else
                _model.MediaPreview.Play();
        }

        /// <summary>
        /// Turns looping at the stop mark on and off.
        /// </summary>
        private void btnLoop_Click(object sender, EventArgs e)
        {
            _isLoopPlayback = !_isLoopPlayback;
            btnLoop.FlatStyle = _isLoopPlayback ? FlatStyle.Flat : FlatStyle.Standard;
        }

        private void btnStepForward_Click(object sender, EventArgs e)
        {
            if (_model.Previewing)
                _model.MediaPreview.Position = _model.MediaPreview.Position + new TimeCode(1L);
        }

        private void btnStepBackward_Click(object sender, EventArgs e)
        {
            if (_model.Previewing)
                _model.MediaPreview.Position = _model.MediaPreview.Position - new TimeCode(1L);
        }

        /// <summary>
        /// A focused button shows in the highlight colour until it loses the focus.
        /// </summary>
        private void btnFocus_Enter(object sender, EventArgs e)
        {
            _saveForeColor = ((Control)sender).ForeColor;
            ((Control)sender).ForeColor = SystemColors.Highlight;
        }

        private void btnFocus_Leave(object sender, EventArgs e)
        {
            ((Control)sender).ForeColor = _saveForeColor;
        }
    }
}
