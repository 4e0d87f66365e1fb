/*
 * Data types for the as-run log. Each entry records when a clip went on air or left it, plus its
 * kind, event, name, time code and id. The settings switch logging on and name the folder the day
 * files go to.
 */
using System;

namespace Elnenor.Player.AsRunLog
{
    public class AsRunLogItem
    {
        public DateTime Time;
        public AsRunLogobjectType ObjectType;
        public AsRunLogEventType EventType;
        public string Name;
        /// <summary>
        /// Null when the entry came from a node that is neither a start nor an end cue; the written
        /// line then has an empty time code column.
        /// </summary>
        public TimeCode TC;
        public string ObjectId;

        public AsRunLogItem(DateTime time, AsRunLogobjectType objectType, AsRunLogEventType eventType, string name, TimeCode tC, string objectId)
        {
            Time = time;
            ObjectType = objectType;
            EventType = eventType;
            Name = name;
            TC = tC;
            ObjectId = objectId;
        }
    }

    public class AsRunLogSettings
    {
        private bool enabled;
        private string logsFolder;

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
            }
        }

        public string LogsFolder
        {
            get => logsFolder;
            set
            {
                logsFolder = value;
            }
        }

        /// <summary>
        /// Enabled, writing to the AsRunLogs folder beside the program.
        /// </summary>
        public AsRunLogSettings()
        {
            enabled = true;
            // BaseDirectory is the application's base folder, so logs go beside the program unless
            // LogsFolder is reassigned.
            logsFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AsRunLogs");
        }

        public AsRunLogSettings Clone() => null;

        public bool IsThesame(AsRunLogSettings other) => true;
    }
}
