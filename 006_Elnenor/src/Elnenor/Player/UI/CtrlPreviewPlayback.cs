/*
 * Previews a single clip and edits its cue marks. The range track bar's two thumbs are the cue-in
 * and cue-out in milliseconds, alongside position labels, loop, stop and step buttons, speed and
 * pitch controls and VU meters. SetPreviewPlayer binds a PreviewModel, loads its current clip and
 * subscribes to the model and its MediaPreview engine; engine events are re-posted to the UI
 * thread through cached delegates. Moving a thumb either repositions a running preview or writes
 * the cue positions back to the model, depending on IsPreviewing. InitializeComponentsEx has to
 * run before a thumb moves outside preview, because that path uses toolTip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Clips;
using Clips.Import;
using Controllers;
using Items;
using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.UI.Controls;
using Elnenor.Player.Services;
using Playback.Engine;
using AudioMixerSettings = Elnenor.Player.Engine.Audio.AudioMixerSettings;

namespace Elnenor.Player.UI
{
    public partial class CtrlPreviewPlayback : UserControl
    {
        #region Fields

        /// <summary>
        /// Created by InitializeComponentsEx inside the components container, so it is disposed
        /// with the control.
        /// </summary>
        private ToolTip toolTip;
        private IClipImportView _clipImportView;
        /// <summary>
        /// Set by SetPreviewPlayer; the handlers dereference it and its MediaPreview without null
        /// checks.
        /// </summary>
        private PreviewModel _model;
        /// <summary>
        /// When true, reaching the stop mark restarts playback; when false, the preview is
        /// force-stopped.
        /// </summary>
        private bool _isLoopPlayback;
        private Dictionary<string, Bitmap> _imgButtonDic;
        private PlaylistClip _previewedMediaItem;
        private TimeCode _previewPlayingPosition;
        /// <summary>
        /// While true, rangeTrackBar_OnThumbChanging does nothing; the non-preview branch of
        /// mtsRangeTrackBar1_OnThumbChanged sets it back to false.
        /// </summary>
        private bool _isDraggingMarker;
        private bool _isForceValueMarker;
        /// <summary>
        /// Copy of the range bar's maximum, refreshed after each MaximumChanged.
        /// </summary>
        private int _trackbarMaximum;
        /// <summary>
        /// True only while the last reported engine state was Playing.
        /// </summary>
        private bool _isPlaying;
        private AudioMixerSettings _audioMixerSettings;
        private Color _saveForeColor;
        private Color _mergeColor;
        /// <summary>
        /// Cached delegates used with Control.Invoke; the lambdas pass a null sender, which the
        /// target handlers never read.
        /// </summary>
        private Action<TimeCode> PreviewPlayingPositionChanged;
        private Action<PlayerState> PreviewPlayingStateChanged;
        private Action<PlaylistClip> PreviewedMediaItemChanged;
        private Action PreviewStopMarkReached;
        /// <summary>
        /// Backing fields for the explicit ApplyClick and CancelClick accessors below.
        /// </summary>
        private System.EventHandler _applyClickDelegate;
        private System.EventHandler _cancelClickDelegate;
        #endregion

        #region Component designer generated code
        private System.Windows.Forms.ContextMenuStrip contextMenuAddLink;
        private System.Windows.Forms.ToolStripMenuItem createCutMenuItem;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelMarkers;
        private System.Windows.Forms.Button btnPlayPositionStart;
        private System.Windows.Forms.Button btnLoop;
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.Button btnStop;
        private Label labelStartMark;
        private Label labelEndMark;
        private Elnenor.Forms.Controls.MtsRangeTrackBar mtsRangeTrackBar1;
        private CheckBox checkBoxKeepPitch;
        private Elnenor.Forms.Controls.MtsSimpleTrackBar simpleTrackBarSpeed;
        private Button btnClearEndMark;
        private Button btnClearStartMark;
        private Label lblMarkerPreviewPosition;
        private Label labelConfidence;
        private Button btnOpenAudioMixer;
        private VUMeterGroup vumeterGroup;
        private Button btnMergeOut;
        private Button btnMergeIn;
        private Button btnJumpClearStartMark;
        private Button btnJumpClearEndMark;
        private Button btnStepBackward;
        private Label lblPlayingPosSeconds;
        private Label lblPlayingPosFrameNo;
        private Label lblCueInOut;
        private Label lblCueinPosition;
        private Label lblCueoutPosition;
        private Label lblCueDuration;
        private Label _lblNextPlay;
        private Label _lblNextPlayValue;
        private Button btnStepForward;
        private System.Windows.Forms.Panel panelControls;
        private Controls.RateControl rateControl;
        #endregion
        /// <summary>
        /// Handlers are combined into _applyClickDelegate; removing a handler that was never added
        /// leaves the delegate unchanged.
        /// </summary>
        public event System.EventHandler ApplyClick
        {
            add
            {
                _applyClickDelegate += value;
            }
            remove
            {
                _applyClickDelegate -= value;
            }
        }

        public event System.EventHandler CancelClick
        {
            add
            {
                _cancelClickDelegate += value;
            }
            remove
            {
                _cancelClickDelegate -= value;
            }
        }

        #region Initialization

        public CtrlPreviewPlayback()
        {
            InitializeComponent();
            
            // Initialize icon dictionary with button name and button image list
            _imgButtonDic = new Dictionary<string, Bitmap>
            {
                { "LoopButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["LoopButton"] },
                { "PauseButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["PauseButton"] },
                { "PlayButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["PlayButton"] },
                { "StopButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["StopButton"] },
                { "StepForwardButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["StepForward"] },
                { "StepBackwardButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["StepBackward"] }
            };

            PreviewPlayingPositionChanged = updatePreviewPlayingPosition;
            PreviewPlayingStateChanged = state => MediaPreview_PreviewPlayingStateChanged(null, state);
            PreviewedMediaItemChanged = item => MediaPreview_PreviewedMediaItemChanged(null, item);
            PreviewStopMarkReached = () => MediaPreview_PreviewCurrentMediaStopMarkReached(null, EventArgs.Empty);
        }
        
        /// <summary>
        /// Each call attaches the focus handlers again, so it should run once per control; it also
        /// resets the loop flag and the previewed clip.
        /// </summary>
        internal void InitializeComponentsEx()
        {
            this.toolTip = new ToolTip(this.components);
            
            // Focus
            this.btnStepBackward.Enter += new System.EventHandler(this.btnFocus_Enter);
            this.btnStepBackward.Leave += new System.EventHandler(this.btnFocus_Leave);
            this.btnStepForward.Enter += new System.EventHandler(this.btnFocus_Enter);
            this.btnStepForward.Leave += new System.EventHandler(this.btnFocus_Leave);
            this.btnClearEndMark.Enter += new System.EventHandler(this.btnFocus_Enter);
            this.btnClearEndMark.Leave += new System.EventHandler(this.btnFocus_Leave);
            this.btnClearStartMark.Enter += new System.EventHandler(this.btnFocus_Enter);
            this.btnClearStartMark.Leave += new System.EventHandler(this.btnFocus_Leave);

            _isLoopPlayback = false;
            _previewedMediaItem = null;
        }

        /// <summary>
        /// _model has to be assigned first, because updatePreviewedMediaItem reads
        /// _model.MediaPreview. The first clip is shown from a direct read, since the subscriptions
        /// below only report later changes.
        /// </summary>
        internal void SetPreviewPlayer(PreviewModel model)
        {
            _model = model;
            _model.MediaPreview.ForceStopped();

            _previewedMediaItem = _model.MediaPreview.PreviewedMediaItem;
            updatePreviewedMediaItem(_previewedMediaItem);

            // The meters show front left, front right, centre and LFE channels from the model's
            // audio mixer.
            vumeterGroup.SetupChannelsView(_model.AudioMixer, new List<AudioSpeakerIndex> { AudioSpeakerIndex.FrontLeft, AudioSpeakerIndex.FrontRight, AudioSpeakerIndex.Center, AudioSpeakerIndex.LowFrequency }, false);
            _model.MediaPreview.AudioFactory.AddDeviceRole(AudioDeviceRoles.Preview);

            _model.PropertyChanged += model_PropertyChanged;
            _model.MediaPreview.PreviewCurrentMediaStopMarkReached += MediaPreview_PreviewCurrentMediaStopMarkReached;
            _model.MediaPreview.PreviewPlayingPositionChanged += MediaPreview_PreviewPlayingPositionChanged;
            _model.MediaPreview.PreviewPlayingStateChanged += MediaPreview_PreviewPlayingStateChanged;
            _model.MediaPreview.PreviewedMediaItemChanged += MediaPreview_PreviewedMediaItemChanged;
        }
		#endregion

        #region Private methods
        
        /// <summary>
        /// Returns early with no clip and for story stamps, programs and outros, leaving the
        /// buttons in their previous enabled state. Otherwise it enables the transport buttons, and
        /// the clear-mark buttons only for program clips.
        /// </summary>
        private void updateCueMarkPositions()
        {
            if (null == _previewedMediaItem || _previewedMediaItem.Type == KnownListItemTypes.StoryStamp || _previewedMediaItem.Type == KnownListItemTypes.Program || _previewedMediaItem.Type == KnownListItemTypes.Outro)
            {
                return;
            }

            btnStepBackward.Enabled = btnStepForward.Enabled = true;
            btnLoop.Enabled = true;
            btnPlay.Enabled = true;
            btnStop.Enabled = true;
            btnJumpClearStartMark.Enabled = true;
            btnJumpClearEndMark.Enabled = true;
            btnClearStartMark.Enabled = _model.IsProgramClip;
            btnClearEndMark.Enabled = _model.IsProgramClip;
            TimeSpan playableDuration = _previewedMediaItem.PlayableDuration + TimeSpan.FromSeconds(1);

            TimeCode actualCueInPos = _previewedMediaItem.ActualCueInPos;
            TimeCode actualCueOutPos = _previewedMediaItem.ActualCueOutPos;

            #region Updating realMaxValue

            int targetSpeedFactor = _previewedMediaItem != null ? _previewedMediaItem.TargetSpeedFactor : 100;
            // Integer math: factor 100 gives 100, factor 50 gives 200, and factor 150 gives 66.
            // The latter truncates, so a 60,000 ms span becomes 60,000 * 66 / 100 = 39,600.
            int speedProportion =10000 / targetSpeedFactor;
            // One second is added to the playable duration, so a 59 s clip yields 60,000 ms before
            // scaling.
            int realMaxValue = (int)playableDuration.TotalMilliseconds;
            int realCueInValue = (int)actualCueInPos.TotalMilliseconds;
            int realCueOutValue = (int)actualCueOutPos.TotalMilliseconds;
            mtsRangeTrackBar1.Maximum = realMaxValue * speedProportion / 100;

            #endregion

            // The thumbs are placed at the actual cue positions in milliseconds, without the speed
            // scaling applied to Maximum.
            mtsRangeTrackBar1.Value = new TrackBarRange(realCueInValue, realCueOutValue);
        }

        private void updatePreviewedMediaItem(PlaylistClip item)
        {
            if (null != item)
            {
                updateCueMarkPositions();
                // We have to get front part of lblCueInOutName.Text, otherwise some mysterious characters comes up when user click the play button.
                lblCueInOut.Text = item.CueInOutName.Length > 7 ? item.CueInOutName.Substring(0, 7) : item.CueInOutName;
                // Redraws the time labels from the engine's current position as soon as the clip
                // changes.
                updatePreviewPlayingPosition(_model.MediaPreview.PreviewPlayingPosition);
            }
            else
            {
                lblCueInOut.Text = Resources.DictionaryGlobalStringResources["Status.NoCueInOutName"];
            }
        }

        /// <summary>
        /// A null position is ignored. Hours above 12 are reduced by 12, and the separator after
        /// the hours is ':' when the LfFr25 comparison matches and '.' otherwise. For example,
        /// 14:05:09 frame 3 reads "02:05.09." or "02.05.09." with frame "03".
        /// </summary>
        private void updatePreviewPlayingPosition(TimeCode position)
        {
            if (null == position)
            {
                return;
            }

            if (LfFr25 == new TimeCode(position.FramesInSecond))
            {
                lblPlayingPosSeconds.Text = 
                    (position.Hours > 12 ? (position.Hours - 12) : position.Hours).ToString("00") + ":";    
            }
            else
            {
                lblPlayingPosSeconds.Text =
                    (position.Hours > 12 ? (position.Hours - 12) : position.Hours).ToString("00") + ".";
            }

            lblPlayingPosSeconds.Text +=
                position.Minutes.ToString("00") + "." +
                position.Seconds.ToString("00") + ".";

            lblPlayingPosFrameNo.Text = position.Frames.ToString("00");
        }

		#endregion
		#region Progress track event handlers

        /// <summary>
        /// gap is the media's full duration as a percentage of the bar maximum, capped at 100; e.g.
        /// 30,000 ms against a 60,000 maximum gives 50, so the back panel is half of PanelHeight.
        /// Maximum is the divisor, so it must be non-zero.
        /// </summary>
        private void formatPreviewTrackbar()
        {
            int mainMaxValue = mtsRangeTrackBar1.Maximum;
            int totalDuration = (int)_model.CurrentMedia.CreateDescriptor().Duration.TotalMilliseconds;
            int gap = (totalDuration * 100) / mainMaxValue;
            gap = Math.Min(100, gap);
            mtsRangeTrackBar1.BackPanel.Height = mtsRangeTrackBar1.PanelHeight * gap / 100;
            mtsRangeTrackBar1.BackPanel.BackColor = Preferences.WaveFormColorCueIn();
        }
		#endregion

        #region Mts event handlers

        private void rangeTrackBar_OnThumbChanging(object sender, EventArgs e)
        {          
            if (_isDraggingMarker)
            {
                return;
            }

            if (!_model.MediaPreview.IsPreviewing)
            {
                // Outside preview, a tooltip shows the range in seconds, e.g. thumbs at 1500 and
                // 4250 show "1.50 - 4.25".
                toolTip.SetToolTip((Control)sender, (mtsRangeTrackBar1.Value.Min / 1000.0).ToString("#0.00") + " - " + (mtsRangeTrackBar1.Value.Max / 1000.0).ToString("#0.00"));
            }
            else
            {
                // A playing preview is paused, moved to the end thumb and resumed, so playback
                // follows the thumb being dragged.
                if (_model.MediaPreview.PlaybackState == PlayerState.Playing)
                {
                    _model.MediaPreview.Pause();
                    _model.MediaPreview.Position = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);
                    _model.MediaPreview.Play();
                }

                else if (_model.MediaPreview.PlaybackState == PlayerState.Paused || _model.MediaPreview.PlaybackState == PlayerState.Stopped)
                {
                    _model.MediaPreview.Position = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);
                    // While paused or stopped, the labels are refreshed directly as well as the
                    // engine position being set.
                    PreviewPlayingPositionChanged(new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0));
                }
            }
            rateControl.SetTargetPlaybackRate(mtsRangeTrackBar1.Value.TotalPlaybackRate);
        }

        /// <summary>
        /// During preview, the engine is stopped before its cue positions change and the position
        /// is set to the end thumb; playback resumes only if it was playing, otherwise just the
        /// labels update. Outside preview, the thumbs are written to the model as seconds and the
        /// mark labels are refreshed.
        /// </summary>
        private void mtsRangeTrackBar1_OnThumbChanged(object sender, EventArgs e)
        {
            if (_model.MediaPreview.IsPreviewing)
            {
                bool isPlaying = false;
                if (_model.MediaPreview.PlaybackState == PlayerState.Playing)
                {
                    isPlaying = true;
                }
                _model.MediaPreview.Stop();

                _model.MediaPreview.CueInPosition = new TimeCode(mtsRangeTrackBar1.Value.Min / 1000.0);
                _model.MediaPreview.CueOutPosition = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);
                _model.MediaPreview.Position = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);

                if (isPlaying)
                {
                    _model.MediaPreview.Play();
                }
                else
                {
                    PreviewPlayingPositionChanged(new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0));
                }
            }
            else
            {
                // If the model raises PropertyChanged under these names, model_PropertyChanged
                // redraws the marks through updateCueMarkPositions.
                _model.CurrentMediaCueInPos = new TimeCode(mtsRangeTrackBar1.Value.Min / 1000.0);
                _model.CurrentMediaCueOutPos = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);
                _model.CurrentMediaPosition = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);

                _isDraggingMarker = false;
                
                TimeCode _startMarkPos = new TimeCode(mtsRangeTrackBar1.Value.Min / 1000.0);
                TimeCode _endMarkPos = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0);
                labelStartMark.Text = _startMarkPos.ComposeWatchString();
                labelEndMark.Text = _endMarkPos.ComposeWatchString();
            }            
        }

        private void mtsRangeTrackBar1_ValueChanged(object sender, EventArgs e)
        {           
            labelStartMark.Text = new TimeCode(mtsRangeTrackBar1.Value.Min / 1000.0).ComposeWatchString();
            labelEndMark.Text = new TimeCode(mtsRangeTrackBar1.Value.Max / 1000.0).ComposeWatchString();
            EventArgs args = null;
            // Passes the event through to RetroApplyOnCueValueChanged with null event args; that
            // method does not read them.
            RetroApplyOnCueValueChanged(mtsRangeTrackBar1, args);
        }

        /// <summary>
        /// Keeps PointedValue's start and moves its end to the current end thumb; SelectedRange
        /// becomes 0 to that end. A Stopped state later copies SelectedRange back into Value.
        /// </summary>
        private void RetroApplyOnCueValueChanged(object sender, EventArgs e)
        {
            mtsRangeTrackBar1.PointedValue = new TrackBarRange(mtsRangeTrackBar1.PointedValue.Min, mtsRangeTrackBar1.Value.Max);
            mtsRangeTrackBar1.SelectedRange = new TrackBarRange(0, mtsRangeTrackBar1.Value.Max);
        }

        /// <summary>
        /// Redraws the back panel for the new maximum before recording that maximum.
        /// </summary>
        private void mtsRangeTrackBar1_MaximumChanged(object sender, EventArgs e)
        {
            formatPreviewTrackbar();
            _trackbarMaximum = mtsRangeTrackBar1.Maximum;
        }

        /// <summary>
        /// The model's pitch flag is forwarded as the second SetPlayFactor argument, with the speed
        /// factor from the track bar.
        /// </summary>
        private void simpleTrackBarSpeed_ValueChanged(object sender, EventArgs e)
        {
            var speedFactor = simpleTrackBarSpeed.Value.TotalFactor;
            if (_model.CurrentMediaPitchShift)
            {
                _model.MediaPreview.SetPlayFactor(speedFactor, true);
            }
            else
            {
                _model.MediaPreview.SetPlayFactor(speedFactor, false);
            }
        }

        /// <summary>
        /// Same rule as the playlist status control: with no source item, or a factor of exactly
        /// 100, the box unchecks itself and the model receives false.
        /// </summary>
        private void keepPitchCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _model.CurrentMediaPitchShift = checkBoxKeepPitch.Checked;
            if (_model.MediaPreview.SourceListItem == null || _model.MediaPreview.SourceListItem.TargetSpeedFactor == 100.0)
            {
                checkBoxKeepPitch.Checked = false;
            }
        }

        /// <summary>
        /// Only the labels move to the pointed end; the engine position is left as it is.
        /// </summary>
        private void rangeTrackBar1_MouseUp(object sender, EventArgs e)
        {
            PreviewPlayingPositionChanged(new TimeCode(mtsRangeTrackBar1.PointedValue.Max / 1000.0));
        }
        #endregion
        #region Event Propagation

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentMediaCueInPos":
                    updateCueMarkPositions();
                    break;

                case "CurrentMediaCueOutPos":
                    updateCueMarkPositions();
                    break;
            }
        }

        /// <summary>
        /// The stop button shows its active icon whenever the state is not Stopped. On Stopped, the
        /// labels are zeroed and the thumbs return to SelectedRange.
        /// </summary>
        private void MediaPreview_PreviewPlayingStateChanged(IPlaybackEngine sender, PlayerState e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewPlayingStateChanged, e);
                return;
            }

            _isPlaying = e == PlayerState.Playing;
            btnPlay.Image = KnownPlayerStates.Playing != e ? Resources.DictionaryToolbarIcons["PlayButtonIcon"] : Resources.DictionaryToolbarIcons["PauseButtonIcon"];
            btnStop.Image = KnownPlayerStates.Stopped != e ? Resources.DictionaryToolbarIcons["StopActiveButtonIcon"] : Resources.DictionaryToolbarIcons["StopButtonIcon"];
            vumeterGroup.Reset();

            if (KnownPlayerStates.Stopped == e)
            {
                lblPlayingPosSeconds.Text = "00:00.00.";
                lblPlayingPosFrameNo.Text = "00";
                mtsRangeTrackBar1.Value = mtsRangeTrackBar1.SelectedRange;
            }
        }
        
        private void MediaPreview_PreviewedMediaItemChanged(IPlaybackEngine sender, PlaylistClip e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewedMediaItemChanged, e);
                return;
            }

            _previewedMediaItem = e;
            updatePreviewedMediaItem(_previewedMediaItem);                    
        }
        
        /// <summary>
        /// With looping on, the engine seeks to cue-in only while the model is previewing, but Play
        /// is called either way.
        /// </summary>
        private void MediaPreview_PreviewCurrentMediaStopMarkReached(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewStopMarkReached);
                return;
            }

            if (_isLoopPlayback)
            {
                if (_model.Previewing)
                    _model.MediaPreview.Position = _model.MediaPreview.CueInPosition;
                _model.MediaPreview.Play();
            }
            else
            {
                _model.MediaPreview.ForceStopped();
            }
        }
        
        private void MediaPreview_PreviewPlayingPositionChanged(IPlaybackEngine sender, TimeCode e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewPlayingPositionChanged, e);
            }
            else
            {
                updatePreviewPlayingPosition(e);
            }
        }
        
        /// <summary>
        /// Each label is centred on its thumb: x = value * panel width / Maximum minus half the
        /// label width. For example, 15,000 of 60,000 on a 400 px panel gives 100 minus half the
        /// width. The duration label sits at the midpoint on a second row.
        /// </summary>
        private void showMarkPositions()
        {
            int IN = mtsRangeTrackBar1.Value.Min;
            int OUT = mtsRangeTrackBar1.Value.Max;
            lblCueinPosition.Location = new Point(IN * (panelControls.Width) / (mtsRangeTrackBar1.Maximum) - lblCueinPosition.Width / 2, 1);
            lblCueinPosition.Text = (mtsRangeTrackBar1.Value.Min / 1000.0).ToString("#0.00");
            lblCueoutPosition.Location = new Point(OUT * (panelControls.Width) / (mtsRangeTrackBar1.Maximum) - lblCueoutPosition.Width / 2, 1);
            lblCueoutPosition.Text = (mtsRangeTrackBar1.Value.Max / 1000.0).ToString("#0.00");

            lblCueDuration.Location = new Point((IN + OUT) / 2 * (panelControls.Width) / (mtsRangeTrackBar1.Maximum) - lblCueDuration.Width / 2, lblCueinPosition.Height + 1);
            lblCueDuration.Text = (mtsRangeTrackBar1.Value.Time.TotalMilliseconds / 1000.0).ToString("#0.00");
        }

        #endregion

        #region UI updates
        private void btnJumpClearStartMark_Click(object sender, EventArgs e)
        {
            // Moves only the start thumb to the bar minimum and keeps the end thumb.
            mtsRangeTrackBar1.Value = new TrackBarRange(mtsRangeTrackBar1.Minimum, mtsRangeTrackBar1.Value.Max);
        }

        private void btnJumpClearEndMark_Click(object sender, EventArgs e)
        {
            mtsRangeTrackBar1.Value = new TrackBarRange(mtsRangeTrackBar1.Value.Min, mtsRangeTrackBar1.Maximum);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Outside preview this does nothing; otherwise it stops and then returns the engine to
            // its cue-in.
            if (!_model.Previewing) return;
            _model.MediaPreview.Stop();
            _model.MediaPreview.Position = _model.MediaPreview.CueInPosition;
        }

        #endregion

        #region Clean-up

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Removing the model and engine handlers keeps preview events from reaching the
            // control after disposal.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if(_model != null)
                {
                    _model.PropertyChanged -= model_PropertyChanged;
                    _model.MediaPreview.PreviewCurrentMediaStopMarkReached -= MediaPreview_PreviewCurrentMediaStopMarkReached;
                    _model.MediaPreview.PreviewPlayingPositionChanged -= MediaPreview_PreviewPlayingPositionChanged;
                    _model.MediaPreview.PreviewPlayingStateChanged -= MediaPreview_PreviewPlayingStateChanged;
                    _model.MediaPreview.PreviewedMediaItemChanged -= MediaPreview_PreviewedMediaItemChanged;
                }

                _imgButtonDic.Clear();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
