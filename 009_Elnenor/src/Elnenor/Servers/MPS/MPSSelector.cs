using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.MAM.Services;

namespace Elnenor.Servers.MPS
{
	/// <summary>
	/// Picks the processing server of a project that should take the next job: each connected
	/// server of the project is asked for its status, and the working one with the most free
	/// workers, then the fewest waiting jobs, wins.
	/// </summary>
	public class MPSSelector : IDisposable
	{
		MLProject m_Project;
		MPSCommunicator m_Communicator;

		public MPSSelector(MLProject project)
		{
			m_Project = project;
		}

		/// <summary>
		/// Returns the chosen server's name, or null when none answered within timeout ms.
		/// </summary>
		public string SelectMPS(int timeout)
		{
			IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
			List<ElnenorConnection> servers = informer.GetProjectMPSConnections(m_Project);
			if (servers == null)
				return null;

			m_Communicator = new MPSCommunicator(informer.Talker);
			DateTime deadline = DateTime.Now.AddMilliseconds(timeout);
			string best = null;
			MPSServerStatusInfo bestStatus = new MPSServerStatusInfo();
			foreach (ElnenorConnection server in servers)
			{
				int left = (int)(deadline - DateTime.Now).TotalMilliseconds;
				if (left <= 0)
					break;

				m_Communicator.MPSName = server.ComputerName;
				MPSPackage answer = m_Communicator.SendCommand(new MPSPackage(MPSMessageType.GetServerStatus, MPSPackageType.Command), false, left);
				if (answer == null || !answer.ParameterCollection.ContainsKey(MPSParameterKeys.ServerStatus))
					continue;

				MPSServerStatusInfo status = (MPSServerStatusInfo)answer.ParameterCollection[MPSParameterKeys.ServerStatus];
				if (status.Status != MPSStatus.Working)
					continue;
				if (best == null || FreeWorkers(status) > FreeWorkers(bestStatus)
					|| (FreeWorkers(status) == FreeWorkers(bestStatus) && status.WaitingJobsCount < bestStatus.WaitingJobsCount))
				{
					best = server.ComputerName;
					bestStatus = status;
				}
			}
			return best;
		}

		static int FreeWorkers(MPSServerStatusInfo status)
		{
			return status.MaxWorkers - status.BusyWorkers;
		}

		public void Dispose()
		{
			if (m_Communicator != null)
				m_Communicator.Dispose();
			m_Communicator = null;
		}
	}
}
