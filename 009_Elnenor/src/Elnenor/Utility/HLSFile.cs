/*
 * Collects an HLS playlist and every local file it references, then copies them as one item.
 * GetAllFiles walks the playlists breadth-first, using its result list as the work queue, and Copy
 * takes that list to copy each file to the same relative place under the destination folder. If
 * any copy fails, Copy deletes the files it already wrote. m_storageHandler is set at the start of
 * each Copy and is used for all writes and deletes that follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Elnenor.Library;
using Elnenor.MAM.Services;

namespace Elnenor.Utility
{
    /// <summary>
    /// An HLS package: an .m3u8 playlist, the playlists and segments it names (URI lines and
    /// URI="..." attributes) and theirs in turn. Only files under the playlist's folder belong to
    /// it; they are copied with their folders relative to it, so the playlists still resolve.
    /// </summary>
    public class HLSFile : SeperateFileHelperBase
    {
        /// <summary>
        /// Captures the quoted value of URI attributes in tag lines such as key or media entries.
        /// </summary>
        private static readonly Regex UriAttribute = new Regex("URI=\"([^\"]+)\"");

        private IMtsExportStorageHandler m_storageHandler;

        public static bool IsHLSFile(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && string.Compare(Path.GetExtension(filePath), ".m3u8", true) == 0;
        }

        /// <summary>
        /// The playlist first, then every existing file it names, each once.
        /// </summary>
        public override List<string> GetAllFiles(string baseFilePath)
        {
            List<string> files = new List<string>();
            if (!File.Exists(baseFilePath))
                return files;

            // The trailing separator stops a sibling folder whose name starts with the same text,
            // such as "clip2" beside "clip", from passing the prefix check.
            string root = Path.GetFullPath(Path.GetDirectoryName(baseFilePath)) + Path.DirectorySeparatorChar;
            files.Add(baseFilePath);
            // The list grows while it is being walked, so files added later are visited too. The
            // Contains check lets each path in only once, so playlists that name each other still
            // end the loop.
            for (int i = 0; i < files.Count; i++)
            {
                if (!IsHLSFile(files[i]))
                    continue;
                string folder = Path.GetDirectoryName(files[i]);
                foreach (string line in File.ReadAllLines(files[i]))
                {
                    List<string> uris = new List<string>();
                    // Tag lines give only their URI attributes, while any other non-blank line is
                    // a URI in its own right.
                    if (line.StartsWith("#"))
                    {
                        foreach (Match m in UriAttribute.Matches(line))
                            uris.Add(m.Groups[1].Value);
                    }
                    else if (line.Trim().Length > 0)
                    {
                        uris.Add(line.Trim());
                    }

                    foreach (string uri in uris)
                    {
                        // Absolute URLs are skipped because they are not files in the package.
                        if (uri.Contains("://"))
                            continue;
                        // Drops the query string, decodes percent escapes and resolves against the
                        // folder of the playlist that named it. For example, "v1/seg%201.ts?x=1"
                        // in root/index.m3u8 becomes root/v1/seg 1.ts.
                        string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(uri.Split('?')[0])));
                        // Paths outside the root, for example those reached by "../", and missing
                        // files are left out of the package.
                        if (path.StartsWith(root, StringComparison.OrdinalIgnoreCase) && File.Exists(path) && !files.Contains(path))
                            files.Add(path);
                    }
                }
            }
            return files;
        }

        public override bool Copy(CopyParam param)
        {
            List<string> files = GetAllFiles(param.SourcePath);
            if (files.Count == 0)
                return false;

            m_storageHandler = GetStorageHandlerFor(param.DestinationPath);
            string destFolder = m_storageHandler.GetDirectoryName(param.DestinationPath);
            string root = Path.GetFullPath(Path.GetDirectoryName(param.SourcePath)) + Path.DirectorySeparatorChar;

            List<string> copied = new List<string>();
            bool result = true;
            for (int i = 0; i < files.Count && result; i++)
            {
                // Entry 0 is the top playlist, which takes the destination name as given. Every
                // other file keeps its own name and relative folder.
                string dest = param.DestinationPath;
                if (i > 0)
                {
                    // With root C:\hls\, the file C:\hls\v1\seg1.ts gives v1\seg1.ts. The loop
                    // calls MakeFolder on destFolder and then on destFolder\v1 before adding each
                    // next part.
                    string relative = Path.GetFullPath(files[i]).Substring(root.Length);
                    dest = destFolder;
                    foreach (string part in relative.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                    {
                        m_storageHandler.MakeFolder(dest);
                        dest = m_storageHandler.Combine(dest, part);
                    }
                }

                result = CopyWithProgress(new CopyParam(files[i], dest));
                if (result)
                    copied.Add(dest);
            }

            // Deletes only the files this run copied; the folders it created stay.
            if (!result)
            {
                foreach (string f in copied)
                {
                    try
                    {
                        m_storageHandler.Delete(f);
                    }
                    catch (Exception ex)
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                            ServiceLocator.GetService<IApplicationInformer>().WriteLog("HLS DeleteAfterCancel" + ex.ToString());
                    }
                }
                return false;
            }
            param.FinalPathAfterCopy = param.DestinationPath;
            return true;
        }
    }
}
