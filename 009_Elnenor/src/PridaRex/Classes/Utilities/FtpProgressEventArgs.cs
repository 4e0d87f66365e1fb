/*
 * Carries one progress report of an FTP transfer: the bytes moved so far and a percentage, both
 * fixed when constructed and read-only after.
 */
using System;

namespace PridaRex.Classes.Utilities
{
    /// <summary>
    /// Transfer progress; Percentage is 0..100.
    /// </summary>
    public class FtpProgressEventArgs : EventArgs
    {
        public long TransferredBytes { get; private set; }
        public int Percentage { get; private set; }

        public FtpProgressEventArgs(long transferredBytes, int percentage)
        {
            TransferredBytes = transferredBytes;
            Percentage = percentage;
        }
    }
}
