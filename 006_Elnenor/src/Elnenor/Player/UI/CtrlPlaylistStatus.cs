/*
 * Shows the running playlist position and the clip being previewed: time and frame labels, a
 * progress bar paired with a range track bar, transport buttons and VU meters. SetPlayer stores a
 * PlaybackController and subscribes to its position, media, cue and preview events. Each handler
 * first checks InvokeRequired and re-enters itself on the UI thread through a cached delegate or
 * closure, then updates the controls. The stored preview clip decides whether track maxima come
 * from that clip or from the playlist, and updateProgressTrackMaxValues always writes one shared
 * maximum to both bars. Dispose removes the same subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Data;
using Items;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Logging;
using Elnenor.Player.UI.Controls;
using Elnenor.Player.Services;
using Elnenor.Player.Settings;
using Elnenor.Player.UI.Utilities;
using VuMeters;

namespace Elnenor.Player.UI
{
    public partial class CtrlPlaylistStatus : UserControl
    {
        /// <summary>
        /// Resolved once, when the type is first initialized, so an ILoggerFactory must already be
        /// registered with ServiceLocator by the time the first CtrlPlaylistStatus is created.
        /// </summary>
        private static readonly ILogger logger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(CtrlPlaylistStatus));

        #region Fields

        /// <summary>
        /// View model that supplies the current media index, the PlaylistManager and the pitch
        /// flag; Dispose detaches model_PropertyChanged from it only when it is non-null.
        /// </summary>
        private IPlaylistViewModel _model;
        private IOutputConfiguration _outputConfiguration;
        /// <summary>
        /// Set by SetPlayer; the click, track bar and event handlers dereference it without a null
        /// check, so SetPlayer has to run before any of them can fire.
        /// </summary>
        private PlaybackController _player;
        /// <summary>
        /// Cached delegates handed to Control.Invoke so that an event raised on another thread
        /// re-runs the matching update on the UI thread; the preview ones are lambdas that read
        /// _player at call time, not when the constructor runs.
        /// </summary>
        private Action<TimeCode> PlaybackPositionChanged;
        private Action<TimeCode> PreviewPlayingPositionChanged;
        private Action<PlayerState> PreviewPlayingStateChanged;
        private Action<PlaylistClip> PreviewedMediaItemChanged;
        private Action<TimeCode> PreviewCurrentMediaStopMarkReached;
        /// <summary>
        /// Icon cache read by ColorSchemeManager_ColorSchemeApplying; its keys are the button names
        /// with an "Icon" suffix, and Dispose empties it.
        /// </summary>
        private Dictionary<string, Bitmap> _imgButtonDic;
        /// <summary>
        /// When true, reaching the preview stop mark seeks back to the preview cue-in and plays
        /// again, giving looped preview playback.
        /// </summary>
        private bool _doLoopPlayback;
        /// <summary>
        /// Clip currently being previewed, or null; while it is non-null the cue and media change
        /// handlers leave the track maxima alone, because PreviewedMediaItemChanged has already
        /// sized them for this clip.
        /// </summary>
        private PlaylistClip _previewedMediaItem;
        /// <summary>
        /// Holds whether the play button had focus at the most recent preview state change.
        /// </summary>
        private bool _isFocused;

		#endregion

		#region Component designer generated code
		private Label lblPlayingPosSeconds;
        private Label lblRemainderSeconds;
        private Label lblRemainderTime;
        private Label lblCueoutName;
        private Label lblStoryStampName;
        private Label lblPlaylistTime;
        private Label lblPlayingPosFrameNo;
        private Label lblRemainderFrameNo;
		private System.ComponentModel.IContainer components;
        private Label label9;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label1;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label lblCueInOutName;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Panel panelProgressLine;
        private System.Windows.Forms.Panel vumeterGroupPanel;
        private VuMeterPanel vumeterGroup;
        private Button btnLoop;
        private Button btnPlay;
        private Button btnStop;
        private Button btnPreviousStory;
        private Button btnJumpToEndMark;
        private Button btnJumpNextStoryStamp;
        private Elnenor.Forms.Controls.MtsSimpleTrackBar simpleTrackBarSpeed;
        private CheckBox checkBoxKeepPitch;
        private Elnenor.Forms.Controls.MtsRangeTrackBar rangeTrackBar1;
        private Button btnClearEndMark;
        private Controls.RateControl rateControl;
        private Button btnOpenAudioMixer;
        private Button btnClearStartMark;
        private Controls.Panel3D panelCueInOut;
        #endregion
        #region Initialiazation

        /// <summary>
        /// Builds the designer controls first, then the icon cache, then binds the cross-thread
        /// delegates; none of this needs a player yet.
        /// </summary>
        public CtrlPlaylistStatus()
        {
            InitializeComponent();

            // Initialize icon dictionary with button name and button image list
            _imgButtonDic = new Dictionary<string, Bitmap>
            {
                { "LoopButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["LoopButton"] },
                { "PauseButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["PauseButton"] },
                { "PlayButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["PlayButton"] },
                { "StopButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["StopButton"] },
                { "PreviousStoryButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["PreviousStoryButton"] },
                { "JumpToEndMarkButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["JumpToEndMarkButton"] },
                { "JumpNextStoryStampButtonIcon", (Bitmap)Resources.DictionaryToolbarIcons["JumpNextStoryStampButton"] },               
            };

            // Method-group and lambda bindings let Invoke pass the single event argument back to
            // the same handler that bounced it.
            PlaybackPositionChanged = updatePlaylistPosition;
            PreviewPlayingPositionChanged = updatePreviewPlayingPosition;
            PreviewPlayingStateChanged = state => playbackProcessor_PreviewPlayingStateChanged(_player, state);
            PreviewedMediaItemChanged = item => playbackProcessor_PreviewedMediaItemChanged(_player, item);
            PreviewCurrentMediaStopMarkReached = position => playbackProcessor_PreviewCurrentMediaStopMarkReached(_player, position);

            _doLoopPlayback = false;
            _previewedMediaItem = null;
        }

        /// <summary>
        /// Dispose removes exactly these seven handlers, so any subscription added here needs a
        /// matching removal there for the control to stop receiving player events once disposed.
        /// </summary>
        internal void SetPlayer(PlaybackController player)
        {
            _player = player;

            _player.PlaylistPositionChanged += playbackProcessor_PlaylistPositionChanged;
            _player.CurrentMediaChanged += playbackProcessor_CurrentMediaChanged;
            _player.CurrentCuePositionUsedChanged += playbackProcessor_CurrentCuePositionsUsedChanged;
            _player.PreviewPlayingPositionChanged += playbackProcessor_PreviewPlayingPositionChanged;
            _player.PreviewPlayingStateChanged += playbackProcessor_PreviewPlayingStateChanged;
            _player.PreviewedMediaItemChanged += playbackProcessor_PreviewedMediaItemChanged;
            _player.PreviewCurrentMediaStopMarkReached += playbackProcessor_PreviewCurrentMediaStopMarkReached;
        }
		#endregion
        #region Private methods

        /// <summary>
        /// Control.Invoke is synchronous: the thread that raised the event waits until
        /// updatePlaylistPosition has finished on the UI thread.
        /// </summary>
        private void playbackProcessor_PlaylistPositionChanged(PlaybackController sender, TimeCode e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PlaybackPositionChanged, e);
            }
            else
            {
                updatePlaylistPosition(e);
            }
        }

        /// <summary>
        /// Stores the clip before updating anything, because updatePreviewPlayingPosition reads
        /// _previewedMediaItem to work out the remaining time. A null clip resets the three name
        /// labels to their resource strings and leaves the maxima and position labels unchanged.
        /// </summary>
        private void playbackProcessor_PreviewedMediaItemChanged(PlaybackController sender, PlaylistClip e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewedMediaItemChanged, e);
                return;
            }

            _previewedMediaItem = e;

            if (null != e)
            {
                // Sized from the previewed clip; outside a commercial break and while the playlist
                // is neither playing nor paused, the bars take this clip's duration.
                updateProgressTrackMaxValues(e);

                lblCueInOutName.Text = e.CueInOutName;
                lblStoryStampName.Text = e.StoryStampName;
                lblCueoutName.Text = e.CueOutName;
                // Redraws the labels straight away from the player's current preview position, so
                // they match the new clip before the next position event arrives.
                updatePreviewPlayingPosition(_player.PreviewPlayingPosition);
            }
            else
            {
                lblCueInOutName.Text = Resources.DictionaryGlobalStringResources["Status.NoCueInOutName"];
                lblStoryStampName.Text = Resources.DictionaryGlobalStringResources["Status.NoStoryStampName"];
                lblCueoutName.Text = Resources.DictionaryGlobalStringResources["Status.NoCueOutName"];
            }
        }

        /// <summary>
        /// Every state change resets the VU meters. The play button shows the pause icon only while
        /// the state is Playing, and a Stopped state zeroes all four time and frame labels.
        /// </summary>
        private void playbackProcessor_PreviewPlayingStateChanged(PlaybackController sender, PlayerState e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewPlayingStateChanged, e);
                return;
            }

            btnPlay.Image = KnownPlayerStates.Playing != e ? Resources.DictionaryToolbarIcons["PlayButtonIcon"] : Resources.DictionaryToolbarIcons["PauseButtonIcon"];
            _isFocused = btnPlay.Focused;
            vumeterGroup.Reset();

            if (KnownPlayerStates.Stopped == e)
            {
                lblPlayingPosSeconds.Text = "00.00:00";
                lblPlayingPosFrameNo.Text = "00";
                lblRemainderSeconds.Text = "00.00:00";
                lblRemainderFrameNo.Text = "00";
            }
        }

        private void playbackProcessor_PreviewPlayingPositionChanged(PlaybackController sender, TimeCode e)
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
        /// This event's signature does not fit the cached Action fields, so a MethodInvoker closure
        /// re-posts the call with the original arguments.
        /// </summary>
        private void playbackProcessor_CurrentCuePositionsUsedChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate { playbackProcessor_CurrentCuePositionsUsedChanged(sender, e); }));
                return;
            }

            // With a clip in preview, a playlist cue change must not resize the bars; only
            // playlist mode recomputes them.
            if (_previewedMediaItem == null)
            {
                updateProgressTrackMaxValues(null);
            }
        }

        /// <summary>
        /// Follows the same rule as the cue handler: a media change resizes the bars only when
        /// nothing is being previewed.
        /// </summary>
        private void playbackProcessor_CurrentMediaChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate { playbackProcessor_CurrentMediaChanged(sender, e); }));
                return;
            }

            if (null == _previewedMediaItem)
            {
                updateProgressTrackMaxValues(null);
            }
        }
        
        private void playbackProcessor_PreviewCurrentMediaStopMarkReached(PlaybackController sender, TimeCode e)
        {
            if (InvokeRequired)
            {
                this.Invoke(PreviewCurrentMediaStopMarkReached, e);
                return;
            }

            // Looping seeks before playing, so playback restarts at the preview cue-in rather than
            // continuing from the stop mark.
            if (_doLoopPlayback)
            {
                _player.PreviewGotoPosition(_player.PreviewCurrentCueInPos);
                _player.PreviewPlay();
            }
        }
        
        /// <summary>
        /// A null position is ignored. Seconds are formatted with "00.0" plus a trailing ':'; e.g.
        /// 7 seconds gives "07.0:", which becomes "07:0:" when the LfFr25 comparison matches. The
        /// '.' in the format is the culture's decimal separator, so the Replace only changes it
        /// where that separator is '.'.
        /// </summary>
        private void updatePreviewPlayingPosition(TimeCode position)
        {
            if (null == position)
            {
                return;
            }

            // In this branch the text is rebuilt from position.Seconds and '.' characters become
            // ':'. In the other branch the text is rebuilt from position.Seconds.
            if (LfFr25 == new TimeCode(position.FramesInSecond))
            {
                lblPlayingPosSeconds.Text = ((position.Seconds).ToString("00.0") + ":").Replace('.', ':');
            }
            else
            {
                lblPlayingPosSeconds.Text = (position.Seconds).ToString("00.0") + ":";
            }

            // Remaining time is the previewed clip's duration minus the position, and 0 when no
            // clip is previewed; a 30 s clip at 12 s gives 18, shown as "18.0:".
            double remainingSeconds = null != _previewedMediaItem ? _previewedMediaItem.Duration.TotalSeconds - position.Seconds : 0;
            if (LfFr25 == new TimeCode(position.FramesInSecond))
            {
                lblRemainderSeconds.Text = (remainingSeconds.ToString("00.0") + ":").Replace('.', ':');
            }
            else
            {
                lblRemainderSeconds.Text = remainingSeconds.ToString("00.0") + ":";
            }
            
            // At 23.98 fps, frame numbers above 11 are shown minus 12, so frame 15 reads "03" and
            // frame 11 reads "11"; every other rate shows the frame number unchanged.
            switch (position.FramesInSecond)
            {
                case FrameRates.Fps2398:            // 23.98fps
                    lblPlayingPosFrameNo.Text = (position.Frames > 11) ? (position.Frames - 12).ToString("00") : position.Frames.ToString("00");
                    break;
                default:
                    lblPlayingPosFrameNo.Text = position.Frames.ToString("00");
                    break;
            }

            // The remainder frame label is taken from the same position frame number as the
            // playing frame label, not from the remaining time.
            switch (position.FramesInSecond)
            {
                case FrameRates.Fps2398:            // 23.98fps
                    lblRemainderFrameNo.Text = (position.Frames > 11) ? (position.Frames - 12).ToString("00") : position.Frames.ToString("00");
                    break;
                default:
                    lblRemainderFrameNo.Text = position.Frames.ToString("00");
                    break;
            }
        }
        
        /// <summary>
        /// Adds the durations of the playlist items at indexes 0 up to CurrentMediaIndex - 1,
        /// returning 0 at index 0; e.g. items of 12 s and 20 s before index 2 give 32.
        /// </summary>
        private double previousItemsTotalSeconds()
        {
            double total = 0;
            for (int i = 0; i < _model.CurrentMediaIndex; i++)
            {
                total += _model.PlaylistManager[i].Duration.TotalSeconds;
            }
            return total;
        }

        /// <summary>
        /// A null position is ignored. A WinForms ProgressBar throws when Value falls outside
        /// Minimum..Maximum, so the millisecond values written here have to fit within the maximum
        /// set by updateProgressTrackMaxValues.
        /// </summary>
        private void updatePlaylistPosition(TimeCode position)
        {
            if (null == position)
            {
                return;
            }

            switch (position.FramesInSecond)
            {
                case FrameRates.Fps2398:            // 23.98fps
                    {
                        // In the upper half of a 23.98 fps second, the bar gains 1000 ms and the
                        // remaining time loses 1 s; e.g. frame 15 with Milliseconds 400 puts the
                        // bar at 1400.
                        if (position.Frames > 11)
                        {
                            progressBar.Value = position.Milliseconds + 1000;
                            lblPlaylistTime.Text = position.Seconds.ToString("00.0") + ":";
                            // Remaining time is the total duration including outros minus the
                            // playlist position; with 60 s in total and 20 s played this shows
                            // "39.0:" here and "40.0:" in the other branches.
                            lblRemainderSeconds.Text = (((TimeSpan)(_model.PlaylistManager.TotalDurationWithOutros - _player.PlaylistPosition)).TotalSeconds - 1.0).ToString("00.0") + ":";
                            // The position within the current item subtracts the durations of
                            // all items before it, and nothing for the first item. For
                            // example, 30 s into the playlist after a 12 s item shows "18.0:".
                            lblPlayingPosSeconds.Text = (_player.PlaylistPosition.Seconds - previousItemsTotalSeconds()).ToString("00.0") + ":";
                        }
                        else
                        {
                            progressBar.Value = position.Milliseconds;
                            // "00:" rounds to whole seconds followed by a literal colon, and then
                            // a '.' is appended, so 7 seconds reads "07:."; the other 23.98 fps
                            // branch shows one decimal instead.
                            lblPlaylistTime.Text = position.Seconds.ToString("00:") + ".";
                            lblRemainderSeconds.Text = (((TimeSpan)(_model.PlaylistManager.TotalDurationWithOutros - _player.PlaylistPosition)).TotalSeconds).ToString("00.0") + ":";
                            lblPlayingPosSeconds.Text = (_player.PlaylistPosition.Seconds - previousItemsTotalSeconds()).ToString("00.0") + ":";
                        }
                    }
                    break;
                default:
                    progressBar.Value = position.Milliseconds;
                    lblPlaylistTime.Text = position.Seconds.ToString("00:") + ".";
                    lblRemainderSeconds.Text = (((TimeSpan)(_model.PlaylistManager.TotalDurationWithOutros - _player.PlaylistPosition)).TotalSeconds).ToString("00.0") + ":";
                    lblPlayingPosSeconds.Text = (_player.PlaylistPosition.Seconds - previousItemsTotalSeconds()).ToString("00.0") + ":";
                    break;
            }

            switch (position.FramesInSecond)
            {
                case FrameRates.Fps2398:            // 23.98fps
                    // Both frame labels use the same rule as updatePreviewPlayingPosition: at
                    // 23.98 fps, frames above 11 are reduced by 12.
                    lblPlayingPosFrameNo.Text = (position.Frames > 11) ? (position.Frames - 12).ToString("00") : position.Frames.ToString("00");
                    lblRemainderFrameNo.Text = (position.Frames > 11) ? (position.Frames - 12).ToString("00") : position.Frames.ToString("00");
                    break;
                default:
                    lblPlayingPosFrameNo.Text = position.Frames.ToString("00");
                    lblRemainderFrameNo.Text = position.Frames.ToString("00");
                    break;
            }
        }

        /// <summary>
        /// The target speed is the current item's TargetSpeedFactor / 100, or 1.0 with no current
        /// item, and the maximum is the duration in milliseconds times 100 / targetSpeed. A 60 s
        /// item at factor 100 gives 6,000,000; at factor 50 it gives 12,000,000. The chained
        /// assignment keeps both bars on one maximum, which rangeTrackBar1_MouseUp relies on.
        /// </summary>
        private void updateProgressTrackMaxValues(PlaylistClip item)
        {
            double targetSpeed = _model.PlaylistManager.CurrentMediaItem != null ? _model.PlaylistManager.CurrentMediaItem.TargetSpeedFactor / 100.0 : 1.0;
            
            if (_player.IsCommercialBreak)
            {
                // During a commercial break the current item's duration is used, so
                // CurrentMediaItem must be non-null here.
                TimeSpan duration = _model.PlaylistManager.CurrentMediaItem.Duration;
                progressBar.Maximum = rangeTrackBar1.Maximum = (int)(duration.TotalMilliseconds * (100.0 / targetSpeed));
            }
            else
            {
                // While the playlist is Playing or Paused, the current item is used, falling back
                // to the whole playlist; in any other state the previewed clip is used, also
                // falling back to the playlist.
                TimeSpan duration = _player.PlaylistState == KnownPlayerStates.Playing || _player.PlaylistState == KnownPlayerStates.Paused ?
                    (_model.PlaylistManager.CurrentMediaItem == null ? _model.PlaylistManager.TotalDuration : _model.PlaylistManager.CurrentMediaItem.Duration) :
                    /* Preview */ (item != null ? item.Duration : _model.PlaylistManager.TotalDuration);
                progressBar.Maximum = rangeTrackBar1.Maximum = (int)(duration.TotalMilliseconds * (100.0 / targetSpeed));
            }
            showProgressGuidelines();
        }
        #endregion

        #region UI updates

        private void btnJumpToEndMark_Click(object sender, EventArgs e)
        {
            // Seeks the main playlist, not the preview, to the current item's cue-out.
            _player.GotoPosition(_player.CurrentCueOutPos);
        }
		#endregion
        #region Mts event handlers

        /// <summary>
        /// Factors below 99.9 are ignored, so a value of 95 leaves the speed unchanged; higher
        /// factors are applied only if CanSetSpeedFactor accepts them, passing 5000 as the ramp
        /// argument.
        /// </summary>
        private void simpleTrackBarSpeed_ValueChanged(object sender, EventArgs e)
        {
            var speedFactor = simpleTrackBarSpeed.Value.TotalFactor;

            if (99.9 <= speedFactor)
            {
                if (_player.CanSetSpeedFactor(speedFactor))
                {
                    _player.GradualSetCurrentMediaSpeedFactor(speedFactor, 5000);
                }
            }
        }

        /// <summary>
        /// The checkbox state is written to the model first. With no current item, or a factor of
        /// exactly 100, the box is then unchecked, which raises CheckedChanged once more and writes
        /// false back to the model.
        /// </summary>
        private void keepPitchCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _model.CurrentMediaPitchShift = checkBoxKeepPitch.Checked;
            if (_model.PlaylistManager.CurrentMediaItem == null || _model.PlaylistManager.CurrentMediaItem.TargetSpeedFactor == 100.0)
            {
                checkBoxKeepPitch.Checked = false;
            }
        }

        private void rangeTrackBar1_MouseUp(object sender, EventArgs e)
        {
            // Releasing the mouse seeks the playlist to the range start and moves the bar there,
            // which depends on both controls sharing one maximum. The bar counts milliseconds
            // scaled by 100 / targetSpeed (see updateProgressTrackMaxValues); the seek takes seconds.
            double targetSpeed = _model.PlaylistManager.CurrentMediaItem != null ? _model.PlaylistManager.CurrentMediaItem.TargetSpeedFactor / 100.0 : 1.0;
            // At factor 100 a range start of 1,500,000 gives 1,500,000 / 100 / 1000 = 15 s. The
            // progress bar then takes the raw range value, which fits because both bars share one
            // maximum.
            _player.GotoPosition(new TimeCode(rangeTrackBar1.Value.Min / (100.0 / targetSpeed) / 1000.0));
            progressBar.Value = rangeTrackBar1.Value.Min;
        }

        /// <summary>
        /// Preference value 1 realigns the range, and 2 or any other value leaves it as it is.
        /// Realignment is skipped during a commercial break and when there is no current item.
        /// </summary>
        private void rangeTrackBar1_MaximumChanged(object sender, EventArgs e)
        {
            switch (Preferences.StatusRangeTrackbarTickAligning())
            {
                case 1:             // Auto
                if (!_player.IsCommercialBreak)
                {
                    PlaylistClip currentItem = _model.PlaylistManager.CurrentMediaItem;
                    if (currentItem == null)
                    {
                        return;
                    }

                    TimeSpan totalPreMarks = TimeSpan.FromSeconds(0);

                    // Earlier items other than story stamps and outros each add the span between
                    // their cue-in and cue-out, scaled by 100 / factor; e.g. an item cued from 5 s
                    // to 35 s at factor 100 adds 30 s.
                    for (int i = 0; i < _model.CurrentMediaIndex; i++)
                    {
                        if ((KnownListItemTypes.StoryStamp == _model.PlaylistManager[i].Type) || (KnownListItemTypes.Outro == _model.PlaylistManager[i].Type))
                        {
                            continue;
                        }

                        totalPreMarks += TimeSpan.FromMilliseconds((_model.PlaylistManager[i].CueOutPos - _model.PlaylistManager[i].CueInPos).TotalMilliseconds * (100.0 / _model.PlaylistManager[i].TargetSpeedFactor));
                    }
                    // Adds the distance between the current item's stored cue-in and its actual
                    // cue-in, scaled the same way.
                    totalPreMarks += TimeSpan.FromMilliseconds((currentItem.ActualCueInPos - currentItem.CueInPos).TotalMilliseconds * (100.0 / currentItem.TargetSpeedFactor));

                    TimeSpan headingOver = _model.PlaylistManager.TotalDuration - (_previewedMediaItem ?? currentItem).Duration - totalPreMarks;
                    // The range is reset to start at 0, with an end equal to Maximum / 100,000;
                    // e.g. a maximum of 6,000,000 gives an end of 60.
                    rangeTrackBar1.Value = new TrackBarRange(0, (int)(TimeSpan.FromMilliseconds(rangeTrackBar1.Maximum).TotalSeconds / 100));
                    // Because the range start is now 0, the 2 s term is zero and the new maximum
                    // is the clip's milliseconds plus headingOver. That sum is scaled by 100 /
                    // factor only while playing or paused; e.g. 60 s + 10 s at factor 50 gives
                    // 140,000, and 70,000 when stopped.
                    rangeTrackBar1.Maximum = (int)(((_previewedMediaItem ?? currentItem).Duration.TotalMilliseconds - TimeSpan.FromSeconds(2.0 * rangeTrackBar1.Value.Min / 100.0).TotalMilliseconds + headingOver.TotalMilliseconds) * (100.0 / (_model.PlayerStateManager.PlayerState == KnownPlayerStates.Playing || _model.PlayerStateManager.PlayerState == KnownPlayerStates.Paused ? currentItem.TargetSpeedFactor : 100)));
                }
                    break;
                case 2:             // Off
                    break;
            }
        }

        /// <summary>
        /// Calls the stop-mark delegate directly on the UI thread, so with looping on, moving a
        /// thumb restarts preview playback from cue-in; the TimeCode argument is not read by that
        /// handler.
        /// </summary>
        private void rangeTrackBar1_OnThumbChanging(object sender, EventArgs e)
        {
            rateControl.SetTargetPlaybackRate(rangeTrackBar1.Value.TotalPlaybackRate);
            PreviewCurrentMediaStopMarkReached(new TimeCode(rangeTrackBar1.Value.Max));
        }

        private void cueToStartButton_Click(object sender, EventArgs e)
        {
            // Seeks to the actual cue-in, then places the range from that point to 2 s before the
            // actual cue-out, both in milliseconds; this requires a current item.
            _player.GotoPosition(new TimeCode(_model.PlaylistManager.CurrentMediaItem.ActualCueInPos.TotalSeconds));
            rangeTrackBar1.Value = new TrackBarRange((int)_model.PlaylistManager.CurrentMediaItem.ActualCueInPos.TotalMilliseconds, _model.PlaylistManager.CurrentMediaItem.ActualCueOutPos.Minus(new TimeCode(2.0)).TotalMilliseconds);
        }

        private void cueToEndButton_Click(object sender, EventArgs e)
        {
            // The mirror of cue-to-start: it seeks to the actual cue-out, and the range runs from
            // 2 s after cue-in up to cue-out.
            _player.GotoPosition(new TimeCode(_model.PlaylistManager.CurrentMediaItem.ActualCueOutPos.TotalSeconds));
            rangeTrackBar1.Value = new TrackBarRange(_model.PlaylistManager.CurrentMediaItem.ActualCueInPos.Plus(new TimeCode(2.0)).TotalMilliseconds, (int)_model.PlaylistManager.CurrentMediaItem.ActualCueOutPos.TotalMilliseconds);
        }

        private void setCueToStartButton_Click(object sender, EventArgs e)
        {
            // SetCueIn runs before ActualCueInPos is read, so the range start is taken from the
            // item after the mark has moved.
            _model.PlaylistManager.SetCueIn(_player.PlaylistPosition);
            rangeTrackBar1.Value = new TrackBarRange((int)(_model.PlaylistManager.CurrentMediaItem.ActualCueInPos.TotalMilliseconds), 0);
        }

        private void setCueToEndButton_Click(object sender, EventArgs e)
        {
            _model.PlaylistManager.SetCueOut(_player.PlaylistPosition);
            rangeTrackBar1.Value = new TrackBarRange(0, (int)(_model.PlaylistManager.CurrentMediaItem.ActualCueOutPos.TotalMilliseconds));
        }

        private void clearStartMarkButton_Click(object sender, EventArgs e)
        {
            // Reset to zero; converting Maximum through TimeSpan milliseconds returns the same
            // count, so the range spans the whole bar before the maxima are recomputed.
            _model.PlaylistManager.SetCueIn(TimeCode.Zero);
            rangeTrackBar1.Value = new TrackBarRange(0, (int)TimeSpan.FromMilliseconds(rangeTrackBar1.Maximum).TotalMilliseconds);
            updateProgressTrackMaxValues(_previewedMediaItem);
        }

        private void clearEndMarkButton_Click(object sender, EventArgs e)
        {
            // The cue-out is reset to the current item's full duration, which requires a current
            // item.
            _model.PlaylistManager.SetCueOut(_model.PlaylistManager.CurrentMediaItem.Duration);
            rangeTrackBar1.Value = new TrackBarRange(0, (int)TimeSpan.FromMilliseconds(rangeTrackBar1.Maximum).TotalMilliseconds);
            updateProgressTrackMaxValues(_previewedMediaItem);
        }

        private void openAudioMixerButton_Click(object sender, EventArgs e)
        {
            var audioMixerForm = new FormAudioMixer();
            // Modal: the UI thread is blocked here until the mixer window closes.
            audioMixerForm.ShowDialog();
        }
        #endregion
        #region Event propagation

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both cue properties resize the bars for the previewed clip, or for the playlist when
            // none is previewed; any other property name is ignored.
            switch (e.PropertyName)
            {
                case "CurrentCueInPos":
                    updateProgressTrackMaxValues(_previewedMediaItem);
                    break;

                case "CurrentCueOutPos":
                    updateProgressTrackMaxValues(_previewedMediaItem);
                    break;
            }
        }

        /// <summary>
        /// Reapplies the cached icons. The play button follows the lower-cased playlist state:
        /// paused or stopped shows play, playing shows pause, and any other state leaves the image
        /// unchanged.
        /// </summary>
        private void ColorSchemeManager_ColorSchemeApplying(object sender, EventArgs e)
        {
            btnLoop.Image = (Bitmap)_imgButtonDic["LoopButtonIcon"];
            btnStop.Image = (Bitmap)_imgButtonDic["StopButtonIcon"];
            btnPreviousStory.Image = (Bitmap)_imgButtonDic["PreviousStoryButtonIcon"];
            btnJumpToEndMark.Image = (Bitmap)_imgButtonDic["JumpToEndMarkButtonIcon"];
            btnJumpNextStoryStamp.Image = (Bitmap)_imgButtonDic["JumpNextStoryStampButtonIcon"];
            switch (_player.PlaylistState.ToString().ToLowerInvariant())
            {
                case "paused":
                case "stopped":
                    btnPlay.Image = (Bitmap)_imgButtonDic["PlayButtonIcon"];
                    break;
                case "playing":
                    btnPlay.Image = (Bitmap)_imgButtonDic["PauseButtonIcon"];
                    break;
            }
        }
        #endregion

        #region Clean-up
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaching the model and player handlers stops player events from reaching this
            // control after disposal.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_model != null)
                {
                    _model.PropertyChanged -= model_PropertyChanged;
                }

                if (_player != null)
                {
                    _player.PlaylistPositionChanged -= playbackProcessor_PlaylistPositionChanged;
                    _player.CurrentMediaChanged -= playbackProcessor_CurrentMediaChanged;
                    _player.CurrentCuePositionUsedChanged -= playbackProcessor_CurrentCuePositionsUsedChanged;
                    _player.PreviewPlayingPositionChanged -= playbackProcessor_PreviewPlayingPositionChanged;
                    _player.PreviewPlayingStateChanged -= playbackProcessor_PreviewPlayingStateChanged;
                    _player.PreviewedMediaItemChanged -= playbackProcessor_PreviewedMediaItemChanged;
                    _player.PreviewCurrentMediaStopMarkReached -= playbackProcessor_PreviewCurrentMediaStopMarkReached;
                }

                _imgButtonDic.Clear();

            }

            base.Dispose(disposing);
        }
        #endregion
    }
   
}
