/*
 * Declares the serializable enumerations that describe processing-server packages, jobs and their
 * results.
 */
using System;

namespace Elnenor.Servers.MPS
{
	[Serializable]
	public enum MPSMessageType
	{
		/// <summary>
		/// None of these members has an explicit value, so each one is numbered by its position,
		/// starting with Transcode at 0; inserting or reordering members changes the number each
		/// member stands for in serialized packages.
		/// </summary>
		Transcode,
		Trim,
		CreateProxy,
		CreateIndex,
		Progress,
		/// <summary>
		/// MPSSelector sends this as a Command package and reads the server's status from the
		/// answer's ServerStatus parameter.
		/// </summary>
		GetServerStatus,
		CheckAccsessToFolder,
		GetJobList,
		GetJobStatus,
		CancelJob,
		RemoveJob,
		SetJobPriority,
		GetSettings,
		ChangeServerSettings,
		Authenticate,
		PrepareForRestart
	}

	/// <summary>
	/// Default packages are ignored by MPSListener; a package built with the parameterless
	/// constructor is one.
	/// </summary>
	[Serializable]
	public enum MPSPackageType
	{
		Default,
		Command
	}

	[Serializable]
	public enum MPSJobStatus
	{
		Queued,
		Running,
		CopyingToMPSLocal,
		Finished
	}

	[Serializable]
	public enum MPSJobType
	{
		ImageTranscode,
		ImageCreateProxy,
		AVCreateProxy,
		Copy,
		CreateIndex
	}

	[Serializable]
	public enum MPSJobResult
	{
		Successful,
		ErrorOccured,
		CancelledByUser
	}

	[Serializable]
	public enum MPSCommandResult
	{
		Successful,
		Rejected
	}

	[Serializable]
	public enum MPSJobPriority
	{
		/// <summary>
		/// These are numbered 0 to 2, so a higher priority compares greater.
		/// </summary>
		Low,
		Normal,
		High
	}

	[Serializable]
	public enum MPSJobEventType
	{
	}

	[Serializable]
	public enum JobExpirationType
	{
		Date,
		WaitDuration
	}

	[Serializable]
	public enum AssetCreationMode
	{
		CreateNew,
		ChangeSource,
		Attach,
		DoNothing,
		DoNotTranscodeAndDoNotCreate,
		Overwriting,
		UpdatingProxy
	}
}
