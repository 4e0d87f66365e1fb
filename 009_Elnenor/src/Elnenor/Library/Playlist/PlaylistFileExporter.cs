using System;
using System.Data;
using System.Text;
using Elnenor.Library.Enums;
using System.IO;
using PridaRex.Playlist.File_Exporters;
using Elnenor.Library.Playlist.ElnenorPlayer;
using Elnenor.MAM.Enums;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Base for the per-format writers: Export prepares ExportSettings and Playlist, then the
    /// derived WritePlaylistFile produces the file.
    /// </summary>
    public abstract class PlaylistFileExporter
    {
        #region Data Members

        private PlaylistFileFormat m_FileFormat;
        private MtsOperationResult m_ExportResult;
        private MtsOperationStatus m_ExportStatus;
        private int m_PercentCompleted;
        private MtsExportPlaylistSettings m_ExportSettings;
        private MtsPlaylist m_Playlist;
        private double m_FrameRate = 25.0;

        #endregion

        #region Constructor

        protected PlaylistFileExporter() { }

        #endregion

        #region Events

        public event EventHandler ExportPercentChanged;
        public event EventHandler StatusChanged;
        #endregion

        #region Properties

        public PlaylistFileFormat TargetFileFormat
        {
            get { return m_FileFormat; }
            protected set { m_FileFormat = value; }
        }
        /// <summary>
        /// ExportSettings is null until Export assigns it, so this and TargetFilePath need an
        /// export to have started.
        /// </summary>
        public RealizeTrackOption TracksToWrite
        {
            get { return this.ExportSettings.TracksToWrite; }
            set { this.ExportSettings.TracksToWrite = value; }
        }
        public string TargetFilePath
        {
            get { return this.ExportSettings.FilePath; }
            protected set { this.ExportSettings.FilePath = value; }
        }
        public double FrameRate
        {
            get
            {
                return m_FrameRate;
            }
            set
            {
                m_FrameRate = value;
            }
        }
        /// <summary>
        /// The operating status/result of the exporting operation (Succeded , Failed)
        /// </summary>
        public MtsOperationResult ExportResult
        {
            get { return m_ExportResult; }
            protected set { m_ExportResult = value; }
        }
        /// <summary>
        /// To PLayout flag that lets you have access to the status (not started, Running, Finished)
        /// </summary>
        public MtsOperationStatus ExportStatus
        {
            get { return m_ExportStatus; }
            protected set { m_ExportStatus = value; }
        }
        /// <summary>
        /// Gets the percent completed for the export operation
        /// </summary>
        public int PercentCompleted
        {
            get { return m_PercentCompleted; }
        }
        protected MtsExportPlaylistSettings ExportSettings
        {
            get { return this.m_ExportSettings; }
            set { this.m_ExportSettings = value; }
        }
        protected MtsPlaylist Playlist
        {
            get { return this.m_Playlist; }
            set { this.m_Playlist = value; }
        }
        public static DataTable GetFileFormats(bool includeUnknown)
        {
            DataTable formats = new DataTable("Playlist File Formats");
            formats.Columns.Add("Type", typeof(PlaylistFileFormat));
            formats.Columns.Add("Name", typeof(string));

            foreach (PlaylistFileFormat value in Enum.GetValues(typeof(PlaylistFileFormat)))
            {
                // Unknown is listed only when includeUnknown is true.
                if (value != PlaylistFileFormat.Unknown || includeUnknown)
                {
                    // AirBox_v3 is never listed, though GetFileExporter still builds a writer for
                    // it.
                    if (value != PlaylistFileFormat.AirBox_v3)
                    {
                    DataRow newRow = formats.NewRow();
                    newRow["Type"] = value;
                    // Display names swap underscores for spaces, e.g. Windows_Media_Player_v1
                    // becomes "Windows Media Player v1".
                    newRow["Name"] = value.ToString().Replace('_', ' ');
                    formats.Rows.Add(newRow);
                    }
                }
            }

            return formats;
        }
        /// <summary>
        /// Each call returns a new writer; the two FinalCutPro_v7 formats share one class and
        /// differ only in the target operating system.
        /// </summary>
        public static PlaylistFileExporter GetFileExporter(PlaylistFileFormat format)
        {
            PlaylistFileExporter exporter = null;

            switch (format)
            {
                case PlaylistFileFormat.AirBox_v3:
                    exporter = new ObmenoAirboxFileExporter_v3();
                    break;
                case PlaylistFileFormat.Elnenor_Library_v3:
                    exporter = new MtsMLPlaylistFileExporter_v3();
                    break;
                case PlaylistFileFormat.AirBox_v4_Ply:
                    exporter = new MtsAirboxFileExporter_v4_Ply();
                    break;
                case PlaylistFileFormat.AirBox_v4_XML:
                    exporter = new MtsAirboxFileExporter_v4_Xml();
                    break;
                case PlaylistFileFormat.FinalCutPro_v4_XML:
                    exporter = new ObmenoFinalCutProFileExporter_v4_XML();
                    break;
                case PlaylistFileFormat.Windows_Media_Player_v1:
                    exporter = new MtsWPLFileExporter_v1();
                    break;
                case PlaylistFileFormat.Vegas_Pro:
                    exporter = new MtsSonyVegasProFileExporter();
                    break;
                case PlaylistFileFormat.Aveco_Astra:
                    exporter = new MtsAvecoAstraFileExporter();
                    break;
                case PlaylistFileFormat.Master_Play:
                    exporter = new ObmenoMasterPlayOnAir();
                    break;
                case PlaylistFileFormat.Darim_Air:
                    exporter = new MtsDarimAir();
                    break;
                case PlaylistFileFormat.Darim_Airx:
                    exporter = new MtsDarimAirx();
                    break;
                case PlaylistFileFormat.Magic_Soft:
                    exporter = new ObmenoMagicSoft();
                    break;
                case PlaylistFileFormat.SoftLab_XML:
                    exporter = new MtsSoftlabPlayoutXML();
                    break;
             
                case PlaylistFileFormat.SNews:
                    exporter = new MtsSNewsFileExporter();
                    break;

                case PlaylistFileFormat.AirBox_Production_Ply:
                    exporter = new MtsAirBoxProductionFileExporter_Ply();
                    break;
                case PlaylistFileFormat.FinalCutPro_v7_XML:
                    exporter = new MtsFinalCutPro7FileExporter(FinalCutProFileExportOperatingSystem.WINDOWS);
                    break;
                case PlaylistFileFormat.FinalCutPro_v7_XML_for_MAC:
                    exporter = new MtsFinalCutPro7FileExporter(FinalCutProFileExportOperatingSystem.MAC);
                    break;
                case PlaylistFileFormat.FinalCutPro_vX_XML:
                    exporter = new MtsFinalCutProXFileExporter();
                    break;
                case PlaylistFileFormat.Pebble_Beach_XML:
                    exporter = new MtsPebbleBeachFileExporter();
                    break;
                    case PlaylistFileFormat.VectorBox: 
                        exporter = new ObmenoVectorBoxFileExporter();
                        break;
                case PlaylistFileFormat.Elnenor_Player:
                    exporter = new MtsElnenorPlayerFileExporter();
                    break; 
            }

            // Null for any format without a case, Unknown included.
            return exporter;
        }

        #endregion

        #region Abstract Properties

        public abstract string DefaultExtension { get; }

        #endregion

        #region Abstract Methods

        public abstract void Pause();
        public abstract void Stop();
        public abstract void Cancel();

        /// <summary>
        /// Returns false on failure; Export then reports Failed rather than throwing.
        /// </summary>
        protected abstract bool WritePlaylistFile();

        #endregion

        #region Methods
        protected void OnExportPercentChanged()
        {
            if (this.ExportPercentChanged != null)
                this.ExportPercentChanged(this, EventArgs.Empty);
        }
        protected void OnStatusChanged()
        {
            if (this.StatusChanged != null)
                this.StatusChanged(this, EventArgs.Empty);
        }
        protected int GetTotalFrames(long timeTicks)
        {
            // Frames are seconds times FrameRate, truncated by the int cast: 2.5 s at 25 fps is
            // 62.5, giving 62.
            return (int)(TimeSpan.FromTicks(timeTicks).TotalSeconds * this.FrameRate);
        }
        protected void ResetOperationValues()
        {
            this.ExportResult = MtsOperationResult.NotSet;
            this.ExportStatus = MtsOperationStatus.NotStarted;
        }

        protected void WriteWithThread()
        {
            throw new NotImplementedException("MtsPlaylistFileExporter.WriteWithThread is not implemented");
        }

        /// <summary>
        /// Builds settings with metadata export on; a null encoding selects the system default.
        /// </summary>
        public void Export(MtsPlaylist plist, string filePath, System.Text.Encoding enc, bool async)
        {
            MtsExportPlaylistSettings settings = new MtsExportPlaylistSettings();
            settings.ExportMetadata = true;
            settings.FilePath = filePath;
            settings.Async = async;
            if (enc != null)
            {
                settings.UseDefaultEncoding = false;
                settings.FileEncoding = enc;
            }
            else
            {
                // Code page 0 gives the system's default ANSI encoding on .NET Framework.
                settings.FileEncoding = System.Text.Encoding.GetEncoding(0);
            }
            // Only this overload copies the frame rate from the playlist; calling the settings
            // overload directly keeps the current FrameRate, 25 by default.
            FrameRate = plist.FrameRate;
            Export(plist, settings);
        }
        public void Export(MtsPlaylist plist, MtsExportPlaylistSettings settings)
        {
            this.ExportStatus = MtsOperationStatus.Running;
            this.OnStatusChanged();

            // The caller's settings object is stored, not copied, so the extension change and
            // schedule values below are written back into it. Its FilePath gets DefaultExtension,
            // e.g. "list.txt" becomes "list.xml" for an "xml" writer.
            this.ExportSettings = settings;
            this.ResetOperationValues();

            //Make sure we are having the correct extensionne for the selected format
            this.TargetFilePath = Path.ChangeExtension(this.TargetFilePath, this.DefaultExtension);

            this.Playlist = plist;

            //Unlink settings and playlist
            if (!this.ExportSettings.OverridePlaylistSettings)
            {
                // Unless overriding, the playlist's schedule replaces whatever the settings held,
                // so the writer finds the playlist's values in ExportSettings.
                this.ExportSettings.PlayOnSchedule = Playlist.PlayOnSchedule;
                this.ExportSettings.ScheduleDate = Playlist.ScheduleDate;
                this.ExportSettings.ScheduleTime = Playlist.ScheduleTime;
            }

            if (ExportSettings.Async)
            {
                WriteWithThread();
            }
            else
            {
                // A false return marks the export Failed and Finished and skips the action log.
                if (!this.WritePlaylistFile())
                {
                    this.ExportResult = MtsOperationResult.Failed;
                    this.ExportStatus = MtsOperationStatus.Finished;
                    this.OnStatusChanged();

                    return;
                }

                this.ExportResult = MtsOperationResult.Succeded;
            }

            // OwnerProject must be set; with no current user the action is recorded with a null
            // user ID.
            string userID = this.Playlist.OwnerProject.CurrentUser != null ? this.Playlist.OwnerProject.CurrentUser.UserID : null;
            // Reached only after a successful synchronous write or the async branch; a failed
            // write returns earlier and leaves no action record. The format logged is
            // m_FileFormat, filled through TargetFileFormat's protected setter.
            this.Playlist.OwnerProject.Database.AddAction(CasActionGroup.Plist, this.Playlist.ObjectName, CasActionType.PlaylistExport, "File Path:'" + TargetFilePath + "', Format:" + this.m_FileFormat.ToString(), Playlist.ObjectID, userID);
            this.ExportStatus = MtsOperationStatus.Finished;
            this.OnStatusChanged();
        }

        #endregion
    }
}
