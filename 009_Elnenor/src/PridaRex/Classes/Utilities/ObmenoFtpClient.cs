/*
 * Wraps one FluentFTP connection. Connect builds the client from a URI without touching the
 * network. Every command then goes through run, which connects lazily, runs the FluentFTP call and
 * wraps either the value or the exception in an FtpResult. Paths pass through remotePath first.
 * Uploads and downloads also go through transfer, which sets Status and clears the cancel flag.
 * Their onProgress callback raises Progressed, and throws to abort the transfer once Cancel has
 * set m_Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentFTP;

namespace PridaRex.Classes.Utilities
{
    /// <summary>
    /// FTP client over FluentFTP. Paths may be server paths ("/dir/file") or full ftp:// URLs; only
    /// the path part of a URL is used, the server and login come from Connect.
    /// </summary>
    public class ObmenoFtpClient : IFtpClientCommands
    {
        /// <summary>
        /// A single connection reused by every command; run reconnects it whenever it is not
        /// connected.
        /// </summary>
        private readonly FtpClient m_Client;
        /// <summary>
        /// Volatile so that a Cancel made on another thread is seen by the progress callback.
        /// </summary>
        private volatile bool m_Cancel;

        public event EventHandler<FtpProgressEventArgs> Progressed;

        /// <summary>
        /// Set only on failure, so it still holds the last error after later commands succeed.
        /// </summary>
        public Exception LastException { get; private set; }

        /// <summary>
        /// The unqualified FtpStatus is a different type from the FluentFTP.FtpStatus that transfer
        /// compares against.
        /// </summary>
        public FtpStatus Status { get; private set; }

        /// <summary>
        /// Private; instances come only from Connect.
        /// </summary>
        private ObmenoFtpClient(string host, int port, string user, string password)
        {
            m_Client = new FtpClient(host, user, password, port);
        }

        /// <summary>
        /// Takes the host, port and "user:password" of the URI; an URI without user info logs in
        /// anonymously. Nothing is sent until the first command.
        /// </summary>
        public static ObmenoFtpClient Connect(Uri uri)
        {
            string user = "anonymous", password = "anonymous@";
            if (!string.IsNullOrEmpty(uri.UserInfo))
            {
                // Splits at the first colon only, so "bob:p%3Aw:x" gives the user "bob" and the
                // password "p:w:x" after unescaping.
                string[] parts = uri.UserInfo.Split(new[] { ':' }, 2);
                user = Uri.UnescapeDataString(parts[0]);
                password = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
            // Uri.Port is -1 when the scheme has no known default, in which case the port falls
            // back to 21.
            return new ObmenoFtpClient(uri.Host, uri.Port > 0 ? uri.Port : 21, user, password);
        }

        public FtpResult<bool> CheckLogin()
        {
            // The lambda does nothing; run's connect and login decide whether the result is true
            // or an error.
            return run(() => true);
        }

        public FtpResult<string> GetWorkingDirectory()
        {
            return run(() => m_Client.GetWorkingDirectory());
        }

        public FtpResult<IList<FtpEntry>> ListDirectoryDetails(string path)
        {
            return run<IList<FtpEntry>>(() =>
            {
                string dir = remotePath(path);
                // A missing folder is turned into an error result instead of an empty listing.
                if (!m_Client.DirectoryExists(dir))
                    throw new System.IO.DirectoryNotFoundException(dir);
                return m_Client.GetListing(dir).Select(i => new FtpEntry
                {
                    Name = i.Name,
                    FullName = i.FullName,
                    Size = i.Size,
                    Modified = i.Modified,
                    IsDirectory = i.Type == FtpObjectType.Directory
                }).ToList();
            });
        }

        public FtpResult<long> GetFileSize(string fileName)
        {
            return run(() =>
            {
                // -1 is the value FluentFTP returns when it cannot tell the size; it becomes a
                // FileNotFoundException and so an error result.
                long size = m_Client.GetFileSize(remotePath(fileName), -1);
                if (size < 0)
                    throw new System.IO.FileNotFoundException(fileName);
                return size;
            });
        }

        public FtpResult<bool> MakeDirectory(string directoryName)
        {
            return run(() => { m_Client.CreateDirectory(remotePath(directoryName), false); return true; });
        }

        /// <summary>
        /// Creates the folder and every missing parent.
        /// </summary>
        public FtpResult<bool> MakeAllDirectories(string directoryName)
        {
            return run(() => { m_Client.CreateDirectory(remotePath(directoryName), true); return true; });
        }

        public FtpResult<bool> RemoveDirectory(string directoryName)
        {
            return run(() => { m_Client.DeleteDirectory(remotePath(directoryName)); return true; });
        }

        public FtpResult<bool> DeleteFile(string fileName)
        {
            return run(() => { m_Client.DeleteFile(remotePath(fileName)); return true; });
        }

        /// <summary>
        /// A new name without a folder keeps the file in its own folder.
        /// </summary>
        public FtpResult<bool> RenameFile(string srcFileName, string newFileName)
        {
            return run(() =>
            {
                string src = remotePath(srcFileName);
                string dest = remotePath(newFileName);
                // With src "/in/a.mxf" and new name "b.mxf", dest becomes "/in/b.mxf"; a source
                // without a slash adds an empty prefix.
                if (!dest.Contains("/"))
                    dest = src.Substring(0, src.LastIndexOf('/') + 1) + dest;
                m_Client.Rename(src, dest);
                return true;
            });
        }

        public FtpResult<bool> DownloadFile(string srcFileName, string desFileName)
        {
            // Overwrites any existing local file, skips verification and reports progress through
            // onProgress.
            return transfer(FtpStatus.Downloading, () => m_Client.DownloadFile(desFileName, remotePath(srcFileName),
                FtpLocalExists.Overwrite, FtpVerify.None, onProgress));
        }

        public FtpResult<bool> UploadFile(string srcFileName, string destination)
        {
            return transfer(FtpStatus.Uploading, () => m_Client.UploadFile(srcFileName, remotePath(destination),
                FtpRemoteExists.Overwrite, false, FtpVerify.None, onProgress));
        }

        /// <summary>
        /// Stops a running transfer; with none running, closes the connection.
        /// </summary>
        public void Cancel()
        {
            m_Cancel = true;
            // During a transfer only the flag acts, at the next progress callback; when idle, the
            // connection is dropped and the next command reconnects through run.
            if (Status == FtpStatus.Idle)
            {
                try { m_Client.Disconnect(); } catch (Exception) { }
            }
        }

        private FtpResult<bool> transfer(FtpStatus status, Func<FluentFTP.FtpStatus> action)
        {
            // Cleared so that a Cancel from before this transfer does not abort it.
            m_Cancel = false;
            Status = status;
            try
            {
                // Only Success gives true; other FluentFTP outcomes give Value false without
                // IsError.
                return run(() => action() == FluentFTP.FtpStatus.Success);
            }
            finally
            {
                // Status returns to Idle even when the transfer throws.
                Status = FtpStatus.Idle;
            }
        }

        private void onProgress(FtpProgress p)
        {
            // Throwing from the callback stops the transfer, and run's catch turns it into an
            // error result.
            if (m_Cancel)
                throw new OperationCanceledException("FTP transfer cancelled.");
            // Negative progress, meaning unknown, is not reported; the percentage is truncated, so
            // 42.7 becomes 42.
            if (Progressed != null && p.Progress >= 0)
                Progressed(this, new FtpProgressEventArgs(p.TransferredBytes, (int)p.Progress));
        }

        private FtpResult<T> run<T>(Func<T> command)
        {
            try
            {
                if (!m_Client.IsConnected)
                    m_Client.Connect();
                T value = command();
                // StatusDescription joins the server's last reply code and message, for example
                // "226 Transfer complete".
                return new FtpResult<T>(value, m_Client.LastReply.Code + " " + m_Client.LastReply.Message);
            }
            catch (Exception ex)
            {
                LastException = ex;
                // The error result carries default(T) as its value.
                return new FtpResult<T>(ex);
            }
        }

        private static string remotePath(string pathOrUrl)
        {
            if (pathOrUrl.Contains("://"))
                return Uri.UnescapeDataString(new Uri(pathOrUrl).AbsolutePath);
            return pathOrUrl;
        }
    }
}
