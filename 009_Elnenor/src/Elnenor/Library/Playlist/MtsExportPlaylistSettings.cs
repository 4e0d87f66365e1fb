using System;
using System.Text;
using Elnenor.Library.Enums;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Plain fields with no validation; Export rewrites FilePath's extension and, unless
    /// OverridePlaylistSettings is set, the schedule fields.
    /// </summary>
    public class MtsExportPlaylistSettings
    {
        /// <summary>
        /// Whether to override the playlist settings with the export setting or not.
        /// </summary>
        public bool OverridePlaylistSettings;

        /// <summary>
        /// Whether the playlist has to trigered automatically at schedule time.
        /// </summary>
        public bool PlayOnSchedule;

        /// <summary>
        /// Gets or sets the scheduled date this playlist is going to be played.
        /// </summary>
        public DateTime ScheduleDate;

        /// <summary>
        /// Gets or sets the time this playlist is going to be played (on schedule date).
        /// </summary>
        public CasTimeCode ScheduleTime;
        
        /// <summary>
        /// Without a caller choice only the video track is written.
        /// </summary>
        public RealizeTrackOption TracksToWrite = RealizeTrackOption.VideoTrack;
       
        public bool ExportMetadata;
       
        public string FilePath;
        
        public bool Async;

        /// <summary>
        /// Used when doing automatic exporting and segment devision
        /// </summary>
        public string CentContLocationUNC;
        /// <summary>
        /// Used when doing automatic exporting and segment devision
        /// </summary>
        public string CentContLocationLocal;
        /// <summary>
        /// Used when doing automatic exporting and segment devision
        /// </summary>
        public string RealizedPlaylistGUID;

        //Encoding that should be used when writing the playlist file
        public bool UseDefaultEncoding;
        public Encoding FileEncoding;

        public bool AlwaysGeneratePlaylistId = true;

        public MtsExportPlaylistSettings Clone()
        {
            // MemberwiseClone is shallow: strings and FileEncoding are shared with the original.
            MtsExportPlaylistSettings newSettings = (MtsExportPlaylistSettings)this.MemberwiseClone();

            if (newSettings.ScheduleTime != null){
                // ScheduleTime is rebuilt so changing the copy's time code leaves the original
                // untouched.
                newSettings.ScheduleTime = new CasTimeCode(newSettings.ScheduleTime.Ticks, newSettings.ScheduleTime.FrameRate);
            }
            
            return newSettings;
        }
    }
}
