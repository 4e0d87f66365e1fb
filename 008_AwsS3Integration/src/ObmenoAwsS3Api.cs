/*
 * Declares the callback signature used to report file transfer progress.
 */
namespace AwsS3Integration
{
    public delegate void FileTransferEventHandler(string filePath, long transferred, long total, int percentDone);
}
