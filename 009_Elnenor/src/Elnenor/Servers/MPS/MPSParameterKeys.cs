namespace Elnenor.Servers.MPS;

/// <summary>
/// Keys for the name-value parameters of jobs exchanged with the media processing server. Both
/// sides match on the string value, not the constant name, so changing a value breaks peers built
/// with the old one. Some values differ from their names: CommandResultType is "CmdResultType",
/// MaxConcurrentJobs is "MaxWorkers" and AuthenticationResult is "AuthResult". The value types in
/// the summaries are not checked by the compiler, so a mismatch shows only when the value is read.
/// For a job split into packages, PackageNumber is 0-based: with TotalPackages = 3 the numbers are
/// 0, 1 and 2, and the package numbered 2 carries IsLastPackage = true.
/// </summary>
public static class MPSParameterKeys
{
    /// <summary>
    /// MPSProjectInfo instance. Project information of source.
    /// </summary>
    public const string SourceProjectInfo = "SourceProjectInfo";

    /// <summary>
    /// MPSProjectInfo instance. Project information of target.
    /// </summary>
    public const string TargetProjectInfo = "TargetProjectInfo";

    /// <summary>
    /// System.Guid instance, the GUID of the parent object (folder/seq) of the source.
    /// </summary>
    public const string ParentObjectGUID = "ParentObjectGUID";

    /// <summary>
    /// System.Int64 instance, the ID of the parent object of the object to be processed.
    /// null if the object's parent is the root folder.
    /// The object could be asset or folder.
    /// </summary>
    public const string ParentObjectID = "ParentObjectID";

    /// <summary>
    /// MPSParameterKeys.ParentObjectID parameter specifies the parent object that has no name.
    /// </summary>
    public const string ParentObjectName = "ParentObjectName";

    /// <summary>
    /// Job type display name
    /// </summary>
    public const string JobDisplayName = "JobDisplayName";

    /// <summary>
    /// String instance, the name of the source object.
    /// </summary>
    public const string ObjectName = "ObjectName";

    /// <summary>
    /// String instance, the name of the source object.
    /// </summary>
    public const string NewAssetName = "NewAssetName";

    /// <summary>
    /// String instance, the id of the source object.
    /// </summary>
    public const string ObjectID = "ObjectID";

    /// <summary>
    /// String instance, the id of the source asset. Same as ObjectID if ObjectType=Asset, null if ObjectType=Project
    /// </summary>
    public const string AssetID = "AssetID";

    /// <summary>
    /// Elnenor.Library.Enums instance, "Project" or "Asset".
    /// </summary>
    public const string ObjectType = "ObjectType";

    /// <summary>
    /// Elnenor.Library.Enums instance, "User", "Transcode", "Restore", "Copy"
    /// </summary>
    public const string AssetType = "AssetType";

    /// <summary>
    /// Elnenor.Library.Enums instance, "New", "Same", "Merge", "DontCreateNew"
    /// </summary>
    public const string AssetCreationMode = "AssetCreationMode";

    /// <summary>
    /// System.Boolean instance, true to delete source file, false to keep it.
    /// </summary>
    public const string DeleteSourceFile = "DeleteSourceFile";

    /// <summary>
    /// String instance, the id of the Target project.
    /// </summary>
    public const string NewObjectID = "NewObjectID";

    /// <summary>
    /// String instance, the path of the source file. Could be linux path(/volumea/...), path for Windows with drive char(X:/...) or UNC(//mediaserver/...)
    /// </summary>
    public const string SourceFilePath = "SourceFilePath";

    /// <summary>
    /// String instance, the absolute(fully qualified) path of the source file for internal use. Could be Windows path with drive char(X:\...) for internal use
    /// </summary>
    public const string SourceFilePathLocal = "SourceFilePathLocal";

    /// <summary>
    /// String instance, the UNC path of the source file for. So it could be UNC(//mediaserver/...) for internal use
    /// </summary>
    public const string SourceFilePathUnc = "SourceFilePathUnc";

    /// <summary>
    /// Server will create target video file in this path when server does trasncode or copy job.
    /// Could be archive fs path(/volumea/...), path for Windows with drive char(X:/...) or UNC(//mediaserver/...)
    /// </summary>
    public const string TargetFilePath = "TargetFilePath";

    /// <summary>
    /// UNC of TargetFilePath
    /// </summary>
    public const string TargetFilePathUnc = "TargetFilePathUnc";

    /// <summary>
    /// ArrayList of FolderAccessItem.
    /// </summary>
    public const string FolderAccessList = "FolderAccessList";

    /// <summary>
    /// String. Final path of the source file or target file.
    /// </summary>
    public const string FinalFilePath = "FinalFilePath";

    /// <summary>
    /// Database connection param of archive project for initializing of destination project.
    /// </summary>
    public const string ArchiveConnectionParam = "ArchiveConnectionParam";

    /// <summary>
    /// string
    /// </summary>
    public const string UserID = "UserID";

    /// <summary>
    /// string
    /// </summary>
    public const string UserName = "UserName";

    /// <summary>
    /// string
    /// </summary>
    public const string DomainUser = "DomainUser";

    /// <summary>
    /// string
    /// </summary>
    public const string ComputerName = "ComputerName";

    /// <summary>
    /// MpsCommandPackage Base64 string
    /// </summary>
    public const string OriginalCommandPackage = "OriginalCommandPackage";

    /// <summary>
    /// bool
    /// </summary>
    public const string DeleteSourceAsset = "DeleteSourceAsset";

    /// <summary>
    /// string
    /// </summary>
    public const string TranscodeProfile = "TranscodeProfile";

    /// <summary>
    /// OverlayPreset object(CRemoteObject)
    /// </summary>
    public const string OverlayPreset = "OverlayPreset";

    /// <summary>
    /// long
    /// </summary>
    public const string SourceIn = "SourceIn";

    /// <summary>
    /// long
    /// </summary>
    public const string SourceOut = "SourceOut";

    /// <summary>
    /// MtsProgressArg instance.
    /// </summary>
    public const string ProgressArgs = "ProgressArgs";

    /// <summary>
    /// ProgressArgHandler instance.
    /// </summary>
    public const string Progress = "Progress";

    /// <summary>
    /// Command result type
    /// </summary>
    public const string CommandResultType = "CmdResultType";

    /// <summary>
    /// int
    /// </summary>
    public const string JobStatus = "JobStatus";

    /// <summary>
    /// string
    /// </summary>
    public const string JobResult = "JobResult";

    /// <summary>
    /// MPS apply MPSServerStatusInfo Instance
    /// </summary>
    public const string ServerStatus = "ServerStatus";

    /// <summary>
    /// string
    /// </summary>
    public const string ProjectFilter = "ProjectFilter";

    /// <summary>
    /// string
    /// </summary>
    public const string JobStatusFilter = "JobStatusFilter";

    /// <summary>
    /// int
    /// </summary>
    public const string TotalPackages = "TotalPackages";

    /// <summary>
    /// bool
    /// </summary>
    public const string IsLastPackage = "IsLastPackage";

    /// <summary>
    /// int 0-based
    /// </summary>
    public const string PackageNumber = "PackageNumber";

    /// <summary>
    /// int
    /// </summary>
    public const string MaxConcurrentJobs = "MaxWorkers";

    /// <summary>
    /// int
    /// </summary>
    public const string MaxWaitingJobs = "MaxWaitingJobs";

    /// <summary>
    /// bool
    /// </summary>
    public const string RejectNewJobs = "RejectNewJobs";

    /// <summary>
    /// bool
    /// </summary>
    public const string EnableEventLog = "EnableEventLog";

    public const string TempFolderPath = "TempFolderPath";

    public const string MaxWaitProgressDuration = "MaxWaitProgressDuration";
    public const string MaxWaitProgressFrames = "MaxWaitProgressFrames";

    public const string DoJobsInDifferentProcess = "DoJobsInDifferentProcess";

    /// <summary>
    /// bool. Finally successed copied file will be with final name
    /// </summary>
    public const string CopyWithFinalName = "CopyWithFinalName";

    /// <summary>
    /// Keys from here on mostly have no type note, so sender and receiver must agree on the value
    /// type themselves.
    /// </summary>
    public const string ChangePassword = "ChangePassword";
    public const string CurrentPassword = "CurrentPassword";
    public const string NewPassword = "NewPassword";
    /// <summary>
    /// The wire value is "AuthResult", not "AuthenticationResult", so code reading raw parameter
    /// names must use the shorter form.
    /// </summary>
    public const string AuthenticationResult = "AuthResult";
    public const string JobId = "JobId";
    /// <summary>
    /// JobList and JobIdList are distinct keys, so a list of jobs and a list of their ids can
    /// travel in the same parameter set.
    /// </summary>
    public const string JobList = "JobList";
    public const string JobIdList = "JobIdList";
    public const string WaitRunningJobs = "WaitRunningJobs";
    public const string SaveWaitingJobs = "SaveWaitingJobs";
    public const string ErrorMessage = "ErrorMessage";
    public const string ErrorCode = "ErrorCode";
    public const string SourceType = "SourceType";
    public const string FolderPath = "FolderPath";
    public const string ArchiveJob = "ArchiveJob";
    public const string CreateVersion = "CreateVersion";
    public const string ForWebProxy = "ForWebProxy";
    public const string JobExpireDate = "JobExpireDate";
    public const string JobExpireDuration = "JobExpireDuration";

    public const string AttachmentName = "AttachmentName";

    /// <summary>
    /// double
    /// </summary>
    public const string SequenceSourceFrameRate = "SequenceSourceFrameRate";

    /// <summary>
    /// long
    /// </summary>
    public const string SequenceStartIndex = "SequenceStartIndex";

    /// <summary>
    /// int
    /// </summary>
    public const string SequenceFileCount = "SequenceFileCount";
    public const string IgnoreSourceAssetJobs = "IgnoreSourceAssetJobs";
    public const string TimelineParams = "TimelineParams";
    public const string SetAsDefaultFile = "SetAsDefaultFile";

    /// <summary>
    /// bool
    /// </summary>
    public const string ToP2 = "ToP2";

    /// <summary>
    /// string
    /// </summary>
    public const string DiskSerialNumber = "DiskSerialNumber";

    /// <summary>
    /// Source and target each have their own connection parameter key, so both can be set in one
    /// job without one overwriting the other.
    /// </summary>
    public const string ConnectionParamForSource = "ConnectionParamForSource";
    public const string ConnectionParamForTarget = "ConnectionParamForTarget";


    // Custom workflow parameters
    public const string CopyToLocal = "CopyToLocal";
    /// <summary>
    /// JobPriority has no type note, so the workflow and the server must agree on its value type.
    /// </summary>
    public const string JobPriority = "JobPriority";
}
