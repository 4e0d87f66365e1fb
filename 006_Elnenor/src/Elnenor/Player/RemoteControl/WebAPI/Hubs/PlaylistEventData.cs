/*
 * Defines the data objects that describe playlist events: a base class holding a playlist's ID and
 * display name, and subclasses that either mark the kind of event by their type alone or add one
 * string such as state, rate, output format, device or total duration. Every class except
 * CurrentProjectChangedEventData has an empty constructor for filling through the setters, and an
 * internal constructor that copies ID and name from a ProjectOutputItem. That constructor never
 * sets a subclass's extra string, so the caller must assign it.
 */
using ProjectOutput;

namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    public class PlaylistEventData
    {
        private string playlistID;
        private string name;

        public string PlaylistID
        {
            get { return playlistID; }
            set { playlistID = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public PlaylistEventData()
        {

        }

        /// <summary>
        /// Copies the rundown's ID and Name as they are at the moment of construction.
        /// </summary>
        internal PlaylistEventData(ProjectOutputItem rundown)
        {
            playlistID = rundown.ID;
            name = rundown.Name;
            // A null or empty Name falls back to ObjectName, so a rundown with Name "" and
            // ObjectName "Rundown1" reports Name "Rundown1".
            if (string.IsNullOrEmpty(name))
            {
                name = rundown.ObjectName;
            }
        }
    }

    /// <summary>
    /// Adds no data; the type itself tells a cleared playlist apart from the other events.
    /// </summary>
    public class PlaylistClearedEventData : PlaylistEventData
    {
        public PlaylistClearedEventData()
        {
        }

        internal PlaylistClearedEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }

    /// <summary>
    /// Stands apart from the playlist classes: it has no rundown constructor, so ProjectName is
    /// null until set.
    /// </summary>
    public class CurrentProjectChangedEventData
    {
        private string projectName;
        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; }
        }

        public CurrentProjectChangedEventData()
        {

        }
    }

    public class PlaylistTotalDurationEventData : PlaylistEventData
    {
        /// <summary>
        /// Kept as a string in whatever form the caller assigns; null after the rundown
        /// constructor.
        /// </summary>
        private string totalDuration;
        public string TotalDuration
        {
            get { return totalDuration; }
            set { totalDuration = value; }
        }

        public PlaylistTotalDurationEventData()
        {
        }

        internal PlaylistTotalDurationEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }

    public class PlaylistStateEventData : PlaylistEventData
    {
        /// <summary>
        /// Null after the rundown constructor until the caller sets it.
        /// </summary>
        private string state;
        public string State
        {
            get { return state; }
            set { state = value; }
        }

        public PlaylistStateEventData()
        {
        }

        internal PlaylistStateEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }

    public class PlaylistRateEventData : PlaylistEventData
    {
        /// <summary>
        /// Sent as text, not a number; null until assigned.
        /// </summary>
        private string rate;
        public string Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        public PlaylistRateEventData()
        {
        }

        internal PlaylistRateEventData(ProjectOutputItem rundown) : base(rundown)
        {

        }

    }

    public class PlaylistOutputFormatEventData : PlaylistEventData
    {
        private string format;
        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        public PlaylistOutputFormatEventData()
        {

        }

        internal PlaylistOutputFormatEventData(ProjectOutputItem rundown) :  base(rundown)
        {
        }
    }

    public class PlaylistRendererEventData : PlaylistEventData
    {
        /// <summary>
        /// Null after the rundown constructor until the caller sets it.
        /// </summary>
        private string device;

        public string Device
        {
            get { return device; }
            set { device = value; }
        }

        public PlaylistRendererEventData()
        {
        }

        internal PlaylistRendererEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }

    /// <summary>
    /// Like the cleared, removed and renamed classes, this adds nothing to the base fields.
    /// </summary>
    public class PlaylistAddedEventData : PlaylistEventData
    {
        public PlaylistAddedEventData()
        {

        }

        internal PlaylistAddedEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }

    public class PlaylistRemovedEventData : PlaylistEventData
    {
        public PlaylistRemovedEventData()
        {

        }

        internal PlaylistRemovedEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }

    public class PlaylistRenamedEventData : PlaylistEventData
    {
        public PlaylistRenamedEventData()
        {

        }

        /// <summary>
        /// Name is read from the rundown when this is built, so constructing after the rename
        /// yields the new name.
        /// </summary>
        internal PlaylistRenamedEventData(ProjectOutputItem rundown) : base(rundown)
        {
        }
    }
}
