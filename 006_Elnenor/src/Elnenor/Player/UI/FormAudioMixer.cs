using System.Windows.Forms;
using Data;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.Localization;
using Elnenor.Player.Services;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The audio channel mix of the clip on the program output: the clip's own mix, or a new one
    /// routing each of the clip's audio channels to the output of the same number, which the clip
    /// then keeps. OK applies
    /// the mix to the output at once.
    /// </summary>
    internal class FormAudioMixer : FrmAudioChannelMixSettings
    {
        private readonly AudioMixerSettings mix;

        public FormAudioMixer() : this(CurrentMix())
        {
        }

        private FormAudioMixer(AudioMixerSettings mix) : base(mix, ServiceLocator.GetService<IMultiLanguageProvider>())
        {
            this.mix = mix;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                ServiceLocator.GetService<PlaybackController>().GetPlaybackEngine().UpdateMixerSettings(mix);
            base.OnFormClosed(e);
        }

        private static AudioMixerSettings CurrentMix()
        {
            var clip = ServiceLocator.GetService<PlaybackController>().CurrentClip;
            var mix = clip != null && clip.MixerSettings != null ? clip.MixerSettings : new AudioMixerSettings();
            if (mix.MixerInputArray == null)
            {
                var details = clip != null ? clip.GetMediaDetails() : null;
                int inputs = details != null && details.AudioChannelCount > 0 ? details.AudioChannelCount : mix.ConfigChannelCount;
                mix.MixerInputArray = new AudioMixerInput[inputs];
                for (int i = 0; i < mix.MixerInputArray.Length; i++)
                    mix.MixerInputArray[i] = new AudioMixerInput { OutputSwitch = 1 << i };
            }
            if (clip != null)
                clip.MixerSettings = mix;
            return mix;
        }
    }
}
