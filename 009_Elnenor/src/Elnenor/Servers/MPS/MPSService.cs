/*
 * Declares the status snapshot a server reports, made of its name, waiting and worker counts and
 * lifecycle state, plus a two-value connection state; all are marked serializable.
 */
using System;
using System.Xml.Serialization;

namespace Elnenor.Servers.MPS;

[Serializable]
public struct MPSServerStatusInfo
{
	public string ServerName;
	public int WaitingJobsCount;
	public int MaxWorkers;
	public int BusyWorkers;
	public MPSStatus Status;
}

[Serializable]
public enum MPSStatus
{
	Starting,
	Working,
    PreparingForRestart,
	WaitingForRestart,
	Closing,
}

[Serializable]
public enum ServerConnectionStatus
{
	Disconnected,
	Connected,
}
