/*
 * Wraps one S3 bucket behind file-system-style directory and file calls that accept Windows or S3
 * paths. The constructor only stores settings and picks a region. Connect must run next: it builds
 * the S3 client and the root S3DirectoryInfo, and every directory and file method then uses that
 * root. Each path passes through removeBucketName and then winToS3Slashes to become a key relative
 * to the bucket. Uploads go through TransferUtility, or through a single PutObject when chunk
 * encoding is off, and progress is forwarded to a FileTransferEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Amazon.S3;
using Amazon.S3.IO;
using Amazon;
using Amazon.S3.Transfer;
using Amazon.S3.Model;
using System.Net;
using Amazon.Runtime;
using System.Net.Security;

namespace AwsS3Integration
{
    public class ObmenoAWSS3Client : IDisposable
    {
        private string m_AccessKeyId = null;
        private string m_SecretKey = null;
        private string m_BucketName = null;
        /// <summary>
        /// When this is empty or whitespace, Connect uses the region endpoint; otherwise this URL
        /// is used instead.
        /// </summary>
        private string m_ServerURL = null;
        private AmazonS3Client m_S3Client;
        /// <summary>
        /// Assigned by Connect and null until then, so directory and file calls made before Connect
        /// fail.
        /// </summary>
        private S3DirectoryInfo m_RootBucket = null;
        /// <summary>
        /// False sends UploadFile down the single PutObject path.
        /// </summary>
        private bool m_UseChunkEncoding = true;
        /// <summary>
        /// Default region, kept when the constructor gets no region name or a name that matches no
        /// SystemName.
        /// </summary>
        private RegionEndpoint m_RegionEndPoint = RegionEndpoint.EUCentral1;

        public ObmenoAWSS3Client(String accessKeyId, String secretKey, String bucketName, String regionName, String serverURL, bool useChunkEncoding)
        {
            m_UseChunkEncoding = useChunkEncoding;
            m_AccessKeyId = accessKeyId;
            m_SecretKey = secretKey;
            m_BucketName = bucketName;
            m_ServerURL = serverURL;
            if (!String.IsNullOrEmpty(regionName))
            {
                // Matches on SystemName, for example eu-central-1; an unknown name leaves the
                // default in place.
                RegionEndpoint region = RegionEndpoint.EnumerableAllRegions.FirstOrDefault(x => x.SystemName == regionName);
                if(region != null)
                {
                    m_RegionEndPoint = region;
                }              
            }
            // This sets a process-wide static, so it changes the allowed TLS versions for every
            // ServicePointManager connection in the process, not only for this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        public void Connect()
        {
            try
            {
                // A custom service URL takes precedence, and the region endpoint is then not
                // passed to the client.
                if (string.IsNullOrWhiteSpace(m_ServerURL))
                {
                    m_S3Client = new AmazonS3Client(m_AccessKeyId, m_SecretKey, m_RegionEndPoint);
                }
                else
                {
                    AmazonS3Config config = new AmazonS3Config();
                    config.ServiceURL = m_ServerURL;
                    config.Timeout = new TimeSpan(0, 30, 0); // 30 minutes
                    m_S3Client = new AmazonS3Client(m_AccessKeyId, m_SecretKey, config);
                }

                // Root for all later relative lookups; the bucket name is not part of any key.
                m_RootBucket = new S3DirectoryInfo(m_S3Client, m_BucketName);
            }
            catch (Exception)
            {
                // Dispose of the object and throw the error
                if (m_S3Client != null)
                    m_S3Client.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            if (m_S3Client != null)
                m_S3Client.Dispose();
        }

        #region Directory methods

        public bool DirectoryExists(string dirPath)
        {
            return getDirectoryInfo(dirPath).Exists;
        }

        /// <summary>
        /// Copies only existence, name and write times into a plain object filled at call time.
        /// </summary>
        public ObmenoS3DirectoryInfo GetDirectoryInfo(string dirPath)
        {
            S3DirectoryInfo dirInfo = getDirectoryInfo(dirPath);
            ObmenoS3DirectoryInfo obmenoDirInfo = new ObmenoS3DirectoryInfo()
            { Exists = dirInfo.Exists, Name = dirInfo.Name, LastWriteTime = dirInfo.LastWriteTime, LastWriteTimeUtc = dirInfo.LastWriteTimeUtc};
            return obmenoDirInfo;
        }

        public void CreateDirectory(string dirPath)
        {
            // Uses the same normalization as getDirectoryInfo, then creates the path below the
            // bucket root.
            dirPath = winToS3Slashes(removeBucketName(dirPath));
            m_RootBucket.CreateSubdirectory(dirPath);
        }

        public void DeleteDirectory(string dirPath, bool recursive)
        {
            // Throws DirectoryNotFoundException quoting the caller's path as given; recursive is
            // passed straight on to the SDK delete.
            S3DirectoryInfo dir = getDirectoryInfo(dirPath);
            if(!dir.Exists)
            {
                throw new DirectoryNotFoundException(String.Format("The directory '{0}' not found.", dirPath));
            }
            dir.Delete(recursive);
        }

        public String[] GetSubDirectories(string dirPath)
        {
            // Returns names only, not full paths.
            return getDirectoryInfo(dirPath).GetDirectories().Select(_subDir => _subDir.Name).ToArray<string>();
        }

        public String[] GetFiles(string dirPath)
        {
            return getDirectoryInfo(dirPath).GetFiles().Select(_file => _file.Name).ToArray<string>();
        }

        /// <summary>
        /// Shared by all directory methods: it strips a leading slash and the bucket prefix,
        /// converts backslashes, and resolves the result under the bucket root.
        /// </summary>
        private S3DirectoryInfo getDirectoryInfo(string dirPath)
        {
            dirPath = winToS3Slashes(removeBucketName(dirPath));
            return m_RootBucket.GetDirectory(dirPath);
        }
        #endregion

        #region File methods

        public bool FileExists(string filePath)
        {
            return getFileInfo(filePath).Exists;
        }

        public ObmenoS3FileInfo GetFileInfo(string filePath)
        {
            S3FileInfo fileInfo = getFileInfo(filePath);
            ObmenoS3FileInfo obmenoFileInfo = new ObmenoS3FileInfo() {
                Name = fileInfo.Name, DirectoryName = fileInfo.DirectoryName, Extension = fileInfo.Extension,
                Length = fileInfo.Length, Exists = fileInfo.Exists
            };
            return obmenoFileInfo;
        }

        public void DeleteFile(string filePath)
        {
            // Checks existence first so a missing key raises FileNotFoundException with the
            // caller's path.
            S3FileInfo fileInfo = getFileInfo(filePath);
            if(!fileInfo.Exists)
            {
                throw new FileNotFoundException(String.Format("The file '{0}' not found.", filePath));
            }
            fileInfo.Delete();
        }

        public void MoveFile(string sourceFilePath, string targetFilePath)
        {
            // Both paths resolve inside the same bucket, and the SDK's MoveTo performs the move.
            S3FileInfo from = getFileInfo(sourceFilePath);
            S3FileInfo to = getFileInfo(targetFilePath);

            from.MoveTo(to);
        }

        /// <summary>
        /// Sends the file in one PutObject request with chunk encoding disabled and does not use
        /// progressHandler. Errors are written to the console and rethrown unchanged.
        /// </summary>
        private void UploadFileWithoutChunk(string sourceFilePath, string targetFilePath, FileTransferEventHandler progressHandler)
        {
            
            try
            {
                var request = new PutObjectRequest()
                {
                    BucketName = m_BucketName,
                    Key = winToS3Slashes(removeBucketName(targetFilePath)), 
                    FilePath = sourceFilePath,
                    UseChunkEncoding = false
                };
                m_S3Client.PutObject(request);
                Console.WriteLine("Upload completed with chunked encoding disabled");
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
              Console.WriteLine("Error encountered on server. Message:'{0}' when writing an object", amazonS3Exception.Message);
              throw;
            }
            catch (Exception e)
            {
              Console.WriteLine("Unknown encountered on server. Message:'{0}' when writing an object", e.Message);
              throw;
            }
        }

        public void UploadFile(string sourceFilePath, string targetFilePath, FileTransferEventHandler progressHandler)
        {
            // Without chunk encoding the call goes to UploadFileWithoutChunk, which reports no
            // progress.
            if (!m_UseChunkEncoding)
            {
                UploadFileWithoutChunk(sourceFilePath, targetFilePath, null);
                return;
            }
            // The utility is created for each call and disposed in finally, even when the upload
            // throws.
            TransferUtility fileTransferUtility = new TransferUtility(m_S3Client);
            TransferUtilityUploadRequest request = null;
            try
            {
                // Only a file path is given, so the stream argument stays null.
                request = createUploadRequest(sourceFilePath, null, targetFilePath);
                if (progressHandler != null)
                {
                    // Progress callbacks receive the local source path, not the S3 key.
                    request.UploadProgressEvent += (object sender, UploadProgressArgs e) => progressHandler(sourceFilePath, e.TransferredBytes, e.TotalBytes, e.PercentDone);
                }
                fileTransferUtility.Upload(request);
            }
            finally
            {
                fileTransferUtility.Dispose();
            }
        }

        /// <summary>
        /// Writes the object to localFilePath; progress callbacks receive the S3 path as the caller
        /// passed it.
        /// </summary>
        public void DownloadFile(string sourceFilePath, string localFilePath, FileTransferEventHandler progressHandler)
        {
            TransferUtility fileTransferUtility = new TransferUtility(m_S3Client);
            TransferUtilityDownloadRequest request = null;
            try
            {
                request = createDownloadRequest(sourceFilePath, localFilePath);
                if (progressHandler != null)
                {
                    request.WriteObjectProgressEvent += (object sender, WriteObjectProgressArgs e) => progressHandler(sourceFilePath, e.TransferredBytes, e.TotalBytes, e.PercentDone);
                }
                fileTransferUtility.Download(request);
            }
            finally
            {
                fileTransferUtility.Dispose();
            }
        }

        private S3FileInfo getFileInfo(string filePath)
        {
            string s3Path = winToS3Slashes(removeBucketName(filePath));
            return m_RootBucket.GetFile(s3Path);
        }

        private TransferUtilityUploadRequest createUploadRequest(string sourceFilePath, System.IO.Stream sourceStream, string targetFilePath)
        {
            TransferUtilityUploadRequest uploadRequest = new TransferUtilityUploadRequest
            {
                InputStream = sourceStream,
                FilePath = sourceFilePath,
                BucketName = m_BucketName,
                Key = winToS3Slashes(removeBucketName(targetFilePath))
            };
            return uploadRequest;
        }

        private TransferUtilityDownloadRequest createDownloadRequest(string sourceFilePath, string localFilePath)
        {
            TransferUtilityDownloadRequest uploadRequest = new TransferUtilityDownloadRequest
            {
                BucketName = m_BucketName,
                FilePath = localFilePath,
                Key = winToS3Slashes(removeBucketName(sourceFilePath))
            };
            return uploadRequest;
        }
        #endregion

        #region Path convert methods
        /// <summary>
        /// Example: dir\sub\a.txt becomes dir/sub/a.txt.
        /// </summary>
        private string winToS3Slashes(string path)
        {
            return path.Replace('\\', '/');
        }

        private string s3ToWinSlashes(string path)
        {
            return path.Replace('/', '\\');
        }

        /// <summary>
        /// Example with bucket data: /data/dir\a.txt loses its leading slash, giving
        /// data/dir\a.txt. It then loses data, giving /dir\a.txt, and finally the next slash,
        /// giving dir\a.txt.
        /// </summary>
        private string removeBucketName(string path)
        {
            if (path.StartsWith("\\") || path.StartsWith("/"))
                path = path.Remove(0, 1);
            
            // The prefix is removed only as a whole segment: for bucket data, data/x loses it but
            // database/x does not. The match is against the lowercased bucket name.
            if (path.StartsWith(m_BucketName.ToLowerInvariant()) && (path.Length == m_BucketName.Length || path[m_BucketName.Length] == '\\' || path[m_BucketName.Length] == '/'))
                path = path.Remove(0, m_BucketName.Length);
            
            // Drops the separator that followed the bucket name so the key is relative to the
            // bucket.
            if (path.StartsWith("\\") || path.StartsWith("/"))
                path = path.Remove(0, 1);

            return path;
        }
        #endregion
    }

    /// <summary>
    /// Setters are internal, so only this assembly fills these values; GetDirectoryInfo does so.
    /// </summary>
    public class ObmenoS3DirectoryInfo
    {
        public bool Exists
        {
            get;
            internal set;
        }
        public string Name
        {
            get;
            internal set;
        }
        public DateTime LastWriteTime
        {
            get;
            internal set;
        }
        public DateTime LastWriteTimeUtc
        {
            get;
            internal set;
        }
    }

    /// <summary>
    /// Filled by GetFileInfo; callers outside the assembly can only read it.
    /// </summary>
    public class ObmenoS3FileInfo
    {
        public string DirectoryName
        {
            get;
            internal set;
        }
        public bool Exists
        {
            get;
            internal set;
        }
        public string Extension
        {
            get;
            internal set;
        }
        public long Length
        {
            get;
            internal set;
        }
        public string Name
        {
            get;
            internal set;
        }
    }
}
