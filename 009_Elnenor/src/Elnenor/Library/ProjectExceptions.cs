/*
 * Defines exception types for project loading and settings failures; every constructor only hands
 * its message, and in three classes optionally an inner exception, to the base Exception, adding
 * no state or behavior of its own.
 */
using System;

namespace Elnenor.Library
{
    public class InvalidProjectVersion : Exception
    {
        public InvalidProjectVersion(string msg) :
            base(msg)
        {

        }
    }

    public class InvalidProjectType : Exception
    {
        public InvalidProjectType(string msg) :
            base(msg)
        {

        }
    }

    public class LoadProjectFailedException : Exception
    {
        public LoadProjectFailedException(string msg) :
            base(msg)
        { }

        /// <summary>
        /// Keeps the underlying error as InnerException, so the cause of a failed load stays
        /// available to whoever catches this.
        /// </summary>
        public LoadProjectFailedException(string msg, Exception innerExcepiton)
            : base(msg, innerExcepiton)
        { }
    }

    public class InitiProjectDatabaseFailed : Exception
    {
        public InitiProjectDatabaseFailed(string msg) :
            base(msg)
        { }
    }

    public class CannotLoadProjectFile : Exception
    {
        public CannotLoadProjectFile(string msg) :
            base(msg)
        { }
    }

    public class CorruptProjectFileException : Exception
    {
        public CorruptProjectFileException(string message) : base(message)
        {

        }
    }

    public class MissingSettingException : Exception
    {
        public MissingSettingException(string msg) :
            base(msg)
        { }

        /// <summary>
        /// The second constructor wraps the original error as InnerException, so the cause of the
        /// failure is not lost.
        /// </summary>
        public MissingSettingException(string msg, Exception innerExcepiton)
            : base(msg, innerExcepiton)
        { }
    }

    public class InvalidSettingException : Exception
    {
        public InvalidSettingException(string msg) :
            base(msg)
        { }

        /// <summary>
        /// The second constructor keeps the underlying failure as InnerException.
        /// </summary>
        public InvalidSettingException(string msg, Exception innerExcepiton)
            : base(msg, innerExcepiton)
        { }
    }
}
