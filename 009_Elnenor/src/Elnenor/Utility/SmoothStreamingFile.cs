/*
 * Treats a smooth streaming set, meaning an .ism manifest plus the files with the listed
 * extensions in its folder, as one unit for copy and delete. Copy reads options from a preset.info
 * beside the source and then picks or creates a destination folder, adding a number to the name
 * when it must not overwrite. It then copies each matching file through FileCopyClass and reports
 * the copied .ism as the final path. When MergeSSFiles is set, MergeNew folds a second language's
 * audio from a "Second" subfolder into the copied .ism and .ismc by splicing text. The preset
 * values are instance fields written by GetParamsFromPreset and read by Copy and MergeNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Services;
using PridaRex.Classes.Utilities;
using Elnenor.Library;
using System.IO;
using System.Windows.Forms;

namespace Elnenor.Utility
{
    /// <summary>
    /// Overrides Copy, Delete, Cancel and GetAllFiles of SeperateFileHelperBase so that a set is
    /// handled as a whole.
    /// </summary>
    public class SmoothStreamingFile : SeperateFileHelperBase
    {
        /// <summary>
        /// Decides which files belong to a set when copying, clearing an overwritten folder and
        /// deleting; each file's extension is lower-cased before comparison.
        /// </summary>
        private List<string> m_AllowedExtensions = new List<string> { ".ism", ".ismc", ".ismv", ".isma", ".dfxp", ".ismt", ".xml", ".jpg", ".jpeg" };
        /// <summary>
        /// Set by Cancel; nothing in this class resets it.
        /// </summary>
        private bool m_IsCanceled = false;
        /// <summary>
        /// These flags start false and keep their values from the last successful preset load,
        /// because GetParamsFromPreset only overwrites them when settings load.
        /// </summary>
        private bool CopyWithParentFolderForSSFiles = false;
        private bool OverwriteFolderForSSFiles = false;
        private bool CreateFolderAsFileName = false;
        string LangOriginalName = "";
        string LangSecondName = "";

        /// <summary>
        /// Returns quietly when the preset is missing and swallows any load error, so in both cases
        /// the fields keep their earlier values.
        /// </summary>
        public void GetParamsFromPreset(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                MI2Settings.MI2EncoderCompressionSettings encoderSpecificSettings = MI2Settings.MI2EncoderCompressionSettings.Load(fileStream);

                if (encoderSpecificSettings != null)
                {
                    LangOriginalName = encoderSpecificSettings.EESmoothStreaming.OtherSettings.OriginalLanguageName;
                    LangSecondName = encoderSpecificSettings.EESmoothStreaming.OtherSettings.SecondLanguageName;
                    CopyWithParentFolderForSSFiles = encoderSpecificSettings.EESmoothStreaming.OtherSettings.CopyWithParentFolderForSSFiles;
                    OverwriteFolderForSSFiles = encoderSpecificSettings.EESmoothStreaming.OtherSettings.OverwriteFolderForSSFiles;
                    CreateFolderAsFileName = encoderSpecificSettings.EESmoothStreaming.OtherSettings.CreateFolderNameAsFileName;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        public override bool Copy(CopyParam param)
        {
            string folderName = "";

            // The preset is expected in the same folder as the source .ism.
            String presetFile = Path.GetDirectoryName(param.SourcePath) + "\\preset.info";

            GetParamsFromPreset(presetFile);

            // With the parent-folder option, "D:\enc\Match01\clip.ism" gives "Match01". Otherwise
            // the file name is used and cut to 10 characters unless CreateFolderAsFileName is set,
            // e.g. "Highlights_Final.ism" gives "Highlights".
            if (CopyWithParentFolderForSSFiles)
            {
                folderName = System.IO.Path.GetFileName(Path.GetDirectoryName(param.SourcePath));
            }
            else
            {
                folderName = System.IO.Path.GetFileNameWithoutExtension(param.SourcePath);

                if (!CreateFolderAsFileName && folderName.Length > 10)
                {
                    folderName = folderName.Substring(0, 10);
                }
            }

            // Spaces become underscores, and the backslash-joined path is then normalized by the
            // handler chosen for the destination.
            string destF = System.IO.Path.GetDirectoryName(param.DestinationPath) + "\\" + folderName.Replace(" ","_");
            IMtsExportStorageHandler sth = this.GetStorageHandlerFor(param.DestinationPath);
            destF = sth.Fix(destF);
            sth = GetStorageHandlerFor(destF);

            #region Klasor olusturma

            string originalDestF = destF;
            int count = 0;
            bool bIsCreated = false;
            // bIsCreated is true only when this call created the folder, not when it already
            // existed.
            if (!sth.Exists(destF))
            {
                bIsCreated = sth.MakeFolder(destF);
            }

            // Without overwrite, an existing or uncreatable base folder leads to trying "name
            // (1)", "name (2)" and so on. For example, if "out\clip" and "out\clip (1)" both
            // exist, "out\clip (2)" is created. A failed MakeFolder on a free name ends Copy with
            // false.
            if (!OverwriteFolderForSSFiles)
            {
                while (!bIsCreated)
                {
                    count++;
                    destF = originalDestF + " (" + count + ")";
                    if (!sth.Exists(destF))
                    {
                        if (!sth.MakeFolder(destF))
                            return false;
                        else
                            break;
                    }
                }
            }
            else
            {
                // Overwrite mode deletes only files with the set's extensions, leaving other
                // files, and does so through DirectoryInfo rather than the storage handler.
                DirectoryInfo destFolderInfo = new DirectoryInfo(destF);

                foreach (FileInfo file in destFolderInfo.GetFiles())
                {
                    if (m_AllowedExtensions.Contains(file.Extension.ToLower()))
                    {
                        file.Delete();
                    }
                }
            }
            

            #endregion

            // Every set file in the source's folder, or an empty list if the source file doesn't
            // exist.
            List<string> filesToTransfer = GetAllFiles(param.SourcePath);

            CopyParam cp = null;
            // m_PlainCopier is inherited; its progress is forwarded through
            // _fileCopyClass_OnProgress.
            m_PlainCopier = new FileCopyClass();

            string mergeISMFile = null;

            List<string> copiedFiles = new List<string>();
            List<string> originalFiles = new List<string>();

            

            foreach(string file in filesToTransfer)
            {
                cp = new CopyParam();
                cp.ConsiderFTP = true;
                // Each file is copied plainly, one by one, into destF under its own file name.
                cp.ConsiderSeparateFile = false;
                cp.DestinationPath = destF + "\\" + Path.GetFileName(file);
                cp.DestinationPath = sth.Fix(cp.DestinationPath);
                cp.SourcePath = file;

                m_PlainCopier.OnProgress += new FileCopyClassEventHander(_fileCopyClass_OnProgress);
                bool bResult = m_PlainCopier.Copy(cp);

                if (bResult)
                {
                    // Successful copies are tracked for rollback and for DeleteAfterCopy.
                    copiedFiles.Add(cp.FinalPathAfterCopy);
                    originalFiles.Add(file);

                    // The extension check is case-sensitive; if several .ism files are copied, the
                    // last one becomes the final path.
                    if (Path.GetExtension(cp.FinalPathAfterCopy) == ".ism")
                    {
                        mergeISMFile = cp.FinalPathAfterCopy;
                    }
                }
                else
                {
                    // A failed file triggers Cancel, and the block below then deletes the
                    // destination files already copied, ignoring any delete errors.
                    this.Cancel();
                }
                

                if (m_IsCanceled)
                {
                    foreach (string copiedFile in copiedFiles)
                    {
                        try
                        {
                            File.Delete(copiedFile);
                        }
                        catch { }
                    }

                    return false;
                }
            }

            // This check matters when the file list is empty, because the loop body that handles
            // cancel never ran.
            if (m_IsCanceled)
                return false;


            // Originals are deleted only after every copy has succeeded; delete errors are
            // ignored.
            if (param.DeleteAfterCopy)
            {
                foreach (string originalFile in originalFiles)
                {
                    try
                    {
                        File.Delete(originalFile);
                    }
                    catch { }
                }
            }

            // If no .ism was copied, mergeISMFile is still null at this point.
            param.FinalPathAfterCopy = sth.Fix(mergeISMFile);

            if (param.MergeSSFiles)
            {
                // Runs after FinalPathAfterCopy is set, because MergeNew reads it as the target
                // manifest and may change it.
                MergeNew(param);
            }

            return true;
        }

        /// <summary>
        /// Variant merge that copies the second set's data file with a "2_" prefix and names the
        /// added audio track "audio_2"; any exception is swallowed.
        /// </summary>
        private void MergeEx(string targetISM,string sourceISM)
        {
            try
            {
                string sourceDir = Path.GetDirectoryName(sourceISM) + "\\Second";

                if (!Directory.Exists(sourceDir))
                    return;

                // The manifest is the first .ism; the data file is the largest .ismv, or else the
                // first .isma.
                FileInfo isSSIFile = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ism");

                FileInfo isSSIData = new DirectoryInfo(sourceDir).GetFiles().Where(x=>x.Extension==".ismv").OrderByDescending(x=>x.Length).FirstOrDefault();

                if(isSSIData==null)
                    isSSIData = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".isma");

                if (isSSIData==null)
                    return;

                // E.g. "clip_2000.ismv" becomes "2_clip_2000.ismv".
                string fileName = "2_" + Path.GetFileNameWithoutExtension(isSSIData.Name) + isSSIData.Extension;

                string ismvFilePath = Path.GetDirectoryName(targetISM) + "\\" + fileName;

                // When the data file was already present, it is replaced, and only the audio (not
                // the video element) is spliced in.
                bool exists = File.Exists(ismvFilePath);

                if (exists)
                {
                    File.Delete(ismvFilePath);
                }

                File.Copy(isSSIData.FullName, ismvFilePath);

                string target = File.ReadAllText(targetISM);
                
                string source = File.ReadAllText(isSSIFile.FullName);

                // Adding new video after '</video>'
                if (!exists)
                {
                    int videoIndex = source.IndexOf("<video");
                    int videoEndIndex = source.IndexOf("</video>");
                    // Takes the text from the first "<video" through the end of the first
                    // "</video>".
                    string videoStrToAdd = source.Substring(videoIndex, videoEndIndex - videoIndex + "</video>".Length);

                    int targetVideoIndex = target.IndexOf("<video");
                    int targetVideoEndIndex = target.IndexOf("</video>");

                    target = target.Insert(targetVideoEndIndex + "</video>".Length, "\r\n    " + videoStrToAdd);
                }                

                int audioIndex = source.IndexOf("<audio");
                int audioEndIndex = source.IndexOf("</audio>");
                string audioStrToAdd = source.Substring(audioIndex, audioEndIndex - audioIndex + "</audio>".Length);

                int targetAudioIndex = target.IndexOf("<audio");
                int targetAudioEndIndex = target.IndexOf("</audio>");

                // The added audio points at the "2_" copy and gets a distinct track name.
                audioStrToAdd = audioStrToAdd.Replace("src=\"", "src=\"2_");
                audioStrToAdd = audioStrToAdd.Replace("value=\"audio\"", "value=\"audio_2\"");
                
                target = target.Insert(targetAudioEndIndex + "</audio>".Length, "\r\n    " + audioStrToAdd);

                File.WriteAllText(targetISM, target, Encoding.Unicode);

                #region ismc

                FileInfo ismcSource = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ismc");

                string ismcTarget = targetISM + "c";

                string st = File.ReadAllText(ismcTarget);
                string sc = File.ReadAllText(ismcSource.FullName);
                // <SmoothStreamingMedia MajorVersion="1" MinorVersion="0" Duration="500353333" Timescale="10000000"
                //QualityLevels="2" >

                int qualityLevelsIndex = st.IndexOf("QualityLevels=");
                int qualityLevelStartIndex = st.IndexOf("\"", qualityLevelsIndex);
                int qualityLevelEndIndex = st.IndexOf("\"", qualityLevelStartIndex + 1);

                string qlValueStr = st.Substring(qualityLevelStartIndex+1, qualityLevelEndIndex - qualityLevelStartIndex-1);

                string qualityLevelStr = (int.Parse(qlValueStr) + 1).ToString();

                if (!exists)
                {
                    int ses = sc.IndexOf("<QualityLevel");
                    int see = sc.IndexOf("/>", ses);
                    string qualityLevelStrToAdd = sc.Substring(ses, see - ses+"/>".Length);

                    int ses2 = st.IndexOf("<QualityLevel");
                    int see2= st.IndexOf("/>", ses2);
                 }

                // Matching depends on a CRLF and four spaces before Type. If that text is absent,
                // IndexOf returns -1, the next call throws, and the catch below ends the merge.
                string StreamIndexStrStart = "<StreamIndex\r\n    Type=\"audio\"";

                int targetAudioIndex2 = sc.IndexOf(StreamIndexStrStart);
                int targetAudioEndIndex2 = sc.IndexOf("</StreamIndex>", targetAudioIndex2);
                string audioStrToAdd2 = sc.Substring(targetAudioIndex2, targetAudioEndIndex2 - targetAudioIndex2 + "</StreamIndex>".Length);
                audioStrToAdd2 = audioStrToAdd2.Replace("Name=\"audio\"", "Name=\"audio_2\"");

                audioStrToAdd2 = audioStrToAdd2.Replace("QualityLevels({bitrate})/Fragments(audio={start time})", "QualityLevels({bitrate})/Fragments(audio_2={start time})");

                int targetAudioIndex3 = st.IndexOf(StreamIndexStrStart);
                int targetAudioEndIndex3 = st.IndexOf("</StreamIndex>", targetAudioIndex3);


                st = st.Insert(targetAudioEndIndex3 + "</StreamIndex>".Length, "\r\n    " + audioStrToAdd2);

                File.WriteAllText(ismcTarget, st, Encoding.Unicode);

                #endregion


                // Now delete OtherVersion File
                long length = 0;
                // Delete works on the parent of its argument, so "X\Second\Second" clears the set
                // files in "X\Second" itself.
                Delete(sourceDir+"\\Second", ref length);
            }
            catch (Exception ex)
            {
                 
            }
        }



        /// <summary>
        /// The merge that Copy uses: it adds the audio of the set in "Second" to the copied
        /// manifests, labels tracks with language names from preset.info, and may rename the copied
        /// manifests. Any exception is swallowed, so Copy still returns true.
        /// </summary>
        private void MergeNew(CopyParam copyParam)
        {
            try
            {
                string targetISM = copyParam.FinalPathAfterCopy;
                string sourceISM = copyParam.SourcePath;

                string sourceDir = Path.GetDirectoryName(sourceISM) + "\\Second";

                string presetFile = Path.GetDirectoryName(sourceISM) + "\\preset.info";

                // Reloads the preset fields before preset.info may be deleted below.
                GetParamsFromPreset(presetFile);

                // With no "Second" folder there is nothing to merge; only the preset file is
                // removed.
                if (!Directory.Exists(sourceDir))
                {
                    if (File.Exists(presetFile))
                    {
                        File.Delete(presetFile);
                    }
                    return;
                }

                FileInfo isSSIFile = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ism");

                FileInfo isSSIData = new DirectoryInfo(sourceDir).GetFiles().Where(x => x.Extension == ".ismv").OrderByDescending(x => x.Length).FirstOrDefault();

                if (isSSIData == null)
                    isSSIData = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".isma");

                // Returning here leaves preset.info in place.
                if (isSSIData == null)
                    return;

                string renamedOriginalLanguageName = "";
                string renamedSecondLanguageName = "";

                string targetPresetText = "";

                // Language names are read as text: the value runs from after the token to the next
                // quote, e.g. OriginalLanguageName="orig" gives "orig". A token at index 0 is
                // ignored because the checks require a position greater than 0.
                if (File.Exists(presetFile))
                {
                    targetPresetText = File.ReadAllText(presetFile);

                    string token = "OriginalLanguageName=\"";
                    int startIndex = targetPresetText.IndexOf("OriginalLanguageName=\"");

                    if (startIndex > 0)
                    {
                        int endIndex = targetPresetText.IndexOf("\"", startIndex + token.Length);

                        if (endIndex > 0)
                        {
                            renamedOriginalLanguageName = targetPresetText.Substring(startIndex + token.Length, endIndex - startIndex - token.Length);
                        }
                    }

                    startIndex = targetPresetText.IndexOf("SecondLanguageName=\"");
                    token = "SecondLanguageName=\"";
                    if (startIndex > 0)
                    {
                        int endIndex = targetPresetText.IndexOf("\"", startIndex + token.Length);

                        if (endIndex > 0)
                        {
                            renamedSecondLanguageName = targetPresetText.Substring(startIndex + token.Length, endIndex - startIndex - token.Length);
                        }
                    }


                    // The preset is removed from the source folder once parsed.
                    File.Delete(presetFile);
                }


                // Both names reduce to the data file's own name. File.Copy without overwrite
                // throws if that name already exists in the target folder, which ends the merge.
                string fileName = Path.GetFileNameWithoutExtension(isSSIData.Name) + isSSIData.Extension;

                string mergedDataFileName = Path.GetDirectoryName(targetISM) + "\\" + fileName;
                string mergedDataFileName2 = Path.GetDirectoryName(targetISM) + "\\" + isSSIData.Name;

                // Fixed to true, so the video splice and the QualityLevels update below are
                // skipped and only audio is added.
                bool exists = true;

                File.Copy(isSSIData.FullName, mergedDataFileName);

                string target = File.ReadAllText(targetISM);

                string source = File.ReadAllText(isSSIFile.FullName);

                // Adding new video after '</video>'
                if (!exists)
                {
                    int videoIndex = source.IndexOf("<video");
                    int videoEndIndex = source.IndexOf("</video>");
                    string videoStrToAdd = source.Substring(videoIndex, videoEndIndex - videoIndex + "</video>".Length);

                    int targetVideoIndex = target.IndexOf("<video");
                    int targetVideoEndIndex = target.IndexOf("</video>");

                    target = target.Insert(targetVideoEndIndex + "</video>".Length, "\r\n    " + videoStrToAdd);
                }
                int audioIndex = source.IndexOf("<audio");
                int audioEndIndex = source.IndexOf("</audio>");
                string audioStrToAdd = source.Substring(audioIndex, audioEndIndex - audioIndex + "</audio>".Length);

                int targetAudioIndex = target.IndexOf("<audio");
                int targetAudioEndIndex = target.IndexOf("</audio>");

                // The added track value becomes "audio_" plus the second language name, e.g.
                // "audio_sec"; src is left as is because the data file keeps its name.
                audioStrToAdd = audioStrToAdd.Replace("value=\"audio\"", "value=\"audio_" + renamedSecondLanguageName + "\"");

                target = target.Insert(targetAudioEndIndex + "</audio>".Length, "\r\n    " + audioStrToAdd);

                string ext = "";

                // If the target name ends with the original language name, e.g. "clip_orig.ism"
                // with "orig", the new final path becomes "clip.ism". One extra character is
                // dropped for the separator before the suffix. A name shorter than the language
                // name makes Substring throw.
                if (!string.IsNullOrEmpty(renamedOriginalLanguageName))
                {
                    string fileNameWoExt = Path.GetFileNameWithoutExtension(targetISM);
                    ext = fileNameWoExt.Substring(fileNameWoExt.Length - renamedOriginalLanguageName.Length, renamedOriginalLanguageName.Length);

                    if (ext == renamedOriginalLanguageName)
                    {
                        string fileNameWithoutExt = fileNameWoExt.Substring(0, fileNameWoExt.Length - renamedOriginalLanguageName.Length - 1);

                        copyParam.FinalPathAfterCopy = Path.GetDirectoryName(targetISM) + "\\" + fileNameWithoutExt + ".ism";

                        // The manifest's reference to its .ismc is rewritten to the name the .ismc
                        // will get after the move at the end.
                        target = target.Replace("content=\"" + fileNameWoExt + ".ismc\"", "content=\"" + fileNameWithoutExt + ".ismc\"");
                    }
                }

                // Encoding.Unicode writes UTF-16 with a byte order mark.
                File.WriteAllText(targetISM, target, Encoding.Unicode);

                #region ismc

                FileInfo ismcSource = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ismc");

                string ismcTarget = targetISM + "c";

                string st = File.ReadAllText(ismcTarget);
                string sc = File.ReadAllText(ismcSource.FullName);
                // <SmoothStreamingMedia MajorVersion="1" MinorVersion="0" Duration="500353333" Timescale="10000000"
                //QualityLevels="2" >

                int qualityLevelsIndex = st.IndexOf("QualityLevels=");
                // Reads the QualityLevels value between the first two quotes after the attribute,
                // e.g. "2" gives "3"; a non-numeric value makes int.Parse throw.
                int qualityLevelStartIndex = st.IndexOf("\"", qualityLevelsIndex);
                int qualityLevelEndIndex = st.IndexOf("\"", qualityLevelStartIndex + 1);

                string qlValueStr = st.Substring(qualityLevelStartIndex + 1, qualityLevelEndIndex - qualityLevelStartIndex - 1);

                string qualityLevelStr = (int.Parse(qlValueStr) + 1).ToString();

                if (!exists)
                {
                    // Every occurrence of the exact attribute text is replaced, e.g. QualityLevels="2"
                    // becomes QualityLevels="3", as a quality level is added here.
                    st = st.Replace("QualityLevels=\"" + qlValueStr + "\"", "QualityLevels=\"" + qualityLevelStr + "\"");

                    int ses = sc.IndexOf("<QualityLevel");
                    int see = sc.IndexOf("/>", ses);
                    string qualityLevelStrToAdd = sc.Substring(ses, see - ses + "/>".Length);

                    int ses2 = st.IndexOf("<QualityLevel");
                    int see2 = st.IndexOf("/>", ses2);

                    st = st.Insert(see2 + "/>".Length, "\r\n    " + qualityLevelStrToAdd);
                }

                string StreamIndexStrStart = "<StreamIndex\r\n    Type=\"audio\"";

                int targetAudioIndex2 = sc.IndexOf(StreamIndexStrStart);
                int targetAudioEndIndex2 = sc.IndexOf("</StreamIndex>", targetAudioIndex2);
                string audioStrToAdd2 = sc.Substring(targetAudioIndex2, targetAudioEndIndex2 - targetAudioIndex2 + "</StreamIndex>".Length);
                // Both the stream name and the fragment URL template move to the second language's
                // track name so they match the .ism.
                audioStrToAdd2 = audioStrToAdd2.Replace("Name=\"audio\"", "Name=\"audio_" + renamedSecondLanguageName + "\"");


                audioStrToAdd2 = audioStrToAdd2.Replace("QualityLevels({bitrate})/Fragments(audio={start time})", "QualityLevels({bitrate})/Fragments(audio_" + renamedSecondLanguageName + "={start time})");
                int typeIndex = audioStrToAdd2.IndexOf("Type=\"audio\"");
                // A Language attribute is inserted right after Type="audio" in the copied block.
                audioStrToAdd2 = audioStrToAdd2.Insert(typeIndex + "Type=\"audio\"".Length, "\r\n    " + "Language=\"" + renamedSecondLanguageName + "\"");

                int st1 = st.IndexOf(StreamIndexStrStart);
                int et1 = st.IndexOf("</StreamIndex>", st1);

                // The new stream is inserted after the target's first audio StreamIndex, so the
                // first Type="audio" in st still belongs to the original stream and gets the
                // original language below.
                st = st.Insert(et1 + "</StreamIndex>".Length, "\r\n    " + audioStrToAdd2);

                typeIndex = st.IndexOf("Type=\"audio\"");
                st = st.Insert(typeIndex + "Type=\"audio\"".Length, "\r\n    " + "Language=\"" + renamedOriginalLanguageName + "\"");

                File.WriteAllText(ismcTarget, st, Encoding.Unicode);

                #endregion


                // Now delete OtherVersion File
                long tempLength = 0;
                // As in MergeEx, this clears the set files inside the "Second" folder and removes
                // it if it is left empty.
                Delete(sourceDir + "\\Second", ref tempLength);

                // The moves happen only after both manifests are written, applying the suffix-free
                // names computed earlier; File.Move throws if a file with that name already
                // exists.
                if (!string.IsNullOrEmpty(renamedOriginalLanguageName) && ext == renamedOriginalLanguageName)
                {
                    File.Move(targetISM, copyParam.FinalPathAfterCopy);
                    File.Move(ismcTarget, copyParam.FinalPathAfterCopy + "c");
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Older merge variant: keeps the data file name, adds the video element only when the data
        /// file was new, raises QualityLevels, and names the audio "audio_2" without language
        /// labels.
        /// </summary>
        private void Merge(string targetISM, string sourceISM)
        {
            try
            {
                string sourceDir = Path.GetDirectoryName(sourceISM) + "\\Second";

                if (!Directory.Exists(sourceDir))
                    return;

                FileInfo isSSIFile = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ism");
                // Takes the first .ismv here rather than the largest.
                FileInfo isSSIData = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ismv");

                if (isSSIData == null)
                    isSSIData = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".isma");

                if (isSSIData == null)
                    return;

                string fileName = isSSIData.Name;

                string ismvFilePath = Path.GetDirectoryName(targetISM) + "\\" + fileName;

                // An existing copy is deleted first, so File.Copy below cannot fail on a name
                // clash.
                bool exists = File.Exists(ismvFilePath);

                if (exists)
                {
                    File.Delete(ismvFilePath);
                }

                File.Copy(isSSIData.FullName, ismvFilePath);

                string target = File.ReadAllText(targetISM);

                string source = File.ReadAllText(isSSIFile.FullName);

                // Adding new video after '</video>'
                if (!exists)
                {
                    int videoIndex = source.IndexOf("<video");
                    int videoEndIndex = source.IndexOf("</video>");
                    string videoStrToAdd = source.Substring(videoIndex, videoEndIndex - videoIndex + "</video>".Length);

                    int targetVideoIndex = target.IndexOf("<video");
                    int targetVideoEndIndex = target.IndexOf("</video>");

                    target = target.Insert(targetVideoEndIndex + "</video>".Length, "\r\n    " + videoStrToAdd);
                }

                int audioIndex = source.IndexOf("<audio");
                int audioEndIndex = source.IndexOf("</audio>");
                string audioStrToAdd = source.Substring(audioIndex, audioEndIndex - audioIndex + "</audio>".Length);

                int targetAudioIndex = target.IndexOf("<audio");
                int targetAudioEndIndex = target.IndexOf("</audio>");

                target = target.Insert(targetAudioEndIndex + "</audio>".Length, "\r\n    " + audioStrToAdd);

                File.WriteAllText(targetISM, target, Encoding.Unicode);

                #region ismc

                FileInfo ismcSource = new DirectoryInfo(sourceDir).GetFiles().FirstOrDefault(fi => fi.Extension == ".ismc");

                string ismcTarget = targetISM + "c";

                string st = File.ReadAllText(ismcTarget);
                string sc = File.ReadAllText(ismcSource.FullName);
                // <SmoothStreamingMedia MajorVersion="1" MinorVersion="0" Duration="500353333" Timescale="10000000"
                //QualityLevels="2" >

                int qualityLevelsIndex = st.IndexOf("QualityLevels=");
                int qualityLevelStartIndex = st.IndexOf("\"", qualityLevelsIndex);
                int qualityLevelEndIndex = st.IndexOf("\"", qualityLevelStartIndex + 1);

                string qlValueStr = st.Substring(qualityLevelStartIndex + 1, qualityLevelEndIndex - qualityLevelStartIndex - 1);

                string qualityLevelStr = (int.Parse(qlValueStr) + 1).ToString();

                if (!exists)
                {
                    st = st.Replace("QualityLevels=\"" + qlValueStr + "\"", "QualityLevels=\"" + qualityLevelStr + "\"");

                    int ses = sc.IndexOf("<QualityLevel");
                    int see = sc.IndexOf("/>", ses);
                    string qualityLevelStrToAdd = sc.Substring(ses, see - ses + "/>".Length);

                    int ses2 = st.IndexOf("<QualityLevel");
                    int see2 = st.IndexOf("/>", ses2);

                    st = st.Insert(see2 + "/>".Length, "\r\n    " + qualityLevelStrToAdd);
                }

                string StreamIndexStrStart = "<StreamIndex\r\n    Type=\"audio\"";

                int targetAudioIndex2 = sc.IndexOf(StreamIndexStrStart);
                int targetAudioEndIndex2 = sc.IndexOf("</StreamIndex>", targetAudioIndex2);
                string audioStrToAdd2 = sc.Substring(targetAudioIndex2, targetAudioEndIndex2 - targetAudioIndex2 + "</StreamIndex>".Length);
                audioStrToAdd2 = audioStrToAdd2.Replace("Name=\"audio\"", "Name=\"audio_2\"");

                int st1 = st.IndexOf(StreamIndexStrStart);
                int et1 = st.IndexOf("</StreamIndex>", st1);

                st = st.Insert(et1 + "</StreamIndex>".Length, "\r\n    " + audioStrToAdd2);

                File.WriteAllText(ismcTarget, st, Encoding.Unicode);

                #endregion


                // Now delete OtherVersion File
                long length = 0;
                Delete(sourceDir + "\\Second", ref length);
            }
            catch (Exception ex)
            {

            }
        }


        void _fileCopyClass_OnProgress(object sender, CasProgress progress)
        {
            // Re-raises the copier's progress as this helper's own progress event.
            this.RaiseOnProgress(this, progress);
        }

        /// <summary>
        /// path is a file of the set: every set-extension file in its folder is deleted and its
        /// size added to length. The method returns true whenever it does not throw.
        /// </summary>
        public override bool Delete(string path, ref long length)
        {
            string fPath = Path.GetDirectoryName(path);

            DirectoryInfo folderDetail = new DirectoryInfo(fPath);

            foreach (FileInfo file in folderDetail.GetFiles())
            {
                if (m_AllowedExtensions.Contains(file.Extension.ToLower()))
                {
                    length += file.Length;
                    file.Delete();
                }
            }

            // The folder is removed only when no files remain; non-recursive Directory.Delete
            // throws IOException if subfolders are still there.
            if ((new DirectoryInfo(fPath)).GetFiles().Length == 0)
            {
                Directory.Delete(fPath);
            }

            return true;
        }

        public override void Cancel()
        {
            // The flag is set before base.Cancel, and Copy checks it after each file.
            m_IsCanceled = true;

            base.Cancel();

        }

        public override List<string> GetAllFiles(string baseFilePath)
        {
            // Collects every file with a set extension in the base file's folder, including files
            // of any other set stored there; the result is empty when the base file is missing.
            List<string> result = new List<string>();

            if (!File.Exists(baseFilePath))
            {
                return result;
            }


            string path = Path.GetDirectoryName(baseFilePath);

            DirectoryInfo folderDetail = new DirectoryInfo(path);

            foreach (FileInfo file in folderDetail.GetFiles())
            {
                if (m_AllowedExtensions.Contains(file.Extension.ToLower()))
                {
                    result.Add(file.FullName);
                }
            }

            return result;
        }

        public static bool IsSmoothStreamingPath(string path)
        {
            // The check ignores case, e.g. "a.ISM" is true and "a.ismc" is false.
            string extension = Path.GetExtension(path).ToLower();

            return extension == ".ism";
        }
    }
}
