namespace Elnenor.Library
{
    /// <summary>
    /// Keys of the storage management: object property keys of disks, archive servers and
    /// archived objects, the fixed GUIDs of the disk sets, and the files of the lifecycle rules.
    /// </summary>
    public static class MtsStorageManagementKeys
    {
        public const string ArchiveServers = "ArchiveServers";
        public const string ArchiveServerIP = "ArchiveServerIP";
        public const string ArchiveServerConnParam = "ArchiveServerConnParam";
        public const string TargetArchiveServerName = "TargetArchiveServerName";
        public const string ObjectArchiveJobID = "ObjectArchiveJobID";
        public const string IndexCreationJobID = "IndexCreationJobID";
        public const string RequestParams = "RequestParams";
        public const string UsageOfStorage = "UsageOfStorage";
        /// <summary>The project's disk sets (MtsDiskSetList, binary serialized).</summary>
        public const string DiskSets = "DiskSets";
        /// <summary>The project's lifecycle rules (MtsILMRuleList, binary serialized).</summary>
        public const string ILMRules = "ILMRules";
        /// <summary>The project's lifecycle options (MtsILMOptions, binary serialized).</summary>
        public const string ILMOptions = "ILMOptions";
        /// <summary>The prepare-asset cache settings (MtsPrepareAssetOptions, binary serialized).</summary>
        public const string PrepareAssetOptions = "PrepareAssetOptions";
        /// <summary>Marks objects a lifecycle rule was applied to: key prefix + rule GUID.</summary>
        public const string ILMAppliedRulePrefix = "ILMAppliedRule_";
        public const string DiskElnenorFileSize = "DiskElnenorFileSize";
        public const string DiskElnenorFileSizeEx = "DiskElnenorFileSizeEx";
        public const string DiskElnenorFileSizeForThisProject = "DiskElnenorFileSizeForThisProject";

        public const string PrimaryDiskSetGUID = "00000000-0000-0000-0000-00000000D501";
        public const string SecondaryDiskSetGUID = "00000000-0000-0000-0000-00000000D502";
        public const string ArchiveDiskSetGUID = "00000000-0000-0000-0000-00000000D503";
        public const string OfflineDiskSetGUID = "00000000-0000-0000-0000-00000000D504";
        public const string ProxyDiskSetGUID = "00000000-0000-0000-0000-00000000D505";

        /// <summary>
        /// The lifecycle rules file, encrypted, and the plain copy made while reading it.
        /// </summary>
        public const string ILMSettingsEFileName = "ILMSettings.dat";
        public const string ILMSettingsDFileName = "ILMSettings.xml";
    }
}
