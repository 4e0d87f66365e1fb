using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elnenor.Library;
using Elnenor.MAM.Services;

namespace Elnenor.Utility
{
    /// <summary>
    /// A DNxHD item: a raw DNxHD video essence (.dnxhd) and the audio files (.wav) beside it whose
    /// names start with the video's name, e.g. clip.dnxhd, clip_A1.wav, clip_A2.wav. The members
    /// keep their names when copied, the video's name part following the destination's.
    /// </summary>
    public class DNxHDFile : SeperateFileHelperBase
    {
        /// <summary>
        /// Separates the members in a play path: "video>audio1>audio2".
        /// </summary>
        public const char PlayPathSeparator = '>';

        private IMtsExportStorageHandler m_storageHandler;

        public static bool IsDNxHD(string path)
        {
            return !string.IsNullOrEmpty(path) && string.Compare(Path.GetExtension(path), ".dnxhd", true) == 0;
        }

        /// <summary>
        /// For a DNxHD item the video path followed by its audio paths, joined by '>'; any other
        /// path as it is.
        /// </summary>
        public static string GetPlayPath(string path)
        {
            if (!IsDNxHD(path))
                return path;
            return string.Join(PlayPathSeparator.ToString(), new DNxHDFile().GetAllFiles(path));
        }

        /// <summary>
        /// The video first, then its audio files in name order; empty when the video is missing.
        /// </summary>
        public override List<string> GetAllFiles(string baseFilePath)
        {
            List<string> files = new List<string>();
            if (!File.Exists(baseFilePath))
                return files;

            files.Add(baseFilePath);
            string baseName = Path.GetFileNameWithoutExtension(baseFilePath);
            files.AddRange(Directory.GetFiles(Path.GetDirectoryName(baseFilePath), baseName + "*.wav")
                .Where(f => Path.GetFileName(f).StartsWith(baseName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
            return files;
        }

        public override bool Copy(CopyParam param)
        {
            List<string> files = GetAllFiles(param.SourcePath);
            if (files.Count == 0)
                return false;

            m_storageHandler = GetStorageHandlerFor(param.DestinationPath);
            string destFolder = m_storageHandler.GetDirectoryName(param.DestinationPath);
            string sourceBase = Path.GetFileNameWithoutExtension(param.SourcePath);
            string destBase = Path.GetFileNameWithoutExtension(param.DestinationPath);

            List<string> copied = new List<string>();
            bool result = true;
            foreach (string src in files)
            {
                string dest = m_storageHandler.Combine(destFolder, destBase + Path.GetFileName(src).Substring(sourceBase.Length));

                CopyParam copyParam = new CopyParam(src, dest);
                copyParam.CreateChecksum = param.CreateChecksum && src == param.SourcePath;
                copyParam.ChecksumAlgorithm = param.ChecksumAlgorithm;
                result = CopyWithProgress(copyParam);
                if (!result)
                    break;

                copied.Add(dest);
                if (src == param.SourcePath)
                {
                    param.FinalPathAfterCopy = dest;
                    param.Checksum = copyParam.Checksum;
                }
            }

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
                            ServiceLocator.GetService<IApplicationInformer>().WriteLog("DNxHD DeleteAfterCancel" + ex.ToString());
                    }
                }
            }
            return result;
        }
    }
}
