using System;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;
using Items;

namespace Data
{
    /// <summary>
    /// The controller tells the services that follow the playout (the MOS device, the as-run log)
    /// through the event hub which item is on air: when an item starts playing, LabeledValue and
    /// StartCue (at the time code it starts from); when it stops or another is loaded, EndCue (at
    /// the last time code shown) and PlaylistNavigator (the item that left, the item now cued).
    /// A pause keeps the item on air.
    /// </summary>
    internal partial class PlaybackController
    {
        private readonly IEventHub eventHub = ServiceLocator.GetService<IEventHub>();
        private PlaylistClip onAir;
        private TimeCode onAirPosition;

        private void OnProgramStateChanged(PlayerState state)
        {
            if (state == PlayerState.Playing && onAir == null && CurrentClip != null)
            {
                onAir = CurrentClip;
                onAirPosition = CurrentPosition;
                eventHub.Publish(new LabeledValue(onAir) { Timestamp = DateTime.Now });
                eventHub.Publish(new StartCue(onAir, onAirPosition) { Timestamp = DateTime.Now });
            }
            else if ((state == PlayerState.Stopped || state == PlayerState.NotReady) && onAir != null)
            {
                var left = onAir;
                onAir = null;
                // Stopped, the engine still shows the frame it stopped at; loading another clip
                // has cleared it already.
                var at = state == PlayerState.Stopped ? CurrentPosition : onAirPosition;
                eventHub.Publish(new EndCue(left, at) { Timestamp = DateTime.Now });
                var cued = currentIndex >= 0 && currentIndex < items.Count ? items[currentIndex] : null;
                eventHub.Publish(new PlaylistNavigator(this, left, cued) { Timestamp = DateTime.Now });
            }
        }

        private void OnProgramPositionChanged(TimeCode position)
        {
            if (onAir != null && CurrentClip == onAir)
                onAirPosition = position;
        }
    }
}
