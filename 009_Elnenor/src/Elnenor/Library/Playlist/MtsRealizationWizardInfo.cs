using System;
using System.Collections.Generic;
using System.Text;
using Elnenor.Media.Transcode;
using Elnenor.Servers.MPS;
using Elnenor.MAM.Enums;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Class that holds all related variables in realization wizard.
    /// </summary>
    public class MtsRealizationWizardInfo
    {
        /// <summary>
        /// Related variables with realization settings
        /// </summary>
        public RealizationSettings WizardSettings;

        /// <summary>
        /// Variables which are connected mainly to playlist.
        /// </summary>
        public WizardPlaylistInfo PlaylistInfo;

        /// <summary>
        /// Variables which are connected mainly to playout server.
        /// </summary>
        public WizardPlayoutServerInfo PlayoutServerInfo;

        /// <summary>
        /// Prompters chosen for the export. The list starts empty.
        /// </summary>
        public List<CasObject> Prompters;

        /// <summary>
        /// Analyze results will be accumulated here
        /// </summary>
        public WizardAnalyzeResults AnalyzeResults;

        public MLProject Project;

        public CasUser User;

        /// <summary>
        /// Operation status of realization.
        /// </summary>
        public MtsOperationStatus Status;

        /// <summary> /// Operation conclusion. /// </summary>
        public MtsOperationResult Result;

        /// <summary> /// Operation conclusion message. Can be used to store exception info.</summary>
        public string ResultMessage;


        /// <summary>
        /// Constructor.
        /// </summary>
        public MtsRealizationWizardInfo()
        {
            WizardSettings = new RealizationSettings();
            PlaylistInfo = new WizardPlaylistInfo();
            PlayoutServerInfo = new WizardPlayoutServerInfo();
            AnalyzeResults = new WizardAnalyzeResults();
            Prompters = new List<CasObject>();

            // A GUID is generated for every wizard instance, so concurrent wizards never share a
            // realization folder name.
            WizardSettings.NewRealizedPlaylistGUID = System.Guid.NewGuid().ToString();
        }

        #region Inner Classes

        /// <summary>
        /// Class that holds playlist related variables in realization wizard.
        /// </summary>
        public class WizardPlaylistInfo
        {
            /// <summary>
            /// Playlist to realize.
            /// </summary>
            public MtsPlaylist Playlist;

            /// <summary>
            /// Previously realized playlist, if exist.
            /// </summary>
            public MtsPlaylist LastRealizedPlaylist;

            /// <summary>
            /// Duration of playlist.
            /// </summary>
            public CasTimeCode Duration;
            
            /// <summary>
            /// Intended duration of playlist to meet.
            /// Playlist should be updated to meet this duration if wizard is in dynamic realization mode.
            /// </summary>
            public CasTimeCode DurationToMeet;

            /// <summary>
            /// Duration difference between playlist and DurationToMeet value.
            /// If this value is positive more clips should be added to playlist.If it is negative some clips should be removed.
            /// </summary>
            public CasTimeCode DurationDifference;

            /// <summary>
            /// List of items in playlist.
            /// </summary>
            public List<MtsPlaylistItem> Items;

            /// <summary>
            /// List of items which will be analyzed.
            /// In normal mode, this is the same as Items variable. In 
            /// alternative mode, it may not be the same as Items variable. E.g. Video assets are ignored if video is ignored.
            /// </summary>
            public List<MtsPlaylistItem> AnalyzeItems;

            /// <summary>
            /// List of assets. Not each item has a asset. Null asset means it is a gap, silence etc. unusual item.
            /// </summary>
            public List<CasObject> Assets;
            
            /// <summary>
            /// Content collector items that were already prepared before the analysis.
            /// </summary>
            public List<ContentCollectorItem> AlreadyPreparedItems;
        }


        /// <summary>
        /// Class that holds playlist server related variables in realization wizard.
        /// </summary>
        public class WizardPlayoutServerInfo
        {
            /// <summary>
            /// Playout server under consideration.
            /// </summary>
            public MtsPlayoutServer PlayoutServer;

            /// <summary>
            /// Absolute or relative path where playlist will be created and exported to.
            /// </summary>
            public string PlaylistFolder;

            /// <summary>
            /// Absolute or relative path where content will be located and exported to.
            /// ###NOTE: Content folder can be the same as playlist folder
            /// </summary>
            public string ContentFolder;

            /// <summary>
            /// If set to true a folder will be created within which content and playlist files will be exported to
            /// </summary>
            public bool CreateFolderForPlaylist;

            /// <summary>
            /// If set to true content items with matching name will always be overwritten.
            /// </summary>
            public bool OverwriteExistingFiles;

            /// <summary>
            /// Content access type, URI or UNC
            /// </summary>
            public PlayoutContentAccessType ContentAccessType;

            #region Prompter related

            /// <summary>
            /// Transcode profile for video assets.
            /// </summary>
            public MtsTranscodeProfile VideoProfile;

            /// <summary>
            /// Transcode profile for audio assets.
            /// </summary>
            public MtsTranscodeProfile AudioProfile;

            /// <summary>
            /// Transcode profile for image assets.
            /// </summary>
            public MtsTranscodeProfile ImageProfile;
            #endregion
        }


        /// <summary>
        /// Class that holds realization related variables in realization wizard.ms.
        /// </summary>
        public class RealizationSettings
        {
            /// <summary>
            /// Type of playlist file, Yasdi, SONY etc.
            /// </summary>
            public PlaylistFileFormat FileFormat = PlaylistFileFormat.Elnenor_Library_v3;

            /// <summary> /// Text encoding of playlist file. /// </summary>
            public System.Text.Encoding FileEncoding = System.Text.Encoding.GetEncoding(0);

            /// <summary> /// Set to true to schedule playlist.</summary>
            public bool PlayOnSchedule;

            /// <summary />
            public DateTime ScheduleDate;

            /// <summary />
            public CasTimeCode ScheduleTime;

            /// <summary />
            public string PlaylistFolder;

            /// <summary>
            /// File name of the playlist.<br />
            /// </summary>
            public string PlaylistFileName;

            /// <summary>
            /// Absolute path of the created playlist file.
            /// </summary>
            public string CreatedPlaylistFilePath;


            #region Content Server

            /// <summary>
            /// Central content path if CCS is included in system.
            /// Note: This is an UNC path.
            /// </summary>
            public string CentralContentLocation;

            /// <summary>
            /// Contains the local path of the central content.
            /// For UNC path(accessed by UNC) target, the path is UNC. For windows installed server app, this value is the path in its own local drive. 
            /// </summary>
            public string CentContentLocalPath;
            #endregion

            /// <summary>
            /// Playout server content location if it is different from playlist folder
            /// </summary>
            public string ContentLocation;

            /// <summary>
            /// If set to true a folder will be created within content location for only playlist files.
            /// </summary>
            public bool CreateFolderForPlaylist;

            /// <summary>
            /// How content will be accessed. Can be URI or UNC.
            /// </summary>
            public PlayoutContentAccessType ContentAccessType;


            /// <summary>
            /// Tracks to realize. Usually one of the tracks or both tracks of a playlist.
            /// </summary>
            public RealizeTrackOption TracksToRealize;

            /// <summary>
            /// If set to true, realization will be created first and if anything goes wrong while wizard is running, indicated 
            /// existing realization will be returned to its previous state.
            /// ###NOTE: This is generally not a user(GUI client) choice but a setting of the playout server. If playout server settings
            /// prevents deletion of existing realization files, then if new exist, new realization will be created in its own GID folder.
            /// </summary>
            public bool UpdatePreviousRealization;

            #region Variables to be used by MPS

            /// <summary>
            /// Transcode profile for video assets.
            /// </summary>
            public MtsTranscodeProfile VideoProfile;

            /// <summary>
            /// Transcode profile for audio assets.
            /// </summary>
            public MtsTranscodeProfile AudioProfile;

            /// <summary>
            /// Transcode profile for image assets.
            /// </summary>
            public MtsTranscodeProfile ImageProfile;

            /// <summary>
            /// If set to true content items with matching name will always be overwritten.
            /// </summary>
            public bool OverwriteExistingFiles;

            /// <summary> /// If set to true asset metadata will be updated according to playlist item metadata.</summary>
            public bool UpdateClipMetadata;

            /// <summary>If set to true asset IN and OUT times will be updated according to playlist item IN and OUT.</summary>
            public bool UpdateClipInOut;

            /// <summary>
            /// MPS listener which will receive any message/errors while wizard works.
            /// </summary>
            public MPSListener MPSListener;

            /// <summary>
            /// This GUID is set as GUID in realization result object of realized playlist.
            /// If server creates new file this GUID will be the directory name. This helps creation of only one directory
            /// even when multiple wizards are creating realization on remote playout server at the same time.
            /// </summary>
            public string NewRealizedPlaylistGUID;

            /// <summary>
            /// Metadata export is on by default.
            /// </summary>
            public bool ExportMetadata = true;

            #endregion
        }


        /// <summary>
        /// Class that holds analyze related variables.
        /// </summary>
        public class WizardAnalyzeResults
        {
            /// <summary> /// Items with greater duration than FrameRate max duration</summary>
            public List<MtsPlaylistItem> MinMaxTimeItems;

            /// <summary>
            /// List of items that don't have asset, missing assets
            /// </summary>
            public List<MtsPlaylistItem> MissingAssetList;

            /// <summary>
            /// List of items that violates object limitation in database.
            /// </summary>
            public List<MtsPlaylistItem> LimitViolationList;

            /// <summary>
            /// List of items whose storge is not accessible(broken link or inactive storage).
            /// </summary>
            public List<MtsPlaylistItem> InAccessibleSourceList;

            /// <summary>
            /// List of items whose content is accessible(file located and ready to build).
            /// </summary>
            public List<MtsPlaylistItem> AccessibleList;

            /// <summary>
            /// List of items whose media is not online(may reside in nearline or offline).
            /// </summary>
            public List<ContentCollectorItem> NearlineList;

            /// <summary> /// List of items whose media is offline(doesn't reside on any storage).</summary>
            public List<ContentCollectorItem> OfflineList;

            /// <summary> /// List of interclip items.</summary>
            public List<ContentCollectorItem> TranscodeList;

            /// <summary>
            /// List of items whose duration is not valid.
            /// </summary>
            public List<MtsPlaylistItem> InvalidDurationList;

            /// <summary>
            /// List of attachement files with their related data and ready for build items.
            /// </summary>
            public List<AttachmentFileItem> AttachmentItems;

            /// <summary>
            /// Records of the searches for target files on the playout server.
            /// </summary>
            public List<TargetFileSearchRecord> TargetFileSearchResults;

            /// <summary>
            /// Content items that are ready to build.
            /// </summary>
            public List<ContentCollectorItem> ReadyList;
        }
        #endregion
    }


   

}
