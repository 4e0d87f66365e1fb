/*
 * Builds archive jobs for archiving an object and keeps the static helpers that name their files.
 * GetPackage fills the job inside the given package. It picks a transcode profile and attaches an
 * MPS package, then lets GetPath resolve the source and destination paths and GetTrim rename them
 * for a trim range. Finally it checks for duplicates and picks a disk, returning a numeric status.
 * The class holds no fields: all state travels in the CasArchiveJob passed from step to step, so
 * the order of these calls matters. Most naming helpers produce a fresh 32-hex-digit guid name
 * plus an extension, cleaned by FileNameReplacer.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;

using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Win32.Network;
using Elnenor.Media.Transcode;

using Elnenor.Servers;
using Elnenor.Servers.MPS;

namespace Elnenor.Utility
{
    /// <summary>
    /// The archive helper the application registers as IArchiveHelper: it builds the archive
    /// server packages of CasArchiveProject.Archive, and keeps the static path, name and trim
    /// helpers of archive jobs.
    /// </summary>
    public class MtsArchiveHelper : IArchiveHelper
    {
        #region archive packages
        /// <summary>
        /// Fills the archive job of an object for CasArchiveProject.Archive: which files go (the
        /// parameters' file and proxy), from where to which name (GetPath, GetTrim), transcoded
        /// with the parameters' profile for the asset kind, onto the project's archive disk.
        /// Returns 0 when the package is ready, 1 when the source file is missing, 3 when there is
        /// no disk, 5 when the file is already archived and duplicates are not wanted.
        /// </summary>
        public int GetPackage(CasObject newObject, CasObject refObject, CasArchivePackage package, MtsArchiveParams archParams, bool blnApplyToAll)
        {
            // The job is reached through the package, so every field set below is what the caller
            // finds in package.Job after the call. The project supplies the user, the duplicate
            // check and the disk.
            MLProject project = newObject.OwnerProject;
            CasArchiveJob job = package.Job;
            package.Type = CasArchiveCommand.Archive;
            package.FileCreationType = CasFileCreationType.New;
            job.Type = CasArchiveCommand.Archive;
            job.Name = newObject.ObjectName;
            job.ObjectGUID = newObject.GUID;
            job.OwnerProjectGUID = project.GUID;
            if (newObject.ParentObject != null)
                job.ParentObjectGUID = newObject.ParentObject.GUID;
            // A null CurrentUser leaves the user fields unset here. When a transcode profile is
            // chosen, AddMPSPackageToJob reads the project's CurrentUser directly, so that path
            // requires a current user.
            if (project.CurrentUser != null)
            {
                job.CurrentUserID = project.CurrentUser.UserID;
                job.CurrentUserName = project.CurrentUser.Username;
            }
            // The file, proxy and move flags are copied straight from the parameters;
            // DeleteSourceFile becomes Move.
            job.ArcFile = archParams.SaveFile;
            job.ArcProxy = archParams.SaveProxy;
            job.Move = archParams.DeleteSourceFile;
            job.FromElnenorOnline = CasStatics.IsElnenorOnline;
            job.ProgressArg.ObjectName = newObject.ObjectName;
            job.ProgressArg.Task = InfoMessage.Archive;

            // The profile follows the reference object's asset kind, not the new object's. An
            // asset kind outside the four listed, or no profile set for it, leaves profile null
            // and the transcode fields untouched.
            MtsTranscodeProfile profile = null;
            if (archParams.TranscodeProfiles != null)
            {
                if (refObject.AssetType == CasObjectType.Video)
                    profile = archParams.TranscodeProfiles.VideoProfile;
                else if (refObject.AssetType == CasObjectType.Audio)
                    profile = archParams.TranscodeProfiles.AudioProfile;
                else if (refObject.AssetType == CasObjectType.Image)
                    profile = archParams.TranscodeProfiles.ImageProfile;
                else if (refObject.AssetType == CasObjectType.Sequence)
                    profile = archParams.TranscodeProfiles.SequenceProfile;
            }
            // TranscodeEx must be set before GetPath, which names the destination with it. The MPS
            // package must exist before GetTrim, which adds SourceIn and SourceOut to it only when
            // it is present.
            if (profile != null)
            {
                job.Transcode = true;
                job.TranscodeProfile = profile;
                job.TranscodeEx = Elnenor.Media.MtsMediaFileOperations.GetTranscodeExtension(profile);
                AddMPSPackageToJob(MPSMessageType.Transcode, job, newObject, refObject, profile);
            }

            // GetPath returns 1 both when the metadata holds no path and when the source file does
            // not exist; both are reported as 1.
            if (GetPath(job, refObject) != 0)
                return 1;
            // GetTrim runs after GetPath because it renames the DestinationPath and
            // ProxyDestinationPath that GetPath set. It may also switch Job.Trim to NoTrim and
            // return without setting TrimParam.
            GetTrim(job, refObject);

            // The duplicate check receives job.TrimParam, so it must follow GetTrim.
            System.Collections.Generic.List<FileSignatureSearchResultItem> archived = project.ArchiveProject.AlreadyArchived(job, job.TrimParam, archParams);
            // A null or empty result, or ContinueOnDuplicateArchiving set, lets the job go on;
            // otherwise 5 is returned before any disk is chosen.
            if (archived != null && archived.Count > 0 && !archParams.ContinueOnDuplicateArchiving)
                return 5;

            // The disk depends on the object and on ArcProxy, which GetPath may have switched off
            // when the object has no proxy path.
            Elnenor.StorageManagement.MtsDisk disk = project.ArchiveProject.GetArchiveDisk(newObject, job.ArcProxy);
            if (disk == null)
                return 3;
            // Only the disk's serial number is kept in the job; returning 0 means every check
            // above passed.
            job.DiskSerialNumber = disk.SerialNumber;
            return 0;
        }

        /// <summary>Hands a job to a connection as its package.</summary>
        public void Push(CasArchiveJob Job, ElnenorConnection elnenorConn)
        {
            // Only Job and Type are set on this package, and Type mirrors the job's own command
            // type.
            CasArchivePackage package = new CasArchivePackage { Job = Job, Type = Job.Type };
            // The package is serialized with ToByteArray and sent, wrapped in a Command-type
            // CasCommand, over the given connection through the application informer's Talker.
            Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().Talker.Send(elnenorConn, new CasCommand(CasCommandTypes.Command, package.ToByteArray()));
        }

        /// <summary>Nothing asked before is kept for the items that follow.</summary>
        public void ResetApplyToAllItems()
        {
        }

        /// <summary>A pushed job runs in the server's queue, where its cancel goes.</summary>
        public void CancelPushJob(CasArchiveJob Job)
        {
        }
        #endregion

        #region trim file path container
        /// <summary>
        /// Builds an identifier string for a source file. Example: local path C:\clips\a.mov on
        /// machine PC1 with no trim gives "PC1 C:\clips\a.mov " followed by the file's creation
        /// time in ticks. A null or empty path gives null.
        /// </summary>
        public static string GetPathUniqueID(CasObject obj, string sourceFilePath, CasTrimParamater trimparam)
        {
            if (string.IsNullOrEmpty(sourceFilePath))
                return null;

            // FileInfo is created even for a missing file; its CreationTime is read only in the
            // untrimmed branches.
            FileInfo sourceInfo = new FileInfo(sourceFilePath);

            // Network paths use their UNC form, falling back to the path as given when GetUNC
            // returns nothing. Local paths get Environment.MachineName in front, so the same local
            // path on two machines gives two identifiers.
            if (CASUNC.IsNetworkPath(sourceFilePath))
            {
                string unc = CASUNC.GetUNC(sourceFilePath);
                if (!string.IsNullOrEmpty(unc))
                {
                    // Without a trim, the creation ticks tell files apart. With a trim, the
                    // mark-in and mark-out strings are joined with no separator and the creation
                    // time is not used.
                    if (trimparam == null)
                    {
                        return unc + " " + sourceInfo.CreationTime.Ticks.ToString();
                    }
                    else
                    {
                        return unc + " " + trimparam.MarkIn.ToString() + trimparam.MarkOut.ToString();
                    }
                }
                else
                {
                    if (trimparam == null)
                    {
                        return sourceFilePath + " " + sourceInfo.CreationTime.Ticks.ToString();
                    }
                    else
                    {
                        return sourceFilePath + " " + trimparam.MarkIn.ToString() + trimparam.MarkOut.ToString();
                    }
                }
            }
            else
            {
                if (trimparam == null)
                {
                    return Environment.MachineName + " " + sourceFilePath + " " + sourceInfo.CreationTime.Ticks.ToString();
                }
                else
                {
                    return Environment.MachineName + " " + sourceFilePath + " " + trimparam.MarkIn.ToString() + trimparam.MarkOut.ToString();
                }
            }
        }

        /// <summary>
        /// Follows the same identifier rules as the overload above, for callers that have no object
        /// at hand.
        /// </summary>
        public static string GetPathUniqueID(string sourceFilePath, CasTrimParamater trimparam)
        {
            if (string.IsNullOrEmpty(sourceFilePath))
                return null;

            FileInfo sourceInfo = new FileInfo(sourceFilePath);

            if (CASUNC.IsNetworkPath(sourceFilePath))
            {
                string unc = CASUNC.GetUNC(sourceFilePath);
                if (!string.IsNullOrEmpty(unc))
                {
                    if (trimparam == null)
                    {
                        return unc + " " + sourceInfo.CreationTime.Ticks.ToString();
                    }
                    else
                    {
                        return unc + " " + trimparam.MarkIn.ToString() + trimparam.MarkOut.ToString();
                    }
                }
                else
                {
                    if (trimparam == null)
                    {
                        return sourceFilePath + " " + sourceInfo.CreationTime.Ticks.ToString();
                    }
                    else
                    {
                        return sourceFilePath + " " + trimparam.MarkIn.ToString() + trimparam.MarkOut.ToString();
                    }
                }
            }
            else
            {
                if (trimparam == null)
                {
                    return Environment.MachineName + " " + sourceFilePath + " " + sourceInfo.CreationTime.Ticks.ToString();
                }
                else
                {
                    return Environment.MachineName + " " + sourceFilePath + " " + trimparam.MarkIn.ToString() + trimparam.MarkOut.ToString();
                }
            }
        }
        #endregion

        #region file type
        /// <summary>
        /// Produces the base name of an archive destination. Because isQuicktime is set to true
        /// below, the result is the new guid with its dashes removed, whatever target, fileName or
        /// the extensions hold. A fresh guid on each call means two calls for one source never give
        /// the same name.
        /// </summary>
        private static string cutTargetFileName(string target, string fileName, string ex, string targetEx)
        {
            // Guid.ToString() gives 36 characters in the 8-4-4-4-12 form; removing the four dashes
            // leaves 32 hex digits, none of which FileNameReplacer changes.
            Guid g = Guid.NewGuid();
            string name = g.ToString();
            name = name.Replace("-", "");

            bool isQuicktime = IsQuicktimeUnderstandableFormat(ex);

            //QuickTime'a duyurulmasının simdilik gerek yok


            isQuicktime = true;


            // Source dosya uzantısı, Quicktime'a anlayabildiğim formatlardan biri ise ve hedef dosya uzantısı henüz belirsiz ise direkt guid adinı ata, hedefi farklı bir formata çevirtmeycem buda demecki hedef dosya uzantısı source ile ayni olcak zaten
            if (isQuicktime || (targetEx != null && IsQuicktimeUnderstandableFormat(targetEx)))
            {
                target = name;
                return target;
            }

            if (target.Length > 128)
                target = target.Substring(0, 128);

            bool addFlag = true;
            if (target.Length > name.Length)
            {
                int index = target.LastIndexOf("-");
                if (index + name.Length + 1 == target.Length)
                {
                    string result = target.Substring(index + 1, name.Length);
                    addFlag = false;
                    target = target.Replace(result, name);
                }
            }

            if (addFlag)
                target = target + "-" + name;

            return target;
        }

        /// <summary>
        /// Lowercases the extension, leading dot included, and compares it with four container
        /// extensions. "MP4" without the dot gives false, and a null ext throws
        /// NullReferenceException from ToLowerInvariant.
        /// </summary>
        public static bool IsQuicktimeUnderstandableFormat(string ext)
        {
            ext = ext.ToLowerInvariant();
            return (ext == ".mov" || ext == ".3gp" || ext == ".3g2" || ext == ".mp4");
        }
        #endregion

        #region Integer

        /// <summary>
        /// Plain public-field holder with no behaviour: every flag starts false and FileCreType at
        /// its enum default until a caller sets them.
        /// </summary>
        public class OverwriteOptions
        {
            public bool file;
            public bool proxy;
            public bool story;
            public Boolean move;
            public Boolean indexing;
            public CasFileCreationType FileCreType;
            public Boolean IsCancel;
        }
        #endregion
        #region File_Process

        /// <summary>
        /// Returns null when sourceFile is null or no file exists at that path, so it doubles as an
        /// existence check. Otherwise the name is the guid from cutTargetFileName, run through
        /// FileNameReplacer, plus targetEx if given or else the source's own extension. Example:
        /// C:\clips\My Clip.MOV with targetEx ".mp4" gives 32 hex digits plus ".mp4"; with targetEx
        /// null it ends in ".MOV", case kept.
        /// </summary>
        public static string GetValidFileName(string sourceFile, string targetEx, bool isArchiveItem)
        {
            if (sourceFile == null)
                return null;

            if (File.Exists(sourceFile))
            {


                string fileName = Path.GetFileNameWithoutExtension(sourceFile);
                // Spaces become underscores before cutTargetFileName sees the name.
                string target = fileName.Replace(" ", "_");
                string ex = Path.GetExtension(sourceFile);

                target = cutTargetFileName(target, fileName, ex, targetEx);

                // Only the name part goes through FileNameReplacer; the extension is appended
                // afterwards, so its dot survives. An empty targetEx is used as is and leaves no
                // extension.
                target = FileNameReplacer(target) + (targetEx != null ? targetEx : ex);
                return target;
            }
            return null;
        }

        /// <summary>
        /// Gives the same name as the overload above; GetPath calls this one, passing the job's
        /// TotalLength by reference.
        /// </summary>
        public static string GetValidFileName(string sourceFile, string targetEx, bool isArchiveItem, ref long Length)
        {
            if (sourceFile == null)
                return null;

            if (File.Exists(sourceFile))
            {
                string fileName = Path.GetFileNameWithoutExtension(sourceFile);
                string ex = Path.GetExtension(sourceFile);
                string target = fileName;
                target = fileName.Replace(" ", "_");

                target = cutTargetFileName(target, fileName, ex, targetEx);

                target = FileNameReplacer(target) + (targetEx != null ? targetEx : ex);
                return target;
            }
            return null;
        }

        /// <summary>
        /// Renames a destination for a trimmed job. A null or empty path gives null; otherwise the
        /// result is a fresh guid name with the extension of formattedPath kept and its folder part
        /// dropped. Example: x\abc.mxf gives 32 hex digits plus ".mxf".
        /// </summary>
        public static string GetValidFileNameByIn_Out(CasTrimParamater param, string formattedPath)
        {
            if (string.IsNullOrEmpty(formattedPath))
                return null;

            string targetExtension = Path.GetExtension(formattedPath);

            string target = Path.GetFileNameWithoutExtension(formattedPath);

            string[] strArray = target.Split(' ');
            // param is read here for every non-empty path, so a null param throws
            // NullReferenceException.
            string trimIndex = param.MarkIn.ToString() + param.MarkOut.ToString();
            string name = "";

            Guid g = Guid.NewGuid();
            string shortGuid = g.ToString();
            shortGuid = shortGuid.Replace("-", "");

            bool quicktime = IsQuicktimeUnderstandableFormat(targetExtension);

            //QuickTime'a duyurulmasına gerek yok bu zamana kadar şakır şakır gidiyor.
            quicktime = true;

            if (quicktime)
            {
                name = shortGuid;
            }
            else if (strArray.Length > 3)
            {

                strArray.SetValue(trimIndex, 3);

                name = string.Join(" ", strArray);
            }
            else
            {

                bool addFlag = true;
                if (target.Length > shortGuid.Length)
                {
                    int index = target.LastIndexOf("-");
                    if (index + shortGuid.Length + 1 == target.Length)
                    {
                        string result = target.Substring(index + 1, shortGuid.Length);
                        name = target.Replace(result, shortGuid);
                        addFlag = false;
                    }
                }

                if (addFlag)
                {
                    name = shortGuid;
                }
            }


            formattedPath = FileNameReplacer(name) + targetExtension;

            return formattedPath;
        }

        /// <summary>
        /// Returns null for an empty path, otherwise a fresh guid name followed by transcodeExt as
        /// given. transcodeExt must carry its dot and must not be null, because
        /// IsQuicktimeUnderstandableFormat lowercases it.
        /// </summary>
        public static string GetValidFileNameByAddNewDateFromArchivePath(string formattedPath, string transcodeExt)
        {

            if (string.IsNullOrEmpty(formattedPath))
                return null;

            string target1 = formattedPath;

            string target = Path.GetFileNameWithoutExtension(formattedPath);

            string[] strArray = target.Split(' ');


            string name = "";

            DateTime now = DateTime.Now;



            // Day, month, year, hour, minute and second are written without zero padding:
            // underscores join the date parts and the time parts, with a dash between the two
            // groups.
            string date = now.Day.ToString() + "_" + now.Month.ToString() + "_" + now.Year.ToString() + "-" + now.Hour.ToString() + "_" + now.Minute.ToString() + "_" + now.Second.ToString();


            Guid g = Guid.NewGuid();
            string shortGuid = g.ToString();
            shortGuid = shortGuid.Replace("-", "");

            bool quicktime = IsQuicktimeUnderstandableFormat(transcodeExt);

            // Quicktime'a tanıtmaya gerek kalmadı.
            quicktime = true;

            if (quicktime)
            {
                name = shortGuid;
            }
            else if (strArray.Length > 3)
            {

                strArray.SetValue(date, 3);

                name = string.Join(" ", strArray);
            }
            else
            {

                bool addFlag = true;
                if (target.Length > shortGuid.Length)
                {
                    int index = target.LastIndexOf("-");
                    if (index + shortGuid.Length + 1 == target.Length)
                    {
                        string result = target.Substring(index + 1, shortGuid.Length);
                        name = target.Replace(result, shortGuid);
                        addFlag = false;
                    }
                }

                if (addFlag)
                {
                    name = shortGuid;
                }
            }


            formattedPath = FileNameReplacer(name) + transcodeExt;

            return formattedPath;
        }

        /// <summary>
        /// Keeps the file name, cleaned by FileNameReplacer, and swaps its extension for
        /// transcodeExt. Example: D:\arc\clip 01.v2.mov with ".mp4" gives "clip 01_v2.mp4", because
        /// the inner dot becomes an underscore and the folder is dropped.
        /// </summary>
        public static string GetValidFileNameFromArchivePath(string formattedPath, string transcodeExt)
        {

            if (string.IsNullOrEmpty(formattedPath))
                return null;

            string targetExtension = Path.GetExtension(formattedPath);

            string target = Path.GetFileNameWithoutExtension(formattedPath);

            string[] strArray = target.Split(' ');

            string name = string.Join(" ", strArray);

            formattedPath = FileNameReplacer(name) + transcodeExt;

            return formattedPath;
        }

        /// <summary>
        /// Returns the extension with its leading dot, an empty string when the name has none, and
        /// null for null or empty input.
        /// </summary>
        public static string GetRealExtension(string FileName)
        {
            if (string.IsNullOrEmpty(FileName))
                return null;

            return Path.GetExtension(FileName);
        }

        /// <summary>
        /// Returns the name without folder or extension, with a " #number" counter at the end.
        /// Example: "clip.mov" with 1 gives "clip #1", and "clip #2.mov" with 3 gives "clip #3". A
        /// name that is empty once its extension is removed gives null.
        /// </summary>
        public static string AddNumber(string FileName, string number)
        {
            if (FileName == null)
                return null;

            FileName = Path.GetFileNameWithoutExtension(FileName);

            if (FileName == null || FileName == "")
                return null;

            string[] strArray = FileName.Split(' ');

            string name = string.Empty;

            // A last word containing "#" anywhere is taken as the earlier counter and dropped, so
            // repeated calls replace the counter instead of stacking it.
            if (strArray[strArray.Length - 1].Contains("#"))
            {
                string[] temparray = new string[strArray.Length - 1];

                for (int i = 0; i < strArray.Length - 1; i++)
                    temparray[i] = strArray[i];

                // When the whole name is the counter word, as in "#2.mov", temparray is empty and
                // the result is " #3", with a leading space.
                name = string.Join(" ", temparray) + " #" + number;
            }
            else
            {
                name = string.Join(" ", strArray) + " #" + number;
            }
            return name;
        }

        public static string AddNumber(string FileName, int number)
        {
            // Formats the integer with ToString and uses the string overload.
            return AddNumber(FileName, number.ToString());
        }

        /// <summary>
        /// Keeps a path's leading part untouched and replaces characters in the rest that are not
        /// allowed in folder names. path must not be null.
        /// </summary>
        public static string FolderNameReplacer(string path)
        {
            string separator = "";
            string anons = "";
            string drivename = "";

            // The ftp check ignores case; the prefix kept is everything before the first "/" that
            // follows the "@".
            if (path.ToLower().StartsWith("ftp://"))
            {
                separator = "\\";
                // The path must hold an "@" with a "/" after it. With no "@", IndexOf returns -1
                // and the next IndexOf throws ArgumentOutOfRangeException; with no "/" after it,
                // Substring throws.
                int seperateIndex = path.IndexOf("@");
                seperateIndex = path.IndexOf("/", seperateIndex);
                anons = path.Substring(0, seperateIndex);
                drivename = path.Substring(seperateIndex, path.Length - seperateIndex);
            }
            else
            {
                // Other paths keep their first two characters, such as "C:" or the "\\" of a UNC
                // path, so they must be at least two long. After that, forward slashes become
                // underscores while backslashes stay.
                separator = "/";
                anons = path.Substring(0, 2);
                drivename = path.Substring(2, path.Length - 2);

            }


            // Example: C:\media\a:b*c gives C:\media\a-b_c, with the drive colon kept in the
            // prefix and the later colon turned into a dash.
            drivename = drivename.Replace(":", "-");
            drivename = drivename.Replace(separator, "_");
            drivename = drivename.Replace("*", "_");
            drivename = drivename.Replace("?", "_");
            drivename = drivename.Replace("<", "_");
            drivename = drivename.Replace(">", "_");
            drivename = drivename.Replace("|", "_");

            return anons + drivename;
        }

        /// <summary>
        /// Replaces dots, path and wildcard characters, and the Turkish letters listed with safe
        /// ASCII characters, lowercasing those letters. Example: "Çekim.1:2" gives "cekim_1-2". A
        /// null name throws NullReferenceException.
        /// </summary>
        public static string FileNameReplacer(string FileName)
        {
            FileName = FileName.Replace(".", "_");
            FileName = FileName.Replace(":", "-");
            FileName = FileName.Replace("\\", "_");
            FileName = FileName.Replace("/", "_");
            FileName = FileName.Replace("*", "_");
            FileName = FileName.Replace("?", "_");
            FileName = FileName.Replace("<", "_");
            FileName = FileName.Replace(">", "_");
            FileName = FileName.Replace("|", "_");
            FileName = FileName.Replace("Ç", "c");
            FileName = FileName.Replace("ç", "c");
            FileName = FileName.Replace("Ş", "s");
            FileName = FileName.Replace("ş", "s");
            FileName = FileName.Replace("Ğ", "g");
            FileName = FileName.Replace("ğ", "g");
            FileName = FileName.Replace("Ö", "o");
            FileName = FileName.Replace("ö", "o");
            FileName = FileName.Replace("Ü", "u");
            FileName = FileName.Replace("ü", "u");
            return FileName;
        }

        /// <summary>
        /// Builds the MPS package for a job and stores it on the job. When user is null,
        /// obj.OwnerProject.CurrentUser is read for the user ID and name, so it must then be set.
        /// </summary>
        public static void AddMPSPackageToJob(MPSMessageType type, CasArchiveJob Job, CasObject obj, CasObject sourceObj, MtsTranscodeProfile profile, CasUser user = null)
        {
            // PackageID is taken from the job's ID, so the package and the job share one ID.
            MPSPackage package = new MPSPackage(type);
            package.PackageID = Job.JobID;

            MPSProjectInfo projectInfo = new MPSProjectInfo(obj.OwnerProject);
            package.ParameterCollection.Add("SourceProjectInfo", projectInfo);
            package.ParameterCollection.Add("AssetType", obj.AssetType);
            package.ParameterCollection.Add("ObjectName", obj.ObjectName);
            package.ParameterCollection.Add("ObjectID", obj.GUID);
            package.ParameterCollection.Add("AssetID", obj.ObjectID);
            package.ParameterCollection.Add("SourceFilePath", obj.Metadata.GetFullPath());
            package.ParameterCollection.Add("TranscodeProfile", profile != null ? profile.ToXML(true) : null);
            package.ParameterCollection.Add("ToP2", (profile != null && profile.FormatCategory != null) ? profile.FormatCategory.StartsWith("P2.") : false);
            // Sequence data comes from sourceObj, while every other asset field comes from obj;
            // GetPackage passes the reference object as sourceObj.
            if (sourceObj != null && sourceObj.AssetType == CasObjectType.Sequence)
            {
                int sequenceStartIndex = sourceObj.Metadata.GetInt(MtsMetadataField.SequenceStartIndex);
                int sequenceFileCount = sourceObj.Metadata.GetInt(MtsMetadataField.SequenceFileCount);
                double sequenceSourceFrameRate = sourceObj.Metadata.GetDouble(MtsMetadataField.SequenceSourceFrameRate);
                // A missing or non-positive frame rate falls back to 24.
                if (sequenceSourceFrameRate <= 0)
                    sequenceSourceFrameRate = 24;
                package.ParameterCollection.Add("SequenceStartIndex", sequenceStartIndex);
                package.ParameterCollection.Add("SequenceFileCount", sequenceFileCount);
                package.ParameterCollection.Add("SequenceSourceFrameRate", sequenceSourceFrameRate);
            }
            package.ParameterCollection.Add("UserID", (user == null) ? obj.OwnerProject.CurrentUser.UserID : user.UserID);
            package.ParameterCollection.Add("UserName", (user == null) ? obj.OwnerProject.CurrentUser.Username : user.Username);

            // This replaces any MpsPackage the job had. GetTrim later adds SourceIn and SourceOut
            // to this same parameter collection.
            Job.MpsPackage = package;
        }

        /// <summary>
        /// Resolves the job's source, destination and proxy paths, returning 0 on success and 1
        /// when there is no path or the source file is missing.
        /// </summary>
        public static int GetPath(CasArchiveJob Job, CasObject obj)
        {

            string path = string.Empty;
            // GetOneOfPath fills path by reference; an empty result returns 1 before the job is
            // touched.
            obj.Metadata.GetOneOfPath(ref path);

            if (string.IsNullOrEmpty(path))
                return 1;


            if (CASUNC.IsNetworkPath(path))
            {
                string netName = CasArchiveServerManager.GetNetNameFromUNC(path);


                // A share name ending in "$" makes the job use the object's local path instead of
                // the network path.
                if (netName != null && netName.EndsWith("$"))
                {
                    path = obj.Metadata.GetFullLocalPath();
                }
            }

            // A path ending in a separator has an empty file name, so the object name is appended:
            // "D:\media\" and "clip.mov" give "D:\media\clip.mov".
            if (Path.GetFileName(path) == "")
                Job.ArchiveSourcePath = path + obj.ObjectName;
            else
                Job.ArchiveSourcePath = path;


            // (bool?)obj.Tag is true only when Tag holds a boxed true; null or false give false,
            // and a non-bool Tag throws InvalidCastException. TranscodeEx sets the destination
            // extension, which is why GetPackage fills it first.
            Job.DestinationPath = GetValidFileName(Job.ArchiveSourcePath, Job.TranscodeEx, ((bool?)obj.Tag == true ? true : false), ref Job.TotalLength);

            // GetValidFileName returns null when ArchiveSourcePath names no existing file, so a
            // missing source ends here with 1.
            if (Job.DestinationPath == null)
                return 1;




            if (Job.ArcProxy)
            {
                // With a proxy transcode extension, the proxy is made from the main source file.
                // ArchiveProxyPath therefore points at the source, and its destination is named
                // from path.
                if (!string.IsNullOrEmpty(Job.ProxyTranscodeEx))
                {
                    Job.ArchiveProxyPath = Job.ArchiveSourcePath;
                    Job.ProxyDestinationPath = GetValidFileName(path, Job.ProxyTranscodeEx, ((bool?)obj.Tag == true ? true : false));
                }
                else
                {
                    // Otherwise a proxy path is read from metadata. When it is empty, ArcProxy is
                    // switched off for the rest of the job, including the disk choice in
                    // GetPackage.
                    string proxyPath = obj.Metadata.GetString(MtsMetadataField.ProxyPath);
                    if (string.IsNullOrEmpty(proxyPath))
                    {
                        Job.ArcProxy = false;
                    }
                    else
                    {
                        Job.ArchiveProxyPath = proxyPath;
                        // ProxyTranscodeEx is null or empty on this branch. A null value keeps the
                        // proxy's own extension, while an empty one leaves the name with no
                        // extension.
                        Job.ProxyDestinationPath = GetValidFileName(Job.ArchiveProxyPath, Job.ProxyTranscodeEx, ((bool?)obj.Tag == true ? true : false));
                    }
                }
            }
            else
            {
                // When the proxy is not archived, its metadata is removed from the object.
                CasObject.RemoveProxyMetadata(obj, false);
            }

            Job.DestinationPath = Job.DestinationPath;
            Job.ProxyDestinationPath = Job.ProxyDestinationPath;
            // FormerPath keeps the source path as resolved above.
            Job.FormerPath = Job.ArchiveSourcePath;

            return 0;
        }

        /// <summary>
        /// Fills the job's trim parameters from the object's marks. It must run after GetPath,
        /// whose destination names it replaces, and after AddMPSPackageToJob if the positions are
        /// to reach the MPS package.
        /// </summary>
        public static void GetTrim(CasArchiveJob Job, CasObject obj)
        {
            CasTimeCode masIn = null;
            CasTimeCode masOut = null;
            CasTrimParamater trimParam = new CasTrimParamater();
            CasTrimParamater trimProxyParam = new CasTrimParamater();


            // Trim modes other than these two leave both timecodes null, and the method then
            // changes nothing.
            if (Job.Trim == MtsTrimMode.MarkInOut)
            {
                masIn = obj.Metadata.GetTimeCode(MtsMetadataField.MarkIn);
                masOut = obj.Metadata.GetTimeCode(MtsMetadataField.MarkOut);
            }
            else if (Job.Trim == MtsTrimMode.MasterInOut)
            {
                masIn = obj.Metadata.GetTimeCode(MtsMetadataField.MasterIn);
                masOut = obj.Metadata.GetTimeCode(MtsMetadataField.MasterOut);
            }

            if (masIn != null && masOut != null)
            {
                // A range that starts at frame 0 and ends at the clip's duration covers the whole
                // clip. Unless LowResCheck is set, the job is then switched to NoTrim and no trim
                // parameters are stored. Example: duration 1500, in 0, out 1500 gives NoTrim; out
                // 1499 keeps the trim.
                if (masIn.TotalFrames == 0)
                {
                    CasTimeCode duration = obj.Metadata.GetTimeCode(MtsMetadataField.Duration);
                    bool lowResCheck = obj.Metadata.GetBool(MtsMetadataField.LowResCheck);
                    if (duration.TotalFrames == masOut.TotalFrames && lowResCheck == false)
                    {
                        Job.Trim = MtsTrimMode.NoTrim;
                        return;
                    }
                }
                trimParam.MarkIn = masIn;
                trimParam.MarkOut = masOut;
                // Main and proxy share the marks but take their frame rates from separate metadata
                // fields.
                trimParam.FrameRate = obj.Metadata.GetDouble(MtsMetadataField.BBXSourceFrameRate);

                trimProxyParam.MarkIn = masIn;
                trimProxyParam.MarkOut = masOut;
                trimProxyParam.FrameRate = obj.Metadata.GetDouble(MtsMetadataField.BBXProxyFrameRate);

                // Both destinations get a fresh guid name with their extensions kept. The proxy
                // rename also uses trimParam, and a null ProxyDestinationPath stays null.
                Job.DestinationPath = GetValidFileNameByIn_Out(trimParam, Job.DestinationPath);
                Job.ProxyDestinationPath = GetValidFileNameByIn_Out(trimParam, Job.ProxyDestinationPath);

                trimParam.SourcePath = Job.ArchiveSourcePath;
                trimParam.DestinationPath = Job.DestinationPath;

                trimProxyParam.SourcePath = Job.ArchiveProxyPath;
                trimProxyParam.DestinationPath = Job.ProxyDestinationPath;



                // Extensions are read from the final paths; Path.GetExtension returns null for a
                // null path.
                trimParam.DestExtension = Path.GetExtension(trimParam.DestinationPath);
                trimParam.SrcExtension = Path.GetExtension(trimParam.SourcePath);


                trimProxyParam.DestExtension = Path.GetExtension(trimProxyParam.DestinationPath);
                trimProxyParam.SrcExtension = Path.GetExtension(trimProxyParam.SourcePath);


                // Only a job that got an MPS package in GetPackage carries the mark positions into
                // it.
                if (Job.MpsPackage != null && Job.MpsPackage.ParameterCollection != null)
                {
                    Job.MpsPackage.ParameterCollection.Add("SourceIn", masIn.Position);
                    Job.MpsPackage.ParameterCollection.Add("SourceOut", masOut.Position);
                }


                // Both parameter sets describe the same source and proxy formats; they differ only
                // in paths, frame rates and extensions.
                trimParam.SourceAssetType = obj.AssetType;
                trimParam.SourceAssetFormat = obj.AssetFormat;
                trimParam.ProxyAssetFormat = CasObject.GetProxyAssetFormat(obj);
                trimParam.ProxyAssetType = CasObject.GetProxyAssetType(obj);




                trimProxyParam.SourceAssetFormat = obj.AssetFormat;
                trimProxyParam.SourceAssetType = obj.AssetType;
                trimProxyParam.ProxyAssetFormat = CasObject.GetProxyAssetFormat(obj);
                trimProxyParam.ProxyAssetType = CasObject.GetProxyAssetType(obj);


                // These are stored last, and GetPackage passes job.TrimParam to AlreadyArchived.
                Job.TrimParam = trimParam;
                Job.ProxyTrimParam = trimProxyParam;
            }
        }

        #endregion
    }
}
