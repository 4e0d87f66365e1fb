/*
 * Produces content fingerprints for media files as hexadecimal strings. Small inputs are hashed
 * whole with MD5. Streams of 10,000,000 bytes or more are reduced to an MD5 over their length and
 * the MD5s of their first and last StreamLimit bytes, so large files are fingerprinted without
 * reading the middle. The path-based entry points check that the file exists and resolve DNxHD
 * files and image sequences through the utility file classes. They then funnel into the stream
 * overload. ComputeChecksum is separate: it hashes the full file with any named algorithm and
 * returns lowercase hex, whereas the MD5 methods return uppercase hex.
 */
namespace Elnenor.Library
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Elnenor.MAM.Services;
    using Elnenor.Utility;

    public static class ObmenoFileHasher
    {
        /// <summary>
        /// Chunk size in bytes taken from each end of a large stream. The 10,000,000-byte threshold
        /// used by the callers equals two chunks, so the head and tail chunks never overlap.
        /// </summary>
        private const int StreamLimit = 5000000;

        /// <summary>
        /// Throws ArgumentException when the path does not exist. For a DNxHD file whose
        /// GetAllFiles result holds more than one file, only the largest file in that list is
        /// hashed; otherwise the given path itself is hashed.
        /// </summary>
        public static string ComputeMD5Hash(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new ArgumentException(path + " does not exist");
            }
            
            if(Elnenor.Utility.DNxHDFile.IsDNxHD(path))
            {
                Elnenor.Utility.DNxHDFile file = new Elnenor.Utility.DNxHDFile();
                List<string> allFiles = file.GetAllFiles(path);
                List<FileInfo> files = new List<System.IO.FileInfo>();
                for (int i = 0; i <allFiles.Count; i++)
                {
                    files.Add(new FileInfo(allFiles[i]));
                }
                // Example: files of 3, 10 and 7 MB sort descending to 10, 7, 3, so the 10 MB file
                // is hashed. With zero or one related file the code falls through and hashes the
                // path itself.
                if(files.Count > 1)
                {
                    // Order files
                    files.Sort(delegate(FileInfo x, FileInfo y) { return y.Length.CompareTo(x.Length); });
                    return ComputeMD5HashInternal(files[0].FullName);
                }
            }
            
            return ComputeMD5HashInternal(path);
        }

        /// <summary>
        /// Opens the file read-only with FileShare.ReadWrite, so a file still being written by
        /// another process can be read. It hashes the file through the stream overload and disposes
        /// the stream in finally, even if hashing throws.
        /// </summary>
        private static string ComputeMD5HashInternal(string path)
        {
            FileStream fs = null;
            string md5 = null;
            try
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536);
                md5 = ComputeMD5Hash(fs);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
            return md5;
        }

        /// <summary>
        /// With isSequence false this is just the single-path overload. For a sequence, only the
        /// first and last entries of GetAllFiles are read, combined with the file count and their
        /// two sizes. Frames in between do not affect the result, and the list order from
        /// GetAllFiles decides which files count as first and last.
        /// </summary>
        public static string ComputeMD5Hash(string path, bool isSequence)
        {
            if (!isSequence)
            {
                return ComputeMD5Hash(path);
            }

            if (!System.IO.File.Exists(path))
            {
                throw new ArgumentException(path + " does not exist");
            }

            Elnenor.Utility.ImageSequenceFile sequenceFile = new Elnenor.Utility.ImageSequenceFile();

            List<string> allFiles = sequenceFile.GetAllFiles(path);

            // An empty list throws, and a one-file sequence is hashed like a single file,
            // including the DNxHD check.
            if (allFiles.Count == 0)
            {
                throw new ArgumentException(path + " : sequence not found");
            }
            else if (allFiles.Count == 1)
            {
                return ComputeMD5Hash(path);
            }

            FileStream startStream = null;
            FileStream endStream = null;

            string md5 = null;
            try
            {
                startStream = new FileStream(allFiles[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536);
                endStream = new FileStream(allFiles[allFiles.Count - 1], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536);

                // The sizes are longs of 8 bytes each and the count is an int of 4 bytes, which
                // gives the offsets noted below.
                byte[] startLength = BitConverter.GetBytes(startStream.Length);
                byte[] endLenght = BitConverter.GetBytes(endStream.Length);
                byte[] countData = BitConverter.GetBytes(allFiles.Count);

                HashAlgorithm hashAlgorithm = HashAlgorithm.Create("MD5");

                // create 2 md5 of files
                // file chunks will be selected as [0-5M] = first, [EOF-5M, EOF] = if file size is less than 5M then the whole file content = last

                byte[] startMd5 = null;
                byte[] endMd5 = null;
                // Same 10,000,000-byte rule as the stream overload: smaller files are hashed
                // whole, larger ones by head and tail chunk, and both routes yield a 16-byte MD5.
                if (startStream.Length < 10000000)
                {
                    startMd5 = hashAlgorithm.ComputeHash(startStream);
                }
                else
                {
                    startMd5 = computeMD5HashByFistLast5MB(startStream);
                }

                if (endStream.Length < 10000000)
                {
                    endMd5 = hashAlgorithm.ComputeHash(endStream);
                }
                else
                {
                    endMd5 = computeMD5HashByFistLast5MB(endStream);
                }

                byte[] singleHash = new byte[startLength.Length + endLenght.Length + countData.Length + startStream.Length + endStream.Length];
                
                // File count = bytes[0:4]
                Array.Copy(countData, 0, singleHash, 0, countData.Length);
                
                // First file size = bytes[4:12]
                Array.Copy(startLength, 0, singleHash, countData.Length, startLength.Length);
                
                // last file size = bytes[12:20] || 
                // startMd5 = bytes[20:36] || endMd5 = bytes[36:52]
                Array.Copy(endLenght, 0, singleHash, countData.Length + startLength.Length, endLenght.Length);
                
                // Each digest is placed after the 20 bytes of count and sizes, with the end digest
                // 16 bytes after the start digest.
                Array.Copy(startMd5, 0, singleHash, countData.Length + startLength.Length + endLenght.Length, startMd5.Length);
                Array.Copy(endMd5, 0, singleHash, countData.Length + startLength.Length + endLenght.Length + startMd5.Length, endMd5.Length);

                // The final value is the MD5 of this combined buffer, formatted as 32 uppercase
                // hex characters without dashes.
                byte[] md5Hash = hashAlgorithm.ComputeHash(singleHash);

                md5 = System.BitConverter.ToString(md5Hash).Replace("-", "");
            }
            finally
            {
                // Both streams are closed in finally, so a failure while opening the second stream
                // or while hashing still releases the first.
                if (startStream != null)
                {
                    startStream.Close();
                }
                if (endStream != null)
                {
                    endStream.Close();
                }
            }
            return md5;
        }

        /// <summary>
        /// Hashes from the stream's current position, since HashAlgorithm.ComputeHash reads to the
        /// end; the callers here pass freshly opened streams. Both branches return 32 uppercase hex
        /// characters.
        /// </summary>
        public static string ComputeMD5Hash(Stream stream)
        {
            // compute md5 hash of whole stream if it is less than 10M else
            // use the first 5M and the last 5M bytes of stream to calculate the md5 hash

            long streamLength = stream.Length;

            // Example: a 9,999,999-byte stream is hashed whole, while a 10,000,000-byte stream
            // takes the head-and-tail route.
            if (streamLength < 10000000)
            {
                HashAlgorithm hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create("MD5");
                byte[] hash = hashAlgorithm.ComputeHash(stream);
                // Clear releases the algorithm's resources once the digest has been taken.
                hashAlgorithm.Clear();
                hashAlgorithm = null;

                return BitConverter.ToString(hash).Replace("-", "");
            }
            else
            {
                byte[] singleHash = computeMD5HashByFistLast5MB(stream);
                return BitConverter.ToString(singleHash).Replace("-", "");
            }
        }

        /// <summary>
        /// Returns the raw 16 MD5 bytes rather than a string, so the sequence overload can embed
        /// them in its own combined buffer. It relies on callers passing a stream of at least
        /// 10,000,000 bytes.
        /// </summary>
        private static byte[] computeMD5HashByFistLast5MB(Stream stream)
        {
            HashAlgorithm hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create("MD5");
            // get first 5M bytes of the file
            byte[] streamHashStart = null;
            byte[] streamHashEnd = null;
            // The 8-byte length goes first, so two streams with equal head and tail chunks but
            // different sizes still hash differently.
            byte[] streamLength = BitConverter.GetBytes(stream.Length);

            LimitedStream limitedStreamStart = new LimitedStream(stream, 0, StreamLimit);

            streamHashStart = hashAlgorithm.ComputeHash(limitedStreamStart);

            // The tail chunk begins StreamLimit bytes before the end. For a 12,000,000-byte stream
            // that is offset 7,000,000, read through to the end.
            LimitedStream limitedStreamEnd = new LimitedStream(stream, stream.Length - StreamLimit, StreamLimit);

            streamHashEnd = hashAlgorithm.ComputeHash(limitedStreamEnd);

            byte[] singleHash = new byte[streamHashStart.Length + streamHashEnd.Length + streamLength.Length];

            // copy lenght into the array
            Array.Copy(streamLength, 0, singleHash, 0, streamLength.Length);

            // copy hash of the first 5M after the length, then the hash of the last 5M from offset 16
            Array.Copy(streamHashStart, 0, singleHash, streamLength.Length, streamHashStart.Length);

            Array.Copy(streamHashEnd, 0, singleHash, streamHashStart.Length, streamHashEnd.Length);

            byte[] hash = hashAlgorithm.ComputeHash(singleHash);

            // Both wrappers are closed and disposed only after the final digest has been computed
            // from them.
            limitedStreamEnd.Close();
            limitedStreamEnd.Dispose();
            limitedStreamEnd = null;

            limitedStreamStart.Close();
            limitedStreamStart.Dispose();
            limitedStreamStart = null;

            streamLength = null;
            singleHash = null;

            streamHashEnd = null;

            streamHashStart = null;

            hashAlgorithm.Clear();
            hashAlgorithm = null;

            return hash;
        }

        /// <summary>
        /// Hashes the entire file, whatever its size, with the algorithm that HashAlgorithm.Create
        /// resolves from the given name, for example "SHA256". The digest is read back from the
        /// Hash property, which holds the bytes ComputeHash produced, and written as two lowercase
        /// hex digits per byte.
        /// </summary>
        public static string ComputeChecksum(string filePath, string algorithm)
        {
            if (!System.IO.File.Exists(filePath))
            {
                throw new ArgumentException(filePath + " does not exist");
            }

            FileStream fs = null;
            HashAlgorithm hashAlgorithm = null;
            StringBuilder hashString = null;
            try
            {
                hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create(algorithm);
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536);
                byte[] hash = hashAlgorithm.ComputeHash(fs);
                hashString = new StringBuilder();
                foreach (byte hashPart in hashAlgorithm.Hash)
                {
                    hashString.Append(hashPart.ToString("X2").ToLower());
                }
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
                // The stream and the algorithm are released in finally; if hashing throws, the
                // exception propagates and no string is returned.
                if (hashAlgorithm != null)
                {
                    hashAlgorithm.Clear();
                }
            }
            return hashString.ToString();
        }
    }
}
