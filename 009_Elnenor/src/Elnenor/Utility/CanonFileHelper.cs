/*
 * Recognises clip folders inside a CONTENTS tree, where each clip folder is named by a
 * six-character clip code and holds an .mxf video with side files; it can also copy or delete a
 * clip with those side files. The static checks classify paths by extension, name pattern and
 * parent-folder name. Copy gathers the files with GetAllFiles, builds the destination tree, and
 * copies each file with a FileCopyClass, recording the files it created. If a copy fails or the
 * loop is cancelled, DeleteAfterCancel removes them through the m_storageHandler that Copy set up.
 * Delete works on the local file system and then prunes empty folders up to CONTENTS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Elnenor.Utility
{
    public class CanonFileHelper : SeperateFileHelperBase
    {
        /// <summary>
        /// XML-serializable model of the clip-code .XML metadata file, with root element VideoClip;
        /// child elements map to properties by name.
        /// </summary>
        [XmlRoot("VideoClip")]
        public class CanonXMLFile
        {
            public class DeviceInfo
            {
                public string Manufacturer { get; set; }
                public string SerialNo { get; set; }
                public string ModelName { get; set; }
                public string FirmVersion { get; set; }
                public string Lens { get; set; }
            }

            public class LocationInfo
            {
                public string Altitude { get; set; }
                public string Longitude { get; set; }
                public string Latitude { get; set; }
                public string Source { get; set; }
                public string PlaceName { get; set; }
            }

            public string Title { get; set; }
            public string Creator { get; set; }
            public string Description { get; set; }
            public DeviceInfo Device { get; set; }
            public LocationInfo Location { get; set; }

            /// <summary>
            /// Returns null both when the file is missing and when deserialization throws, so
            /// callers cannot tell these apart; the finally block disposes the stream either way.
            /// </summary>
            public static CanonXMLFile LoadFromFile(string filePath)
            {
                if (!File.Exists(filePath))
                {
                    return null;
                }

                FileStream fileStream = null;
                try
                {

                    XmlSerializer serializer = new XmlSerializer(typeof(CanonXMLFile));
                    fileStream = File.OpenRead(filePath);
                    return serializer.Deserialize(fileStream) as CanonXMLFile;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Reset at the start of Copy and checked after each file to stop the copy loop.
        /// </summary>
        private bool m_Cancelled;
        /// <summary>
        /// Destination handler chosen in Copy; DeleteAfterCancel returns at once while it is still
        /// null.
        /// </summary>
        private IMtsExportStorageHandler m_storageHandler;

        public event FileCopyResultHandler OnResult;

        /// <summary>
        /// Stored in lower case, and callers lower-case the extension before Contains, so matching
        /// ignores case.
        /// </summary>
        private static List<string> FileExtensions = new List<string>
        {
            ".mxf",".xml",".cpf",".cif",".sif"
        };


        /// <summary>
        /// A file belongs to a clip when its extension is listed, its name is two letters and six
        /// digits (e.g. AA000101) or two letters and four digits (e.g. AA0001), and its first six
        /// characters equal the parent folder name, ignoring case. For example,
        /// ...\AA0001\AA000101.MXF gives clip code AA0001, which matches its folder, so the result
        /// is true.
        /// </summary>
        public static bool IsPartOfCanonFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            string fileExtension = Path.GetExtension(filePath).ToLowerInvariant();
            if (!FileExtensions.Contains(fileExtension))
            {
                return false;
            }

            string fileNameNoExt = Path.GetFileNameWithoutExtension(filePath);
            if (fileNameNoExt.Length == 8)
            {
                Match matchClipCode = Regex.Match(fileNameNoExt, @"^[A-Za-z]{2}[0-9]{6}$");
                if (!matchClipCode.Success)
                {
                    return false;
                }
            }
            else if (fileNameNoExt.Length == 6)
            {
                Match matchClipCode = Regex.Match(fileNameNoExt, @"^[A-Za-z]{2}[0-9]{4}$");
                if (!matchClipCode.Success)
                {
                    return false;
                }
            }
            else
                return false;

            string clipCode = fileNameNoExt.Length == 6 ? fileNameNoExt : fileNameNoExt.Substring(0, 6);
            // GetFileNameWithoutExtension on a directory path yields its last segment.
            string parentFolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filePath));
            if (string.Compare(clipCode, parentFolder, true) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// dirPath must not be null. A trailing backslash is appended so the "\contents\" tests
        /// match whether or not the input ends with a separator.
        /// </summary>
        public static bool IsCanonFolder(string dirPath)
        {
            string lowered = dirPath.ToLowerInvariant();

            if (!lowered.EndsWith(@"\"))
            {
                lowered += @"\";
            }

            // must have Contents sub-folder
            if (!lowered.Contains(@"\contents\"))
                return false;

            // When the path is the CONTENTS folder itself, it polls up to ten times at 100 ms
            // (about one second) for a subfolder to appear, then judges the first subfolder
            // instead.
            if (lowered.EndsWith(@"\contents\"))
            {
                string[] dirs = Directory.GetDirectories(lowered);
                if (dirs.Length == 0)
                {
                    int timeout = 0;
                    do
                    {
                        System.Threading.Thread.Sleep(100);
                        timeout++;
                    } while (Directory.GetDirectories(lowered).Length == 0 && timeout < 10);
                }

                dirs = Directory.GetDirectories(lowered);

                if (dirs.Length > 0)
                {
                    lowered = dirs[0].ToLowerInvariant();

                    if (!lowered.EndsWith(@"\"))
                    {
                        lowered += @"\";
                    }
                }
                else
                    return false;
            }

            // Drops the trailing backslash so the last segment can be read as a name.
            lowered = lowered.Remove(lowered.Length - 1, 1);

            string folderName = Path.GetFileNameWithoutExtension(lowered);
            // Accepts clipsNNN folders, clip-code folders, or journal; the name is already lower
            // case, so these comparisons ignore case.
            Match matchClipCodeShortName = Regex.Match(folderName, @"^clips[0-9]{3}$");
            if (matchClipCodeShortName.Success)
            {
                return true;
            }

            Match matchClipCode = Regex.Match(folderName, @"^[A-Za-z]{2}[0-9]{4}$");
            if (matchClipCode.Success)
            {
                return true;
            }
            else if (folderName == "journal")
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A side file sits in a recognised folder, belongs to a clip, and is not the .mxf itself.
        /// </summary>
        public static bool IsCanonSideFile(string filePath)
        {
            if (!IsCanonFolder(Path.GetDirectoryName(filePath)))
                return false;

            if (!IsPartOfCanonFile(filePath))
                return false;

            string extension = Path.GetExtension(filePath).ToLowerInvariant();

            if (extension == ".mxf")
                return false;

            return true;
        }

        /// <summary>
        /// Requires .mxf, a name of exactly two letters and six digits (the length check only
        /// rejects short names early), a folder named by the first six characters, and a clip-code
        /// .XML beside it.
        /// </summary>
        public static bool IsCanonVideoFile(string filePath)
        {
            if (Path.GetExtension(filePath).ToLowerInvariant() != ".mxf")
                return false;

            string fileNameNoExt = Path.GetFileNameWithoutExtension(filePath);

            if (fileNameNoExt.Length < 8)
                return false;

            Match match = Regex.Match(fileNameNoExt, @"^[A-Za-z]{2}[0-9]{6}$");
            if (!match.Success)
            {
                return false;
            }

            string clipCode = fileNameNoExt.Substring(0, 6);

            string parentFolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filePath));
            if (string.Compare(clipCode, parentFolder, true) != 0)
            {
                return false;
            }

            string fileToCheck = Path.Combine(Path.GetDirectoryName(filePath), clipCode + ".XML");
            if (!File.Exists(fileToCheck))
                return false;

            return true;
        }

        /// <summary>
        /// Maps any clip file to its video path. An eight-character name only changes extension,
        /// while a six-character clip-level name gets "01" appended, e.g. AA0001.XML becomes
        /// AA000101.mxf.
        /// </summary>
        public static string GetMainVideoFilePath(string filePath)
        {
            if (Path.HasExtension(filePath) && Path.GetExtension(filePath).ToLowerInvariant() == ".mxf")
            {
                return filePath;
            }

            string fileNameNoExt = Path.GetFileNameWithoutExtension(filePath);
            if (fileNameNoExt.Length == 8)
            {
                return Path.ChangeExtension(filePath, ".mxf");
            }
            else
            {
                return Path.Combine(Path.GetDirectoryName(filePath), fileNameNoExt + "01.mxf");
            }
        }

        /// <summary>
        /// Climbs four levels; for root\CONTENTS\CLIPS001\AA0001\AA000101.MXF it returns the name
        /// of root.
        /// </summary>
        public static string GetMainDirectoryName(string filePath)
        {
            return Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(filePath)))));
        }


        /// <summary>
        /// Builds CONTENTS\&lt;project&gt;\&lt;clip code&gt; plus a sibling JOURNAL folder, and
        /// returns the clip folder. The source name must have at least six characters, or Substring
        /// throws.
        /// </summary>
        private static string prepareDestinationDirectory(IMtsExportStorageHandler storageHandler, string srcFile, string destfile)
        {
            string fileNameNoExt = Path.GetFileNameWithoutExtension(srcFile);
            string clipCode = fileNameNoExt.Substring(0, 6);

            string destDir = storageHandler.GetDirectoryName(destfile);
            string parentNameOfDestDir = Path.GetFileName(destDir);

            string contentsDir = null;
            string projectDir = null;
            string newClipDir = null;

            // Reuses the destination directory when it is named CONTENTS, or its parent when it is
            // an eight-character CLIPS folder such as CLIPS001. Otherwise CONTENTS is created
            // inside it. These name comparisons are case-sensitive.
            if(parentNameOfDestDir == "CONTENTS")
            {
                // this is the contents dir, do nothing
                contentsDir = storageHandler.GetDirectoryName(destfile);
            }
            else if( parentNameOfDestDir.StartsWith("CLIPS") && parentNameOfDestDir.Length == 8)
            {
                contentsDir = storageHandler.GetDirectoryName(storageHandler.GetDirectoryName(destfile));
            }

            if (contentsDir == null)
            {
                contentsDir = storageHandler.Combine(destDir, "CONTENTS");
                contentsDir = storageHandler.Fix(contentsDir);
                storageHandler.MakeFolder(contentsDir);
            }


            // The project folder takes the name of the source's grandparent, the folder above the
            // clip folder.
            projectDir = Path.Combine(contentsDir, Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(srcFile))));
            projectDir = storageHandler.Fix(projectDir);
            storageHandler.MakeFolder(projectDir);

            newClipDir = storageHandler.Combine(projectDir, clipCode);
            newClipDir = storageHandler.Fix(newClipDir);
            storageHandler.MakeFolder(newClipDir);

            string journalDir = storageHandler.Combine(projectDir, "JOURNAL");
            if (!storageHandler.CheckDirectoryExists(journalDir))
                storageHandler.CreateDirectory(journalDir);

            return newClipDir;
        }

        /// <summary>
        /// Returns false when the source yields no files. Otherwise it reports through param the
        /// checksum and the final path inside the destination clip folder.
        /// </summary>
        public override bool Copy(CopyParam param)
        {
            m_Cancelled = false;

            // make file list
            List<string> fileList = GetAllFiles(param.SourcePath);

            if (fileList.Count == 0)
                return false;

            m_storageHandler = GetStorageHandlerFor(param.DestinationPath);
            string destClipFolder = prepareDestinationDirectory(m_storageHandler, param.SourcePath, param.DestinationPath);

            // INDEX.MIF lives two levels above the video; it is copied to the parent of the
            // destination clip folder and skipped when absent.
            string indexMif = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(param.SourcePath)), "INDEX.MIF");
            fileList.Add(indexMif);
            List<string> tempList = new List<string>();

            m_PlainCopier = new FileCopyClass();
            m_PlainCopier.OnProgress += m_PlainCopier_OnProgress;

            bool allOK = true;

            long maxLength = 0;
            string md5 = null;

            for (int i = 0; i < fileList.Count; i++)
            {
                string src = fileList[i];
                string fileName = Path.GetFileName(src);
                string dest = Path.Combine(destClipFolder, fileName);

                bool isIndexMifFile = fileName.ToLowerInvariant() == "index.mif";
                if (isIndexMifFile)
                    dest = Path.Combine(Path.GetDirectoryName(destClipFolder), fileName);

                if (isIndexMifFile && !File.Exists(src))
                    continue;

                CopyParam copyParam = null;

                // Existing destination files are not copied and not added to tempList, so cleanup
                // never removes them; their copyParam stays null, so they give no checksum.
                if (!File.Exists(dest))
                {
                    copyParam = new CopyParam();
                    copyParam.CreateChecksum = param.CreateChecksum;
                    copyParam.ChecksumAlgorithm = param.ChecksumAlgorithm;
                    copyParam.ConsiderSeparateFile = false;
                    copyParam.SourcePath = src;
                    copyParam.DestinationPath = dest;

                    allOK = m_PlainCopier.Copy(copyParam);

                    if (allOK)
                    {
                        tempList.Add(copyParam.FinalPathAfterCopy);
                    }
                }

                // Keeps the checksum of the largest source file copied in this call, which is
                // normally the .mxf.
                if (allOK)
                {
                    FileInfo fi = new FileInfo(src);
                    if (fi.Length > maxLength && copyParam != null)
                    {
                        maxLength = fi.Length;
                        md5 = copyParam.Checksum;
                    }
                }

                if (!allOK || m_Cancelled)
                {
                    break;
                }
            }

            // Only files this call created, collected in tempList, are removed.
            if (!allOK || m_Cancelled)
            {
                DeleteAfterCancel(tempList);
            }

            param.Checksum = md5;

            param.FinalPathAfterCopy = Path.Combine(destClipFolder, Path.GetFileName(param.SourcePath));
            return true;
        }

        void m_PlainCopier_OnProgress(object sender, CasProgress progress)
        {
            RaiseOnProgress(sender, progress);
        }

        /// <summary>
        /// Gathers the clip files minus .MIF, sums their sizes into length, and clears attributes
        /// so read-only files can be deleted. When the folder holds two or more .MXF files, the
        /// shared clip-level .CIF, .CPF and .XML files are kept. The extension checks are
        /// case-sensitive.
        /// </summary>
        public override bool Delete(string videoPath, ref long length)
        {
            List<string> files = GetAllFiles(videoPath);

            files.RemoveAll(x => x.EndsWith(".MIF"));

            if (files.Count == 0)
                return false;

            string[] mxfs = Directory.GetFiles(Path.GetDirectoryName(videoPath), "*.MXF");

            bool delAll = mxfs.Length < 2;


            length = 0;

            for (int i = 0; i < files.Count; i++)
            {
                if (File.Exists(files[i]))
                {
                    if (delAll || (!files[i].EndsWith(".CIF") && !files[i].EndsWith(".CPF") && !files[i].EndsWith(".XML")))
                    {
                        length += new System.IO.FileInfo(files[i]).Length;

                        File.SetAttributes(files[i], System.IO.FileAttributes.Normal);
                        File.Delete(files[i]);
                    }
                }
            }
            // and then the folder, if its empty
            deleteEmptyDirectories(videoPath);

            return true;
        }

        /// <summary>
        /// Removes each folder from the file's folder upward. A non-recursive Directory.Delete
        /// throws on a non-empty folder, which ends the loop, and the walk stops before any folder
        /// whose path ends with CONTENTS.
        /// </summary>
        private static void deleteEmptyDirectories(string mainFilePath)
        {
            string parentDir = Path.GetDirectoryName(mainFilePath);
            while (!parentDir.EndsWith("CONTENTS", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    Directory.Delete(parentDir);
                    parentDir = Path.GetDirectoryName(parentDir);
                }
                catch { break; }
            }
        }

        /// <summary>
        /// Deletes through the storage handler and logs each failure when an application informer
        /// is registered. It then prunes empty folders starting from the first file's folder.
        /// </summary>
        private void DeleteAfterCancel(List<string> fileList)
        {
        	if (m_storageHandler == null) return;
            for (int i = 0; i < fileList.Count; i++)
            {
                string src = fileList[i];
                if (m_storageHandler.Exists(src))
                {
                    try
                    {
                        m_storageHandler.Delete(src);
                    }
                    catch(Exception ex)
                    {
                        if(Elnenor.MAM.Services.ServiceLocator.GetService<Library.IApplicationInformer>() != null)
                        {
                            Elnenor.MAM.Services.ServiceLocator.GetService<Library.IApplicationInformer>().WriteLog("CanonFileHelper DeleteAfterCancel" + ex.ToString());
                        }
                    }
                }
            }

            if (fileList.Count > 0)
                deleteEmptyDirectories(fileList[0]);
        }

        /// <summary>
        /// Lists the expected files without checking that they exist: the video, its .SIF, the
        /// clip-code .CIF and .XML, and INDEX.MIF one level up. Remove(6, 2) strips the two-digit
        /// suffix, so a name shorter than eight characters throws.
        /// </summary>
        public static List<string> GetRequiredFiles(string videoPath)
        {
            List<string> fileList = new List<string>(6);

            fileList.Add(videoPath);

            string parentDir = Path.GetDirectoryName(videoPath);
            string noExtFileName = Path.GetFileNameWithoutExtension(videoPath);

            fileList.Add(Path.Combine(parentDir, noExtFileName + ".SIF"));
            noExtFileName = noExtFileName.Remove(6, 2);


            fileList.Add(Path.Combine(parentDir, noExtFileName + ".CIF"));
            fileList.Add(Path.Combine(parentDir, noExtFileName + ".XML"));

            fileList.Add(Path.Combine(Path.GetDirectoryName(parentDir), "INDEX.MIF"));

            return fileList;
        }

        /// <summary>
        /// Returns an empty list when the video is missing or its name is under six characters.
        /// Otherwise the video comes first, followed by whichever exist of the same-named .SIF and
        /// the clip-code .XML, .CIF and .CPF. INDEX.MIF is left for Copy to add.
        /// </summary>
        public override List<string> GetAllFiles(string videoPath)
        {
            List<string> fileList = new List<string>();

            if (!File.Exists(videoPath))
                return fileList;



            string nameNoExt = Path.GetFileNameWithoutExtension(videoPath);
            if (nameNoExt.Length < 6)
                return fileList;

            string clipCode = nameNoExt.Substring(0, 6);

            string parentDir = Path.GetDirectoryName(videoPath);

            fileList.Add(videoPath);

            string pathToCheck;


            pathToCheck = Path.ChangeExtension(videoPath, ".SIF");
            if (File.Exists(pathToCheck))
                fileList.Add(pathToCheck);


            pathToCheck = Path.Combine(parentDir, clipCode + ".XML");
            if (File.Exists(pathToCheck))
                fileList.Add(pathToCheck);


            pathToCheck = Path.Combine(parentDir, clipCode + ".CIF");
            if (File.Exists(pathToCheck))
                fileList.Add(pathToCheck);


            pathToCheck = Path.Combine(parentDir, clipCode + ".CPF");
            if (File.Exists(pathToCheck))
                fileList.Add(pathToCheck);


            return fileList;
        }
    }
}
