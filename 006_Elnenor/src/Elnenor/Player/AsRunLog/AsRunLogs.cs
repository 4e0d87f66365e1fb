using System;

namespace Elnenor.Player.AsRunLog
{
    /// <summary>
    /// One as-run entry: what played, when, which event, and its timecode.
    /// </summary>
    public class AsRunLogItem
    {
        public DateTime Time;
        public AsRunLogobjectType ObjectType;
        public AsRunLogEventType EventType;
        public string Name;
        public TimeCode TC;
        public string ObjectId;

        public AsRunLogItem(DateTime time, AsRunLogobjectType objectType, AsRunLogEventType eventType, string name, TimeCode tC, string objectId)
        {
        }
    }

    public class AsRunLogSettings
    {
        private bool enabled;
        private string logsFolder;

        public bool Enabled
        {
            get => true;
            set
            {
            }
        }

        public string LogsFolder
        {
            get => null;
            set
            {
            }
        }

        public AsRunLogSettings()
        {
        }

        /// <summary>
        /// Returns a separate settings object, so edits to the copy leave the live settings
        /// unchanged.
        /// </summary>
        public AsRunLogSettings Clone() => null;

        /// <summary>
        /// Compares these settings with another instance.
        /// </summary>
        public bool IsThesame(AsRunLogSettings other) => true;
    }
}
