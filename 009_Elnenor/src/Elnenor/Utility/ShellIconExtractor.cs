using System;

namespace Elnenor.Utility;

/// <summary>
/// Specifies the size of returned icon.
/// </summary>
public enum IconSize
{
	/// <summary>
	/// Return large icon.
	/// </summary>
	Large,

	/// <summary>
	/// Return small icon.
	/// </summary>
	Small,

	/// <summary>
	/// Return shell(treeview) icon.
	/// </summary>
	Shell
}

public delegate void CasFileCopyEventHandler(object sender, object[] arg);

public delegate void OnErrorEventHandler(object sender, object args);

/// <summary>
/// Progress snapshot sent by FileCopyClassEventHander. The percentage is TransferredSize * 100 /
/// TotalSize, so 250 of 1000 bytes gives 25. Check TotalSize for zero before dividing.
/// </summary>
[Serializable]
public struct CasProgress
{
	public long TransferredSize;
	public long TotalSize;
	public string SourceName;
	public string DestinationName;
	public TimeSpan EstimatedTime;
}

public delegate void FileCopyClassEventHander(object sender, CasProgress progress);

public delegate void FileCopyResultHandler(object sender, bool isSuccessful);

public enum FileCopyStatus
{
	Succeeded,
	Canceled,
	InProgress,
	Error
}
