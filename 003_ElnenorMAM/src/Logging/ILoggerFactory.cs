/*
 * Hands out loggers keyed either by a type or by a name.
 */
using System;

namespace Elnenor.MAM.Logging
{
    public interface ILoggerFactory
    {
        ILogger GetLogger(Type objType);
        ILogger GetLogger(string name);
    }
}
