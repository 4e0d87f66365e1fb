using System;

namespace Elnenor.Player.Logging
{
	/// <summary>
	/// A named logger handed out by ILoggerFactory.
	/// </summary>
	public interface ILogger
	{
		bool IsDebugEnabled { get; }

		void Debug(string message);

		/// <summary>
		/// Logs protocol data as it was received or sent; raw data is written without trimming.
		/// </summary>
		void Debug(string message, bool raw);

		void DebugFormat(string format, params object[] args);

		void Info(string message);

		void Error(string message);

		void Error(string message, Exception exception);

		void ErrorException(string message, Exception exception);

		void LogInformation(string message);

		void LogError(string message);
	}
}
