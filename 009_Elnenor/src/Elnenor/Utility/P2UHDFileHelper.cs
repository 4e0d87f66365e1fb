/*
 * Classifies and builds paths for P2 UHD card layouts, where each clip uses one eight-character
 * base name across the AVCLIP (.mxf), CLIP (.xml), ICON (.bmp) and PROXY subfolders of a CONTENTS
 * folder. IsP2UHD tries the private video and clip checks, and IsPartOfP2UHD adds icon and proxy
 * files on top of it. The path helpers find sibling files by going two folders up from a file and
 * back down into another subfolder. The two CheckFileExists methods share one static lock while
 * they look in AVCLIP for an unused base name. DeleteEmptyContentFolders prunes empty folders
 * under CONTENTS and swallows every exception.
 */
using Elnenor.Library.Playlist;
using System;
using System.Collections.Generic;
using System.IO;

namespace Elnenor.Utility
{
    /// <summary>
    /// P2UHD関連の処理☆
    /// </summary>
    public class P2UHDFileHelper
    {
        /// <summary>
        /// Locked by both CheckFileExistsAndCreateRandom and CheckFileExistsAndCreateNext, so only
        /// one thread at a time searches for a free name; the lock is released before any file is
        /// created.
        /// </summary>
        private static readonly object s_SyncFileName = new object();

        public const string ContentsFolderName = "CONTENTS";
        public const string AudioVideoFolderName = "AVCLIP";
        public const string ClipFolderName = "CLIP";
        public const string IconFolderName = "ICON";
        public const string ProxyFolderName = "PROXY";
        /// <summary>
        /// Every recognised base name must have exactly this many characters, and
        /// GenerateRandomFileName builds names of this length.
        /// </summary>
        const int FileNameLength = 8;
        /// <summary>
        /// P2対応ファイルかどうかを判定
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Boolean IsP2UHD(String path)
        {
            //動画
            if (checkIsP2UHDVideoFile(path))
                return true;

            //クリップ
            if (checkIsP2UHDClipFile(path))
                return true;

            return false;
        }

        /// <summary>
        /// P2UHDのファイルかどうかを判定。
        /// 動画ファイル、クリップファイル、アイコン、プロキシ、Bin
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Boolean IsPartOfP2UHD(String filePath)
        {
            //動画
            if (IsP2UHD(filePath))
                return true;

            //ファイル名は8桁
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            // This broader test runs only for files IsP2UHD rejected: the base name must still
            // have eight characters, and the file must sit exactly one folder below a folder named
            // CONTENTS.
            if (fileName.Length != FileNameLength)
                return false;

            //パスチェック
            string parentFolderPath = Path.GetDirectoryName(filePath);
            // GetDirectoryName gives null or empty at a root, so a file that is not at least two
            // folders deep is rejected before the string work below.
            if (string.IsNullOrEmpty(parentFolderPath))
                return false;
            string parentFolderPath2 = Path.GetDirectoryName(parentFolderPath);
            if (string.IsNullOrEmpty(parentFolderPath2))
                return false;

            // The comparison is case-insensitive, and the leading backslash stops a folder such as
            // "MYCONTENTS" from matching.
            if (parentFolderPath2.ToLowerInvariant().EndsWith("\\" + ContentsFolderName.ToLowerInvariant()))
            {
                string extension = Path.GetExtension(filePath).ToLowerInvariant();
                // Cutting the CONTENTS path and its separator leaves only the immediate folder
                // name, e.g. "D:\CONTENTS\PROXY\0001AB01.BIN" gives grandparent "D:\CONTENTS",
                // removes 12 characters and leaves "proxy".
                string parentFolderName = Path.GetDirectoryName(filePath).
                    Remove(0, parentFolderPath2.Length + 1).ToLowerInvariant();

                if (parentFolderName == AudioVideoFolderName.ToLowerInvariant())
                {
                    if (extension == ".mxf")
                        return true;
                }
                else if (parentFolderName == ClipFolderName.ToLowerInvariant())
                {
                    if (extension == ".xml")
                        return true;
                }
                else if (parentFolderName == IconFolderName.ToLowerInvariant())
                {
                    if (extension == ".bmp")
                        return true;
                }
                else if (parentFolderName == ProxyFolderName.ToLowerInvariant())
                {
                    // Proxy folders accept both .mov and .bin; any other extension or subfolder
                    // falls through to false.
                    if (extension == ".mov" || extension == ".bin")
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 動画ファイルパスから、クリップXMLのパスを取得
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetClipFilePath(string filePath)
        {
            // For "D:\CONTENTS\AVCLIP\0001AB01.MXF" this gives "D:\CONTENTS", and the result is
            // "D:\CONTENTS\CLIP\0001AB01.xml"; the file is not checked for existence.
            string parent = Path.GetDirectoryName(Path.GetDirectoryName(filePath));
            string clipFolderPath = Path.Combine(parent, P2UHDFileHelper.ClipFolderName);
            clipFolderPath = Path.Combine(clipFolderPath, Path.GetFileNameWithoutExtension(filePath) + ".xml");
            return clipFolderPath;
        }

        /// <summary>
        /// クリップXMLファイルをデシリアライズ
        /// </summary>
        /// <param name="clipFilePath"></param>
        /// <returns></returns>
        public static P2ClipInfo GetClipInfo(string clipFilePath)
        {
            return (P2ClipInfo)MtsSerializationHelper.DeserializeXML_FileIgnoreNameSpaces(clipFilePath, typeof(P2ClipInfo));
        }

        /// <summary>
        /// クリップXMLファイルから、必要なファイルパスの一覧を作成
        /// </summary>
        /// <param name="clipFilePath"></param>
        /// <returns></returns>
        public static List<String> GetRequiredFilePaths(string clipFilePath)
        {
            P2ClipInfo info = GetClipInfo(clipFilePath);
            // The deserializer's result is passed through, so a null from it makes the whole list
            // null instead of empty.
            if (info == null)
                return null;

            var result = new List<String>(2);

            String baseDIrPath = Path.GetDirectoryName(Path.GetDirectoryName(clipFilePath));
            String baseName = Path.GetFileNameWithoutExtension(clipFilePath);

            // The clip XML is always first; the .mxf path is added only when the clip declares a
            // video essence, and neither path is checked on disk.
            result.Add ( clipFilePath);
            if (info.ClipContent.EssenceList.Video != null)
                result.Add(Path.Combine(Path.Combine(baseDIrPath, P2UHDFileHelper.AudioVideoFolderName), baseName + ".mxf"));

            return result;
        }

        /// <summary>
        ///■クリップファイルを判定.
        /// CONTENTS\CLIP直下、 xml、ファイル名が8桁のものを判定とする。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static bool checkIsP2UHDClipFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            // The third argument makes the extension match case-insensitive, so ".XML" is
            // accepted.
            if (string.Compare(Path.GetExtension(filePath), ".xml", true) != 0)
                return false;

            string fileName = Path.GetFileNameWithoutExtension(filePath);
            if (fileName.Length != FileNameLength)
                return false;

            // Because the file name itself has no backslash, this match also guarantees the parent
            // folder is at least 14 characters long, which keeps the Substring below in range.
            if (!filePath.ToLowerInvariant().Contains(@"\contents\clip\"))
                return false;

            string parentFolder = Path.GetDirectoryName(filePath);
            // Fourteen is the length of "\contents\clip", so CLIP must be the direct parent:
            // "...\CONTENTS\CLIP\SUB\0001AB01.xml" passes the Contains test but fails here.
            if (parentFolder.Substring(parentFolder.Length - 14).ToLowerInvariant() !=
                @"\contents\clip")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///■MXFファイルを判定
        /// ・CONTENTS\AVCLIP直下、mxf、ファイル名が8桁のものを判定とする。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static bool checkIsP2UHDVideoFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            if (string.Compare(Path.GetExtension(filePath), ".mxf", true) != 0)
                return false;

            string fileName = Path.GetFileNameWithoutExtension(filePath);
            if (fileName.Length != FileNameLength)
                return false;

            if (!filePath.ToLowerInvariant().Contains(@"\contents\avclip\"))
                return false;

            string parentFolder = Path.GetDirectoryName(filePath);
            // Sixteen is the length of "\contents\avclip", and the Contains test above guarantees
            // the parent is at least that long.
            if (parentFolder.Substring(parentFolder.Length - 16, 16).ToLowerInvariant() !=
                @"\contents\avclip")
            {
                return false;
            }

            return true;
        }

        #region ファイルパス抽出メソッド
        /// <summary>
        /// clipのパスを元に動画ファイルのパスを探して返します
        /// </summary>
        /// <returns></returns>
        public static String GetVideoFilePath(String clipPath)
        {
            String typeVideoFileName = Path.GetFileNameWithoutExtension(clipPath);
            // The AVCLIP sibling is found by going up from the clip's folder, e.g.
            // "D:\CONTENTS\CLIP\0001AB01.XML" gives "D:\CONTENTS\AVCLIP".
            String typeVideoDirectory = Path.GetDirectoryName(Path.GetDirectoryName(clipPath)) + "\\AVCLIP";
            if (Directory.Exists(typeVideoDirectory) == false)
                return null;

            // The wildcard accepts any extension with the same base name, and only the first path
            // returned is used.
            String[] typeVideoPath = Directory.GetFiles(typeVideoDirectory, typeVideoFileName + ".*");
            if (typeVideoPath.Length == 0)   //動画ファイルが見つからなかった場合はnull
                return null;

            return typeVideoPath[0];
        }

        /// <summary>
        /// videoファイルに関連ファイルのパスを返します
        /// </summary>
        /// <param name="videoPath"></param>
        /// <returns></returns>
        public static List<String> GetAllFiles(String videoPath)
        {
            var pathList = new List<String>(5);
            // A missing video gives an empty list, so GetTotalFileSize then returns 0.
            if (File.Exists(videoPath) == false)
                return pathList;

            // The video path always comes first, followed by the CLIP .XML and then the ICON .BMP,
            // each only if it exists.
            pathList.Add(videoPath);

            String typeBaseName = Path.GetFileNameWithoutExtension(videoPath);
            String typeVideoDirectory = Path.GetDirectoryName(Path.GetDirectoryName(videoPath));

            String typeClipPath = typeVideoDirectory + "\\CLIP";
            String typeThumbnailPath = typeVideoDirectory + "\\ICON";
            if (File.Exists(typeClipPath + "\\" + typeBaseName + ".XML"))
            {
                pathList.Add(typeClipPath + "\\" + typeBaseName + ".XML");
            }
            if (File.Exists(typeThumbnailPath + "\\" + typeBaseName + ".BMP"))
            {
                pathList.Add(typeThumbnailPath + "\\" + typeBaseName + ".BMP");
            }

            return pathList;
        }
        #endregion
        #region ファイルサイズ抽出
        /// <summary>
        /// 動画ファイルに紐付いているファイルすべてのサイズを返します
        /// </summary>
        /// <param name="videoFilePath"></param>
        /// <returns></returns>
        public static long GetTotalFileSize(String videoFilePath)
        {
            // Only files that GetAllFiles has just seen on disk are summed, so a missing clip XML
            // or icon adds nothing.
            List<string> filePathList = GetAllFiles(videoFilePath);

            long totalSize = 0;
            foreach (string filePath in filePathList)
            {
                FileInfo videoFileInfo = new FileInfo(filePath);
                totalSize += videoFileInfo.Length;
            }
            return totalSize;
        }
        #endregion

        public static string GenerateRandomFileName()
        {
            Random r = new Random();
            // Each call adds one digit from 0 to 9, and eight calls make a name of FileNameLength
            // digits.
            string newFileName = r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            newFileName += r.Next(10).ToString();
            return newFileName;
        }

        /// <summary>
        /// ファイルが存在するか確認して存在していた
        /// 新たにファイル名を作成します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string CheckFileExistsAndCreateRandom(string filePath)
        {
            lock (s_SyncFileName)
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                string destDirectory = Path.GetDirectoryName(filePath);
                // Appending a backslash lets a directory ending in "\CONTENTS\AVCLIP" match; any
                // other directory is treated as a card root, e.g. "D:\CARD" is searched as
                // "D:\CARD\CONTENTS\AVCLIP".
                if (!(destDirectory.ToLowerInvariant() + "\\").Contains(@"\contents\avclip\"))
                    destDirectory = Path.Combine(destDirectory, @"CONTENTS\AVCLIP");

                // If the searched folder does not exist, the original name is kept without any
                // search.
                if (Directory.Exists(destDirectory))
                {
                    while (true)
                    {
                        // Any extension counts as a clash, so an existing .MXF blocks a base name
                        // for every other file type.
                        string[] files = Directory.GetFiles(destDirectory, fileName + ".*");
                        if (files.Length == 0)
                            break;
                        fileName = GenerateRandomFileName();
                    }
                }

                // Only the base name can change; the directory and extension are still taken from
                // filePath, not from the searched folder.
                return Path.Combine(Path.GetDirectoryName(filePath), fileName + Path.GetExtension(filePath));
            }
        }
        public static string GenerateFileName(string prevFileName)
        {
            // Numbering starts at one: null gives "00000001", "00000007" gives "00000008", and a
            // non-numeric name such as "ABCD0001" resets to 0 and gives "00000001".
            if (prevFileName == null)
                return "00000001";

            int index = 0;
            if (!Int32.TryParse(prevFileName, out index))
                index = 0;

            index++;
            // The format pads to at least eight digits, so values above 99999999 come out longer.
            return index.ToString("00000000");
        }
        /// <summary>
        /// ファイルが存在するか確認して存在していた
        /// 新たにファイル名を作成します。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string CheckFileExistsAndCreateNext(string filePath)
        {
            lock (s_SyncFileName)
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                string destDirectory = Path.GetDirectoryName(filePath);
                if (!(destDirectory.ToLowerInvariant() + "\\").Contains(@"\contents\avclip\"))
                    destDirectory = Path.Combine(destDirectory, @"CONTENTS\AVCLIP");
                if (Directory.Exists(destDirectory))
                {
                    while (true)
                    {
                        string[] files = Directory.GetFiles(destDirectory, fileName + ".*");
                        if (files.Length == 0)
                            break;
                        // Names step up one at a time, e.g. "00000003" then "00000004", until no
                        // file with that base name is in the folder.
                        fileName = GenerateFileName(fileName);
                    }
                }
                return Path.Combine(Path.GetDirectoryName(filePath), fileName + Path.GetExtension(filePath));
            }
        }

        /// <summary>
        /// コンテンツ以下にあるフォルダで
        /// なにも入っていないフォルダは消します。
        /// deleteParents：親フォルダも消す
        /// </summary>
        /// <param name="fileOrDirPath"></param>
        /// <param name="deleteParents"></param>
        public static void DeleteEmptyContentFolders(string fileOrDirPath, bool deleteParents)
        {
            try
            {
                string parentFolder = null;
                // A path with an extension is taken as a file under CONTENTS\xxxx, so going up two
                // folders reaches CONTENTS.
                if (Path.HasExtension(fileOrDirPath))
                {
                    //ファイルパス
                    parentFolder = Path.GetDirectoryName(Path.GetDirectoryName(fileOrDirPath));
                }
                else
                {
                    //フォルダパス
                    if (fileOrDirPath.EndsWith("\\"))
                        fileOrDirPath = fileOrDirPath.Remove(fileOrDirPath.Length - 1, 1);

                    // For "D:\CONTENTS\AVCLIP\" the trailing backslash is removed first; the last
                    // folder name "avclip" is not CONTENTS, so the parent "D:\CONTENTS" is used.
                    parentFolder = Path.GetFileName(fileOrDirPath).ToLowerInvariant();
                    if (parentFolder.ToLowerInvariant() == ContentsFolderName.ToLowerInvariant())
                    {
                        //CONTENTSフォルダを指定した時
                        parentFolder = fileOrDirPath;
                    }
                    else
                    {
                        //xxxxフォルダを指定した時
                        parentFolder = Path.GetDirectoryName(fileOrDirPath);
                    }
                }

                // Each direct subfolder is removed only if it is empty, before CONTENTS itself is
                // checked, so CONTENTS can become empty in this same call.
                string[] childFolders = Directory.GetDirectories(parentFolder);
                foreach (string childFolder in childFolders)
                {
                    ObmenoFileHelper.DeleteDirectoryIfEmpty(childFolder);
                }

                // With deleteParents set, removal goes on upward through empty parent folders;
                // otherwise only CONTENTS itself is removed, and only if it is empty.
                if (deleteParents)
                {
                    //親フォルダを消す
                    ObmenoFileHelper.DeleteDirectoryAndEmptyParents(parentFolder);
                }
                else
                {
                    ObmenoFileHelper.DeleteDirectoryIfEmpty(parentFolder);
                }
            }
            catch { }
        }
    }
}
