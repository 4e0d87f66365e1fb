using System;

namespace Elnenor.Library
{
    /// <summary>
    /// An error handed to IApplicationInformer.ExceptionMessage: a message, the exception, or both.
    /// </summary>
    public class MtsExceptionArg : EventArgs
    {
        public string Message { get; }
        public Exception Exception { get; }

        public MtsExceptionArg(string message) : this(message, null)
        {
        }

        public MtsExceptionArg(Exception exception) : this(exception?.Message, exception)
        {
        }

        public MtsExceptionArg(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }
    }

    /// <summary>
    /// The same argument under its newer name.
    /// </summary>
    public class ObmenoExceptionArg : MtsExceptionArg
    {
        public ObmenoExceptionArg(string message) : base(message)
        {
        }

        public ObmenoExceptionArg(Exception exception) : base(exception)
        {
        }

        public ObmenoExceptionArg(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
