namespace Elnenor.Player.RemoteControl.WebAPI
{
    /// <summary>
    /// The names of the events the remote clients are sent (NotificationEventInfo.Name).
    /// </summary>
    public static class APIConstants
    {
        public const string EVENT_SHOTBOX_CONTENT_CHANGED = "ShotboxContentChanged";
        public const string EVENT_SHOT_ITEM_CONTENT_CHANGED = "ShotItemContentChanged";
        public const string EVENT_SHOT_ITEM_SELECTION_CHANGED = "ShotItemSelectionChanged";
        public const string EVENT_POSITION_COUNTER_STATE_CHANGED = "PositionCounterStateChanged";
        public const string EVENT_POSITION_TIMECODE_DISPLAY_CHANGED = "PositionTimeCodeDisplayChanged";
        public const string EVENT_POSITION_PLAYED_CLIP_CHANGED = "PositionPlayedClipChanged";
        public const string EVENT_POSITION_REMAINING_TIME_CHANGED = "PositionRemainingTimeChanged";
        public const string EVENT_PLAYLIST_UPDATED = "PlaylistUpdated";
    }

    /// <summary>
    /// Values as the remote clients are sent them.
    /// </summary>
    public static class WebAPIDataSerializationHelper
    {
        /// <summary>
        /// A time as its timecode text and whether it counts drop frames.
        /// </summary>
        public static object SerializeTimeAndBool(TimeCode time)
        {
            return new { Time = time.ToString(), IsDropFrame = time.DropFrame };
        }
    }
}
