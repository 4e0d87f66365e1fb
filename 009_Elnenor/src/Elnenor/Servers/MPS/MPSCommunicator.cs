using System;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.Utility;

namespace Elnenor.Servers.MPS
{
	/// <summary>
	/// Sends MPS packages to one processing server (MPSName, port 6213) through a CasTalker and
	/// catches the package that answers one (its RelatedPackageID).
	/// </summary>
	public class MPSCommunicator : IDisposable
	{
		CasTalker m_Talker;
		string m_AwaitedID;
		MPSPackage m_Answer;
		readonly ManualResetEvent m_Answered = new ManualResetEvent(false);

		public MPSCommunicator(CasTalker talker)
		{
			m_Talker = talker;
			m_Talker.OnMPSCommand += Talker_OnMPSCommand;
		}

		public string MPSName { get; set; }

		/// <summary>
		/// Sends pack; unless asynchronous, waits up to timeout ms for the answer and returns it.
		/// Returns null when sent asynchronously, when the server is not connected or when no
		/// answer came in time.
		/// </summary>
		public MPSPackage SendCommand(MPSPackage pack, bool asynchronous, int timeout)
		{
			m_Answer = null;
			m_AwaitedID = pack.PackageID;
			m_Answered.Reset();

			CasCommand cmd = new CasCommand(CasCommandTypes.MPSManager, MtsConverter.ToByteArray(pack));
			bool sent = m_Talker.Send(cmd, MPSName, 6213);
			if (!sent || asynchronous)
				return null;

			m_Answered.WaitOne(timeout);
			return m_Answer;
		}

		void Talker_OnMPSCommand(CasTalker objTalker, ElnenorConnection elnenorConn, object obj)
		{
			MPSPackage pack = obj as MPSPackage;
			if (pack != null && m_AwaitedID != null && pack.RelatedPackageID == m_AwaitedID)
			{
				m_Answer = pack;
				m_Answered.Set();
			}
		}

		public void Dispose()
		{
			if (m_Talker != null)
				m_Talker.OnMPSCommand -= Talker_OnMPSCommand;
			m_Talker = null;
			m_Answered.Close();
		}
	}
}
