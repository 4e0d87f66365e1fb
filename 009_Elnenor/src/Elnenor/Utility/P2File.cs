/*
 * Copies a P2-style clip package and answers questions about paths in such packages. Copy builds a
 * CONTENTS folder at the destination through a storage handler, with VIDEO, AUDIO, CLIP, ICON,
 * VOICE and PROXY subfolders. It then copies the video MXF under a name that does not clash, the
 * numbered audio MXFs, a clip XML rewritten to the new name, and any icon, proxy and voice files.
 * Each copied path is recorded so DeleteAfterCancel can remove them all if a step fails. Progress
 * from each per-file copier goes out through the base class event. The static helpers build and
 * test the six-character names and the CONTENTS\VIDEO path shape that Copy relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elnenor.Extensions;
using Elnenor.MAM.Services;
using Elnenor.Library;

namespace Elnenor.Utility
{
  public class P2File : SeperateFileHelperBase
  {
    /// <summary>
    /// Shared by all instances; GenerateP2BaseFileName locks on it so that concurrent callers never
    /// use this Random at the same time.
    /// </summary>
    private static Random m_Random = new Random();
    /// <summary>
    /// Handler for the fixed destination parent. Copy sets it and uses it for the folder calls, and
    /// DeleteAfterCancel uses it to remove partly copied files. It stays null until Copy has run.
    /// </summary>
    private IMtsExportStorageHandler m_storageHandler;

    public event FileCopyResultHandler OnResult;

    public static bool IsP2(string path)
    {
      return P2File.IsP2FormattedPath (path);
    }

    public static bool IsValidP2FileName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return false;
      if (name.Length != 6)
        return false;
      // The letters I, O, U and V are absent from this set.
      string charset = "ABCDEFGHJKLMNPQRSTWXYZ1234567890";
      string n = name.Substring(0, 4);
      int i;
      if (!Int32.TryParse(n, out i))
        return false;

      string alp1 = name.Substring(4, 1);
      
      string alp2 = name.Substring(5, 1);

      if (!charset.Contains(alp1))
        return false;

      if (!charset.Contains(alp2))
        return false;

      return true;
    }
    
    /// <summary>
    /// üyelik için dizin altındaki default bir dosya adı
    /// </summary>
    /// <param name="targetDirectoryPath"></param>
    /// <returns></returns>
    public static string GetNewFileNameInDirectory(string targetDirectoryPath)
    {
        // Keeps drawing random names until one does not exist in the directory. The directory
        // itself is neither created nor checked, so for a missing directory the first name drawn
        // is returned.
        string path;

        do
        {
            path = Path.Combine(targetDirectoryPath, GenerateP2BaseFileName());
        } while (File.Exists(path));

        return path;
    }

    /// <summary>
    /// Verilen path p2 formatında değilse Null döner 
    /// p2 formatında ise aynı dizinde bir default dosya adı üretir.
    /// Dosya bulunmuyorsa verilen path döner
    /// </summary>
    /// <param name="destination"></param>
    /// <returns></returns>
    public static string GetNewNameOfFileP2 (string destination)
    {
      if (!P2File.IsP2FormattedPath(destination))
        return null;

      if (!File.Exists (destination))
        return destination;

      // A clash is resolved by drawing random names in the same folder, joined with a backslash,
      // until File.Exists is false. For example, an existing D:\M\CONTENTS\VIDEO\0001AB.MXF may
      // come back as D:\M\CONTENTS\VIDEO\0427KT.MXF.
      string dir = Path.GetDirectoryName (destination);

      string path = dir + "\\" + P2File.GenerateP2BaseFileName ();

      while (File.Exists (path))
        path = dir + "\\" + P2File.GenerateP2BaseFileName ();

      return path;
    }

    public static string GenerateP2BaseFileName()
    {
      lock (m_Random)
      {
        char[] charset = "ABCDEFGHJKLMNPQRSTWXYZ".ToCharArray();
        int charCount = 2;
        char[] c = new char[charCount];
        for (int i = 0; i < charCount; i++)
        {
          c[i] = charset[m_Random.Next(charset.Length)];
        }

        // Next(0, 10000) yields 0 to 9999, padded to four digits. So 42 with the letters K and T
        // gives 0042KT.MXF, a six-character base name that IsP2FormattedPath accepts. The letters
        // come only from the letter set, never digits.
        int number = m_Random.Next(0, 10000);

        return number.ToString("0000") + new string(c) + ".MXF";
      }
    }

    #region ISeperateFile Members

    /// <summary>
    /// Returns false as soon as any copier reports failure, after removing what was already copied.
    /// On success, param.FinalPathAfterCopy holds the video's final destination, which differs from
    /// param.DestinationPath when the name was already taken.
    /// </summary>
    public override bool Copy(CopyParam param)
    {
      string parentFolder = Path.GetDirectoryName(param.DestinationPath);
      string baseFolder = "";
      string videoFolder = "";
      string audioFolder = "";
      string clipFolder = "";
      string iconFolder = "";
      string voiceFolder = "";
      string proxyFolder = "";

      // create dir hierarchy
      if (IsP2FormattedPath(param.DestinationPath))
      {
        // The destination is already X\CONTENTS\VIDEO\name.MXF, so VIDEO is its parent folder and
        // the sibling folders are placed under X\CONTENTS.
        baseFolder = Path.GetDirectoryName(parentFolder);
        videoFolder = parentFolder;
        audioFolder = baseFolder + @"\AUDIO";
        clipFolder = baseFolder + @"\CLIP";
        iconFolder = baseFolder + @"\ICON";
        voiceFolder = baseFolder + @"\VOICE";
        proxyFolder = baseFolder + @"\PROXY";
      }
      else
      {
        // Any other destination gets a new CONTENTS tree under its folder. For example,
        // D:\Out\clip.mxf yields D:\Out\CONTENTS\VIDEO and its siblings.
        baseFolder = parentFolder + @"\CONTENTS";
        videoFolder = parentFolder + @"\CONTENTS\VIDEO";
        audioFolder = parentFolder + @"\CONTENTS\AUDIO";
        clipFolder = parentFolder + @"\CONTENTS\CLIP";
        iconFolder = parentFolder + @"\CONTENTS\ICON";
        voiceFolder = parentFolder + @"\CONTENTS\VOICE";
        proxyFolder = parentFolder + @"\CONTENTS\PROXY";
      }

      string fixedParent = param.DestinationPath;
      // A temporary handler for the destination fixes the parent folder string and is closed. A
      // second handler is then opened on the fixed parent and kept in m_storageHandler for the
      // folder calls and for cleanup.
      var tempStorageHandler = this.GetStorageHandlerFor(param.DestinationPath);
      fixedParent = tempStorageHandler.Fix(Path.GetDirectoryName(fixedParent));
      tempStorageHandler.Close();

      m_storageHandler = this.GetStorageHandlerFor(fixedParent);

      // All seven folder paths pass through the same handler's Fix before MakeFolder is called on
      // them.
      baseFolder = m_storageHandler.Fix(baseFolder);
      videoFolder = m_storageHandler.Fix(videoFolder);
      audioFolder = m_storageHandler.Fix(audioFolder);
      clipFolder = m_storageHandler.Fix(clipFolder);
      iconFolder = m_storageHandler.Fix(iconFolder);
      voiceFolder = m_storageHandler.Fix(voiceFolder);
      proxyFolder = m_storageHandler.Fix(proxyFolder);

      m_storageHandler.MakeFolder(baseFolder);
      m_storageHandler.MakeFolder(videoFolder);
      m_storageHandler.MakeFolder(audioFolder);
      m_storageHandler.MakeFolder(clipFolder);
      m_storageHandler.MakeFolder(iconFolder);
      m_storageHandler.MakeFolder(voiceFolder);
      m_storageHandler.MakeFolder(proxyFolder);

      // copy essences in audio folder
      string sourceVideo = System.IO.Path.GetFileName (param.SourcePath).ToUpperInvariant ();
      string sourceBase = System.IO.Path.GetFileNameWithoutExtension(param.SourcePath).ToUpperInvariant();
      // The source's sibling folders are found two levels above the source file, so the source is
      // expected to sit in a VIDEO folder under CONTENTS. For example,
      // D:\Card\CONTENTS\VIDEO\0001AB.MXF gives D:\Card\CONTENTS\CLIP, AUDIO, ICON, VOICE and
      // PROXY.
      string sourceClip = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(param.SourcePath)) + @"\CLIP";

      string sourceAudio = System.IO.Path.GetDirectoryName (System.IO.Path.GetDirectoryName (param.SourcePath)) + @"\AUDIO";
      string sourceIcon = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(param.SourcePath)) + @"\ICON";
      string sourceVoice = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(param.SourcePath)) + @"\VOICE";
      string sourceProxy = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(param.SourcePath)) + @"\PROXY";

      CopyParam copyParam = new CopyParam ();
      copyParam.SourcePath = param.SourcePath;
      copyParam.DestinationPath = videoFolder + m_storageHandler.Seperator + sourceVideo;
      // FTP destinations keep the source name. Other destinations go through GetNewNameOfFileP2,
      // which returns null unless the path passes IsP2FormattedPath and swaps in a random name if
      // the file already exists.
      if (!copyParam.DestinationPath.StartsWithFtp ())
        copyParam.DestinationPath = GetNewNameOfFileP2 (copyParam.DestinationPath);

      // destVideo and destBase carry the possibly renamed video name, so every later file is named
      // after the copied video rather than the source.
      string destVideo = Path.GetFileName (copyParam.DestinationPath).ToUpperInvariant ();
      string destBase = System.IO.Path.GetFileNameWithoutExtension(copyParam.DestinationPath).ToUpperInvariant();

      // A new copier for each file keeps m_PlainCopier pointing at the copy in progress, which is
      // the one the base Cancel stops.
      m_PlainCopier = new FileCopyClass ();
      m_PlainCopier.OnProgress += m_PlainCopier_OnProgress;

      // Collects each destination that was written successfully, for rollback.
      List<string> fileList = new List<string>();

      bool result = m_PlainCopier.Copy (copyParam);
      if (result)
      {
        param.FinalPathAfterCopy = copyParam.DestinationPath;

        fileList.Add(copyParam.DestinationPath);

        // Audio tracks are numbered 00 to 14 and inserted after the six-character base, so
        // 0001AB.MXF with i = 3 becomes 0001AB03.MXF. Missing tracks are skipped, the first failed
        // copy ends the loop, and Insert throws if the name has fewer than six characters.
        for (int i = 0; i < 15; i++)
        {
          string ii = i > 9 ? i.ToString() : "0" + i.ToString();
          string sourceFileName = sourceVideo.Insert(6, ii);
          if (File.Exists(sourceAudio + @"\" + sourceFileName))
          {
            // The same suffix goes on the destination name, so the tracks follow a renamed video,
            // for example 0042KT03.MXF.
            string destinationFileName = destVideo.Insert(6, ii);
            
            m_PlainCopier = new FileCopyClass();
            m_PlainCopier.OnProgress += m_PlainCopier_OnProgress;
            copyParam = new CopyParam();

            copyParam.SourcePath = sourceAudio + @"\" + sourceFileName;
            copyParam.DestinationPath = audioFolder + m_storageHandler.Seperator + destinationFileName;
            result = m_PlainCopier.Copy(copyParam);
            if (!result)
              break;
            fileList.Add(copyParam.DestinationPath);
          }
        }
        if (result)
        {
          // change file name attribute and move XML file to clip folder
          copyParam = new CopyParam();
          copyParam.SourcePath = sourceClip + @"\" + sourceBase + @".XML";
          // The clip XML is staged in the temp folder under the destination base name, because
          // ModifyClipName edits the file in place and takes the new clip name from its file name.
          // File.Copy throws if the source XML is absent.
          string tempFolder = Path.GetTempPath();
          copyParam.DestinationPath = tempFolder + destBase + ".XML";
          File.Copy(copyParam.SourcePath, copyParam.DestinationPath, true);

          // xml yazılır olduğundan clip klasöründen copy lemiyor sonra modif. edip clip folderına koy 
          File.SetAttributes(copyParam.DestinationPath, FileAttributes.Normal);
          this.ModifyClipName(copyParam.DestinationPath);

          copyParam.SourcePath = copyParam.DestinationPath;
          copyParam.DestinationPath = clipFolder + m_storageHandler.Seperator + destBase + ".XML";
          // Reuses the last copier instance. The staged temp file is deleted below whether or not
          // this copy succeeded.
          result = m_PlainCopier.Copy(copyParam);
          if (result)
            fileList.Add(copyParam.DestinationPath);

          // The attributes are set to Normal first, so a read-only flag cannot block File.Delete.
          File.SetAttributes(copyParam.SourcePath, FileAttributes.Normal);
          File.Delete(copyParam.SourcePath);

          // icon copy
          copyParam = new CopyParam();
          copyParam.SourcePath = sourceIcon + @"\" + sourceBase + @".BMP";
          FileInfo fInfo = new FileInfo(copyParam.SourcePath);

          // Icon, proxy and voice files are optional. Each is copied only while every earlier step
          // has succeeded and its source exists with a nonzero length. A missing or empty file is
          // skipped without changing result.
          if (result && fInfo.Exists && fInfo.Length > 0)
          {
            copyParam.DestinationPath = iconFolder + m_storageHandler.Seperator + destBase + ".BMP";
            result = m_PlainCopier.Copy(copyParam);
            if (result)
              fileList.Add(copyParam.DestinationPath);
          }

          // proxy copy
          copyParam = new CopyParam();
          copyParam.SourcePath = sourceProxy + @"\" + sourceBase + @".MP4";
          fInfo = new FileInfo(copyParam.SourcePath);

          if (result && fInfo.Exists && fInfo.Length > 0)
          {
            copyParam.DestinationPath = proxyFolder + m_storageHandler.Seperator + destBase + ".MP4";
            result = m_PlainCopier.Copy(copyParam);
            if (result)
              fileList.Add(copyParam.DestinationPath);
          }

          // voice copy
          copyParam = new CopyParam();
          copyParam.SourcePath = sourceVoice + @"\" + sourceBase + @".WAV";
          fInfo = new FileInfo(copyParam.SourcePath);

          if (result && fInfo.Exists && fInfo.Length > 0)
          {
            copyParam.DestinationPath = voiceFolder + m_storageHandler.Seperator + destBase + ".WAV";
            result = m_PlainCopier.Copy(copyParam);
            if (result)
              fileList.Add(copyParam.DestinationPath);
          }
        }
      }
      // Rollback covers every path in fileList, including the files copied before the failing
      // step.
      if (!result)
      {
        DeleteAfterCancel(fileList);
      }

      return result;
    }

    /// <summary>
    /// Requires a .mxf extension in any case, a parent folder ending in \contents\video and a
    /// six-character base name; slashes are turned into backslashes first.
    /// D:\M\CONTENTS\VIDEO\0001AB.MXF passes, while D:\M\CONTENTS\VIDEO\SUB\0001AB.MXF fails the
    /// parent test.
    /// </summary>
    public static bool IsP2FormattedPath(string path)
    {
      //format: path/CONTENTS/VIDEO/123456.MXF
      if (string.Compare(System.IO.Path.GetExtension(path), ".mxf", true) != 0)
        return false;

      if (!path.ToLowerInvariant().Replace('/', '\\').Contains(@"\contents\video\"))
        return false;

      string parentFolder = System.IO.Path.GetDirectoryName(path).Replace('/', '\\');
      // The Contains check above ensures the parent includes \contents\video, so it is at least 15
      // characters long and Substring cannot start before index 0.
      string last15 = parentFolder.Substring(parentFolder.Length - 15, 15).ToLowerInvariant();
      if (last15 != @"\contents\video")
        return false;
      string fileName = System.IO.Path.GetFileNameWithoutExtension(path);
      if (fileName.Length != 6)
        return false;

      return true;
    }

    /// <summary>
    /// Lowercases the path and makes sure it ends with a backslash. A CONTENTS folder itself counts
    /// only if it exists, with one retry after a one-second sleep that blocks the calling thread.
    /// Any other path counts when it lies inside one of the six known subfolders of a contents
    /// folder, without touching the disk.
    /// </summary>
    public static bool IsP2Folder(string path)
    {
      bool isP2 = false;
      string parent = path.ToLowerInvariant();
      if (! parent.EndsWith(@"\"))
        parent += @"\";

      if (parent.EndsWith(@"\contents\"))
      {
        string video = parent + @"\video";
        isP2 = System.IO.Directory.Exists(parent);
        // wait for directories and files to be copied
        if (!isP2)
        {
          System.Threading.Thread.Sleep(1000);
          isP2 = System.IO.Directory.Exists(parent);
        }
      }
      else
      {
        isP2 = isP2 || parent.Contains(@"\contents\video\");
        isP2 = isP2 || parent.Contains(@"\contents\audio\");
        isP2 = isP2 || parent.Contains(@"\contents\clip\");
        isP2 = isP2 || parent.Contains(@"\contents\icon\");
        isP2 = isP2 || parent.Contains(@"\contents\proxy\");
        isP2 = isP2 || parent.Contains(@"\contents\voice\");
      }
      return isP2;
    }

    /// <summary>
    /// True when the file's folder is, or lies under, AUDIO, CLIP, ICON, PROXY or VOICE inside a
    /// contents folder. VIDEO is not in the list, so a video MXF returns false.
    /// </summary>
    public static bool IsP2SideFile(string filePath)
    {
      string parent = Path.GetDirectoryName(filePath).ToLowerInvariant();
      if (!parent.EndsWith(@"\"))
        parent += @"\";
      if (!parent.Contains(@"\contents\"))
        return false;
      bool isP2 = false;
      isP2 = isP2 || parent.Contains(@"\contents\audio\");
      isP2 = isP2 || parent.Contains(@"\contents\clip\");
      isP2 = isP2 || parent.Contains(@"\contents\icon\");
      isP2 = isP2 || parent.Contains(@"\contents\proxy\");
      isP2 = isP2 || parent.Contains(@"\contents\voice\");

      string parentName = Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(parent));
      return isP2;
    }

    /// <summary>
    /// Appends a backslash to the whole path, so both a file inside contents\video and the
    /// contents\video folder itself return true. There is no extension check.
    /// </summary>
    public static bool IsP2VideoFile(string filePath)
    {
      bool isP2 = false;
      string parent = filePath.ToLowerInvariant() + @"\";
      isP2 = isP2 || parent.Contains(@"\contents\video\");
      return isP2;
    }

    private void m_PlainCopier_OnProgress (object sender, CasProgress progress)
    {
      RaiseOnProgress (sender, progress);
    }

    /// <summary>
    /// Replaces the six characters after the last &lt;ClipName&gt; tag with the file's base name.
    /// For example, &lt;ClipName&gt;0001AB&lt;/ClipName&gt; in 0042KT.XML becomes
    /// &lt;ClipName&gt;0042KT&lt;/ClipName&gt;. An empty file is left untouched, and the old clip
    /// name is taken to be six characters long.
    /// </summary>
    private void ModifyClipName (string path)
    {
      string read = File.ReadAllText(path);
      if (string.IsNullOrEmpty(read))
        return;
      string clipName = Path.GetFileNameWithoutExtension(path);
      int index = read.LastIndexOf("<ClipName>");
      read = read.Remove(index + "<ClipName>".Length, 6);
      read = read.Insert(index + "<ClipName>".Length, clipName);
      File.WriteAllText (path, read);
    }

    /// <summary>
    /// Deletes each listed path that still exists, through the storage handler. A failing delete is
    /// logged when an IApplicationInformer service is available, and the remaining files are still
    /// tried. Nothing happens if Copy never set a handler.
    /// </summary>
    private void DeleteAfterCancel(List<string> fileList)
    {
      if (m_storageHandler == null)
        return;

      for (int i = 0; i < fileList.Count; i++)
      {
        string f = fileList[i];
        if (m_storageHandler.Exists(f))
        {
          try
          {
            m_storageHandler.Delete(f);
          }
          catch(Exception ex)
          {
            if (ServiceLocator.GetService<IApplicationInformer>() != null)
              ServiceLocator.GetService<IApplicationInformer>().WriteLog("P2 DeleteAfterCancel" + ex.ToString());
          }
        }
      }

    }

    /// <summary>
    /// Lists a source video's package in a fixed order: the video, the existing audio tracks 00 to
    /// 14, then the clip XML, icon BMP, proxy MP4 and voice WAV when present. An empty list,
    /// returned when the video is missing, makes the base Delete return false.
    /// </summary>
    public override List<string> GetAllFiles(string videoPath)
    {
      List<string> list = new List<string>();
      if (!File.Exists(videoPath))
        return list;

      list.Add(videoPath);

      string audioFilePath = Path.GetFileName(videoPath);
      string fileNameNoExtension = Path.GetFileNameWithoutExtension(videoPath);
      string path = Path.GetDirectoryName(Path.GetDirectoryName(videoPath));
      string pathAudio = path + @"\AUDIO";
      string pathClip = path + @"\CLIP";
      string pathIcon = path + @"\ICON";
      string pathVoice = path + @"\VOICE";
      string pathProxy = path + @"\PROXY";

      for (int i = 0; i < 15; i++)
      {
        string ii = i > 9 ? i.ToString() : "0" + i.ToString();
        // Inserts into the name as given, not uppercased, so the suffix lands after the sixth
        // character whatever its case.
        string fileName = audioFilePath.Insert(6, ii);
        string sourceFilePath = pathAudio + @"\" + fileName;
        if (File.Exists(sourceFilePath))
          list.Add(sourceFilePath);
      }

      if (File.Exists(pathClip + @"\" + fileNameNoExtension + ".XML"))
        list.Add(pathClip + @"\" + fileNameNoExtension + ".XML");

      if (File.Exists(pathIcon + @"\" + fileNameNoExtension + ".BMP"))
        list.Add(pathIcon + @"\" + fileNameNoExtension + ".BMP");

      if (File.Exists(pathProxy + @"\" + fileNameNoExtension + ".MP4"))
        list.Add(pathProxy + @"\" + fileNameNoExtension + ".MP4");

      if (File.Exists(pathVoice + @"\" + fileNameNoExtension + ".WAV"))
        list.Add(pathVoice + @"\" + fileNameNoExtension + ".WAV");

      return list;
    }

    #endregion
  }
}
