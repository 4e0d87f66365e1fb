using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Servers.MPS;
using MI2Settings;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// One transcode request as TranscodeHelper sends it to the processing server (directly or
    /// through the archive server): the profile and overlay for each asset kind, what happens to
    /// the result (a new asset, an attachment, a new source or proxy), where it goes, and when the
    /// server's job expires.
    /// </summary>
    public class MtsTranscodeSettings
    {
        public MtsTranscodeSettings()
        {
            AssetCreation = AssetCreationMode.CreateNew;
            TrimMode = MtsTrimMode.NoTrim;
            MPSJobExpireDate = DateTime.MaxValue;
        }

        // profiles and overlays by asset kind
        public MtsTranscodeProfile VideoProfile { get; set; }
        public MtsTranscodeProfile AudioProfile { get; set; }
        public MtsTranscodeProfile ImageProfile { get; set; }
        public MtsTranscodeProfile SequenceProfile { get; set; }
        public MtsOverlaySettings OverlayPreset { get; set; }
        public MtsOverlaySettings ImageOverlayPreset { get; set; }
        public MtsOverlaySettings SequenceOverlayPreset { get; set; }
        public MtsTrimMode TrimMode { get; set; }

        // the result
        public AssetCreationMode AssetCreation { get; set; }
        public string AssetName { get; set; }
        public string AttachmentName { get; set; }
        public bool ForProxy { get; set; }
        public bool ForWebProxy { get; set; }
        public bool ForAttachment { get; set; }
        public bool OfflineProxy { get; set; }
        public bool DeleteSourceFile { get; set; }
        /// <summary>All objects become one asset (their names, the target name).</summary>
        public bool SingleAsset { get; set; }
        public bool IsPlaylist { get; set; }
        public bool FromBatchTranscode { get; set; }
        /// <summary>No question is put to the user (rights are checked silently).</summary>
        public bool Silent { get; set; }
        public List<CasObjectType> ExistingAssetTypes { get; set; }
        public CasObjectCollection Objects { get; set; }

        // where it goes
        public CasObject TargetBin { get; set; }
        public bool DifferentTargetBin { get; set; }
        public string TargetFolderUnc { get; set; }
        public string TargetFolderLocal { get; set; }
        public string TargetFileName { get; set; }
        /// <summary>Projects (by GUID) of the playlist items that come from other projects.</summary>
        public Dictionary<string, MLProject> RelatedProjects { get; set; }

        // the processing server's job
        public string MPSName { get; set; }
        public string PredefinedJobId { get; set; }
        public JobExpirationType MPSJobExpirationType { get; set; }
        public DateTime MPSJobExpireDate { get; set; }
        public TimeSpan MPSJobExpireDuration { get; set; }
    }
}
