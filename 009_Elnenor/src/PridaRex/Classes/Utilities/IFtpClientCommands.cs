/*
 * Declares FTP commands for the working directory, listing, file size, directories, deleting,
 * renaming and transfers, each returning an FtpResult that wraps its typed value; being internal,
 * only this assembly sees it.
 */
using System.Collections.Generic;

namespace PridaRex.Classes.Utilities
{
    internal interface IFtpClientCommands
    {
        FtpResult<string> GetWorkingDirectory();
        /// <summary>
        /// The listing comes back as an IList of FtpEntry inside the result.
        /// </summary>
        FtpResult<IList<FtpEntry>> ListDirectoryDetails(string path);

        FtpResult<long> GetFileSize(string fileName);

        FtpResult<bool> MakeDirectory(string directoryName);

        FtpResult<bool> RemoveDirectory(string directoryName);

        FtpResult<bool> DeleteFile(string fileName);

        FtpResult<bool> RenameFile(string srcFileName, string newFileName);

        FtpResult<bool> DownloadFile(string srcFileName, string desFileName);

        FtpResult<bool> UploadFile(string srcFileName, string destination);
    }
}
