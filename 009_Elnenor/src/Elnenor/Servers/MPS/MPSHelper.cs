/*
 * Builds MPS command packages and delivers them to named process servers, either through a
 * short-lived MPSCommunicator or by wrapping the serialized package in a CasCommand sent over a
 * CasTalker. The Prepare methods only set a message type and parameters, and callers decide how
 * each package is sent. SelectMPSForTranscode picks a server for a project and, if none is found
 * and the caller allows it, connects first and asks again. ConnectToMPSSs adds only connections
 * that are missing and notifies archive servers when at least one is new.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using Elnenor.Media;
using Elnenor.Extensions;
using Elnenor.MAM.Services;

namespace Elnenor.Servers.MPS
{
	public static class MPSHelper
	{
		/// <summary>
		/// Sends the cancel package through its own communicator with a 20000 ms timeout, then
		/// disposes the communicator.
		/// </summary>
		public static void CancelJob(string mpsName, string jobID)
		{
			var comu = new MPSCommunicator(ServiceLocator.GetService<IApplicationInformer>().Talker);
			var pack = prepareCancelJobPackage(jobID);
			comu.MPSName = mpsName;
			comu.SendCommand(pack, false, 20000);
			comu.Dispose();
		}

		public static void SetJobPriority(string mpsName, string jobID, MPSJobPriority newPriority)
		{
			// Unlike CancelJob, this goes through SendMPSPackage on the application talker rather
			// than a dedicated communicator.
			var pack = new MPSPackage(MPSMessageType.SetJobPriority, MPSPackageType.Command);
			pack.ParameterCollection.Add("JobId", jobID);
			pack.ParameterCollection.Add("JobPriority", newPriority);
			SendMPSPackage(mpsName, pack);
		}

		public static void SendMPSPackage(string mpsName, MPSPackage pack)
		{
			// The package is serialized with MtsConverter and sent as Display_MPSPackage from this
			// PC's full name on port 6213, the same port ConnectToMPSSs connects on.
			var cas = new CasCommand(CasCommandTypes.Display_MPSPackage, CasStatics.PC_FULLNAME, null, MtsConverter.ToByteArray(pack));
			ServiceLocator.GetService<IApplicationInformer>().Talker.Send(cas, mpsName, 6213);
		}

		public static MPSPackage PrepareGetSettingsPackage()
		{
			var pack = new MPSPackage(MPSMessageType.GetSettings, MPSPackageType.Command);
			return pack;
		}

		public static MPSPackage PrepareRemoveSingleJobPackage(string jobID)
		{
			var pack = new MPSPackage(MPSMessageType.RemoveJob, MPSPackageType.Command);
			// The single id is wrapped in a one-element list under "JobIdList", the same shape
			// prepareCancelJobPackage uses.
			var tempList = new List<string>(1);
			tempList.Add(jobID);
			pack.ParameterCollection.Add("JobIdList", tempList);
			return pack;
		}

		public static MPSPackage PrepareRemoveJobsPackage(List<MPSJob> jobList)
		{
			var pack = new MPSPackage(MPSMessageType.RemoveJob, MPSPackageType.Command);
			// This overload sends whole MPSJob objects under "JobList" instead of ids, with the
			// same RemoveJob message type.
			pack.ParameterCollection.Add("JobList", jobList);
			return pack;
		}

		public static MPSPackage PrepareAccessControlPackage(string sourceFolderLocal, string sourceFolderUnc,
			string targetFolderLocal, string targetFolderUnc)
		{
			var pack = new MPSPackage(MPSMessageType.CheckAccsessToFolder, MPSPackageType.Command);
			// The source entry is checked for Read access and marked as a file, while the target
			// is checked for Write access; the array holds the source first, then the target.
			FolderAccessData soucreFolder = new FolderAccessData(sourceFolderLocal, sourceFolderUnc, System.IO.FileAccess.Read);
			soucreFolder.IsFile = true;
			FolderAccessData targetFolder = new FolderAccessData(targetFolderLocal, targetFolderUnc, System.IO.FileAccess.Write);
			FolderAccessData[] tempData = new FolderAccessData[2] { soucreFolder, targetFolder };
			pack.ParameterCollection.Add("FolderAccessList", tempData);
			return pack;
		}

		public static MPSPackage PrepareGetJobStatusMessage(string jobId)
		{
			MPSPackage package = new MPSPackage(MPSMessageType.GetJobStatus, MPSPackageType.Command);
			package.ParameterCollection.Add("JobId", jobId);
			return package;
		}

		public static string SelectMPSForTranscode(MLProject project, bool tryToConnect)
		{
			string result = selectMPSForTranscode(project);

			// The retry runs only when nothing was selected and the caller allowed connecting.
			if (string.IsNullOrEmpty(result) && tryToConnect)
			{
				//try to connect to the MPS
				ConnectToMPSSs(null);
				Application.DoEvents();
				ConnectToMPSSs(project);
				Application.DoEvents();
				Thread.Sleep(500);
				result = selectMPSForTranscode(project);
			}

			return result;
		}

		private static string selectMPSForTranscode(MLProject project)
		{
			List<ElnenorConnection> mpsList = ServiceLocator.GetService<IApplicationInformer>().GetProjectMPSConnections(project);
			string mpsToUse = null;
			// With no project MPS connections, this falls back to the local MPS computer name, and
			// the result stays null if that connection is also missing.
			if (mpsList == null || mpsList.Count == 0)
			{
				ElnenorConnection mpsConnection = ServiceLocator.GetService<IApplicationInformer>().GetLocalMPSConnection();
				if (mpsConnection != null)
				{
					mpsToUse = mpsConnection.ComputerName;
				}
			}
			else
			{
				var selector = new MPSSelector(project);
				// Otherwise the selector chooses among the project's servers with a 20000 ms
				// timeout and is disposed afterwards.
				mpsToUse = selector.SelectMPS(20000);
				selector.Dispose();
			}
			return mpsToUse;
		}

		public static void ConnectToMPSSs(MLProject project)
		{
			List<string> mpsList = null;
			if (project != null)
			{
				// A project with no servers returns early, so ServerConnectionChanged is not
				// raised.
				if (project.ProcessServerNames.Count == 0)
					return;
				//make connections
				mpsList = new List<string>(project.ProcessServerNames.Count);
				foreach (string mpsName in project.ProcessServerNames)
				{
					if (!ServiceLocator.GetService<IApplicationInformer>().IsConnectedToTheMPS(mpsName))
					{
						mpsList.Add(mpsName);
					}
				}
				if (mpsList.Count == 0) //we are connected to all the MPSses
				{
					return; //no new connections have been made
				}
			}
			else
			{//doing connection without a project
				mpsList = new List<string>(1);
				// Without a project, only this computer's full name is connected.
				mpsList.Add(CasServersStatics.FULL_COMPUTER_NAME);
			}
			bool newConnection = false;
			CasTalker talker = project == null ? ServiceLocator.GetService<IApplicationInformer>().Talker : project.Talker;
			for (int i = 0; i < mpsList.Count; i++)
			{
				List<string> alternativeIPs = null;
				if (project != null && project.Database != null)
				{
					// Alternative IPs are read from a per-server database property and split on
					// ";". A missing or empty value leaves the list null.
					object o = project.Database.ObjectPropertiesGet(mpsList[i], CasStatics.PROCESS_SERVER_ALTERNATIVEIPS);
					if (o != null && !string.IsNullOrEmpty(o.ToString()))
					{
						alternativeIPs = o.ToString().Split(";");
					}
				}

				// A non-negative result counts as a newly added connection; all connections go
				// through the project's talker, or the application talker without a project, on port 6213.
				if (talker.AddConnection(mpsList[i], alternativeIPs, 6213) >= 0)
				{
					newConnection = true;
				}
			}
			// Archive servers receive the open projects' MPS list only when a connection was new,
			// but ServerConnectionChanged fires whenever this point is reached.
			if (newConnection)
			{
				CasArchiveProject.SendMPSListToArchiveServers(CasStatics.OpenProjects);
			}
			MtsExplorerEvents.ServerConnectionChanged(project);
		}

		private static MPSPackage prepareCancelJobPackage(string jobID)
		{
			var pack = new MPSPackage(MPSMessageType.CancelJob, MPSPackageType.Command);
			var tempList = new List<string>(1);
			tempList.Add(jobID);
			pack.ParameterCollection.Add("JobIdList", tempList);
			return pack;
		}

		public static void CancelArchiveTranscode(string archiverID, CasArchiveJob Job, CasTalker talker, ElnenorConnection mpsServer)
		{
			// Nothing is sent when there is no server or when the job has no package or package
			// id.
			if (mpsServer == null)
				return;
			if (Job.MpsPackage == null || Job.MpsPackage.PackageID == null)
				return;

			// The job is cancelled by its package id, with the archiver id and the job attached.
			// The command goes straight to the given connection on the given talker and is
			// disposed after sending.
			var pack = prepareCancelJobPackage(Job.MpsPackage.PackageID);
			pack.ArchiverID = archiverID;
			pack.ArchiveJob = Job;

			var cas = new CasCommand(CasCommandTypes.Display_MPSPackage, MtsConverter.ToByteArray(pack));
			talker.Send(mpsServer, cas);
			cas.Dispose();
		}
	}
}
