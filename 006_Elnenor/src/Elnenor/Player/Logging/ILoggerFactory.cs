/*
 * Hands out loggers keyed either by a Type or by a name.
 */
using System;

namespace Elnenor.Player.Logging
{
	public interface ILoggerFactory
	{
		ILogger GetLogger(Type objType);

		ILogger GetLogger(string name);
	}
}
