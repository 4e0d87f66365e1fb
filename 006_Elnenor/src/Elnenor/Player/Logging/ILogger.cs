using System;

namespace Elnenor.Player.Logging
{
	/// <summary>
	/// A named logger handed out by ILoggerFactory.
	/// </summary>
	public interface ILogger
	{
		void Debug(string message);

		void DebugFormat(string format, params object[] args);

		void Info(string message);

		void Error(string message);

		void Error(string message, Exception exception);

		void ErrorException(string message, Exception exception);

		void LogInformation(string message);

		void LogError(string message);
	}
}
