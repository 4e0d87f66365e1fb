/*
 * Copies a RED .r3d clip together with the .RMD and .rtn sidecar files found next to it,
 * forwarding each copier's progress through the base class. Copy copies the main file first and
 * then every file after the first entry returned by GetAllFiles, placing each in the destination's
 * folder. If any copy fails, the files already copied are deleted through the storage handler for
 * the destination.
 */
using Elnenor.Library;
using Elnenor.MAM.Services;
using System;
using System.Collections.Generic;

namespace Elnenor.Utility
{
    public class REDFile : SeperateFileHelperBase
    {
        /// <summary>
        /// Set only when a copy fails, just before deleteAfterCancel uses it to check for and
        /// delete the copied files.
        /// </summary>
        IMtsExportStorageHandler m_storageHandler;
        public override bool Copy(CopyParam param)
        {
            CopyParam copyParam = new CopyParam();
            copyParam.SourcePath = param.SourcePath;
            copyParam.DestinationPath = param.DestinationPath;

            m_PlainCopier = new FileCopyClass();
            m_PlainCopier.OnProgress += new FileCopyClassEventHander(m_PlainCopier_OnProgress);
            List<String> filePathList = new List<string>();

            //まずは実ファイル
            bool result = m_PlainCopier.Copy(copyParam);
            // A new copier is created and unsubscribed for every file, so progress events are only
            // raised by the copy that is running.
            m_PlainCopier.OnProgress -= new FileCopyClassEventHander(m_PlainCopier_OnProgress);

            if (result)
            {
                // Only files that copied successfully are added to filePathList, so a failure
                // deletes exactly the files already written.
                param.FinalPathAfterCopy = copyParam.DestinationPath;
                filePathList.Add(copyParam.DestinationPath);
                //次に関連ファイル
                string copyFolderPath = System.IO.Path.GetDirectoryName(param.DestinationPath);

                List<string> relatedFileList = GetAllFiles(param.SourcePath);
                // Starting at 1 skips entry 0, which GetAllFiles always sets to the source .r3d
                // already copied above.
                for (int i = 1; i < relatedFileList.Count; i++)
                {
                    string srcFilePath = relatedFileList[i];
                    copyParam = new CopyParam();
                    copyParam.SourcePath = srcFilePath;
                    // Sidecars keep their own file names but go to the destination's folder, even
                    // when the main file was renamed.
                    copyParam.DestinationPath = System.IO.Path.Combine(copyFolderPath, System.IO.Path.GetFileName(srcFilePath));

                    m_PlainCopier = new FileCopyClass();
                    m_PlainCopier.OnProgress += new FileCopyClassEventHander(m_PlainCopier_OnProgress);
                    result = m_PlainCopier.Copy(copyParam);
                    m_PlainCopier.OnProgress -= new FileCopyClassEventHander(m_PlainCopier_OnProgress);

                    if (result == false)
                        break;
                    filePathList.Add(copyParam.DestinationPath);
                }
            }

            if (result == false)
            {
                m_storageHandler = GetStorageHandlerFor(param.DestinationPath);
                deleteAfterCancel(filePathList);
            }

            return result;
        }

        void m_PlainCopier_OnProgress(object sender, CasProgress progress)
        {
            RaiseOnProgress(sender, progress);
        }

        void deleteAfterCancel(List<String> fileList)
        {
            if (m_storageHandler == null)
            {
                return;
            }
            for (int i = 0; i < fileList.Count; i++)
            {
                string saveDestFilePath = fileList[i];
                // Each file is checked before deletion, and a failed deletion is logged if an
                // informer is registered; the loop then goes on to the next file.
                if (m_storageHandler.Exists(saveDestFilePath))
                {
                    try
                    {
                        m_storageHandler.Delete(saveDestFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        {
                            ServiceLocator.GetService<IApplicationInformer>().WriteLog("REDFile DeleteAfterCancel" + ex.ToString());
                        }
                    }
                }
            }
        }

        public override List<string> GetAllFiles(string baseFilePath)
        {
            List<string> paths = new List<string>();
            paths.Add(baseFilePath);

            string baseFileName = System.IO.Path.GetFileNameWithoutExtension(baseFilePath);
            // Sidecars are named after the text between the first and last underscores, so a base
            // name with fewer than two underscores returns only the base file.
            int firstUnderscore = baseFileName.IndexOf('_');
            int lastUnderscore = baseFileName.LastIndexOf('_');
            if (firstUnderscore == -1 || firstUnderscore == lastUnderscore)
                return paths;

            try
            {
                baseFileName = baseFileName.Remove(lastUnderscore);
                // For "A001_C002_0101AB_001.R3D", cutting at the last underscore gives
                // "A001_C002_0101AB", and removing through the first gives "C002_0101AB", so
                // "C002_0101AB.RMD" is looked for in the same folder.
                baseFileName = baseFileName.Remove(0, firstUnderscore + 1);
                String rmdPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(baseFilePath), baseFileName + ".RMD");
                String rtnPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(baseFilePath), baseFileName + ".rtn");
                if (System.IO.File.Exists(rmdPath))
                    paths.Add(rmdPath);
                if (System.IO.File.Exists(rtnPath))
                    paths.Add(rtnPath);
            }
            catch
            {
            }
            return paths;
        }

        public static bool IsREDFile(string filePath)
        {
            // The extension check ignores case, so ".R3D" also matches.
            return System.IO.Path.GetExtension(filePath).ToLowerInvariant() == ".r3d";
        }
    }
}
