/*
 * Copies a SMIL file and the media files it references into the destination folder, passing copy
 * progress on through the base class event. GetAllFiles reads the SMIL through SMILFileDTO and
 * lists the file itself first. It then lists the video and audio sources whose paths resolve
 * inside the SMIL's own folder. Copy relies on that order and removes everything it wrote if any
 * copy fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Elnenor.Extensions;
using Elnenor.MAM.Services;
using Elnenor.Library;

namespace Elnenor.Utility
{
  public class SMILFile : SeperateFileHelperBase
  {
    private IMtsExportStorageHandler m_storageHandler;

    public override bool Copy(CopyParam param)
    {
      // copy SMIL
      CopyParam copyParam = new CopyParam();
      copyParam.SourcePath = param.SourcePath;
      copyParam.DestinationPath = param.DestinationPath;

      m_PlainCopier = new FileCopyClass();
      m_PlainCopier.OnProgress += new FileCopyClassEventHander(m_PlainCopier_OnProgress);

      List<string> fileList = new List<string>();

      bool result = m_PlainCopier.Copy(copyParam);
      // The handler is detached after each copy, so a finished copier no longer forwards progress.
      m_PlainCopier.OnProgress -= new FileCopyClassEventHander(m_PlainCopier_OnProgress);


      if (result)
      {
        param.FinalPathAfterCopy = copyParam.DestinationPath;
        fileList.Add(copyParam.DestinationPath);

        // copy SMIL Files
        string parentForAll = Path.GetDirectoryName(param.DestinationPath);
        List<string> allFiles = this.GetAllFiles(param.SourcePath);
        // Starts at 1 because GetAllFiles puts the SMIL itself at index 0, which was already
        // copied above.
        for (int i = 1; i < allFiles.Count; i++)
        {
          string fPath = allFiles[i];
          copyParam = new CopyParam();
          copyParam.SourcePath = fPath;
          copyParam.DestinationPath = Path.Combine(parentForAll, Path.GetFileName(fPath));

          m_PlainCopier = new FileCopyClass();
          m_PlainCopier.OnProgress += new FileCopyClassEventHander(m_PlainCopier_OnProgress);

          result = m_PlainCopier.Copy(copyParam);
          m_PlainCopier.OnProgress -= new FileCopyClassEventHander(m_PlainCopier_OnProgress);

          if (!result)
            break;
          fileList.Add(copyParam.DestinationPath);
        }
      }
      if (!result)
      {
        deleteAfterCancel(fileList);
      }

      return result;
    }

    private void m_PlainCopier_OnProgress(object sender, CasProgress progress)
    {
      RaiseOnProgress(sender, progress);
    }
    
    private void deleteAfterCancel(List<string> fileList)
    {
      // When no storage handler is set, the copied files are removed directly from the file system.
      for (int i = 0; i < fileList.Count; i++)
      {
        string f = fileList[i];
        if (m_storageHandler != null ? m_storageHandler.Exists(f) : File.Exists(f))
        {
          try
          {
            if (m_storageHandler != null)
              m_storageHandler.Delete(f);
            else
              File.Delete(f);
          }
          catch (Exception ex)
          {
            // A failed delete is logged when the informer service exists, and the remaining files
            // are still tried.
            if (ServiceLocator.GetService<IApplicationInformer>() != null)
              ServiceLocator.GetService<IApplicationInformer>().WriteLog("SMIL DeleteAfterCancel" + ex.ToString());
          }
        }
      }

    }

    public override List<string> GetAllFiles(string baseFilePath)
    {
      // Sources are resolved relative to the SMIL's folder. Any exception while reading the switch
      // entries is swallowed, leaving the paths gathered up to that point.
      SMILFileDTO smilFile = SMILFileDTO.LoadFromFile(baseFilePath);
      List<string> list = new List<string>();
      list.Add(baseFilePath);

      string path = Path.GetDirectoryName(baseFilePath);
      try
      {        
        List<SMILFileDTO.SMILFileItem> m0v = smilFile.body.Switches.VideoFiles;
        List<SMILFileDTO.SMILFileItem> m0a = smilFile.body.Switches.AudioFiles;
        if (m0v != null)
        {
          for (int i = 0; i < m0v.Count; i++)
          {
            string itemPath = Path.Combine(path, m0v[i].src);
            if (IsInsideFolder(path, itemPath))
              list.Add(itemPath);
          }
        }
        if (m0a != null)
        {
          for (int i = 0; i < m0a.Count; i++)
          {
            string itemPath = Path.Combine(path, m0a[i].src);
            if (IsInsideFolder(path, itemPath))
              list.Add(itemPath);
          }
        }
      }
      catch
      { }
      return list;
    }    

    /// <summary>
    /// Compares full paths, with the root ending in a separator so that D:\media does not match
    /// D:\media2\a.mp4; case is ignored. A src of ..\other\a.mp4, or a rooted path outside the
    /// folder, is rejected. An empty folder stands for the current directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath)
    {
      string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
      if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        root += Path.DirectorySeparatorChar;
      string full = Path.GetFullPath(filePath);
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsSMILFile (string filePath)
    {
      // Only the .smil extension counts, in any case.
      return Path.GetExtension(filePath).ToLowerInvariant() == ".smil";
    }
  }




}
