using Data;
using Elnenor.Player.Project;
using Net;
using Elnenor.Player.Services;

namespace Elnenor.Player.Operations.Playback
{
    /// <summary>
    /// The playout operations the remote commands run on the Player's playlist (the named
    /// operations of the menus are IOperationManager's).
    /// </summary>
    public interface IPlayoutOperationManager
    {
        /// <summary>
        /// Runs the operation at once, on the caller's thread.
        /// </summary>
        void EnterOperation(PlaybackOperation operation);

        void Play();

        void Pause();

        void GoToStart();

        void GoToEnd();

        void ForwardFrame();

        void BackwardFrame();

        /// <summary>
        /// Cues the item at the index, stopped at its in point; false when there is none.
        /// </summary>
        bool JumpTo(int index);

        /// <summary>
        /// Moves the clip of the id to the index; false when no clip has that id.
        /// </summary>
        bool MoveClip(string clipId, int index);
    }

    /// <summary>
    /// An operation on the playback controller.
    /// </summary>
    public abstract class PlaybackOperation
    {
        internal abstract void Run(PlaybackController controller);
    }

    public class StopPlaybackOperation : PlaybackOperation
    {
        internal override void Run(PlaybackController controller)
        {
            controller.Stop();
        }
    }

    /// <summary>
    /// Plays the current clip at the rate (1 the normal speed); a rate the controller cannot
    /// take fails, and the operation tells so.
    /// </summary>
    public class ShiftClipPlaybackOperation : PlaybackOperation
    {
        private readonly double rate;

        public ShiftClipPlaybackOperation(double rate)
        {
            this.rate = rate;
        }

        public bool Success { get; private set; }

        internal override void Run(PlaybackController controller)
        {
            Success = controller.CanSetSpeedFactor(rate * 100);
            if (Success)
                controller.GradualSetCurrentMediaSpeedFactor(rate * 100, 0);
        }
    }

    /// <summary>
    /// Sets the output format of the current rundown; without a rundown it fails and says why.
    /// </summary>
    public class SetOutputFormatOperation : PlaybackOperation
    {
        public string FormatName { get; set; }

        public bool Success { get; private set; }

        public string ErrorMessage { get; private set; }

        internal override void Run(PlaybackController controller)
        {
            var rundown = ServiceLocator.GetService<IProjectManager>().GetCurrentRundown();
            Success = rundown != null;
            if (!Success)
            {
                ErrorMessage = "There is no rundown to set the output format of";
                return;
            }
            var settings = rundown.GetOutputSettings() ?? new ProjectOutputSettings();
            settings.VideoFormatName = FormatName;
            rundown.SetOutputSettings(settings);
        }
    }

    internal class PlayoutOperationManager : IPlayoutOperationManager
    {
        private PlaybackController Controller
        {
            get { return ServiceLocator.GetService<PlaybackController>(); }
        }

        public void EnterOperation(PlaybackOperation operation)
        {
            operation.Run(Controller);
        }

        public void Play()
        {
            Controller.Play();
        }

        public void Pause()
        {
            Controller.Pause();
        }

        public void GoToStart()
        {
            JumpTo(0);
        }

        public void GoToEnd()
        {
            var controller = Controller;
            if (JumpTo(controller.Items.Count - 1))
                controller.GotoPosition(controller.CurrentCueOutPos);
        }

        public void ForwardFrame()
        {
            var controller = Controller;
            controller.GotoPosition(controller.CurrentPosition + new TimeCode(1L, controller.CurrentPosition.FrameRate));
        }

        public void BackwardFrame()
        {
            var controller = Controller;
            controller.GotoPosition(controller.CurrentPosition - new TimeCode(1L, controller.CurrentPosition.FrameRate));
        }

        public bool JumpTo(int index)
        {
            return Controller.Cue(index);
        }

        public bool MoveClip(string clipId, int index)
        {
            int from = Controller.Items.FindIndex(item => item.ID == clipId);
            return from >= 0 && ServiceLocator.GetService<IPlaylistViewModel>().MoveItem(from, index);
        }
    }
}
