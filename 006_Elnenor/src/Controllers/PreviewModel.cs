using Contracts;
using Data;
using Elnenor.Player;
using Elnenor.Player.Engine.Audio;
using Items;

namespace Controllers
{
    /// <summary>
    /// What the preview control shows and edits: the previewed clip (the current media), its cue
    /// points and position, its audio mix, and whether it is the clip on the program output. A
    /// changed cue point is told as "CurrentMediaCueInPos" or "CurrentMediaCueOutPos".
    /// </summary>
    internal class PreviewModel : ObservableModel
    {
        private readonly PlaybackController controller;
        private readonly AudioMixerSettings defaultMix = new AudioMixerSettings();

        public PreviewModel(PlaybackController controller)
        {
            this.controller = controller;
            MediaPreview = new MediaPreview(controller);
        }

        public MediaPreview MediaPreview { get; }

        public PlaylistClip CurrentMedia
        {
            get { return controller.PreviewedMediaItem; }
        }

        public bool Previewing
        {
            get { return MediaPreview.IsPreviewing; }
        }

        public bool IsProgramClip
        {
            get { return CurrentMedia != null && CurrentMedia == controller.CurrentClip; }
        }

        /// <summary>
        /// The previewed clip's mix, the default mix without one.
        /// </summary>
        public AudioMixerSettings AudioMixer
        {
            get { return CurrentMedia != null && CurrentMedia.MixerSettings != null ? CurrentMedia.MixerSettings : defaultMix; }
        }

        public bool CurrentMediaPitchShift { get; set; }

        public TimeCode CurrentMediaCueInPos
        {
            set
            {
                if (CurrentMedia == null)
                    return;
                CurrentMedia.SetRange(value, CurrentMedia.OutTime);
                MediaPreview.CueInPosition = value;
                OnPropertyChanged("CurrentMediaCueInPos");
            }
        }

        public TimeCode CurrentMediaCueOutPos
        {
            set
            {
                if (CurrentMedia == null)
                    return;
                CurrentMedia.SetRange(CurrentMedia.InTime, value);
                MediaPreview.CueOutPosition = value;
                OnPropertyChanged("CurrentMediaCueOutPos");
            }
        }

        public TimeCode CurrentMediaPosition
        {
            set { MediaPreview.Position = value; }
        }
    }
}
