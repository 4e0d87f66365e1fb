/*
 * Recognises P2 UHD clip paths, picks a free 8-character name for a clip, and copies a clip with
 * its side files to a destination through a storage handler, so FTP and local targets go the same
 * way. Copy gets the clip's files from GetAllFiles, with the video first. It builds the card
 * folders, copies each file under the final video name and rewrites the clip XML in a temporary
 * copy. Copy stores its destination handler in m_storageHandler, and deleteAfterCancel uses that
 * handler to remove what was written when a copy fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Elnenor.Extensions;
using Elnenor.Library;
using Elnenor.MAM.Services;

namespace Elnenor.Utility
{
    /// <summary>
    /// Copies one P2 UHD clip: CONTENTS\AVCLIP\name.MXF with its CLIP XML, ICON and PROXY files,
    /// where name has 8 characters. The side files take the final video name; a failed copy
    /// removes what it wrote.
    /// </summary>
    public class P2UHDFile : SeperateFileHelperBase
    {
        /// <summary>
        /// Set on every Copy call and read by deleteAfterCancel, so it belongs to the most recent
        /// Copy and is null before the first one.
        /// </summary>
        private IMtsExportStorageHandler m_storageHandler;

        /// <summary>
        /// A .mxf with an 8-character name directly in CONTENTS\AVCLIP.
        /// </summary>
        public static bool IsP2UHDFormattedPath(string path)
        {
            // The extension test ignores case, so both ".MXF" and ".mxf" pass.
            if (string.IsNullOrEmpty(path) || string.Compare(Path.GetExtension(path), ".mxf", true) != 0)
                return false;
            // Example: "ABCD1234.MXF" passes, while "ABC123.MXF" with 6 characters fails.
            if (Path.GetFileNameWithoutExtension(path).Length != 8)
                return false;
            string avclip = Path.GetDirectoryName(path);
            // A path with no parent folder fails here; folder names are compared without regard to
            // case.
            if (string.IsNullOrEmpty(avclip) || string.Compare(Path.GetFileName(avclip), P2UHDFileHelper.AudioVideoFolderName, true) != 0)
                return false;
            string contents = Path.GetDirectoryName(avclip);
            // Only the two nearest parent folders are checked; anything above CONTENTS can be
            // anything.
            return !string.IsNullOrEmpty(contents) && string.Compare(Path.GetFileName(contents), P2UHDFileHelper.ContentsFolderName, true) == 0;
        }

        public static bool IsP2UHD(string path)
        {
            return IsP2UHDFormattedPath(path);
        }

        /// <summary>
        /// Null when the path is not a P2 UHD video path; the path itself when it is free; else a
        /// free random 8-digit name in the same folder.
        /// </summary>
        public static string GetNewNameOfFileP2UHD(string destination)
        {
            // Copy relies on this null to keep its own name through "??".
            if (!IsP2UHDFormattedPath(destination))
                return null;
            if (!File.Exists(destination))
                return destination;

            string dir = Path.GetDirectoryName(destination);
            string path;
            do
            {
                // The destination's extension is kept and only the 8-character name is random.
                path = Path.Combine(dir, P2UHDFileHelper.GenerateRandomFileName() + Path.GetExtension(destination));
            } while (File.Exists(path));
            return path;
        }

        public override bool Copy(CopyParam param)
        {
            // GetAllFiles gives an empty list when the clip is not found, and Copy then fails
            // without writing anything.
            List<string> sourceFiles = GetAllFiles(param.SourcePath);
            if (sourceFiles.Count == 0)
                return false;

            // This first handler only normalises the parent folder and is closed at once; a new
            // handler for the fixed parent is kept for the rest of the copy and for cleanup.
            IMtsExportStorageHandler tempStorageHandler = GetStorageHandlerFor(param.DestinationPath);
            string fixedParent = tempStorageHandler.Fix(Path.GetDirectoryName(param.DestinationPath));
            tempStorageHandler.Close();
            m_storageHandler = GetStorageHandlerFor(fixedParent);
            string sep = m_storageHandler.Seperator;

            // A destination already inside CONTENTS\AVCLIP is used as it is; otherwise the card
            // layout is made under the destination folder.
            string contents = IsP2UHDFormattedPath(param.DestinationPath)
                ? Path.GetDirectoryName(fixedParent)
                : fixedParent + sep + P2UHDFileHelper.ContentsFolderName;
            // The folder is fixed again because it was built by joining strings.
            contents = m_storageHandler.Fix(contents);

            string destVideo = contents + sep + P2UHDFileHelper.AudioVideoFolderName + sep + Path.GetFileName(param.SourcePath).ToUpperInvariant();
            // File.Exists sees only local and UNC paths, so FTP targets keep their name without a
            // free-name check.
            if (!destVideo.StartsWithFtp())
                destVideo = GetNewNameOfFileP2UHD(destVideo) ?? destVideo;
            // Every side file takes this base name, which may be the random replacement.
            string destBase = Path.GetFileNameWithoutExtension(destVideo);

            foreach (string folder in new[] { P2UHDFileHelper.AudioVideoFolderName, P2UHDFileHelper.ClipFolderName,
                P2UHDFileHelper.IconFolderName, P2UHDFileHelper.ProxyFolderName })
            {
                // All four folders are made even when some side files are missing.
                m_storageHandler.MakeFolder(contents + sep + folder);
            }

            List<string> copied = new List<string>();
            bool result = true;
            string tempClip = null;
            try
            {
                foreach (string src in sourceFiles)
                {
                    string folder = Path.GetFileName(Path.GetDirectoryName(src)).ToUpperInvariant();
                    // Example: the source CLIP\ABCD1234.xml with destBase 12345678 goes to
                    // contents\CLIP\12345678.XML.
                    string dest = contents + sep + folder + sep + destBase + Path.GetExtension(src).ToUpperInvariant();
                    string from = src;

                    // The clip XML is renamed inside too, in a temporary copy.
                    if (folder == P2UHDFileHelper.ClipFolderName)
                    {
                        tempClip = Path.Combine(Path.GetTempPath(), destBase + ".XML");
                        File.Copy(src, tempClip, true);
                        // Clearing the attributes lets a read-only source copy be rewritten.
                        File.SetAttributes(tempClip, FileAttributes.Normal);
                        string xml = File.ReadAllText(tempClip);
                        // Every ClipName element gets the new base name so that the XML matches
                        // the renamed files.
                        File.WriteAllText(tempClip, Regex.Replace(xml, "<ClipName>[^<]*</ClipName>", "<ClipName>" + destBase + "</ClipName>"));
                        from = tempClip;
                    }

                    CopyParam copyParam = new CopyParam(from, dest);
                    // A checksum is made only for the video file itself.
                    copyParam.CreateChecksum = param.CreateChecksum && src == param.SourcePath;
                    copyParam.ChecksumAlgorithm = param.ChecksumAlgorithm;
                    result = CopyWithProgress(copyParam);
                    if (!result)
                        break;

                    // Only finished copies are listed, so cleanup touches nothing that was there
                    // before.
                    copied.Add(dest);
                    if (src == param.SourcePath)
                    {
                        // The video is the first file, so the final path and checksum come from
                        // it.
                        param.FinalPathAfterCopy = dest;
                        param.Checksum = copyParam.Checksum;
                    }
                }
            }
            finally
            {
                // Runs on success, on failure and on an exception, so the temporary XML never
                // stays behind.
                if (tempClip != null && File.Exists(tempClip))
                    File.Delete(tempClip);
            }

            if (!result)
                deleteAfterCancel(copied);
            return result;
        }

        /// <summary>
        /// The video first, then its existing CLIP, ICON and PROXY files.
        /// </summary>
        public override List<string> GetAllFiles(string videoPath)
        {
            List<string> list = P2UHDFileHelper.GetAllFiles(videoPath);
            if (list.Count == 0)
                return list;

            // The proxy folder sits next to the video's folder under the same parent.
            string proxy = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(videoPath)), P2UHDFileHelper.ProxyFolderName);
            string baseName = Path.GetFileNameWithoutExtension(videoPath);
            foreach (string ext in new[] { ".MOV", ".BIN" })
            {
                string path = Path.Combine(proxy, baseName + ext);
                if (File.Exists(path))
                    list.Add(path);
            }
            return list;
        }

        private void deleteAfterCancel(List<string> fileList)
        {
            foreach (string f in fileList)
            {
                try
                {
                    // A failure on one file is logged and the loop goes on, so the remaining files
                    // are still removed.
                    if (m_storageHandler.Exists(f))
                        m_storageHandler.Delete(f);
                }
                catch (Exception ex)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog("P2 UHD DeleteAfterCancel" + ex.ToString());
                }
            }
        }
    }
}
