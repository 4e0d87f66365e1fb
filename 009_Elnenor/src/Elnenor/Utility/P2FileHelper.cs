/*
 * Static helpers for P2 card layouts. They recognize clip and video paths and their sibling files,
 * find the files that belong to one clip, read the clip XML into the P2ClipInfo classes, pick
 * unused six-character names and remove empty CONTENTS folders. The path tests work on backslash
 * paths and compare folder names without regard to case. GetRequiredFilePaths builds on
 * GetClipInfo, GetTotalFileSize builds on GetAllFiles, and both name checkers share one lock and
 * the random name generator.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Elnenor.Library.Playlist;
using System.Xml.Serialization;

namespace Elnenor.Utility
{
  public class P2FileHelper
  {
    public const string ContentsFolderName = "CONTENTS";
    public const string AudioFolderName = "AUDIO";
    public const string ClipFolderName = "CLIP";
    public const string IconFolderName = "ICON";
    public const string ProxyFolderName = "PROXY";
    public const string VideoFolderName = "VIDEO";
    public const string VoiceFolderName = "VOICE";

    /// <summary>
    /// The full A to Z alphabet, used for the two trailing letters of generated names.
    /// </summary>
    private static readonly char[] NamingCharacters = {'A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V','W','X','Y','Z' };
    /// <summary>
    /// Serializes the check-and-rename loops of both CheckFileExists methods within this process.
    /// </summary>
    private static readonly object s_SyncFileName = new object();

    /// <summary>
    /// A path counts when it is a six-character clip, either as .mxf in CONTENTS\VIDEO or as .xml
    /// in CONTENTS\CLIP.
    /// </summary>
    public static bool IsP2(string path)
    {
      //p2 path'i, xml veya mxf uzantılı veriyor olabilir

      if (checkIsP2VideoFile(path))
        return true;
      if (checkIsP2ClipFile (path))
        return true;

      return false;
    }

    /// <summary>
    /// Beyond IsP2, accepts any file whose folder sits directly under a CONTENTS folder and whose
    /// extension fits that folder, without the six-character name rule. VIDEO and AUDIO take .mxf,
    /// CLIP takes .xml, ICON .bmp, VOICE .wav and PROXY .mp4.
    /// </summary>
    public static bool IsPartOfP2(string filePath)
    {
      //p2 parçasıdır
      if (IsP2(filePath))
        return true;

      //bir path'in parçası olsun olmasın mxf ve clip dosyaları
      string extension;
      string dir1, dir2;
      string dir1Name;

      dir1 = Path.GetDirectoryName(filePath);
      // A path with no folder, or with only one folder level, cannot be part of a package.
      if (string.IsNullOrEmpty(dir1))
        return false;
      dir2 = Path.GetDirectoryName(dir1);
      if (string.IsNullOrEmpty(dir2))
        return false;

      
      if (dir2.ToLowerInvariant().EndsWith(@"\" + ContentsFolderName.ToLowerInvariant()))
      {
        extension = Path.GetExtension(filePath).ToLowerInvariant();
        // dir1Name is the last folder name, cut off after the grandparent and its separator. For
        // example, D:\M\CONTENTS\ICON\0001AB.BMP gives dir2 D:\M\CONTENTS and dir1Name icon, so
        // with .bmp the result is true.
        dir1Name = Path.GetDirectoryName(filePath).Remove(0, dir2.Length + 1).ToLowerInvariant();

        if (dir1Name == VideoFolderName.ToLowerInvariant())
        {
          if (extension == ".mxf")
            return true;
        }
        else if (dir1Name == AudioFolderName.ToLowerInvariant())
        {
          if (extension == ".mxf")
            return true;
        }
        else if (dir1Name == ClipFolderName.ToLowerInvariant())
        {
          if (extension == ".xml")
            return true;
        }
        else if (dir1Name == IconFolderName.ToLowerInvariant())
        {
          if (extension == ".bmp")
            return true;
        }
        else if (dir1Name == VoiceFolderName.ToLowerInvariant())
        {
          if (extension == ".wav")
            return true;
        }
        else if (dir1Name == ProxyFolderName.ToLowerInvariant())
        {
          if (extension == ".mp4")
            return true;
        }
      }
      return false;
    }
   
    public static string GetClipFilePath (string filePath)
    {
      // D:\M\CONTENTS\VIDEO\0001AB.MXF maps to D:\M\CONTENTS\CLIP\0001AB.xml. The name of the
      // source file's own folder is not checked.
      string clipFilePath = Path.Combine(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(filePath)), ClipFolderName), Path.GetFileNameWithoutExtension(filePath) + ".xml");
      return clipFilePath;
    }
    
    public static P2ClipInfo GetClipInfo (string clipFilePath)
    {
      // Deserializes into the P2Main-rooted classes below, ignoring XML namespaces.
      P2ClipInfo info = (P2ClipInfo)MtsSerializationHelper.DeserializeXML_FileIgnoreNameSpaces(clipFilePath, typeof(P2ClipInfo));
      return info;
    }

    /// <summary>
    /// video mxf dosyası dahil oynatma için gerekli dosyaları geri döndürür
    /// </summary>
    /// <param name="clipFilePath"></param>
    /// <returns></returns>
    public static List<string> GetRequiredFilePaths (string clipFilePath)
    {
      // The order is the clip XML, then the video if the clip lists a Video element, then one
      // audio path per Audio element, numbered from 00. Two Audio elements for 0001AB.xml give
      // AUDIO\0001AB00.mxf and AUDIO\0001AB01.mxf. The paths are built, not checked on disk, and
      // the XML must contain ClipContent and EssenceList.
      P2ClipInfo info = GetClipInfo(clipFilePath);
      if (info == null)
        return null;

      List<string> paths = new List<string>(6);
      string p2_LibraryPath = Path.GetDirectoryName(Path.GetDirectoryName(clipFilePath));
      string fileName = Path.GetFileNameWithoutExtension(clipFilePath);
      paths.Add(clipFilePath);
      if (info.ClipContent.EssenceList.Video != null)
        paths.Add(Path.Combine(Path.Combine(p2_LibraryPath, P2FileHelper.VideoFolderName), fileName + ".mxf"));

      if (info.ClipContent.EssenceList.Audios != null)
      {
        for (int i = 0; i < info.ClipContent.EssenceList.Audios.Count; i++)
        {
          paths.Add(Path.Combine(Path.Combine(p2_LibraryPath, P2FileHelper.AudioFolderName), fileName + (i).ToString("00") + ".mxf"));
        }
      }
      return paths;
    }

    /// <summary>
    /// Same shape as the video check, but for .xml in a folder ending in \contents\clip, which is
    /// 14 characters long. Only backslash separators are recognized.
    /// </summary>
    private static bool checkIsP2ClipFile (string filePath)
    {
      //format: path/CONTENTS/CLIP/123456.XML
      if (string.Compare(Path.GetExtension(filePath), ".xml", true) != 0)
        return false;

      if (!filePath.ToLowerInvariant().Contains(@"\contents\clip\"))
        return false;

      string parentFolder = Path.GetDirectoryName(filePath);
      // The Contains check ensures the parent is at least 14 characters long before its tail is
      // taken.
      string last15 = parentFolder.Substring(parentFolder.Length - 14).ToLowerInvariant();
      if (last15 != @"\contents\clip")
        return false;
      string fileName = Path.GetFileNameWithoutExtension(filePath);
      if (fileName.Length != 6)
        return false;

      return true;
    }

    private static bool checkIsP2VideoFile(string filePath)
    {
      if (string.IsNullOrEmpty(filePath))
        return false;

      //format: path/CONTENTS/VIDEO/123456.MXF
      if (string.Compare(Path.GetExtension(filePath), ".mxf", true) != 0)
        return false;

      // Forward slashes are not turned into backslashes here, so only backslash paths can match.
      if (!filePath.ToLowerInvariant().Contains(@"\contents\video\"))
        return false;

      string parentFolder = Path.GetDirectoryName(filePath);
      string last15 = parentFolder.Substring(parentFolder.Length - 15, 15).ToLowerInvariant();
      if (last15 != @"\contents\video")
        return false;
      string fileName = Path.GetFileNameWithoutExtension(filePath);
      if (fileName.Length != 6)
        return false;

      return true;
    }

    /// <summary>
    /// clip veya audio dosyasından video dosyası yolunu bulur veya direkt verilen videoFilePath i döner
    /// </summary>
    /// <param name="clipPath">xml veya audio hatta mxf dosyası da olabilir</param>
    /// <returns></returns>
    public static string GetVideoFilePath(string clipPath)
    {
      // Looks in the VIDEO folder beside the given file's folder for any file with the same base
      // name. It returns the first match Directory.GetFiles yields, or null when the folder or a
      // match is missing. For example, CONTENTS\CLIP\0001AB.XML resolves to
      // CONTENTS\VIDEO\0001AB.MXF if that file exists.
      string fileName = System.IO.Path.GetFileNameWithoutExtension (clipPath);
      string videoFilePath = System.IO.Path.GetDirectoryName (System.IO.Path.GetDirectoryName (clipPath)) + @"\VIDEO";
      if (!System.IO.Directory.Exists(videoFilePath))
        return null;

      string[] files = System.IO.Directory.GetFiles(videoFilePath, fileName + ".*");
      if (files.Length == 0)
        return null;
      return files[0];
    }

    public static List<string> GetAllFiles(string videoPath)
    {
      // Lists the video first, then the audio files found by wildcard, then the clip, icon, proxy
      // and voice files that exist. An empty list means the video itself is missing.
      List<string> list = new List<string>();
      if (!File.Exists(videoPath))
        return list;


      list.Add(videoPath);

      string filename = Path.GetFileName(videoPath);
      string fileNameNoExtension = Path.GetFileNameWithoutExtension(videoPath);
      string path = Path.GetDirectoryName(Path.GetDirectoryName(videoPath));
      string pathAudio = path + @"\AUDIO";
      string pathClip = path + @"\CLIP";
      string pathIcon = path + @"\ICON";
      string pathVoice = path + @"\VOICE";
      string pathProxy = path + @"\PROXY";

      // Matches the base name plus exactly two characters, i.e. the numbered audio tracks. Finds
      // nothing if the AUDIO folder is missing.
      string[] ms = Directory.Exists(pathAudio) ? Directory.GetFiles(pathAudio, fileNameNoExtension + "??" + ".*") : new string[0];
      if (ms.Length != 0)
        list.AddRange(ms);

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

    /// <summary>
    /// bu metot, verilen video dosyasının yolu ile diğer tüm dosyaların yolunu alır ve toplam dosya büyüklüğünü geri döndürür...
    /// </summary>
    /// <param name="videoFilePath">video dosyasının bulunduğu full dosya yolu</param>
    /// <returns></returns>
    public static long GetTotalFileSize (string videoFilePath)
    {
      // Sums the lengths of every file GetAllFiles lists. A file removed between listing and
      // measuring makes FileInfo.Length throw, and that is not caught here.
      List<string> files = GetAllFiles(videoFilePath);
      long length = 0;
      foreach (string filePath in files)
      {
        length += new FileInfo(filePath).Length;
      }
      return length;
    }

    public static string GenerateRandomFileName ()
    {
      // Builds four random digits and two random letters. For example, digits 0, 4, 2, 7 and
      // letter indexes 10 and 19 give 0427KT. A new Random is created on each call.
      Random random = new Random();
      string fname = random.Next(10).ToString();
      fname += random.Next(10).ToString();
      fname += random.Next(10).ToString();
      fname += random.Next(10).ToString();
      fname += NamingCharacters[random.Next(26)];
      fname += NamingCharacters[random.Next(26)];
      return fname;
    }

    public static string CheckFileExistsAndCreateRandom (string filePath)
    {
      // Tests the base name against every extension in the target CONTENTS\VIDEO folder and draws
      // random names until none matches. If the given folder is not inside contents\video, the
      // CONTENTS\VIDEO folder beneath it is checked instead, but the returned path keeps the
      // original folder and extension. So D:\Card\0001AB.MXF is checked against
      // D:\Card\CONTENTS\VIDEO\0001AB.* and may come back as D:\Card\0427KT.MXF. When the checked
      // folder is missing, the name is returned unchanged.
      lock (s_SyncFileName)
      {
        string fname = Path.GetFileNameWithoutExtension(filePath);
        string rootFolder = Path.GetDirectoryName(filePath);
        if (!(rootFolder + @"\").ToLowerInvariant().Contains(@"\contents\video\"))
          rootFolder = System.IO.Path.Combine(rootFolder, @"CONTENTS\VIDEO");
        if (System.IO.Directory.Exists(rootFolder))
        {
          while (true)
          {
            string[] previous = System.IO.Directory.GetFiles(rootFolder, fname + ".*");
            if (previous.Length == 0)
              break;
            fname = GenerateRandomFileName();
          }
        }
        return System.IO.Path.Combine (System.IO.Path.GetDirectoryName (filePath), fname + System.IO.Path.GetExtension (filePath));
      }
    }

    public static string GenerateFileName (string prevFileName)
    {
      // Returns a new random name; the argument does not affect the result.
      return GenerateRandomFileName();
    }

    public static string CheckFileExistsAndCreateNext(string filePath)
    {
      // Same loop as CheckFileExistsAndCreateRandom, with GenerateFileName supplying each new
      // name.
      lock (s_SyncFileName)
      {
        string fname = Path.GetFileNameWithoutExtension(filePath);
        string rootFolder = Path.GetDirectoryName(filePath);
        if (!(rootFolder + @"\").ToLowerInvariant().Contains(@"\contents\video\"))
          rootFolder = System.IO.Path.Combine(rootFolder, @"CONTENTS\VIDEO");
        if (System.IO.Directory.Exists(rootFolder))
        {
          while (true)
          {
            string[] previous = System.IO.Directory.GetFiles(rootFolder, fname + ".*");
            if (previous.Length == 0)
              break;
            fname = GenerateFileName(fname);
          }
        }
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), fname + System.IO.Path.GetExtension(filePath));
      }
    }

    public static void DeleteEmptyContentFolders (string fileOrDirPath, bool deleteParents)
    {
      // Finds the CONTENTS folder from a file inside one of its subfolders, from the folder
      // itself, or from one of its subfolders. Each subfolder, and then CONTENTS, is passed to
      // ObmenoFileHelper, with deleteParents choosing the call that also takes the parents. Every
      // exception is swallowed.
      try
      {
        string contentsDir = null;
        // Any path with an extension is treated as a file two levels below CONTENTS, so
        // D:\M\CONTENTS\VIDEO\0001AB.MXF gives D:\M\CONTENTS. A folder name that contains a dot is
        // treated the same way.
        if (Path.HasExtension(fileOrDirPath))
        {
          contentsDir = Path.GetDirectoryName(Path.GetDirectoryName(fileOrDirPath));
        }
        else
        {
          // The trailing backslash is dropped so that GetFileName returns the last folder name
          // rather than an empty string.
          if (fileOrDirPath.EndsWith(@"\"))
            fileOrDirPath = fileOrDirPath.Remove(fileOrDirPath.Length - 1, 1);
          string parentFileName = Path.GetFileName(fileOrDirPath).ToLowerInvariant();
          if (parentFileName.ToLowerInvariant() == P2FileHelper.ContentsFolderName.ToLowerInvariant())
            contentsDir = fileOrDirPath;
          else
            contentsDir = Path.GetDirectoryName(fileOrDirPath);
        }

        string[] dirs = Directory.GetDirectories(contentsDir);
        foreach (string dir in dirs)
        {
          ObmenoFileHelper.DeleteDirectoryIfEmpty(dir);
        }

        if (deleteParents)
          ObmenoFileHelper.DeleteDirectoryAndEmptyParents(contentsDir);
        else
          ObmenoFileHelper.DeleteDirectoryIfEmpty(contentsDir);
      }
      catch
      {

      }
    }
  }












  /// <summary>
  /// XmlSerializer maps these fields to child elements of the P2Main root by name; only the
  /// elements modelled here are read.
  /// </summary>
  [XmlRoot("P2Main")]
  public class P2ClipInfo
  {
    public P2ClipContent ClipContent;
  }
  
  public class P2ClipContent
  {
    public string ClipName;
    public int Duration;    
    public string EditUnit;
    public P2EssenceList EssenceList;
    public P2ClipMetadata ClipMetadata;
  }

  public class P2EssenceList
  {
    public P2Video Video;
    /// <summary>
    /// Audio elements repeat directly inside EssenceList with no wrapper element. Their count sets
    /// how many audio paths GetRequiredFilePaths builds.
    /// </summary>
    [XmlElement("Audio")]
    public List<P2Audio> Audios;
    public P2Thumbnail Thumbnail;
  }

  public class P2Video
  {
    public string VideoFormat;
    public string FrameRate;
  }

  public class P2Audio
  {
    public string AudioFormat;
  }

  public class P2ClipMetadata
  {
    public P2Thumbnail Thumbnail;
  }

  public class P2Thumbnail
  {
    public string ThumbnailFormat;
  }
}
