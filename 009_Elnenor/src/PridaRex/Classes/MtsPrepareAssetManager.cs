using System;
using System.Collections.Generic;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace PridaRex.Classes
{
    /// <summary>
    /// Where assets are prepared (retrieved near the user for editing) and how: the folder, its
    /// size limit in gigabytes, and the transcode profile (by identity) per asset type.
    /// </summary>
    [Serializable]
    public class MtsPrepareAssetOptions
    {
        public MtsPrepareAssetOptions()
        {
            MaxCapacity = 100;
        }

        public string TempDir { get; set; }
        /// <summary>Largest size of the folder, in gigabytes.</summary>
        public long MaxCapacity { get; set; }
        public bool TranscodeAudio { get; set; }
        public bool TranscodeVideo { get; set; }
        public bool TranscodeImage { get; set; }
        public string AudioFormat { get; set; }
        public string VideoFormat { get; set; }
        public string ImageFormat { get; set; }
        /// <summary>Overlay preset (name or GUID) burnt into prepared videos.</summary>
        public string VideoOverlay { get; set; }
    }

    /// <summary>
    /// A request to change an asset's source file to a prepared (edited) file: the new path,
    /// how it replaces the old one, and whether the file is moved.
    /// </summary>
    [Serializable]
    public class PrepareUpdateJob
    {
        public PrepareUpdateJob()
        {
            FileCreationType = CasFileCreationType.New;
        }

        public string FilePath { get; set; }
        public string FileSignature { get; set; }
        public CasFileCreationType FileCreationType { get; set; }
        public bool CreateCurrentDateFolder { get; set; }
        public bool Move { get; set; }
        public bool FromDynamicBin { get; set; }
        public string ObjectGUID { get; set; }
        public string ProjectGUID { get; set; }
    }

    /// <summary>
    /// The prepared assets of an archive project: the paths prepared files go to (one per asset,
    /// named by the asset's GUID and extension under the prepare folder) and the ones in progress.
    /// </summary>
    public class MtsPrepareAssetManager : IDisposable
    {
        private readonly CasArchiveProject m_Owner;
        private readonly List<string> m_PrepareList = new List<string>();

        public MtsPrepareAssetManager(CasArchiveProject owner)
        {
            m_Owner = owner;
        }

        /// <summary>Target paths of prepares started in this session.</summary>
        public List<string> PrepareList
        {
            get { return m_PrepareList; }
        }

        private string Folder
        {
            get { return m_Owner == null ? null : m_Owner.PrepareAssetOptions.TempDir; }
        }

        /// <summary>
        /// Where the asset's prepared file is (or goes): &lt;prepare folder&gt;\&lt;GUID&gt;&lt;extension&gt;;
        /// null when no folder is set.
        /// </summary>
        public string GetFullPathOfPreperadAsset(CasObject obj)
        {
            string folder = Folder;
            if (string.IsNullOrEmpty(folder) || obj == null)
                return null;
            string source = obj.Metadata == null ? null : obj.Metadata.GetFullPath();
            string ext = string.IsNullOrEmpty(source) ? string.Empty : Path.GetExtension(source);
            return Path.Combine(folder, obj.GUID + ext);
        }

        /// <summary>
        /// The prepared file whose name holds the signature's asset, or null. Prepared files are
        /// found by the file signature recorded beside them (&lt;file&gt;.sig).
        /// </summary>
        public string SignatureExists(string fileSignature)
        {
            string folder = Folder;
            if (string.IsNullOrEmpty(fileSignature) || string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            try
            {
                foreach (string sig in Directory.GetFiles(folder, "*.sig"))
                {
                    if (string.Equals(File.ReadAllText(sig).Trim(), fileSignature, StringComparison.OrdinalIgnoreCase))
                    {
                        string file = sig.Substring(0, sig.Length - 4);
                        if (File.Exists(file))
                            return file;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>Records the signature of a prepared file beside it.</summary>
        public void WriteSignature(string preparedFile, string fileSignature)
        {
            if (!string.IsNullOrEmpty(preparedFile) && !string.IsNullOrEmpty(fileSignature))
                File.WriteAllText(preparedFile + ".sig", fileSignature);
        }

        /// <summary>Bytes of all files under the folder; 0 when it is missing.</summary>
        public static long GetTempFolderSize(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return 0;
            long size = 0;
            try
            {
                foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    try { size += new FileInfo(f).Length; }
                    catch (Exception) { }
                }
            }
            catch (Exception)
            {
            }
            return size;
        }

        public void Dispose()
        {
            m_PrepareList.Clear();
        }
    }
}
