
/*
 * Lists three FTP client states: idle, uploading or downloading.
 */
namespace PridaRex.Classes.Utilities
{
    public enum FtpStatus
    {
        Idle,
        Uploading,
        Downloading
    }
}
