using System;
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Forms.Controls;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;
using Elnenor.Player.UI.Controls;
using VuMeters;

namespace Elnenor.Player.UI
{
    public partial class CtrlPlaylistStatus
    {
        /// <summary>
        /// A second at 25 fps: the rate whose labels keep ':' between seconds and frames.
        /// </summary>
        private static readonly TimeCode LfFr25 = new TimeCode(25L);

        /// <summary>
        /// From the top: the clip's names, the times (position, remainder, playlist), the progress
        /// and range bars, the transport buttons with the speed; the program meters on the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelCueInOut = new Panel3D();
            this.lblCueInOutName = new Label();
            this.lblStoryStampName = new Label();
            this.lblCueoutName = new Label();
            this.label1 = Caption("Position");
            this.label2 = Caption("Remaining");
            this.label3 = Caption("Playlist");
            this.label4 = Caption("Clip");
            this.label5 = Caption("Story");
            this.label6 = Caption("Out");
            this.label7 = Caption("Speed");
            this.label8 = Caption("s");
            this.label9 = Caption("fr");
            this.lblPlayingPosSeconds = Time("00.00:00");
            this.lblPlayingPosFrameNo = Time("00");
            this.lblRemainderSeconds = Time("00.00:00");
            this.lblRemainderFrameNo = Time("00");
            this.lblRemainderTime = Time("");
            this.lblPlaylistTime = Time("00:.");
            this.lblPlayingPosSeconds.Name = "lblPlayingPosSeconds";
            this.lblRemainderSeconds.Name = "lblRemainderSeconds";
            this.lblPlaylistTime.Name = "lblPlaylistTime";
            this.lblCueInOutName.Name = "lblCueInOutName";
            this.panelProgressLine = new Panel();
            this.progressBar = new ProgressBar();
            this.rangeTrackBar1 = new MtsRangeTrackBar();
            this.btnPreviousStory = new Button();
            this.btnPlay = new Button();
            this.btnStop = new Button();
            this.btnLoop = new Button();
            this.btnJumpToEndMark = new Button();
            this.btnJumpNextStoryStamp = new Button();
            this.btnClearStartMark = new Button { Text = "Clear in", AutoSize = true };
            this.btnClearEndMark = new Button { Text = "Clear out", AutoSize = true };
            this.btnOpenAudioMixer = new Button { Text = "Mix", AutoSize = true, Name = "btnOpenAudioMixer" };
            this.simpleTrackBarSpeed = new MtsSimpleTrackBar();
            this.checkBoxKeepPitch = new CheckBox();
            this.rateControl = new RateControl();
            this.vumeterGroupPanel = new Panel();
            this.vumeterGroup = new VuMeterPanel();
            var times = new FlowLayoutPanel();
            var transport = new FlowLayoutPanel();
            this.SuspendLayout();

            this.panelCueInOut.Dock = DockStyle.Top;
            this.panelCueInOut.Height = 26;
            var names = new FlowLayoutPanel { Dock = DockStyle.Fill };
            foreach (var label in new[] { this.lblCueInOutName, this.lblStoryStampName, this.lblCueoutName })
            {
                label.AutoSize = true;
                label.Text = "-";
            }
            names.Controls.AddRange(new Control[] { this.label4, this.lblCueInOutName, this.label5, this.lblStoryStampName, this.label6, this.lblCueoutName });
            this.panelCueInOut.Controls.Add(names);

            times.Dock = DockStyle.Top;
            times.Height = 28;
            times.Controls.AddRange(new Control[] { this.label1, this.lblPlayingPosSeconds, this.lblPlayingPosFrameNo, this.label2, this.lblRemainderSeconds, this.lblRemainderFrameNo, this.lblRemainderTime, this.label3, this.lblPlaylistTime, this.label8, this.label9 });

            this.progressBar.Dock = DockStyle.Top;
            this.progressBar.Height = 10;
            this.progressBar.Name = "progressBar";
            this.rangeTrackBar1.Dock = DockStyle.Top;
            this.rangeTrackBar1.Height = 36;
            this.rangeTrackBar1.Name = "rangeTrackBar1";
            this.rangeTrackBar1.ThumbDragMove += new EventHandler(this.rangeTrackBar1_OnThumbChanging);
            this.rangeTrackBar1.MaximumChanged += new EventHandler(this.rangeTrackBar1_MaximumChanged);
            this.rangeTrackBar1.MouseUp += new MouseEventHandler(this.rangeTrackBar1_MouseUp);
            this.panelProgressLine.Dock = DockStyle.Top;
            this.panelProgressLine.Height = 46;
            this.panelProgressLine.Controls.Add(this.rangeTrackBar1);
            this.panelProgressLine.Controls.Add(this.progressBar);

            foreach (var button in new[] { this.btnPreviousStory, this.btnPlay, this.btnStop, this.btnLoop, this.btnJumpToEndMark, this.btnJumpNextStoryStamp })
                button.Size = new Size(32, 24);
            this.btnPreviousStory.Image = Resources.DictionaryToolbarIcons["PreviousStoryButton"];
            this.btnPlay.Image = Resources.DictionaryToolbarIcons["PlayButton"];
            this.btnStop.Image = Resources.DictionaryToolbarIcons["StopButton"];
            this.btnLoop.Image = Resources.DictionaryToolbarIcons["LoopButton"];
            this.btnJumpToEndMark.Image = Resources.DictionaryToolbarIcons["JumpToEndMarkButton"];
            this.btnJumpNextStoryStamp.Image = Resources.DictionaryToolbarIcons["JumpNextStoryStampButton"];
            this.btnPlay.Name = "btnPlay";
            this.btnStop.Name = "btnStop";
            this.btnPreviousStory.Click += new EventHandler(this.cueToStartButton_Click);
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            this.btnLoop.Click += new EventHandler(this.btnLoop_Click);
            this.btnJumpToEndMark.Click += new EventHandler(this.btnJumpToEndMark_Click);
            this.btnJumpNextStoryStamp.Enabled = false;
            this.btnClearStartMark.Click += new EventHandler(this.clearStartMarkButton_Click);
            this.btnClearEndMark.Click += new EventHandler(this.clearEndMarkButton_Click);
            this.btnOpenAudioMixer.Click += new EventHandler(this.openAudioMixerButton_Click);
            this.simpleTrackBarSpeed.MinValue = 0;
            this.simpleTrackBarSpeed.MaxValue = (int)global::Data.PlaybackController.MaxSpeedFactor;
            this.simpleTrackBarSpeed.Value = 100;
            this.simpleTrackBarSpeed.Size = new Size(120, 24);
            this.simpleTrackBarSpeed.ValueChanged += new EventHandler(this.simpleTrackBarSpeed_ValueChanged);
            this.checkBoxKeepPitch.Text = "Keep pitch";
            this.checkBoxKeepPitch.AutoSize = true;
            this.checkBoxKeepPitch.CheckedChanged += new EventHandler(this.keepPitchCheckBox_CheckedChanged);
            this.rateControl.Size = new Size(50, 24);
            transport.Dock = DockStyle.Fill;
            transport.Controls.AddRange(new Control[] { this.btnPreviousStory, this.btnPlay, this.btnStop, this.btnLoop, this.btnJumpToEndMark, this.btnJumpNextStoryStamp, this.btnClearStartMark, this.btnClearEndMark, this.label7, this.simpleTrackBarSpeed, this.rateControl, this.checkBoxKeepPitch, this.btnOpenAudioMixer });

            this.vumeterGroup.Dock = DockStyle.Fill;
            this.vumeterGroup.Name = "vumeterGroup";
            this.vumeterGroupPanel.Dock = DockStyle.Right;
            this.vumeterGroupPanel.Width = 180;
            this.vumeterGroupPanel.Controls.Add(this.vumeterGroup);

            this.Controls.Add(transport);
            this.Controls.Add(this.panelProgressLine);
            this.Controls.Add(times);
            this.Controls.Add(this.panelCueInOut);
            this.Controls.Add(this.vumeterGroupPanel);
            this.Name = "CtrlPlaylistStatus";
            this.Size = new Size(640, 170);
            this.ResumeLayout(false);
        }

        private static Label Caption(string text)
        {
            return new Label { Text = text, AutoSize = true, Margin = new Padding(3, 6, 0, 0) };
        }

        private static Label Time(string text)
        {
            return new Label { Text = text, AutoSize = true, Font = new Font(FontFamily.GenericMonospace, 11f, FontStyle.Bold) };
        }

        /// <summary>
        /// The playlist view model whose playlist the status shows; the buttons get their icons
        /// for the playlist's state.
        /// </summary>
        internal void SetModel(IPlaylistViewModel model)
        {
            _model = model;
            _model.PropertyChanged += model_PropertyChanged;
            ColorSchemeManager_ColorSchemeApplying(this, EventArgs.Empty);
        }

        /// <summary>
        /// Repaints the progress and range bars for their new maximum.
        /// </summary>
        private void showProgressGuidelines()
        {
            progressBar.Invalidate();
            rangeTrackBar1.Invalidate();
        }

        /// <summary>
        /// Plays the playlist, or pauses it while it plays.
        /// </summary>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            if (_player.PlaylistState == PlayerState.Playing)
                _player.Pause();
            else
                _player.Play();
            ColorSchemeManager_ColorSchemeApplying(this, EventArgs.Empty);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            _player.Stop();
            ColorSchemeManager_ColorSchemeApplying(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns looping of the previewed clip at its stop mark on and off.
        /// </summary>
        private void btnLoop_Click(object sender, EventArgs e)
        {
            _doLoopPlayback = !_doLoopPlayback;
            btnLoop.FlatStyle = _doLoopPlayback ? FlatStyle.Flat : FlatStyle.Standard;
        }
    }
}
