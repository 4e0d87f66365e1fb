/*
 * Two implementations of the export storage interface: one works on the local file system with
 * backslash-separated paths, and the other works on an FTP server through a client opened once in
 * its constructor. Both give callers the same operations: existence checks, a writability test,
 * copy, rename, delete, folder creation, path joining and normalization, and trim. The calling
 * code can therefore work the same way wherever the destination lives. The FTP handler removes any
 * user credentials from a URI before passing it to the client. Its Trim writes to a local temp
 * file first and then copies that file to the destination.
 */
namespace Elnenor.Utility
{
    using System;
    using System.IO;

    using PridaRex.Classes.Utilities;

    using Elnenor.MAM.Services;
    using System.Collections.Generic;
    using Elnenor.MAM.Media.Edit;
    using Elnenor.MAM.Media;

    /// <summary>
    /// Local handler with no fields, so each call stands on its own and Close has nothing to
    /// release.
    /// </summary>
    internal class ObmenoFileStorageHandler : IMtsExportStorageHandler
    {
        public bool Exists(string filePath)
        {
            // A path with any extension is tested as a file and one without is tested as a
            // directory, e.g. "C:\out\clip.mp4" goes to File.Exists and "C:\out\clips" to
            // Directory.Exists.
            if (Path.GetExtension(filePath) != "")
            {
			    return File.Exists(filePath);
            }
            return Directory.Exists(filePath);
        }
        public bool CheckDirectoryExists(string dirPath)
        {
            return Directory.Exists(dirPath);
        }
        public string GetDirectoryName(string filePath)
        {
            return Path.GetDirectoryName(filePath);
        }
        /// <summary>
        /// Checks that the directory is writable by creating a uniquely named .tmp file;
        /// DeleteOnClose removes it when the stream closes, and a failure surfaces as the exception
        /// from File.Create.
        /// </summary>
        public void DoFileCreationTest(string dirPath)
        {
            // A backslash is always appended here, so a dirPath that already ends in one gives a
            // doubled separator.
            var fileStream = File.Create(
                dirPath + @"\" + Guid.NewGuid().ToString() + ".tmp",
                256,
                FileOptions.DeleteOnClose);
            fileStream.Close();
        }

        /// <summary>
        /// Lets FileCopyClass route the copy with both FTP and separate-file handling enabled, so
        /// multi-file sources such as smooth streaming sets are dispatched by that class.
        /// </summary>
        public bool Copy(string srcPath, ref string destPath)
        {
            FileCopyClass fcc = new FileCopyClass();
            CopyParam cp = new CopyParam();
            cp.SourcePath = srcPath;
            cp.DestinationPath = destPath;
            cp.ConsiderFTP = true;
            cp.ConsiderSeparateFile = true;
            bool result = fcc.Copy(cp);
            // destPath is replaced by the copier's final path whether or not the copy succeeded.
            destPath = cp.FinalPathAfterCopy;
            return result;
        }

        public void Rename(string sourceFileName, string destFileName)
        {
            File.Move(sourceFileName, destFileName);
        }
        public void Delete(string filePath)
        {
            ObmenoFileHelper.DeleteFile(filePath);
        }
        /// <summary>
        /// Any exception becomes false, whereas CreateDirectory below lets it propagate; both
        /// succeed when the folder already exists.
        /// </summary>
        public bool MakeFolder(string folderPath)
        {
            try
            {
                Directory.CreateDirectory(folderPath);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void CreateDirectory(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        public string Combine(string basePath, string fileName)
        {
            return Path.Combine(basePath, fileName);
        }
        public void Close()
        {

        }

        /// <summary>
        /// Only turns forward slashes into backslashes, e.g. "C:/out/a.mp4" becomes "C:\out\a.mp4".
        /// </summary>
        public string Fix(string path)
        {
            return path.Replace("/", "\\");
        }

        /// <summary>
        /// Appends a backslash only when one is missing, so applying it twice gives the same
        /// result.
        /// </summary>
        public string FixEndString(string path)
        {
            if (path.EndsWith("\\"))
            {
                return path;
            }

            return path + "\\";
        }

        /// <summary>
        /// Trims straight into destPath, records the destination path and extension on trimParam,
        /// and passes trimParam along as the Tag of the trimmer's own parameter object.
        /// </summary>
        public bool Trim(string srcPath, string destPath, CasTrimParamater trimParam)
        {
            IFileTrimmer fileTrimmer = ServiceLocator.GetService<IFileFormatManager>().CreateTrimmer(-1);
            trimParam.DestinationPath = destPath;

            trimParam.DestExtension = Path.GetExtension(destPath);

           // The source is taken from trimParam.SourcePath; the srcPath argument is not read in
           // this method.
           FileTrimParam fileTrimParam = new FileTrimParam(); 
           fileTrimParam.IN = trimParam.In;
           fileTrimParam.OUT = trimParam.Out;
           fileTrimParam.SourcePath = trimParam.SourcePath;
           fileTrimParam.TargetPath = trimParam.DestinationPath;
           fileTrimParam.Tag = trimParam;

           return fileTrimmer.Trim(fileTrimParam);
        }
        public string Seperator
        {
            get { return "\\"; }
        }

        public string DirectorySeparatorChar
        {
            get { return Seperator; }
        }
    }

    /// <summary>
    /// FTP handler: the client connected in the constructor is shared by every call until Close
    /// cancels it.
    /// </summary>
    internal class ObmenoFtpStorageHandler : IMtsExportStorageHandler
    {
        private readonly ObmenoFtpClient m_Client;

        public string Seperator
        {
            get { 
                return "/";
            }
        }

        public string DirectorySeparatorChar
        {
            get
            {
                return Seperator;
            }
        }


        /// <summary>
        /// connectionUrl must be an absolute URI, otherwise the Uri constructor throws before any
        /// connection is made.
        /// </summary>
        public ObmenoFtpStorageHandler(string connectionUrl)
        {
            m_Client = ObmenoFtpClient.Connect(new Uri(connectionUrl));
        }

        /// <summary>
        /// A path counts as existing if the size query succeeds (a file) or, failing that, the
        /// directory listing succeeds.
        /// </summary>
        public bool Exists(string filePath)
        {
            filePath = removeUserPass(filePath);

            if (m_Client.GetFileSize(filePath).IsError)
            {
                if (m_Client.ListDirectoryDetails(filePath).IsError)
                {
                    return false;
                }
            }
            return true;
        }
        public bool CheckDirectoryExists(string dirPath)
        {
            dirPath = removeUserPass(dirPath);

            if (m_Client.ListDirectoryDetails(dirPath).IsError)
            {
                return false;
            }
            return true;
        }
        public string GetDirectoryName(string filePath)
        {
            return Path.GetDirectoryName(filePath).Replace("\\", "/").Replace("ftp:/", "ftp://");
        }  
        
        /// <summary>
        /// Uploads an empty local temp file (Path.GetTempFileName creates it with zero bytes) under
        /// a GUID name and deletes it remotely on success. It throws IOException if the upload
        /// fails, and the finally block removes the local temp file in every case.
        /// </summary>
        public void DoFileCreationTest(string dirPath)
        {
            dirPath = removeUserPass(dirPath);

            string tempFilePath = Path.GetTempFileName();
     
            try
            {
                string path = Guid.NewGuid().ToString() + ".tmp";
                if (!dirPath.EndsWith("/"))
                {
                    dirPath += "/";
                }
                path = dirPath + path;

                FtpResult<bool> result = m_Client.UploadFile(tempFilePath, path);

                // The result of the remote delete is not checked.
                if (!result.IsError)
                {
                    //remove the test file.
                    m_Client.DeleteFile(path);
                }

                if (result.IsError)
                    throw new IOException("Temp file upload failed.");
            }
            finally
            {
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// ConsiderFTP is not set here, and destPath is updated only when the copy succeeds.
        /// </summary>
        public bool Copy(string srcPath, ref string destPath)
        {
            CopyParam cp = new CopyParam(srcPath, destPath);
            cp.ConsiderSeparateFile = true;
            FileCopyClass transfer = new FileCopyClass();
            bool result = transfer.Copy(cp);

            if (result)
            {
                destPath = cp.FinalPathAfterCopy;
            }
            return result;
        }

        public void Rename(string sourceFileName, string destFileName)
        {
            sourceFileName = removeUserPass(sourceFileName);
            // Only the file name part of the destination is passed to the client's rename.
            destFileName   = Path.GetFileName(removeUserPass(destFileName));
            FtpResult<bool> result = m_Client.RenameFile(sourceFileName, destFileName);
            if (result.IsError) throw new IOException("Rename file failed.");
        }
        public void Delete(string filePath)
        {
            filePath = removeUserPass(filePath);
            FtpResult<bool> result = m_Client.DeleteFile(filePath);
            if (result.IsError) throw new Exception(result.StatusDescription);
        }
        /// <summary>
        /// Returns the result's Value without checking IsError, whereas CreateDirectory throws
        /// IOException when IsError is set.
        /// </summary>
        public bool MakeFolder(string folderPath)
        {
            folderPath = removeUserPass(folderPath);
            return m_Client.MakeAllDirectories(folderPath).Value;
        }

        public void CreateDirectory(string folderPath)
        {
            folderPath = removeUserPass(folderPath);
            var result = m_Client.MakeAllDirectories(folderPath);
            if (result.IsError)
                throw new IOException(string.Format("CreateDirectory failed for '{0}'",
                                                    folderPath));
        }

        public string Combine(string basePath, string fileName)
        {
            return string.Format("{0}/{1}", basePath.TrimEnd('/'), fileName);
        }
        public void Close()
        {
            m_Client.Cancel();
        }

        public string Fix(string uri)
        {
            uri= uri.Replace("\\", "/");

            if (!uri.Contains("://"))
            {
                uri = uri.Replace(":/", "://");
            }
            return uri;
        }

        public string FixEndString(string uri)
        {
            if (uri.EndsWith("/"))
            {
                return uri;
            }
            return uri+"/";
        }

        /// <summary>
        /// The FTP destination is reached in two steps: the trimmer writes to a local temp path,
        /// and Copy then transfers that file to destPath.
        /// </summary>
        public bool Trim(string srcPath, string destPath, CasTrimParamater param)
        {
            string tmpBase = Path.GetTempFileName();
            // GetTempFileName already creates tmpBase as an empty file, so both tmpBase and tmp
            // (tmpBase plus the source extension) are deleted below.
            string tmp = tmpBase + Path.GetExtension(srcPath);
            IFileTrimmer fileTrimmer = ServiceLocator.GetService<IFileFormatManager>().CreateTrimmer(-1);
            param.DestinationPath = tmp;

            FileTrimParam fileTrimParam = new FileTrimParam();
            fileTrimParam.IN = param.In;
            fileTrimParam.OUT = param.Out;
            fileTrimParam.SourcePath = param.SourcePath;
            fileTrimParam.TargetPath = param.DestinationPath;
            fileTrimParam.Tag = param;

            // Because && short-circuits, Copy runs only when the trim succeeds.
            bool copyResult = fileTrimmer.Trim(fileTrimParam) && Copy(tmp, ref destPath);
            try
            {
                // A failure to delete the temp files is only logged and does not change the result.
                File.Delete(tmpBase);
                // If deleting tmpBase throws, the delete of tmp is not attempted.
                File.Delete(tmp);
            }
            catch (Exception ex)
            {
                // The failure is logged only when an IApplicationInformer is registered; otherwise
                // it is dropped silently.
                if (ServiceLocator.GetService<Elnenor.Library.IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<Elnenor.Library.IApplicationInformer>().WriteLog("Transfer Trim Delete: " + ex.ToString());
                }
            }
            return copyResult;
        }

        private string removeUserPass(string path)
        {
            Uri uri = new Uri(path);
            if (!string.IsNullOrEmpty(uri.UserInfo)) {
                int index = path.IndexOf("//");
                int index2 = path.IndexOf('@');
                path = path.Remove(index + 2, index2-index-1);
            }
            return path;
        }
    }
}
