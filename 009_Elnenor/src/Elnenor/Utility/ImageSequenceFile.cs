using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Elnenor.Library;
using Elnenor.MAM.Services;
using Elnenor.Media;

namespace Elnenor.Utility
{
    /// <summary>
    /// An image sequence: numbered frames of one image format in one folder, such as
    /// shot_0001.dpx .. shot_0240.dpx. The path of a sequence is the path of one of its frames.
    /// </summary>
    public class ImageSequenceFile : SeperateFileHelperBase
    {
        /// <summary>
        /// Formats whose numbered files are taken as a sequence from the path alone; numbered
        /// photos (.jpg, .png ...) are one only when the caller says so (CopyParam.IsSequence).
        /// </summary>
        private static readonly string[] SequenceExtensions = { ".dpx", ".exr", ".cin", ".tga", ".tif", ".tiff" };

        // name prefix, frame number, extension
        private static readonly Regex FramePattern = new Regex(@"^(.*?)(\d+)(\.[^.]+)$");

        private IMtsExportStorageHandler m_storageHandler;
        private bool m_Cancelled;

        /// <summary>
        /// A file of a sequence format whose name ends in a frame number, with at least one other
        /// frame of the same name, digit count and extension beside it.
        /// </summary>
        public static bool IsSequencePath(string path)
        {
            if (string.IsNullOrEmpty(path) || !SequenceExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
                return false;
            if (!FramePattern.IsMatch(Path.GetFileName(path)) || !File.Exists(path))
                return false;
            return new ImageSequenceFile().GetAllFiles(path).Count > 1;
        }

        /// <summary>
        /// All frames of the sequence, ordered by frame number; empty when the frame does not exist.
        /// </summary>
        public override List<string> GetAllFiles(string baseFilePath)
        {
            List<string> frames = new List<string>();
            Match frame = FramePattern.Match(Path.GetFileName(baseFilePath));
            if (!frame.Success || !File.Exists(baseFilePath))
                return frames;

            string prefix = frame.Groups[1].Value;
            int digits = frame.Groups[2].Value.Length;
            string extension = frame.Groups[3].Value;
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(baseFilePath), prefix + "*" + extension))
            {
                Match m = FramePattern.Match(Path.GetFileName(file));
                if (m.Success && m.Groups[1].Value == prefix && m.Groups[2].Value.Length == digits
                    && string.Compare(m.Groups[3].Value, extension, true) == 0)
                {
                    frames.Add(file);
                }
            }
            frames.Sort((a, b) => long.Parse(FramePattern.Match(Path.GetFileName(a)).Groups[2].Value)
                .CompareTo(long.Parse(FramePattern.Match(Path.GetFileName(b)).Groups[2].Value)));
            return frames;
        }

        /// <summary>
        /// Copies every frame into the destination folder. The frames take the name before the
        /// number from the destination path and keep their own numbers; FinalPathAfterCopy is the
        /// copy of the given frame. Progress counts frames.
        /// </summary>
        public override bool Copy(CopyParam param)
        {
            m_Cancelled = false;
            List<string> frames = GetAllFiles(param.SourcePath);
            if (frames.Count == 0)
                return false;

            m_storageHandler = GetStorageHandlerFor(param.DestinationPath);
            string destFolder = m_storageHandler.GetDirectoryName(param.DestinationPath);
            m_storageHandler.MakeFolder(destFolder);
            Match destName = FramePattern.Match(Path.GetFileName(param.DestinationPath));
            string destPrefix = destName.Success ? destName.Groups[1].Value : Path.GetFileNameWithoutExtension(param.DestinationPath);

            List<string> copied = new List<string>();
            bool result = true;
            CasProgress progress = new CasProgress();
            progress.TotalSize = 100;
            for (int i = 0; i < frames.Count && result && !m_Cancelled; i++)
            {
                Match m = FramePattern.Match(Path.GetFileName(frames[i]));
                string dest = m_storageHandler.Combine(destFolder, destPrefix + m.Groups[2].Value + m.Groups[3].Value);

                m_PlainCopier = new FileCopyClass();
                CopyParam copyParam = new CopyParam(frames[i], dest);
                copyParam.CopyAlternateStreams = param.CopyAlternateStreams;
                result = m_PlainCopier.Copy(copyParam);
                if (!result)
                    break;

                copied.Add(dest);
                if (string.Compare(frames[i], param.SourcePath, true) == 0)
                    param.FinalPathAfterCopy = dest;

                progress.TransferredSize = (i + 1) * 100L / frames.Count;
                RaiseOnProgress(this, progress);
            }

            if (!result || m_Cancelled)
            {
                deleteAfterCancel(copied);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A storyboard of the sequence: SampleCount frames (all when 0) spread evenly over it,
        /// scaled to the storyboard size, each timed by its place at the sequence's frame rate.
        /// Null when the sequence has no frames.
        /// </summary>
        public static CasStoryboard GetStoryboard(MtsImageSequenceStoryboardParam param)
        {
            List<string> frames = new ImageSequenceFile().GetAllFiles(param.Path);
            if (frames.Count == 0)
                return null;

            CasStoryboardParam sbParam = param.StoryboardParam;
            double frameRate = param.Obj != null ? param.Obj.Metadata.GetDouble(CFields.Elnenor_Asset_Sequence_FrameRate) : 0;
            if (frameRate <= 0)
                frameRate = sbParam.FrameRate > 0 ? sbParam.FrameRate : 24;
            int count = sbParam.SampleCount > 0 ? Math.Min(sbParam.SampleCount, frames.Count) : frames.Count;

            CasStoryboard storyboard = new CasStoryboard();
            for (int i = 0; i < count; i++)
            {
                int index = (int)((long)i * frames.Count / count);
                CasThumbnail thumb = new CasThumbnail(frames[index], sbParam.Width, sbParam.Height);
                thumb.TimeCode = new CasTimeCode(index / frameRate, frameRate);
                storyboard.Add(thumb);
            }
            storyboard.SetProperties(sbParam);
            return storyboard;
        }

        public override void Cancel()
        {
            m_Cancelled = true;
            base.Cancel();
        }

        private void deleteAfterCancel(List<string> fileList)
        {
            foreach (string f in fileList)
            {
                try
                {
                    if (m_storageHandler.Exists(f))
                        m_storageHandler.Delete(f);
                }
                catch (Exception ex)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog("Sequence DeleteAfterCancel" + ex.ToString());
                }
            }
        }
    }
}
