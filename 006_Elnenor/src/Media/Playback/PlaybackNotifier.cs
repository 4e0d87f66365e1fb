/*
 * Implements IDisplayCommands: frames arrive through ShowFrame, GetIsEnabled returns true
 * unconditionally, and a VU meter view model is kept in a field.
 */
namespace Media.Playback
{
    using global::Elnenor.Player.VuMeter;
    using global::Display.Commands;
    using global::Elnenor.Player.Frames;
    using System.Runtime.CompilerServices;

    internal class PlaybackNotifier : IDisplayCommands
    {
        private IVuMeterViewModel vuMeterViewModel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsEnabled()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlaybackNotifier()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowFrame(FrameSource frame)
        {}
    }
}
