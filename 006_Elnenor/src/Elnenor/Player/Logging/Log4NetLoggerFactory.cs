/*
 * Sets the root level of this assembly's log4net repository once, in the constructor. Each logger
 * handed out wraps a log4net logger in a private adapter that passes every ILogger call straight
 * through. Loggers asked for by name come from that same repository.
 */
using System;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Elnenor.Player.Logging
{
	/// <summary>
	/// Hands out loggers that write through log4net. The log level given at start sets the
	/// threshold of the root logger: 0 logs errors only, 1 adds information, 2 and above add debug.
	/// </summary>
	public class Log4NetLoggerFactory : ILoggerFactory
	{
		public Log4NetLoggerFactory(int logLevel)
		{
			var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Log4NetLoggerFactory).Assembly);
			// A level below zero counts as 0. For example, -1 gives Error, 1 gives Info, and 5
			// gives Debug.
			hierarchy.Root.Level = logLevel <= 0 ? Level.Error : logLevel == 1 ? Level.Info : Level.Debug;
			// Set after the level, so the repository is marked configured with the threshold
			// already in place.
			hierarchy.Configured = true;
		}

		public ILogger GetLogger(Type objType)
		{
			return new Log4NetLogger(LogManager.GetLogger(objType));
		}

		public ILogger GetLogger(string name)
		{
			return new Log4NetLogger(LogManager.GetLogger(typeof(Log4NetLoggerFactory).Assembly, name));
		}

		private class Log4NetLogger : ILogger
		{
			private readonly ILog log;

			public Log4NetLogger(ILog log)
			{
				this.log = log;
			}

			public bool IsDebugEnabled { get { return log.IsDebugEnabled; } }

			public void Debug(string message) { log.Debug(message); }

			/// <summary>
			/// A message that is not raw loses its leading and trailing whitespace. A null message
			/// throws here when raw is false, because Trim is called on it.
			/// </summary>
			public void Debug(string message, bool raw) { log.Debug(raw ? message : message.Trim()); }

			public void DebugFormat(string format, params object[] args) { log.DebugFormat(format, args); }

			public void Info(string message) { log.Info(message); }

			public void Error(string message) { log.Error(message); }

			public void Error(string message, Exception exception) { log.Error(message, exception); }

			/// <summary>
			/// Does the same as Error(message, exception).
			/// </summary>
			public void ErrorException(string message, Exception exception) { log.Error(message, exception); }

			public void LogInformation(string message) { log.Info(message); }

			public void LogError(string message) { log.Error(message); }
		}
	}
}
