using System;

namespace PridaRex.Classes.Utilities
{
    /// <summary>
    /// The outcome of one FTP command: its value, or IsError with the server's reply text.
    /// </summary>
    public class FtpResult<T>
    {
        public T Value { get; private set; }
        public bool IsError { get; private set; }
        public string StatusDescription { get; private set; }
        public Exception Exception { get; private set; }

        public FtpResult(T value, string statusDescription)
        {
            Value = value;
            StatusDescription = statusDescription;
        }

        public FtpResult(Exception ex, T value = default(T))
        {
            Value = value;
            IsError = true;
            Exception = ex;
            StatusDescription = ex.Message;
        }
    }
}
