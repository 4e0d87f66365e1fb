using System.Diagnostics;

namespace Elnenor.Utility
{
	/// <summary>
	/// Writes a server's messages to the Application event log under its own source name.
	/// </summary>
	public class MtsEventLogger
	{
		readonly EventLog m_Log;

		public MtsEventLogger(string source)
		{
			m_Log = new EventLog("Application", ".", source);
		}

		public void WriteLog(string message, EventLogEntryType type)
		{
			m_Log.WriteEntry(message, type);
		}

		public void WriteLog(string message)
		{
			WriteLog(message, EventLogEntryType.Information);
		}

		public void Clear()
		{
			m_Log.Clear();
		}
	}
}
