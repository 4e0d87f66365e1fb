/*
 * Turns a transcode request for a media object into work for an MPS, an archive server or the
 * local image transcoder. Transcode first checks the user's rights against the bin the result will
 * land in and picks an MPS when none is named. It then branches: timelines become one timeline
 * package, basic-project audio, video and sequences become an MPS package, basic-project images
 * are transcoded locally, and other projects' objects become an archive job sent to the server
 * owning the disk. Collections run on a background thread, either one Transcode per object or one
 * playlist package. The package builders also write target folders and creation options back into
 * the shared settings object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Servers;
using Elnenor.Servers.MPS;
using Elnenor.Library.Timeline;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Elnenor.MAM.UI;
using Elnenor.MAM.Services;
using Elnenor.Win32.Network;
using Elnenor.Utility;
using Elnenor.StorageManagement;
using MI2Settings;
using Elnenor.Library.Playlist;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// Holds no per-instance state; its only fields are the four static message strings at the
    /// bottom, which every thread running a transcode reads.
    /// </summary>
    public class TranscodeHelper
    {
        /// <summary>
        /// Fills the static message strings from the language tables. Until this runs they are
        /// null, and the paths that pass them to string.Format would throw ArgumentNullException,
        /// so it has to be called before any transcode that can hit a missing disk, server or MPS.
        /// </summary>
        public static void LoadLanguageText()
        {
            // The MPS text is shown as it is, while the disk text is later passed through
            // string.Format with the object name.
            m_langMsgNoMPSFound = CasLang.GetStatement("CasMasError", CasMasError.MPSNotFound.ToString());
            m_langMsgNoDisk = CasLang.GetStatement("InfoMessage", InfoMessage.NoValidDisk.ToString());
            // Formatted later with the disk name; the server-disconnected text below is formatted
            // with the server name.
            m_langMsgSourceDiskNotActive = CasLang.GetStatement("CasArchiveProject", "DiskNotActive");
            m_langMsgServerDisconnected = CasLang.GetStatement("CasArchiveProject", "ServerDisconnected");
        }

        /// <summary>
        /// Overload that never forces a new MPS choice and ignores the bool result of the
        /// three-argument Transcode.
        /// </summary>
        public static void Transcode(CasObject curObj, MtsTranscodeSettings settings)
        {
            Transcode(curObj, settings, false);
        }

        /// <summary>
        /// A false result tells the caller to try again later. It comes from missing rights, from
        /// no MPS where one is needed, from a failed MPS send or local image transcode, and from
        /// every return of the archive branch.
        /// </summary>
        public static bool Transcode(CasObject _curObj, MtsTranscodeSettings settings, bool reSelectMPS)
        {
            // The target bin is used only when DifferentTargetBin is set and a bin is given; with
            // DifferentTargetBin true but TargetBin null, the object's own parent is used instead.
            CasObject resultBin = settings.DifferentTargetBin && settings.TargetBin != null ? settings.TargetBin : _curObj.ParentObject;
            // Rights are checked before any MPS is chosen, so a denied request never reaches MPS
            // selection.
            if (!CheckSecurityForTranscode(_curObj, resultBin, settings))
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("<TranscodeHelper>(Transcode) Security error. Object:" + _curObj.ObjectName);        
                return false; // will try later
            }

            // A fresh pick is forced when reSelectMPS is set, as automation does per job, or when
            // no name was given. The chosen name is written back into settings, so later objects
            // sharing the same settings object reuse it unless they reselect.
            if (reSelectMPS || string.IsNullOrEmpty(settings.MPSName))
            {
                settings.MPSName = MPSHelper.SelectMPSForTranscode(_curObj.OwnerProject, true);
            }

            // With no MPS, only an image outside an ARCHIVE project goes on, because it takes the
            // local TranscodeLocally path; every other object returns false for a later retry.
            if (string.IsNullOrEmpty(settings.MPSName) )
            {
                if (_curObj.AssetType != CasObjectType.Image || _curObj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("<TranscodeHelper>(Transcode) No mps! Object:" + _curObj.ObjectName);
                    return false; // try later
                }
            }

            // Timelines are tested by ObjectType before the project type, so a timeline in any
            // project goes to the MPS as one timeline package built against the timeline's own
            // parent rather than resultBin. The result is whether SendMPSCommand succeeded.
            if (_curObj.ObjectType == CasObjectType.Timeline)
                return ServiceLocator.GetService<IApplicationInformer>().SendMPSCommand(settings.MPSName, new CasCommand(CasCommandTypes.TRANSCODE, CreateMPSTimelinePackage((MtsTimeline)_curObj, _curObj.ParentObject, settings).ToByteArray()));

            else if (_curObj.OwnerProject.ProjectType == CasProjectType.BASIC)
            {
                // A failed send of audio, video or a sequence (a package without PackageID) or a
                // failed local image transcode turns the result false, so the job is tried later.
                bool retVal = true;
                
                // Audio, video and sequences need the MPS. SendToMPS clears PackageID when the
                // send fails, which is how failure is read here. Asset types that match neither
                // branch leave retVal true.
                if (_curObj.AssetType == CasObjectType.Audio || _curObj.AssetType == CasObjectType.Video || _curObj.AssetType == CasObjectType.Sequence)
                {
                    retVal = SendToMPS(_curObj, _curObj.ParentObject, settings).PackageID != null;
                }
                else if (_curObj.AssetType == CasObjectType.Image)
                {
                    retVal = TranscodeLocally(_curObj, _curObj.ParentObject, settings);
                }

                // A project without a current user logs the action with a null user ID.
                string userID = _curObj.OwnerProject.CurrentUser != null ? _curObj.OwnerProject.CurrentUser.UserID : null;
                // The action is logged whatever retVal is: as a proxy creation when either proxy
                // flag is set, otherwise as a transcode noting the creation mode and the
                // delete-source flag.
                if (settings.ForProxy || settings.ForWebProxy)
                    _curObj.OwnerProject.Database.AddAction(CasActionGroup.Video, _curObj.ObjectName, CasActionType.ProxyCreate, "MPS Name: " + settings.MPSName, _curObj.ObjectID, userID);
                else
                    _curObj.OwnerProject.Database.AddAction(CasActionGroup.Video, _curObj.ObjectName, CasActionType.Transcode, settings.AssetCreation.ToString() + " Delete Source File: " + settings.DeleteSourceFile.ToString(), _curObj.ObjectID, userID);

                return retVal;
            }
            else
            {
                // Archive-project objects go to the bin the rights were checked on above.
                return SendToArchiveServer(_curObj, resultBin, settings);
            }
        }

        /// <summary>
        /// Collection overload: it always hands off to a background thread and returns at once, so
        /// the caller gets no result.
        /// </summary>
        public static void Transcode(CasObjectCollection coll, MtsTranscodeSettings settings, bool reSelectMPS)
        {
            TranscodeInThread(coll, settings, reSelectMPS);
        }

        /// <summary>
        /// A background thread does not keep the process alive. The three arguments are packed into
        /// an object array whose order TranscodeThreader unpacks by position.
        /// </summary>
        public static void TranscodeInThread(CasObjectCollection coll, MtsTranscodeSettings settings, bool reSelectMPS)
        {
            Thread t = new Thread(TranscodeThreader);
            t.Name = "Transcode Sender";
            t.IsBackground = true;
            t.Start(new object[]  {coll, settings, reSelectMPS});
        }        

        /// <summary>
        /// Thread entry point. The casts must match the array built in TranscodeInThread:
        /// collection, settings, then reSelectMPS; any other shape throws InvalidCastException.
        /// </summary>
        public static void TranscodeThreader(object List)
        {
            object[] listArr = (object[])List;
            CasObjectCollection coll = (CasObjectCollection)listArr[0];
            MtsTranscodeSettings settings = (MtsTranscodeSettings)listArr[1];
            bool reSelectMPS = (bool)listArr[2];

            // A playlist is sent as one package covering the whole collection to the MPS named in
            // settings, without MPS selection or a rights check, and the per-object loop is
            // skipped.
            if (settings.IsPlaylist)
            {
                ServiceLocator.GetService<IApplicationInformer>().SendMPSCommand(settings.MPSName, new CasCommand(CasCommandTypes.TRANSCODE, CreateMPSPlaylistPackage(coll, settings.TargetBin, settings).ToByteArray()));
                return;
            }
            
            // Objects are transcoded one at a time in collection order with the same settings
            // object, so values one call writes into settings, such as the selected MPS name or
            // the target folders, are what the next call starts from.
            for (int i = 0; i < coll.Count; i++)
            {
                Transcode(coll[i], settings, reSelectMPS);
            }
        }

        /// <summary>
        /// True for any object in an ARCHIVE project, and for audio, video or a sequence elsewhere.
        /// A basic-project image returns false, which matches the local image path in Transcode.
        /// </summary>
        internal static bool CheckIfMPSNeeded(CasObject obj)
        {
            if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE || obj.AssetType == CasObjectType.Audio || obj.AssetType == CasObjectType.Video || obj.AssetType == CasObjectType.Sequence)
            {
                return true;                
            }

            return false;
        }
        
        /// <summary>
        /// Collection form: stops at the first object that needs an MPS. Unlike the single-object
        /// check it also counts timelines and playlists by ObjectType. An empty collection returns
        /// false.
        /// </summary>
        internal static bool CheckIfMPSNeeded(CasObjectCollection coll)
        {
            for (int i = 0; i < coll.Count; i++)
            {
                CasObject obj = coll[i];

                if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE || obj.AssetType == CasObjectType.Audio || obj.AssetType == CasObjectType.Video 
                    || obj.AssetType == CasObjectType.Sequence || obj.ObjectType == CasObjectType.Timeline || obj.ObjectType == CasObjectType.Playlist)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Authenticate results below 1 count as denied. Proxy requests need Update on the object
        /// whatever the creation mode. Otherwise the mode decides: DoNotTranscodeAndDoNotCreate
        /// needs nothing, CreateNew and Attach need Create on the parent bin, ChangeSource needs
        /// Update and, when the source is deleted, Delete as well. Any other mode is refused.
        /// </summary>
        internal static bool CheckSecurityForTranscode(CasObject obj, CasObject parentObj, MtsTranscodeSettings settings)
        {
            if (settings.ForProxy)
            {
                CasAuthenticateParam param = new CasAuthenticateParam(obj, CasPermissionType.Update, settings.Silent, false, true);

                if (obj.OwnerProject.Authenticate(param) < 1)
                    return false;
                else
                    return true;
            }

            if (settings.AssetCreation == AssetCreationMode.DoNotTranscodeAndDoNotCreate)
                return true;

            if (settings.AssetCreation == AssetCreationMode.CreateNew || settings.AssetCreation == AssetCreationMode.Attach)
            {
                // The permission is asked for on the bin the new asset lands in, though it is
                // authenticated through the object's own project.
                CasAuthenticateParam param = new CasAuthenticateParam(parentObj, CasPermissionType.Create, settings.Silent, false, true);

                if (obj.OwnerProject.Authenticate(param) < 1)
                    return false;
                else
                    return true;
            }

            if (settings.AssetCreation == AssetCreationMode.ChangeSource)
            {
                bool retVal = true;
                // Both checks run even when the first one fails; the same param object is reused
                // for the Delete check with only its permission type changed.
                CasAuthenticateParam param = new CasAuthenticateParam(obj, CasPermissionType.Update, settings.Silent, false, true);

                if (obj.OwnerProject.Authenticate(param) < 1)
                    retVal = false;

                if (settings.DeleteSourceFile)
                {
                    param.permissionType = CasPermissionType.Delete;

                    if (obj.OwnerProject.Authenticate(param) < 1)
                        retVal = false;
                }

                return retVal;
            }

            return false;
        }

        /// <summary>
        /// Builds the package, wraps it in a TRANSCODE command and sends it to settings.MPSName.
        /// The package is returned either way; a null PackageID marks a failed send, which
        /// Transcode reads as retry-later.
        /// </summary>
        internal static MPSPackage SendToMPS(CasObject obj, CasObject parentObj, MtsTranscodeSettings settings)
        {
            MPSPackage package = CreateMPSPackage(obj, parentObj, settings);
            CasCommand command = new CasCommand(CasCommandTypes.TRANSCODE, package.ToByteArray());

            if (!ServiceLocator.GetService<IApplicationInformer>().SendMPSCommand(settings.MPSName, command))
            {
                package.PackageID = null;
            }

            return package;
        }

        /// <summary>
        /// Variant for a package built elsewhere: the same send, but it reports failure both as
        /// false and by clearing the package's PackageID, so callers holding the package see it
        /// too.
        /// </summary>
        internal static bool SendToMPS(MPSPackage pack, MtsTranscodeSettings settings)
        {
            CasCommand command = new CasCommand(CasCommandTypes.TRANSCODE, pack.ToByteArray());

            if (!ServiceLocator.GetService<IApplicationInformer>().SendMPSCommand(settings.MPSName, command))
            {
                pack.PackageID = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns an archive package that SendToArchiveServer filled as a transcode into a proxy or
        /// web-proxy job. The transcode profile is moved into the matching proxy slot and then
        /// cleared, and the extension moves to ProxyTranscodeEx. Returns false only when no MPS can
        /// be found.
        /// </summary>
        private static bool SetProxy(CasObject objTobeArchived, CasArchivePackage package, MtsTranscodeSettings settings)
        {
            // The overlay follows the asset type and audio gets none; the same split is repeated
            // below for normal proxies.
            if (settings.ForWebProxy)
            {
                if (objTobeArchived.AssetType == CasObjectType.Video)
                    package.Job.WebProxyOverlay = settings.OverlayPreset;
                else if (objTobeArchived.AssetType == CasObjectType.Sequence)
                    package.Job.WebProxyOverlay = settings.SequenceOverlayPreset;
                else if (objTobeArchived.AssetType == CasObjectType.Image)
                    package.Job.WebProxyOverlay = settings.ImageOverlayPreset;

                package.Job.WebProxyProfile = package.Job.TranscodeProfile;

            } else
            {
                if (objTobeArchived.AssetType == CasObjectType.Video)
                    package.Job.ProxyOverlay = settings.OverlayPreset;
                else if (objTobeArchived.AssetType == CasObjectType.Sequence)
                    package.Job.ProxyOverlay = settings.SequenceOverlayPreset;
                else if (objTobeArchived.AssetType == CasObjectType.Image)
                    package.Job.ProxyOverlay = settings.ImageOverlayPreset;

                package.Job.ProxyProfile = package.Job.TranscodeProfile;
            }

            package.Job.TranscodeProfile = null;
            package.Job.ProxyTranscodeEx = package.Job.TranscodeEx;

            // The job's ProxyProfile as it stands at this point is passed in, with the object
            // given as both object arguments. The expiry parameters further down are added to
            // Job.MpsPackage, so they follow this call.
            MtsArchiveHelper.AddMPSPackageToJob(MPSMessageType.CreateProxy, package.Job, objTobeArchived, objTobeArchived, package.Job.ProxyProfile, null);

            package.Job.MpsIP = MPSHelper.SelectMPSForTranscode(objTobeArchived.OwnerProject, true);

            // The MPS is always reselected in this path and settings.MPSName is not consulted.
            // With none found the user is told and nothing is sent.
            if (package.Job.MpsIP == null)
            {
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(m_langMsgNoMPSFound);
                return false;
            }

            // At most one expiry parameter is added: a fixed date or a wait duration, depending on
            // the expiration type; any other type adds neither.
            if (settings.MPSJobExpirationType == JobExpirationType.Date)
                package.Job.MpsPackage.ParameterCollection.Add("JobExpireDate", settings.MPSJobExpireDate);
            else if (settings.MPSJobExpirationType == JobExpirationType.WaitDuration)
                package.Job.MpsPackage.ParameterCollection.Add("JobExpireDuration", settings.MPSJobExpireDuration);
            
            // The last argument is false only when the primary source is on tape and an offline
            // proxy was asked for. Example: a source on tape with OfflineProxy true gives false; a
            // source on disk gives true regardless of OfflineProxy.
            if (settings.ForWebProxy)
                objTobeArchived.OwnerProject.ArchiveProject.SendWebProxyPackage(objTobeArchived, null, package, !objTobeArchived.IsPrimarySourceOnTape() || !settings.OfflineProxy);
            else
                objTobeArchived.OwnerProject.ArchiveProject.SendProxyPackage(objTobeArchived, null, package, !objTobeArchived.IsPrimarySourceOnTape() || !settings.OfflineProxy);

            string userID = objTobeArchived.OwnerProject.CurrentUser != null ? objTobeArchived.OwnerProject.CurrentUser.UserID : null;
            // The MPS recorded in the action is the one picked above, not settings.MPSName.
            objTobeArchived.OwnerProject.Database.AddAction(CasActionGroup.Video, objTobeArchived.ObjectName, CasActionType.ProxyCreate, "MPS Name: " + package.Job.MpsIP, objTobeArchived.ObjectID, userID);

            return true;            
        }
        
        /// <summary>
        /// Turns the archive package into an attach job: the transcoded file is written on the
        /// object's archive disk and attached to the existing object, which stays as it is. It
        /// returns false on a missing profile, disk or MPS, and also after the command has been
        /// sent.
        /// </summary>
        private static bool Attach(CasObject obj, CasArchivePackage package, MtsTranscodeSettings settings)
        {
            // Nothing is done without a transcode profile, since the display name and the
            // attachment tag below are built from it.
            if (package.Job.TranscodeProfile == null)
                return false;

            if (obj.AssetType == CasObjectType.Video)
                package.Job.TranscodeOverlay = settings.OverlayPreset;
            else if (obj.AssetType == CasObjectType.Sequence)
                package.Job.TranscodeOverlay = settings.SequenceOverlayPreset;
            else if (obj.AssetType == CasObjectType.Image)
                package.Job.TranscodeOverlay = settings.ImageOverlayPreset;

            package.Job.Transcode = true;
            package.Job.ArcFile = true;            

            string orgPath = null;
            // orgPath is whichever path GetOneOfPath writes into it; it serves both as the archive
            // source path and as the base of the date-named destination below.
            obj.Metadata.GetOneOfPath(ref orgPath);
            package.Job.ArchiveSourcePath = orgPath;
                   
            MtsDisk disk = null;

            // The disk is looked up for the object itself; its owner server is where the job is
            // sent at the end.
            disk = obj.OwnerProject.ArchiveProject.GetArchiveDisk(obj, false);

            if (disk == null)
            {
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(m_langMsgNoDisk, obj.ObjectName));
                return false;
            }
                                    
            package.Job.TranscodeEx = MtsMediaFileOperations.GetTranscodeExtension(package.Job.TranscodeProfile);
            package.Job.DestinationPath = MtsArchiveHelper.GetValidFileNameByAddNewDateFromArchivePath(orgPath, package.Job.TranscodeEx);            
            package.Job.CanDelete = false;
            package.Job.UpdateFileSizeParam = 3;

            // AddMPSPackageToJob gets the object as both arguments, because attaching leaves the
            // object in place. The expiry and creation-mode parameters that follow go onto
            // Job.MpsPackage, so they come after this call.
            MtsArchiveHelper.AddMPSPackageToJob(MPSMessageType.Transcode, package.Job, obj, obj, package.Job.TranscodeProfile, null);

            if (settings.MPSJobExpirationType == JobExpirationType.Date)
                package.Job.MpsPackage.ParameterCollection.Add("JobExpireDate", settings.MPSJobExpireDate);
            else if (settings.MPSJobExpirationType == JobExpirationType.WaitDuration)
                package.Job.MpsPackage.ParameterCollection.Add("JobExpireDuration", settings.MPSJobExpireDuration);

            package.Job.MpsPackage.ParameterCollection.Add("AssetCreationMode", AssetCreationMode.Attach);
            
            // A named MPS is taken as given; only an empty name triggers a fresh selection.
            if (string.IsNullOrEmpty(settings.MPSName))
                package.Job.MpsIP = MPSHelper.SelectMPSForTranscode(obj.OwnerProject, true);
            else
                package.Job.MpsIP = settings.MPSName;

            if (package.Job.MpsIP == null)
            {
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(m_langMsgNoMPSFound);
                return false;
            }

            if (settings.OverlayPreset != null)
            {
                package.Job.MpsPackage.ParameterCollection.Add("OverlayPreset", settings.OverlayPreset.ToXML());         
            }
            
            package.Job.DiskSerialNumber = disk.SerialNumber;
            package.Job.ParentObjectGUID = obj.ParentObject.GUID;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Job.CurrentUserID = obj.OwnerProject.CurrentUser.UserID;
            package.Job.CurrentUserName = obj.OwnerProject.CurrentUser.Username;
            package.Job.CurrentWindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
            
            package.Job.ObjectType = obj.ObjectType;
            package.Job.AssetType = obj.AssetType;
            package.Type = CasArchiveCommand.Archive;
            package.Job.Name = obj.ObjectName;
            package.Job.JobDisplayName = obj.ObjectName + " (" + package.Job.TranscodeProfile.GetDisplayName() + ")";

            package.Job.TranscodeAsAttach = true;

            // The attachment tag joins the profile name and, when an overlay is set, its name with
            // a hyphen. Example: profile "Web" with overlay "Logo" gives "Web-Logo", and without
            // an overlay just "Web".
            string key = package.Job.TranscodeProfile.Name;
            if (package.Job.TranscodeOverlay != null)
                key += "-" + package.Job.TranscodeOverlay.Name;

            package.Job.AttachmentTag = key;

            // A remote connection sets DoNotReplaceIP; a local or missing connection parameter
            // leaves the package's own value.
            CasNetConnParam param = obj.OwnerProject.ArchiveProject.GetConnectionParam(obj);
            
            if (param != null && param.IsRemote)
            {
                package.Job.DoNotReplaceIP = true;   // also pass if it's a remote server
            }                       

            package.Job.DoNotConvertIPFrom = obj.OwnerProject.ProjectInfo.GetBooleanValue("DonotConvertUNCPathsToIPForm", false);            
            // The attachment is named after settings.AssetName when one is given, otherwise after
            // the object.
            if (!String.IsNullOrEmpty(settings.AssetName))
            {
                package.Job.AttachmentName = settings.AssetName;
            }
            else
            {
                package.Job.AttachmentName = obj.ObjectName;
            }
            
            // The action text names the creation mode and the first profile set among video, image
            // and audio. Example: Attach with a video profile X of system type Y gives "Attach
            // Transcode Profile:X (Y)".
            string actionStr = "";

            actionStr = string.Format("{0} Transcode Profile:", settings.AssetCreation);

            if (settings.VideoProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.VideoProfile.Name, settings.VideoProfile.SystemType);
            }
            else if (settings.ImageProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.ImageProfile.Name, settings.ImageProfile.SystemType);
            }
            else if (settings.AudioProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.AudioProfile.Name, settings.AudioProfile.SystemType);
            }
            
            // Logged with a null user ID, unlike the proxy path.
            obj.OwnerProject.Database.AddAction(CasActionGroup.Video, obj.ObjectName, CasActionType.Transcode, actionStr, obj.ObjectID, null);

            package.Job.ObjectID = obj.ObjectID;
            package.Job.ObjectGUID = obj.GUID;

            // send to server
            CasCommand cmd = new CasCommand(CasCommandTypes.MISC_DATA, package.ToByteArray());

            // The job goes as MISC_DATA to the connection of the server owning the disk chosen
            // above, not to the MPS; the method then returns false as on its early exits.
            obj.OwnerProject.Talker.Send(disk.OwnerServer.OwnerConnection, cmd);
            return false;
        }

        /// <summary>
        /// Runs DoTranscodeAutomation on a thread-pool thread through the delegate's BeginInvoke
        /// and returns at once; no callback or state object is passed.
        /// </summary>
        public static void DoTranscodeAutomationDelegate(CasObject _obj, bool checkAttachments)
        {
            Action<CasObject, bool> aDelegate = new Action<CasObject, bool>(TranscodeHelper.DoTranscodeAutomation);

            aDelegate.BeginInvoke(_obj, checkAttachments, null, null);
        }

        /// <summary>
        /// Starts each automatic transcode still missing for an object. It returns for a null
        /// object or when ShouldArchive(true) is true, makes sure parent, options, metadata and
        /// optionally attachments are loaded, then sends one Transcode per missing preset with a
        /// fresh, silent settings object.
        /// </summary>
        public static void DoTranscodeAutomation(CasObject _obj, bool checkAttachments)
        {
            if (_obj == null) return;

            if (_obj.ShouldArchive(true)) return;

            // The parent is loaded on demand because its options decide below whether results are
            // attached or created as new assets.
            if (_obj.ParentObject == null)
                _obj.LoadParent();

            _obj.ParentObject.LoadAllOptions(true);

            MtsProjectAssetCreationParam parentOptions = null;

            // Archive projects keep these options in ArchiveSettings, other projects in
            // LibraryOptions.
            if (_obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                parentOptions = _obj.ParentObject.ArchiveSettings;
            else
                parentOptions = _obj.ParentObject.LibraryOptions;

            _obj.LoadMetadata();
            
            // Attachments are loaded only when asked for, before the missing presets are worked
            // out.
            if (checkAttachments)
            {
                _obj.LoadAttachments();
            }

            MtsTranscodeSettings transcodeSettings = new MtsTranscodeSettings();
            List<MtsTranscodeAutomationParam> transcodeAutomationParamList = MtsTranscodeAutomationHelper.LoadPresets(_obj.OwnerProject);
            transcodeAutomationParamList = MtsTranscodeAutomationHelper.GetMissingList(_obj, null);

            // A null list ends the run; an empty one just skips the loop.
            if (transcodeAutomationParamList == null) return;

            foreach (MtsTranscodeAutomationParam transcodeAutomationParam in transcodeAutomationParamList)
            {
                // A 200 ms pause before each job spaces out the sends.
                Thread.Sleep(200);

                // Each preset gets new settings, so nothing written during the previous Transcode,
                // such as the MPS name or target folders, carries over. Silent makes
                // CreateMPSPackage take the creation mode and folders from the library options.
                transcodeSettings = new MtsTranscodeSettings();
                transcodeSettings.FromBatchTranscode = true;
                transcodeSettings.Silent = true;
                transcodeSettings.AssetName = transcodeAutomationParam.Name;
                // The parent's batch transcode type picks the mode: Attach when it is Attach,
                // otherwise CreateNew.
                transcodeSettings.ForAttachment = (parentOptions.BatchTranscodeType == MtsBatchTranscodeType.Attach);

                if (!transcodeSettings.ForAttachment) transcodeSettings.AssetCreation = AssetCreationMode.CreateNew;
                else transcodeSettings.AssetCreation = AssetCreationMode.Attach;

                MtsTranscodeProfile profile = null;
                MtsOverlaySettings overlayPreset = null;

                // The profile comes from the preset's slot for the object's asset type. Audio has
                // no overlay, and other asset types leave profile null, so that preset is skipped.
                if (_obj.AssetType == CasObjectType.Image)
                {
                    profile = MtsTranscodeProfile.FromXML(transcodeAutomationParam.ImageProfile);
                    overlayPreset = MI2Settings.MtsOverlaySettings.FromXML(transcodeAutomationParam.Overlay);
                    // The overlay read from XML is replaced by the project's stored preset found
                    // through GetProfile.
                    overlayPreset = MtsOverlayPresetsHelper.GetProfile(_obj.OwnerProject, overlayPreset);
                }
                else if (_obj.AssetType == CasObjectType.Audio)
                {
                    profile = MtsTranscodeProfile.FromXML(transcodeAutomationParam.AudioProfile);
                }
                else if (_obj.AssetType == CasObjectType.Video)
                {
                    profile = MtsTranscodeProfile.FromXML(transcodeAutomationParam.VideoProfile);
                    overlayPreset = MI2Settings.MtsOverlaySettings.FromXML(transcodeAutomationParam.Overlay);
                    overlayPreset = MtsOverlayPresetsHelper.GetProfile(_obj.OwnerProject, overlayPreset);
                }
                else if (_obj.AssetType == CasObjectType.Sequence)
                {
                    profile = MtsTranscodeProfile.FromXML(transcodeAutomationParam.SequenceProfile);
                    overlayPreset = MI2Settings.MtsOverlaySettings.FromXML(transcodeAutomationParam.SequenceOverlay);
                    overlayPreset = MtsOverlayPresetsHelper.GetProfile(_obj.OwnerProject, overlayPreset);
                }

                // The one profile and overlay are put into every slot, so whichever slot later
                // code reads for this asset type finds them. reSelectMPS true picks an MPS for
                // each job.
                if (profile != null)
                {
                    MtsTranscodeProfileHelper.LoadProfile(_obj.OwnerProject, profile);

                    transcodeSettings.ImageProfile = profile;
                    transcodeSettings.AudioProfile = profile;
                    transcodeSettings.VideoProfile = profile;
                    transcodeSettings.OverlayPreset = overlayPreset;
                    transcodeSettings.SequenceProfile = profile;
                    transcodeSettings.SequenceOverlayPreset = overlayPreset;
                    transcodeSettings.ImageOverlayPreset = overlayPreset;
                    Transcode(_obj, transcodeSettings, true);
                }
            }
        }

        /// <summary>
        /// Builds an archive-server job and sends it to the server owning the target disk. Attach
        /// and proxy requests branch off to Attach and SetProxy once the profile is set. Otherwise
        /// the creation mode decides whether a copy (CreateNew) or the object itself (ChangeSource)
        /// is updated, which disk is used and which MPS parameters are added. Every return,
        /// including the one after sending, is false.
        /// </summary>
        internal static bool SendToArchiveServer(CasObject objTobeArchived, CasObject parentObj, MtsTranscodeSettings settings)
        {
            // build package
            CasArchivePackage package = new CasArchivePackage();
            // Stays null for asset types without a profile slot, which leaves TranscodeEx null
            // too.
            string transcodeEx = null;

            package.Job.Transcode = true;
            
            if (objTobeArchived.AssetType == CasObjectType.Image)
            {
                transcodeEx = MtsMediaFileOperations.GetTranscodeExtension(settings.ImageProfile);
                package.Job.TranscodeProfile = settings.ImageProfile;
            }
            else if (objTobeArchived.AssetType == CasObjectType.Audio)
            {
                transcodeEx = MtsMediaFileOperations.GetTranscodeExtension(settings.AudioProfile);
                package.Job.TranscodeProfile = settings.AudioProfile;
            }
            else if (objTobeArchived.AssetType == CasObjectType.Video)
            {
                transcodeEx = MtsMediaFileOperations.GetTranscodeExtension(settings.VideoProfile);
                package.Job.TranscodeProfile = settings.VideoProfile;
            }
            else if (objTobeArchived.AssetType == CasObjectType.Sequence)
            {
                transcodeEx = MtsMediaFileOperations.GetTranscodeExtension(settings.SequenceProfile);
                package.Job.TranscodeProfile = settings.SequenceProfile;
            }

            package.Job.TranscodeEx = transcodeEx;
            package.Job.FromBatchTranscode = settings.FromBatchTranscode;

            // Attachment takes precedence over proxy when both are set. Both branches return, so
            // the overlay and asset steps below apply only to plain transcodes.
            if (settings.ForAttachment)
            {
                return Attach(objTobeArchived, package, settings);
            }
            else if ((settings.ForProxy || settings.ForWebProxy) )
            {
                return SetProxy(objTobeArchived, package, settings);
            }

            if (objTobeArchived.AssetType == CasObjectType.Video)
               package.Job.TranscodeOverlay = settings.OverlayPreset;
            else if (objTobeArchived.AssetType == CasObjectType.Sequence)
               package.Job.TranscodeOverlay = settings.SequenceOverlayPreset;
            else if (objTobeArchived.AssetType == CasObjectType.Image)
               package.Job.TranscodeOverlay = settings.ImageOverlayPreset;

            CasObject objUpdate = null;
            // An ObjectID of -1 marks an object not yet saved; such an object is updated in place
            // even in CreateNew mode.
            bool isNewAsset = objTobeArchived.ObjectID == -1;
            
            #region Create New Asset
            if (isNewAsset)
            {
                objUpdate = objTobeArchived;
            }
            else if (settings.AssetCreation == AssetCreationMode.CreateNew) //(CreateNew)
            {   
                // CreateNew works on a copy, so the source asset keeps its metadata; proxy and old
                // special metadata are removed from the copy only.
                objUpdate = objTobeArchived.Copy(true, true);

                CasObject.RemoveProxyMetadata(objUpdate, false);
                CasObject.RemoveOldSpecialMetadata(objUpdate);
            }
            else
            {
                // ChangeSource and any other mode update the original object.
                objUpdate = objTobeArchived; // Change Source:2
            }

            // Runs on whichever object is updated, so in ChangeSource the original's old metadata
            // is removed and creation metadata added.
            CasObject.RemoveOldMetadata(objUpdate.Metadata);
            objUpdate.Metadata.AddCreationMetadata();
            #endregion

            package.Job.ObjectType = objTobeArchived.ObjectType;
            package.Job.AssetType = objTobeArchived.AssetType;
            // Moves the updated object into the bin the caller gave; for a copy this is the bin
            // the new asset belongs to.
            objUpdate.ParentObject = parentObj;

            #region Disk Select
            package.Job.ArcFile = true;
            string orgPath = null;
            objTobeArchived.Metadata.GetOneOfPath(ref orgPath);
            package.Job.ArchiveSourcePath = orgPath;

            // The file length is refreshed from metadata on the source object before the disk
            // lookup, which receives this object.
            objTobeArchived.TotalFileLength = objTobeArchived.Metadata.GetInt(Elnenor.Library.Enums.CasMetadataType.FileLength);

            MtsDisk disk = null;
            package.FileCreationType = CasFileCreationType.New;


            // CreateNew writes a new, date-named file on the object's archive disk and sets
            // file-size mode 1; ChangeSource writes next to the source on its original disk and
            // sets 3.
            if (settings.AssetCreation == AssetCreationMode.CreateNew) //(CreateNew)
            {
                disk = objTobeArchived.OwnerProject.ArchiveProject.GetArchiveDisk(objTobeArchived, false);

                if (disk == null)
                {
                    ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(m_langMsgNoDisk, objTobeArchived.ObjectName));
                    return false;
                }

                package.Job.DestinationPath = MtsArchiveHelper.GetValidFileNameByAddNewDateFromArchivePath(orgPath, transcodeEx);
                
                package.Job.UpdateFileSizeParam = 1;
            }
            else if (settings.AssetCreation == AssetCreationMode.ChangeSource) //(Change Source: 2)
            {
                // The disk serial number is read from the object's temporary archive metadata and
                // looked up among the parent project's archive servers.
                long srcSerialNo = objTobeArchived.Metadata.GetLong(Elnenor.Library.Enums.CasMetadataType.MetadataTempArchiveDiskSerialNumber);

                disk = parentObj.OwnerProject.ArchiveProject.ArchiveServerList.GetDiskBySerialNumber(srcSerialNo);
                                
                // A stored serial number that matches no known disk (none stored yet) gives no disk.
                if (disk == null)
                {
                    ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(m_langMsgNoDisk, objTobeArchived.ObjectName));
                    return false;
                }

                // The disk's server must be connected and the disk active; otherwise the user gets
                // a message naming the server or disk and nothing is sent.
                if (MtsArchiverServerInfo.IsNullOrOffline(disk.OwnerServer))
                {
                    ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(m_langMsgServerDisconnected, disk.OwnerServer.Name),
                             MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return false;
                }

                if (disk.State != MtsDiskState.Active)
                {
                    ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(m_langMsgSourceDiskNotActive, disk.Name));
                    return false;
                }

                package.Job.DestinationPath = MtsArchiveHelper.GetValidFileNameFromArchivePath(orgPath, transcodeEx);
                package.Job.UpdateFileSizeParam = 3;

                // Deleting the source lets the new file overwrite it; otherwise FileCreationType
                // stays New.
                if (settings.DeleteSourceFile)
                {
                    package.FileCreationType = CasFileCreationType.Overwrite;
                }

                package.Job.CanDelete = false;
            }
            #endregion

            // AssetCreation values other than CreateNew and ChangeSource pick no disk, so the job
            // has no server to go to.
            if (disk == null)
            {
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(m_langMsgNoDisk, objTobeArchived.ObjectName));
                return false;
            }

            // The updated object and the source object are passed separately, so in CreateNew the
            // job refers to the copy while still naming the source.
            MtsArchiveHelper.AddMPSPackageToJob(MPSMessageType.Transcode, package.Job, objUpdate, objTobeArchived, package.Job.TranscodeProfile, null);
            if (settings.MPSJobExpirationType == JobExpirationType.Date)
                package.Job.MpsPackage.ParameterCollection.Add("JobExpireDate", settings.MPSJobExpireDate);
            else if (settings.MPSJobExpirationType == JobExpirationType.WaitDuration)
                package.Job.MpsPackage.ParameterCollection.Add("JobExpireDuration", settings.MPSJobExpireDuration);

            // NewAssetName is added only for single-asset requests that carry a name.
            if (settings.SingleAsset)
            {
                if (!settings.ForProxy && !String.IsNullOrEmpty(settings.AssetName))
                {
                    package.Job.MpsPackage.ParameterCollection.Add("NewAssetName", settings.AssetName);
                }
            }
            
            // A named MPS is used as given; an empty name triggers a fresh selection, and none
            // found stops the job.
            if (string.IsNullOrEmpty(settings.MPSName))
                package.Job.MpsIP = MPSHelper.SelectMPSForTranscode(objTobeArchived.OwnerProject, true);
            else
                package.Job.MpsIP = settings.MPSName;

            if (package.Job.MpsIP == null)
            {
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(m_langMsgNoMPSFound);
                return false;
            }                        

            package.Job.MpsPackage.ParameterCollection.Add("DeleteSourceFile", settings.DeleteSourceFile);

            // The OverlayPreset parameter is filled from the video overlay setting.
            if (settings.OverlayPreset != null)
            {
                package.Job.MpsPackage.ParameterCollection.Add("OverlayPreset", settings.OverlayPreset.ToXML());
            }

            package.Job.DiskSerialNumber = disk.SerialNumber;
            package.Job.ParentObjectGUID = objUpdate.ParentObject.GUID;
            package.Job.OwnerProjectGUID = objUpdate.OwnerProject.GUID;
            package.Job.CurrentUserID = objUpdate.OwnerProject.CurrentUser.UserID;
            package.Job.CurrentUserName = objUpdate.OwnerProject.CurrentUser.Username;
            package.Job.CurrentWindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;

            package.Type = CasArchiveCommand.Archive;
            
            package.Job.Trim = settings.TrimMode;
            package.Job.Name = objUpdate.ObjectName;
            package.Job.JobDisplayName = objUpdate.ObjectName + " (" + package.Job.TranscodeProfile.GetDisplayName() + ")";
            
            // GetTrim runs after Trim has been copied from settings and reads the updated object.
            MtsArchiveHelper.GetTrim(package.Job, objUpdate);

            CasNetConnParam param = objTobeArchived.OwnerProject.ArchiveProject.GetConnectionParam(objTobeArchived);
            
            if (param != null && param.IsRemote)
            {
                package.Job.DoNotReplaceIP = true;   // also pass if it's a remote server
            }

            package.Job.DoNotConvertIPFrom = objTobeArchived.OwnerProject.ProjectInfo.GetBooleanValue("DonotConvertUNCPathsToIPForm", false);
            
            #region Create New Asset
            // For CreateNew the copy is marked archived and transcoded, optionally renamed, and
            // saved before the job is sent. ChangeSource that keeps its source file adds
            // CreateVersion instead.
            if (settings.AssetCreation == AssetCreationMode.CreateNew) //(CreateNew)
            {
                objUpdate.StatusAdd(CasObjectStatus.Archived);
                objUpdate.StatusAdd(CasObjectStatus.Transcoded);

                if (!string.IsNullOrEmpty(settings.AssetName))
                {
                    package.Job.Name = settings.AssetName;
                    objUpdate.ObjectName = settings.AssetName;
                }

                // After a successful save, ObjectID and AssetID in the package are replaced by the
                // copy's GUID and ID; existing entries are removed first so the new values take
                // their place. A failed save leaves the values set earlier.
                if (objUpdate.Save())
                {
                    if (package.Job.MpsPackage.ParameterCollection.ContainsKey("ObjectID"))
                        package.Job.MpsPackage.ParameterCollection.Remove("ObjectID");

                    if (package.Job.MpsPackage.ParameterCollection.ContainsKey("AssetID"))
                        package.Job.MpsPackage.ParameterCollection.Remove("AssetID");

                    package.Job.MpsPackage.ParameterCollection.Add("ObjectID", objUpdate.GUID);
                    package.Job.MpsPackage.ParameterCollection.Add("AssetID", objUpdate.ObjectID);

                    // A version is then created for the saved copy and saved under the current
                    // user's name.
                    objUpdate.Versions.CreateAssetVersion(-1).Save(objUpdate.OwnerProject.CurrentUser.Username);
                }
            } else if (settings.AssetCreation == AssetCreationMode.ChangeSource && !settings.DeleteSourceFile) //(Change Source:2)
            {
                package.Job.MpsPackage.ParameterCollection.Add("CreateVersion", 1);
            }
            #endregion

            // The archived status is written to the database for the updated object in every mode,
            // before the job has been sent.
            objUpdate.OwnerProject.Database.ObjectUpdateStatus(objUpdate, (int)CasObjectStatus.Archived);

            string actionStr = "";
            // Unlike Attach, the action text also names the delete-source flag and falls back to
            // the sequence profile. Example: "CreateNew, Delete Source File: False, Transcode
            // Profile:X (Y)".
            actionStr = string.Format("{0}, Delete Source File: {1}, Transcode Profile:", settings.AssetCreation, settings.DeleteSourceFile);

            if (settings.VideoProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.VideoProfile.Name, settings.VideoProfile.SystemType);
            }
            else if (settings.ImageProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.ImageProfile.Name, settings.ImageProfile.SystemType);
            }
            else if (settings.AudioProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.AudioProfile.Name, settings.AudioProfile.SystemType);
            }
            else if (settings.SequenceProfile != null)
            {
                actionStr += string.Format("{0} ({1})", settings.SequenceProfile.Name, settings.SequenceProfile.SystemType);
            }

            // Logged with a null user ID.
            objUpdate.OwnerProject.Database.AddAction(CasActionGroup.Video, objUpdate.ObjectName, CasActionType.Transcode, actionStr, objUpdate.ObjectID, null);

            package.Job.ObjectID = objUpdate.ObjectID;
            package.Job.ObjectGUID = objUpdate.GUID;

            // send to server
            CasCommand cmd = new CasCommand(CasCommandTypes.MISC_DATA, package.ToByteArray());

            // Sent as MISC_DATA to the disk's server through the parent's project; in CreateNew
            // the job's ObjectID is the copy's, set after the save above.
            parentObj.OwnerProject.Talker.Send(disk.OwnerServer.OwnerConnection, cmd);
            return false;
        }
        
        /// <summary>
        /// Local image path: builds the same package an MPS would get, hands it to
        /// ImageTranscodeManager and returns its result.
        /// </summary>
        internal static bool TranscodeLocally(CasObject obj, CasObject parentObj, MtsTranscodeSettings settings)
        {
            MPSPackage package = CreateMPSPackage(obj, parentObj, settings);
            return ImageTranscodeManager.Transcode(package);
        }

        /// <summary>
        /// Splits a folder path into local and UNC forms, each ending in a backslash. Paths
        /// starting with "ftp" come back unchanged in both outputs with no backslash added; the
        /// test is case-sensitive, so "FTP" does not match. Example: "media" returned by GetPaths
        /// comes back as "media\". Null outputs from GetPaths stay null.
        /// </summary>
        public static void GenerateFolderPaths(String orgPath, out String localPath, out String uncPath)
        {
            String locPath = null;
            String unPath = null;

            if (orgPath.StartsWith("ftp"))
            {
                localPath = orgPath;
                uncPath = orgPath;

                return;
            }

            CASUNC.GetPaths(orgPath, out locPath, out unPath);

            localPath = locPath;
            uncPath = unPath;

            if (localPath != null && !localPath.EndsWith("\\"))
                localPath += "\\";

            if (uncPath != null && !uncPath.EndsWith("\\"))
                uncPath += "\\";
        }

        #region Create MPSPackages
        /// <summary>
        /// Builds one MPS package that renders a timeline: job parameters first, then an
        /// MPSTimelineParams describing each track as source items and blank fillers, then the
        /// target paths. The object and asset IDs in the package are the parent bin's, not the
        /// timeline's. A profile must be found, from the timeline or the video or audio settings,
        /// because its display name is read unconditionally.
        /// </summary>
        internal static MPSPackage CreateMPSTimelinePackage(MtsTimeline tml, CasObject parentObj, MtsTranscodeSettings settings)
        {
            MPSPackage package = new MPSPackage(MPSMessageType.Transcode); 

            // A predefined job ID lets the caller fix the package's ID in advance.
            if (settings.PredefinedJobId != null)
                package.PackageID = settings.PredefinedJobId;

            package.ParameterCollection.Add("ForWebProxy", settings.ForProxy && settings.ForWebProxy);

            #region Mts
            MPSProjectInfo pInfo = new MPSProjectInfo(tml.OwnerProject);
            package.ParameterCollection.Add("SourceProjectInfo", pInfo);
            #endregion

            package.ParameterCollection.Add("ObjectName", tml.ObjectName);
            
            // With no parent given, the timeline's own parent is used; ObjectID and AssetID below
            // then carry that bin's GUID and ID.
            if (parentObj == null)
                parentObj = tml.ParentObject;

            package.ParameterCollection.Add("ObjectID", parentObj.GUID);
            package.ParameterCollection.Add("AssetID", parentObj.ObjectID);
            package.ParameterCollection.Add("ParentObjectGUID", parentObj.GUID);            

            package.ParameterCollection.Add("AssetCreationMode", settings.AssetCreation);
            package.ParameterCollection.Add("SetAsDefaultFile", true);

            // DeleteSourceFile is added only for ChangeSource with deletion on.
            if (settings.AssetCreation == AssetCreationMode.ChangeSource && settings.DeleteSourceFile)
                package.ParameterCollection.Add("DeleteSourceFile", settings.DeleteSourceFile);
            package.ParameterCollection.Add("IgnoreSourceAssetJobs", true);

            if (!string.IsNullOrEmpty(settings.AssetName))
            {                
                package.ParameterCollection.Add("NewAssetName", settings.AssetName);
            }

            package.ParameterCollection.Add("UserID", tml.OwnerProject.CurrentUser.UserID);
            package.ParameterCollection.Add("UserName", tml.OwnerProject.CurrentUser.Username);
            package.ParameterCollection.Add("DomainUser", Environment.UserDomainName + "\\" + Environment.UserName);

            MtsTranscodeProfile transcodeProfile = null;
            MtsOverlaySettings overlayPreset = null;

            // A profile stored on the timeline is used for this package in place of the video
            // profile of the settings, which stay as they are for the other objects of a batch.
            if (tml.Profile != null)
            {
                transcodeProfile = tml.Profile;
                overlayPreset = settings.OverlayPreset;
            }
            else if (settings.VideoProfile != null)
            {
                transcodeProfile = settings.VideoProfile;
                overlayPreset = settings.OverlayPreset;
            }
            else if (settings.AudioProfile != null)
            {
                transcodeProfile = settings.AudioProfile;
            }

            bool toP2 = false;

            if (transcodeProfile != null)
            {
                // A profile whose FormatCategory starts with "P2." switches target naming below to
                // the P2 rules.
                toP2 = transcodeProfile.FormatCategory != null && transcodeProfile.FormatCategory.StartsWith("P2.");

                package.ParameterCollection.Add("TranscodeProfile", transcodeProfile.ToXML(true));
                package.ParameterCollection.Add("ToP2", toP2);
            }
            
            if (overlayPreset != null)
            {
                package.ParameterCollection.Add("OverlayPreset", overlayPreset.ToXML());
            }

            // Attachment naming: an explicit AttachmentName wins, else the profile name with a
            // hyphen and the overlay name, else the profile name alone. Example: profile "Web" and
            // overlay "Logo" give "Web-Logo".
            if (settings.ForAttachment)
            {
                string name = transcodeProfile.Name;

                if (!String.IsNullOrEmpty(settings.AttachmentName))
                {
                    name = settings.AttachmentName;
                }
                else if (overlayPreset != null)
                    name += "-" + overlayPreset.Name;

                package.ParameterCollection.Add("AttachmentName", name);
            }

            package.ParameterCollection.Add("JobDisplayName", tml.ObjectName + " (" + transcodeProfile.GetDisplayName() + ")");

            // Only settings.TargetFileName names the output here; with none, a non-P2 target path
            // is just the folder.
            string scrappedFileName = settings.TargetFileName;

            #region Timeline Params
            
            MPSTimelineParams tp = new MPSTimelineParams();
            tp.IsTimeline = true;
            tp.FrameRate = tml.Framerate;            

            double duration = tml.Duration.TotalSeconds;

            bool assetUsedInTimeline = false;

            bool tmlUsesMarkInOut = false;
            double inPos = tml.InPos.TotalSeconds;
            double outPos = tml.OutPos.TotalSeconds;

            // Mark in/out trimming applies only when the out point lies beyond 0.1 s; the rendered
            // length becomes out minus in. Example: in 10 s and out 40 s give 30 s, and clip times
            // are then measured against that window.
            if (settings.TrimMode == MtsTrimMode.MarkInOut && outPos > 0.1)
            {
                duration = outPos - inPos;
                tmlUsesMarkInOut = true;
            }

            List<Size> resolutions = new List<Size>();

            for (int tCounter = 0; tCounter < tml.Tracks.Count; tCounter++)
            {
                try
                {
                    MtsTimelineTrack tProp = tml.Tracks[tCounter];

                    MPSTimelineTrack tp_t = new MPSTimelineTrack();

                    tp_t.Items = new List<MPSTimelineSourceItem>();
                    tp_t.IsAudio = (tProp.TrackType == PlaylistTrackType.Audio);

                    // The track is added before its items, so if building it throws, the partly
                    // filled track stays in the package because the catch below ignores the
                    // exception.
                    tp.Tracks.Add(tp_t);

                    #region Clips
                    // When trimming, the running track position starts at the in point, so it
                    // stays in absolute timeline seconds like TimeLineIn.
                    double curTrackDuration = tmlUsesMarkInOut ? inPos : 0.0;

                    for (int itCounter = 0; itCounter < tProp.Items.Count; itCounter++)
                    {
                        MtsTimelineItem item = (MtsTimelineItem)tProp.Items[itCounter];

                        double timelineClipStartBeginning = item.TimeLineIn.TotalSeconds;
                        // A clip occupies TimeLineIn through TimeLineIn plus its marked length.
                        // Example: TimeLineIn 5, MarkIn 2 and MarkOut 12 span 5 to 15 on the
                        // timeline.
                        double timelineClipStartEnd = timelineClipStartBeginning + (item.MarkOut.TotalSeconds - item.MarkIn.TotalSeconds);

                        // Clips wholly before the in point or wholly after the out point are
                        // dropped.
                        if (tmlUsesMarkInOut && (timelineClipStartEnd < inPos || timelineClipStartBeginning > outPos))
                            continue;

                        double mpsClipStart = item.MarkIn.TotalSeconds;
                        double mpsClipEnd = item.MarkOut.TotalSeconds;

                        if (tmlUsesMarkInOut)
                        {
                            #region Check if it's inside of in-out points

                            // A clip straddling the in point is cut at its source start by the
                            // overlap. Example: in point 10 and the clip above spanning 5 to 15
                            // give source start 2 + 5 = 7 and timeline start 10.
                            if (timelineClipStartBeginning < inPos)
                            {
                                mpsClipStart += inPos - timelineClipStartBeginning;
                                timelineClipStartBeginning = inPos;
                            }

                            // A clip running past the out point loses the overrun from its source
                            // end; with out point 13 the same clip ends at source 12 - 2 = 10.
                            if (timelineClipStartEnd > outPos)
                            {
                                mpsClipEnd -= timelineClipStartEnd - outPos;
                                timelineClipStartEnd = outPos;
                            }

                            #endregion
                        }

                        #region Check if there is a gap and add black if needed
                        // The gap is the empty time between where the track has reached and this
                        // clip's start.
                        double gap = timelineClipStartBeginning - curTrackDuration;

                        // An overlapping clip gives a negative gap; it is treated as starting
                        // right where the track has reached, so items stay sequential.
                        if (gap < 0)
                        {
                            timelineClipStartBeginning = curTrackDuration;
                            gap = 0;
                        }

                        // Gaps up to 0.1 s are ignored. A longer gap becomes a blank item of that
                        // length with the track's media kind, and the position moves to the clip's
                        // start. Example: track at 3 s and clip at 8 s give a 5 s blank.
                        if (gap > 0.1)
                        {
                            MPSTimelineSourceItem blankItem = new MPSTimelineSourceItem();

                            blankItem.AspectRatioConvertionMethod = MtsMI2ARConversionMethod.ARCONV_DO_NOTHING;

                            blankItem.HasVideo = (tProp.TrackType == PlaylistTrackType.Video);
                            blankItem.HasAudio = (tProp.TrackType == PlaylistTrackType.Audio);

                            blankItem.In = 0;
                            blankItem.Out = gap;
                            blankItem.IsBlankArea = true;

                            tp_t.Items.Add(blankItem);
                            curTrackDuration = timelineClipStartBeginning;
                        }
                        #endregion

                        #region Create asset item
                        MPSTimelineSourceItem tmpItem = new MPSTimelineSourceItem();

                        tmpItem.AspectRatioConvertionMethod = MtsMI2ARConversionMethod.ARCONV_DO_NOTHING;

                        tmpItem.Path = item.FileUNCPath;

                        tmpItem.HasVideo = (tProp.TrackType == PlaylistTrackType.Video);
                        tmpItem.HasAudio = (tProp.TrackType == PlaylistTrackType.Audio);
                        tmpItem.IsStillImage = item.ItemType == MtsTimelineItemType.Image;
                        // In and Out are source seconds after any trimming above.
                        tmpItem.In = mpsClipStart;
                        tmpItem.Out = mpsClipEnd;

                        #region Audio Volume
                        // Gain and fades exclude each other: the else below belongs to this gain
                        // check, so fades are built only when no enabled gain is set.
                        if (item.AudioGain != null && item.AudioGain.IsEnabled)
                        {
                            tmpItem.AudioGain = new TimelineGainParams();
                            tmpItem.AudioGain.GainPercent = item.AudioGain.GainValue;
                        }
                        #endregion

                        #region Fading

                        else
                        {
                            // A fade-in needs a non-zero duration and different start and end
                            // levels; it runs from the clip's start for its duration.
                            if (item.FadeIn != null && (item.FadeIn.Duration != TimeSpan.Zero && item.FadeIn.StartPercent != item.FadeIn.EndPercent))
                            {
                                tmpItem.FadeInParams = new TimelineFadeParams();

                                tmpItem.FadeInParams.FadeBeginInMs = 0;
                                tmpItem.FadeInParams.FadeEndInMs = item.FadeIn.Duration.TotalMilliseconds;

                                tmpItem.FadeInParams.FadeBeginGainInPercent = item.FadeIn.StartPercent;
                                tmpItem.FadeInParams.FadeEndGainInPercent = item.FadeIn.EndPercent;
                            }

                            // The fade-out is placed at the clip's end: it ends at the clip length
                            // in ms and begins its duration earlier. Example: source 7 to 12 s and
                            // a 1 s fade-out give 5000 ms end and 4000 ms begin.
                            if (item.FadeOut != null && (item.FadeOut.Duration != TimeSpan.Zero && item.FadeOut.StartPercent != item.FadeOut.EndPercent))
                            {
                                tmpItem.FadeOutParams = new TimelineFadeParams();

                                tmpItem.FadeOutParams.FadeEndInMs = (mpsClipEnd - mpsClipStart) * 1000;
                                tmpItem.FadeOutParams.FadeBeginInMs = tmpItem.FadeOutParams.FadeEndInMs - item.FadeOut.Duration.TotalMilliseconds;

                                tmpItem.FadeOutParams.FadeBeginGainInPercent = item.FadeOut.StartPercent;
                                tmpItem.FadeOutParams.FadeEndGainInPercent = item.FadeOut.EndPercent;
                            }
                        }
                        #endregion
                        
                        #region Source File path

                        // The first clip of the whole timeline, across all tracks, supplies the
                        // package's source file paths; later clips do not replace them.
                        if (assetUsedInTimeline == false)
                        {
                            package.ParameterCollection.Add("SourceFilePathUnc", item.FileUNCPath);
                            package.ParameterCollection.Add("SourceFilePathLocal", item.FileLocalPath);

                            assetUsedInTimeline = true;
                        }

                        #endregion

                        Size size = MtsMediaFileOperations.CalculatAspectRatio(item.Dimensions);
                        tmpItem.SourceARNum = size.Width;
                        tmpItem.SourceARDen = size.Height;

                        // Only video items add their dimensions to the list used for the
                        // package-level aspect ratio.
                        if (tmpItem.HasVideo)
                            resolutions.Add(item.Dimensions);

                        tmpItem.IsSubtitle = false;

                        // For a clip from a related ARCHIVE project, the source asset is fetched
                        // from that project and its connection parameters are put on the item,
                        // after loading its metadata.
                        if (settings.RelatedProjects != null && item.ProjectGUID != null && item.SourceAssetID > 0 && settings.RelatedProjects.ContainsKey(item.ProjectGUID))
                        {
                            MLProject relatedProject = settings.RelatedProjects[item.ProjectGUID];

                            if (relatedProject.ProjectType == CasProjectType.ARCHIVE)
                            {
                                CasObject assetObj = relatedProject.Database.ObjectGet(item.SourceAssetID);

                                if (assetObj != null)
                                {
                                    assetObj.LoadMetadata();
                                    tmpItem.NetConnParam = assetObj.OwnerProject.ArchiveProject.GetConnectionParam(assetObj);
                                }
                            }
                        }

                        tp_t.Items.Add(tmpItem);

                        // The position advances by the clip's trimmed source length.
                        curTrackDuration += tmpItem.Out - tmpItem.In;
                        #endregion
                    }

                    #region Check if there is still some gap - end of track
                    // Trimmed tracks were counted from the in point, so subtracting it gives the
                    // track's length inside the window, comparable with duration.
                    if (tmlUsesMarkInOut)
                        curTrackDuration -= inPos;

                    // A track shorter than the job by more than 0.1 s is padded with a trailing
                    // blank. Example: window 10 to 40 s (duration 30) and a track reaching 35 s
                    // give 25 s, so a 5 s blank is added.
                    if (duration - curTrackDuration > 0.1)
                    {
                        MPSTimelineSourceItem blankItem = new MPSTimelineSourceItem();

                        blankItem.AspectRatioConvertionMethod = MtsMI2ARConversionMethod.ARCONV_DO_NOTHING;

                        blankItem.HasVideo = (tProp.TrackType == PlaylistTrackType.Video);
                        blankItem.HasAudio = (tProp.TrackType == PlaylistTrackType.Audio);

                        blankItem.In = 0;
                        blankItem.Out = duration - curTrackDuration;
                        blankItem.IsBlankArea = true;

                        tp_t.Items.Add(blankItem);
                    }
                    #endregion
                    #endregion
                }
                catch (Exception)
                {
                }
            }

            // The package aspect ratio follows the largest video frame by pixel area; the sort is
            // ascending, so the last entry wins. Example: 1920x1080 beats 720x576.
            if (resolutions.Count > 0)
            {
                resolutions.Sort(delegate(Size x, Size y)
                {
                    return (x.Width * x.Height) - (y.Width * y.Height);
                });

                Size bestSize = resolutions[resolutions.Count - 1];
                Size size = MtsMediaFileOperations.CalculatAspectRatio(bestSize);

                tp.ARNum = size.Width;
                tp.ARDen = size.Height;
            }

            // A zero width or height falls back to 720 by 576 and a zero ratio to 5:4; the
            // playlist package tests for -1 instead and uses 4:3.
            if (tp.Width == 0 || tp.Height == 0)
            {
                tp.Width = 720;
                tp.Height = 576;
            }

            if (tp.ARNum == 0 || tp.ARDen == 0)
            {
                tp.ARNum = 5;
                tp.ARDen = 4;
            }

            // One less than the number of tracks; example: three tracks give 2.
            tp.AudioChannelCount = tml.Tracks.Count - 1;

            // The profile's extension is appended unless the name already ends with it, compared
            // case-insensitively; a different extension is kept and the new one added after it.
            // Example: with extension ".mp4", "clip.mov" becomes "clip.mov.mp4" and "clip.MP4"
            // stays as it is.
            if (!string.IsNullOrEmpty(scrappedFileName))
            {
                bool changeExtension = false;
                string ext = null;

                ext = MtsMediaFileOperations.GetTranscodeExtension(transcodeProfile);

                if (Path.HasExtension(scrappedFileName))
                {
                    string providedFileExtension = Path.GetExtension(scrappedFileName);

                    if (string.Compare(providedFileExtension, ext, true) != 0)
                        changeExtension = true;
                }
                else
                    changeExtension = true;

                if (changeExtension)
                    scrappedFileName += ext;
            }

            string targetFile = null;
            string targetFileUnc = null;
            targetFile = settings.TargetFolderLocal;
            targetFileUnc = settings.TargetFolderUnc;

            // Folders get a trailing backslash before the file name is appended.
            if (!string.IsNullOrEmpty(targetFile) && !targetFile.EndsWith("\\"))
                targetFile += "\\";

            if (!string.IsNullOrEmpty(targetFileUnc) && !targetFileUnc.EndsWith("\\"))
                targetFileUnc += "\\";

            // For P2 output, a name P2File does not accept is replaced by a generated base name; a
            // valid one is used as given.
            if (!toP2)
            {
                targetFile += scrappedFileName;
                targetFileUnc += scrappedFileName;
            }
            else
            {
                if (!P2File.IsValidP2FileName(Path.GetFileNameWithoutExtension(scrappedFileName)))
                {
                    string p2FileName = P2File.GenerateP2BaseFileName();
                    targetFile += p2FileName;
                    targetFileUnc += p2FileName;
                }
                else
                {
                    targetFile += scrappedFileName;
                    targetFileUnc += scrappedFileName;
                }
            }

            package.ParameterCollection.Add("TargetFilePath", targetFile);
            package.ParameterCollection.Add("TargetFilePathUnc", targetFileUnc);

            // At most one expiry parameter is added, by expiration type.
            if (settings.MPSJobExpirationType == JobExpirationType.Date)
                package.ParameterCollection.Add("JobExpireDate", settings.MPSJobExpireDate);
            else if (settings.MPSJobExpirationType == JobExpirationType.WaitDuration)
                package.ParameterCollection.Add("JobExpireDuration", settings.MPSJobExpireDuration);

            package.ParameterCollection.Add("TimelineParams", tp);
            #endregion
            return package;
        }

        /// <summary>
        /// Builds one MPS package that joins the objects of a collection into a single output,
        /// taking project, IDs, source paths and default name from the first object. The collection
        /// must not be empty, and a profile must be found in the video or audio settings, since its
        /// display name is read unconditionally.
        /// </summary>
        internal static MPSPackage CreateMPSPlaylistPackage(CasObjectCollection objList, CasObject parentObj, MtsTranscodeSettings settings)
        {
            MPSPackage package = new MPSPackage(MPSMessageType.Transcode);
            package.ParameterCollection.Add("ForWebProxy", settings.ForProxy && settings.ForWebProxy);

            #region First Object - 4 Project
            // The first object stands for the whole playlist: its project, name, IDs and parent go
            // into the package.
            CasObject firstObj = objList[0];

            MPSProjectInfo pInfo = new MPSProjectInfo(firstObj.OwnerProject);
            package.ParameterCollection.Add("SourceProjectInfo", pInfo);

            package.ParameterCollection.Add("ObjectName", firstObj.ObjectName);
            package.ParameterCollection.Add("ObjectID", firstObj.GUID);
            package.ParameterCollection.Add("AssetID", firstObj.ObjectID);

            if (firstObj.ParentObject != null)
            {
                package.ParameterCollection.Add("ParentObjectGUID", firstObj.ParentObject.GUID);
                package.ParameterCollection.Add("ParentObjectID", firstObj.ParentObject.ObjectID);
            }

            // A target bin replaces the parent IDs when DifferentTargetBin is set, by overwriting
            // existing entries or adding new ones.
            if (settings.DifferentTargetBin && settings.TargetBin != null)
            {
                if (package.ParameterCollection.ContainsKey("ParentObjectGUID"))
                {
                    package.ParameterCollection["ParentObjectGUID"] = settings.TargetBin.GUID;
                    package.ParameterCollection["ParentObjectID"] = settings.TargetBin.ObjectID;
                }
                else
                {
                    package.ParameterCollection.Add("ParentObjectGUID", settings.TargetBin.GUID);
                    package.ParameterCollection.Add("ParentObjectID", settings.TargetBin.ObjectID);
                }
            }

            package.ParameterCollection.Add("AssetCreationMode", settings.AssetCreation);

            // DeleteSourceFile is added only for ChangeSource with deletion on.
            if (settings.AssetCreation == AssetCreationMode.ChangeSource && settings.DeleteSourceFile)
                package.ParameterCollection.Add("DeleteSourceFile", settings.DeleteSourceFile);
            package.ParameterCollection.Add("IgnoreSourceAssetJobs", true);

            if (!string.IsNullOrEmpty(settings.AssetName))
            {                
                package.ParameterCollection.Add("NewAssetName", settings.AssetName);
            }

            package.ParameterCollection.Add("UserID", firstObj.OwnerProject.CurrentUser.UserID);
            package.ParameterCollection.Add("UserName", firstObj.OwnerProject.CurrentUser.Username);
            package.ParameterCollection.Add("DomainUser", Environment.UserDomainName + "\\" + Environment.UserName);
            #endregion

            MtsTranscodeProfile transcodeProfile = null;
            MtsOverlaySettings overlayPreset = null;

            if (settings.VideoProfile != null)
            {
                transcodeProfile = settings.VideoProfile;
                overlayPreset = settings.OverlayPreset;
            }
            else if (settings.AudioProfile != null)
            {
                transcodeProfile = settings.AudioProfile;
            }

            bool toP2 = false;

            if (transcodeProfile != null)
            {
                toP2 = transcodeProfile.FormatCategory != null && transcodeProfile.FormatCategory.StartsWith("P2.");

                package.ParameterCollection.Add("TranscodeProfile", transcodeProfile.ToXML(true));
                package.ParameterCollection.Add("ToP2", toP2);
            }

            if (overlayPreset != null)
            {
                package.ParameterCollection.Add("OverlayPreset", overlayPreset.ToXML());
            }

            package.ParameterCollection.Add("JobDisplayName", firstObj.ObjectName + " (" + transcodeProfile.GetDisplayName() + ")");

            package.ParameterCollection.Add("SourceFilePathUnc", firstObj.Metadata.GetString(CasMetadataType.UNCFullPath));
            package.ParameterCollection.Add("SourceFilePathLocal", firstObj.Metadata.GetString(CasMetadataType.LocalFullPath));
            
            // The output name defaults to the first object's UNC file name without extension;
            // TargetFileName replaces it when set.
            string scrappedFileName = Path.GetFileNameWithoutExtension(firstObj.Metadata.GetString(CasMetadataType.UNCFullPath));

            if (!string.IsNullOrEmpty(settings.TargetFileName))
            {
                scrappedFileName = settings.TargetFileName;
            }

            MPSTimelineParams tp = new MPSTimelineParams();
            tp.FrameRate = firstObj.Metadata.GetDouble(CasMetadataType.FrameRate);

            // With no frame rate in the first object's metadata, the profile's encoder settings
            // supply it; the cast requires the profile to hold MI2EncoderCompressionSettings.
            if (tp.FrameRate == 0)
                tp.FrameRate = ((MI2EncoderCompressionSettings)transcodeProfile.Profile).GetFrameRate();

            string targetFile = null;
            string targetFileUnc = null;

            string lastResolution = "";
            // Per object, maxResolutionCounter is fed the aspect-ratio string and maxARCounter the
            // width:height string; GetMax on each later sets the package's ratio and frame size
            // respectively.
            MaxCounter maxResolutionCounter = new MaxCounter();
            MaxCounter maxARCounter = new MaxCounter();

            foreach (CasObject obj in objList)
            {

                #region Clips

                MPSTimelineSourceItem tmpItem = new MPSTimelineSourceItem();

                if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                    tmpItem.NetConnParam = obj.OwnerProject.ArchiveProject.GetConnectionParam(obj);

                tmpItem.Path = obj.Metadata.GetFullPath();

                // Video and audio presence are judged by whether Width and AudioBitRateInKB
                // metadata items exist.
                tmpItem.HasVideo = obj.Metadata.Items.GetItem(CasMetadataType.Width) != null;
                tmpItem.HasAudio = obj.Metadata.Items.GetItem(CasMetadataType.AudioBitRateInKB) != null;

                CasTimeCode inTime = obj.Metadata.GetTimeCode(CasMetadataType.MarkIn);
                CasTimeCode outTime = obj.Metadata.GetTimeCode(CasMetadataType.MarkOut);

                // In and Out are set only when mark metadata exists; otherwise they keep the
                // item's own values.
                if (inTime != null)
                    tmpItem.In = inTime.Position;

                if (outTime != null)
                    tmpItem.Out = outTime.Position;

                // Items go into SourceList in collection order, which is the playlist order.
                tp.SourceList.Add(tmpItem);

                #region Aspect Ratio

                string resString = obj.Metadata.GetString(CasMetadataType.AspectRatio);

                // The stored ratio is split on ':'; example: "16:9" gives 16 and 9. A value
                // without both parts, or with non-numbers, throws.
                if (!string.IsNullOrEmpty(resString))
                {
                    string[] val = resString.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    int num = Convert.ToInt32(val[0]);
                    int den = Convert.ToInt32(val[1]);

                    tmpItem.SourceARNum = num;
                    tmpItem.SourceARDen = den;

                    tmpItem.AspectRatioConvertionMethod = MtsMI2ARConversionMethod.ARCONV_DO_NOTHING;
                }

                // The ratio string is counted even when it is empty.
                maxResolutionCounter.Add(resString);
                lastResolution = resString;

                // Frame size as "width:height", for example "1920:1080".
                string resolution = obj.Metadata.GetInt(CasMetadataType.Width).ToString() + ":" + obj.Metadata.GetInt(CasMetadataType.Height).ToString();

                maxARCounter.Add(resolution);

                tmpItem.IsSubtitle = obj.AssetFormat == CasFormat.SUB || obj.AssetFormat == CasFormat.SRT ||
                    obj.AssetFormat == CasFormat.SSA || obj.AssetFormat == CasFormat.STL ||
                    obj.AssetFormat == CasFormat.SMI;

                // Still images take their length from ImportDuration, replacing any mark out.
                if (obj.AssetType == CasObjectType.Image)
                {
                    tmpItem.IsStillImage = true;
                    tmpItem.Out = obj.Metadata.GetTimeCode(CasMetadataType.ImportDuration).Position;
                }

                #endregion

                #endregion
            }

            // A null result leaves the ratio as it is, and the -1 tests below supply defaults.
            string resolutionQuery = maxResolutionCounter.GetMax();

            if (resolutionQuery != null)
            {
                string[] val = resolutionQuery.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                tp.ARNum = Convert.ToInt32(val[0]);
                tp.ARDen = Convert.ToInt32(val[1]);
            }

            string targetResolutionQuery = maxARCounter.GetMax();

            if (targetResolutionQuery != null)
            {
                string[] val = targetResolutionQuery.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                tp.Width = Convert.ToInt32(val[0]);
                tp.Height = Convert.ToInt32(val[1]);
            }

            if (tp.Width == -1)
            {
                tp.Width = 720;
                tp.Height = 576;
            }

            if (tp.ARNum == -1)
            {
                tp.ARNum = 4;
                tp.ARDen = 3;
            }

            tp.AudioChannelCount = 0;

            if (!string.IsNullOrEmpty(scrappedFileName))
            {
                bool changeExtension = false;
                string ext = null;

                ext = MtsMediaFileOperations.GetTranscodeExtension(transcodeProfile);

                if (Path.HasExtension(scrappedFileName))
                {
                    string providedFileExtension = Path.GetExtension(scrappedFileName);

                    if (string.Compare(providedFileExtension, ext, true) != 0)
                        changeExtension = true;
                }
                else
                    changeExtension = true;

                if (changeExtension)
                    scrappedFileName += ext;
            }

            targetFile = null;
            targetFileUnc = null;

            // Only CreateNew prefixes a target folder; other modes send just the file name, since
            // appending to a null string yields the name alone.
            if (settings.AssetCreation == AssetCreationMode.CreateNew)
            {
                targetFile = settings.TargetFolderLocal;
                targetFileUnc = settings.TargetFolderUnc;

                if (!string.IsNullOrEmpty(targetFile) && !targetFile.EndsWith("\\"))
                    targetFile += "\\";

                if (!string.IsNullOrEmpty(targetFileUnc) && !targetFileUnc.EndsWith("\\"))
                    targetFileUnc += "\\";
            }

            // Same P2 naming rule as the timeline package.
            if (!toP2)
            {
                targetFile += scrappedFileName;
                targetFileUnc += scrappedFileName;
            }
            else
            {
                if (!P2File.IsValidP2FileName(Path.GetFileNameWithoutExtension(scrappedFileName)))
                {
                    string p2BaseFileName = P2File.GenerateP2BaseFileName();
                    targetFile += p2BaseFileName;
                    targetFileUnc += p2BaseFileName;
                }
                else
                {
                    targetFile += scrappedFileName;
                    targetFileUnc += scrappedFileName;
                }
            }

            package.ParameterCollection.Add("TargetFilePath", targetFile);
            package.ParameterCollection.Add("TargetFilePathUnc", targetFileUnc);

            if (settings.MPSJobExpirationType == JobExpirationType.Date)
                package.ParameterCollection.Add("JobExpireDate", settings.MPSJobExpireDate);
            else if (settings.MPSJobExpirationType == JobExpirationType.WaitDuration)
                package.ParameterCollection.Add("JobExpireDuration", settings.MPSJobExpireDuration);

            package.ParameterCollection.Add("TimelineParams", tp);
            return package;
        }

        /// <summary>
        /// Builds the MPS package for one asset, used both for MPS sends and for local image
        /// transcodes. Besides reading settings it writes to them: auto archive and silent runs
        /// overwrite the target folders, and silent non-attachment runs overwrite AssetCreation and
        /// DeleteSourceFile from the library options, which later code and later objects sharing
        /// the settings see. A failed auto-archive setup returns an empty MPSPackage instead of
        /// throwing.
        /// </summary>
        public static MPSPackage CreateMPSPackage(CasObject obj, CasObject parentObj, MtsTranscodeSettings settings)
        {
            MtsLibraryOptions libraryOptions = null;
            #region Archive

            // The parent's library options are the defaults unless the target bin replaces them
            // below, online as well, since the silent branches below read them.
            if (obj.ParentObject != null)
                libraryOptions = obj.ParentObject.LibraryOptions;

            // Proxy requests get a CreateProxy package, everything else a Transcode package.
            MPSPackage package = new MPSPackage(settings.ForProxy ? MPSMessageType.CreateProxy : MPSMessageType.Transcode);
            
            if (settings.PredefinedJobId != null)
                package.PackageID = settings.PredefinedJobId;
            
            package.ParameterCollection.Add("ForWebProxy", settings.ForProxy && settings.ForWebProxy);
            
            #region Mts
            MPSProjectInfo pInfo = new MPSProjectInfo(obj.OwnerProject);
            package.ParameterCollection.Add("SourceProjectInfo", pInfo);
            #endregion

            #region Misc. - AssetType
            package.ParameterCollection.Add("AssetType", obj.AssetType);

            package.ParameterCollection.Add("ObjectName", obj.ObjectName);
            package.ParameterCollection.Add("ObjectID", obj.GUID);
            package.ParameterCollection.Add("AssetID", obj.ObjectID);
           
            // The guard tests the object's own parent, while the IDs written come from parentObj.
            if (obj.ParentObject != null)
            {
                package.ParameterCollection.Add("ParentObjectGUID", parentObj.GUID);
                package.ParameterCollection.Add("ParentObjectID", parentObj.ObjectID);
            }

            if (settings.DifferentTargetBin && settings.TargetBin != null)
            {
                if (package.ParameterCollection.ContainsKey("ParentObjectGUID"))
                {
                    package.ParameterCollection["ParentObjectGUID"] = settings.TargetBin.GUID;
                    package.ParameterCollection["ParentObjectID"] = settings.TargetBin.ObjectID;
                }
                else
                {
                    package.ParameterCollection.Add("ParentObjectGUID", settings.TargetBin.GUID);
                    package.ParameterCollection.Add("ParentObjectID", settings.TargetBin.ObjectID);
                }
            }
            #endregion

            #region Auto Archive
            bool autoArchiveEnabled = false;
            List<MtsLibraryArchivePlace> autoArchiveDiskList = null;

            // For plain transcodes with a target bin, auto archive and the library options come
            // from that bin; otherwise auto archive is looked up on the object's parent, and only
            // when the application is offline. An empty list of archive places leaves it off.
            if (!settings.ForProxy && !settings.ForAttachment && settings.TargetBin != null)
            {
                settings.TargetBin.LoadAllOptions(true);

                libraryOptions = settings.TargetBin.LibraryOptions;

                autoArchiveDiskList = settings.TargetBin.OwnerProject.LibraryProject.GetArchivePlaces(settings.TargetBin);
                autoArchiveEnabled = autoArchiveDiskList.Count > 0;
            }
            else if (!CasStatics.IsElnenorOnline)
            {
                autoArchiveDiskList = obj.ParentObject.OwnerProject.LibraryProject.GetArchivePlaces(obj.ParentObject);
                autoArchiveEnabled = autoArchiveDiskList.Count > 0;
            }

            MtsLibraryArchivePlace bestArchivePlace = null;

            if (autoArchiveEnabled)
            {
                DateTime dt = DateTime.Now;
                // The date folder is built from the current year, month and day without zero
                // padding, each followed by a backslash; a month of 3 gives "3", not "03".
                string dateFolder = dt.Year.ToString() + "\\" + dt.Month.ToString() + "\\" + dt.Day.ToString() + "\\";

                // The best of the listed places is chosen with the 1000000 argument; none found
                // gives an empty package.
                bestArchivePlace = obj.OwnerProject.LibraryProject.GetBestArchivePlace(autoArchiveDiskList, 1000000);

                if (bestArchivePlace == null)
                    return new MPSPackage();

                // Proxies go under a P subfolder of the place and other files under F, then the
                // date folder; the same path is used as local and UNC folder.
                if (settings.ForProxy)
                {
                    settings.TargetFolderUnc = bestArchivePlace.Directory + "\\P\\" + dateFolder;
                    settings.TargetFolderLocal = bestArchivePlace.Directory + "\\P\\" + dateFolder;
                }
                else
                {
                    settings.TargetFolderUnc = bestArchivePlace.Directory + "\\F\\" + dateFolder;
                    settings.TargetFolderLocal = bestArchivePlace.Directory + "\\F\\" + dateFolder;
                }

                // The folder is created up front; a failure is logged and an empty package is
                // returned.
                try
                {
                    if (!Directory.Exists(settings.TargetFolderUnc))
                        Directory.CreateDirectory(settings.TargetFolderUnc);
                }
                catch (Exception e)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("Archive " + e.Message);
                    return new MPSPackage();
                }
            }
            #endregion           
            
            #region Set Options
            // Check Proxy

            if (settings.ForProxy)
            {
                // Proxy folders are derived only for silent runs without auto archive: the
                // library's proxy folder, or the source file's own folder. Interactive runs keep
                // the folders already in settings.
                if (!autoArchiveEnabled && settings.Silent)
                {
                    if (libraryOptions.ProxyFileLocation == MtsTranscodeFileLocation.TargetFolder)
                    {
                        settings.TargetFolderLocal = libraryOptions.ProxyFolder;
                        settings.TargetFolderUnc = CASUNC.GetUNC(libraryOptions.ProxyFolder);
                    }
                    else
                    { 
                        // Here the local folder comes from the local path and the UNC folder from
                        // the full path.
                        settings.TargetFolderLocal = Path.GetDirectoryName(obj.Metadata.GetFullLocalPath());
                        settings.TargetFolderUnc = Path.GetDirectoryName(obj.Metadata.GetFullPath());
                    }
                }                
            }
            else
            {
                if (settings.Silent)
                {
                    if (!settings.ForAttachment)
                    {
                        // Silent plain transcodes take the creation mode and delete flag from the
                        // library options, overwriting what the caller set.
                        settings.AssetCreation = libraryOptions.AssetCreation;
                        settings.DeleteSourceFile = libraryOptions.DeleteSourceFile;
                    }

                    if (!autoArchiveEnabled)
                    {

                        if (libraryOptions.TranscodeFileLocation == MtsTranscodeFileLocation.TargetFolder)
                        {
                            settings.TargetFolderLocal = libraryOptions.TranscodeFolder;
                            settings.TargetFolderUnc = CASUNC.GetUNC(libraryOptions.TranscodeFolder);
                        } 
                        else
                        { 
                            // Both folders are the directory of GetFullPath here, unlike the proxy
                            // branch, which uses the local path for the local folder.
                            settings.TargetFolderLocal = Path.GetDirectoryName(obj.Metadata.GetFullPath());
                            settings.TargetFolderUnc = Path.GetDirectoryName(obj.Metadata.GetFullPath());
                        }

                        // Date subfolders are appended with exactly one backslash in between,
                        // giving the folder followed by year, month and day as separate levels.
                        if (libraryOptions.CreateDateFolders)
                        {
                            DateTime created = DateTime.Now;

                            string year = created.Year.ToString();
                            string month = created.Month.ToString();
                            string day = created.Day.ToString();

                            string subPath = year + "\\" + month + "\\" + day;

                            if (settings.TargetFolderLocal.EndsWith("\\"))
                                settings.TargetFolderLocal += subPath;
                            else
                                settings.TargetFolderLocal += "\\" + subPath;

                            if (settings.TargetFolderUnc.EndsWith("\\"))
                                settings.TargetFolderUnc += subPath;
                            else
                                settings.TargetFolderUnc += "\\" + subPath;
                        }
                    }

                    // same parameters for transcode and attachment
                    if (!settings.ForAttachment)
                    {
                        package.ParameterCollection.Add("AssetCreationMode", libraryOptions.AssetCreation);

                        // DeleteSourceAsset is sent only for CreateNew. DeleteSourceFile is sent
                        // when CreateNew deletes the source asset or ChangeSource deletes the
                        // source file, carrying settings.DeleteSourceFile, which was just set from
                        // the options.
                        if (libraryOptions.AssetCreation == AssetCreationMode.CreateNew)
                        {
                            package.ParameterCollection.Add("DeleteSourceAsset", libraryOptions.DeleteSourceAsset);
                        }

                        if ((libraryOptions.AssetCreation == AssetCreationMode.CreateNew && libraryOptions.DeleteSourceAsset) ||
                            (settings.AssetCreation == AssetCreationMode.ChangeSource && settings.DeleteSourceFile))
                        {
                            package.ParameterCollection.Add("DeleteSourceFile", settings.DeleteSourceFile);
                        }
                    }
                    else
                    {
                        package.ParameterCollection.Add("AssetCreationMode", settings.AssetCreation);
                    }
                } else
                {
                    package.ParameterCollection.Add("AssetCreationMode", settings.AssetCreation);

                    // Interactive runs send the caller's mode, the delete flag only for
                    // ChangeSource with deletion, and IgnoreSourceAssetJobs.
                    if (settings.AssetCreation == AssetCreationMode.ChangeSource && settings.DeleteSourceFile)
                    {
                        package.ParameterCollection.Add("DeleteSourceFile", settings.DeleteSourceFile);
                    }

                    package.ParameterCollection.Add("IgnoreSourceAssetJobs", true);
                }
            }            
            #endregion

            // Set best archive place
            if (autoArchiveEnabled)
            {
                package.ParameterCollection.Add("NewAssetName", obj.ObjectName);
                package.ParameterCollection.Add("DiskSerialNumber", bestArchivePlace.ID);
                package.ParameterCollection.Add("ConnectionParamForSource", obj.OwnerProject.LibraryProject.GetConnectionParam(obj));
                package.ParameterCollection.Add("ConnectionParamForTarget", bestArchivePlace.GetConnectionParam());
            }
            else if (settings.SingleAsset)
            {
                // Without auto archive, a single-asset non-proxy request may name the new asset;
                // with auto archive, the object's own name, the place ID as disk serial and both
                // connection parameters were added instead.
                if (!settings.ForProxy && !String.IsNullOrEmpty(settings.AssetName))
                {
                    package.ParameterCollection.Add("NewAssetName", settings.AssetName);
                }
            }

            package.ParameterCollection.Add("UserID", obj.OwnerProject.CurrentUser.UserID);
            package.ParameterCollection.Add("UserName", obj.OwnerProject.CurrentUser.Username);
            package.ParameterCollection.Add("DomainUser", Environment.UserDomainName + "\\" + Environment.UserName);

            MtsTranscodeProfile transcodeProfile = null;
            MtsOverlaySettings overlayPreset = null;

            // Profile and overlay follow the asset type; audio has no overlay, and other asset
            // types leave both null.
            if (obj.AssetType == CasObjectType.Video)
            {
                transcodeProfile = settings.VideoProfile;
                overlayPreset = settings.OverlayPreset;
            } 
            else if (obj.AssetType == CasObjectType.Sequence)
            {
                overlayPreset = settings.SequenceOverlayPreset;
                transcodeProfile = settings.SequenceProfile;
            }
            else if (obj.AssetType == CasObjectType.Audio)
            {
                transcodeProfile = settings.AudioProfile;
            }
            else if (obj.AssetType == CasObjectType.Image)
            {
                transcodeProfile = settings.ImageProfile;
                overlayPreset = settings.ImageOverlayPreset;
            }

            bool toP2 = false;

            if (transcodeProfile != null)
            {                
                package.ParameterCollection.Add("TranscodeProfile", transcodeProfile.ToXML(true) );

                toP2 = transcodeProfile.FormatCategory != null && transcodeProfile.FormatCategory.StartsWith("P2.");
                package.ParameterCollection.Add("ToP2", toP2);
            }

            if (overlayPreset != null)
            {
                package.ParameterCollection.Add("OverlayPreset", overlayPreset.ToXML() );
            }
            
            #region Special parameter conditions

            // Attachment name is the profile name plus a hyphen and the overlay name when there is
            // an overlay; unlike the timeline package there is no AttachmentName override.
            if (settings.ForAttachment)
            {
                string attachmentName = transcodeProfile.Name;

                if (overlayPreset != null)
                {
                    attachmentName += "-" + overlayPreset.Name;
                }

                package.ParameterCollection.Add("AttachmentName", attachmentName);
            }
            
            package.ParameterCollection.Add("JobDisplayName", obj.ObjectName + " (" + transcodeProfile.GetDisplayName() + ")");

            // Trimming applies only to audio, video and sequences. MarkInOut reads the mark
            // metadata, other trim modes the InFrame and OutFrame metadata.
            if (settings.TrimMode != MtsTrimMode.NoTrim && (obj.AssetType == CasObjectType.Audio || obj.AssetType == CasObjectType.Video || obj.AssetType == CasObjectType.Sequence))
            {
                if (settings.TrimMode != MtsTrimMode.NoTrim)
                {
                    double assetSourceIn = -1;
                    double assetSourceOut = -1;

                    CasTimeCode assetTempIn = null;
                    CasTimeCode assetTempOut = null;

                    if (settings.TrimMode == MtsTrimMode.MarkInOut)
                    {
                        assetTempIn = obj.Metadata.GetTimeCode(CasMetadataType.MarkIn);
                        assetTempOut = obj.Metadata.GetTimeCode(CasMetadataType.MarkOut);
                    }
                    else
                    {
                        assetTempIn = obj.Metadata.GetTimeCode(CasMetadataType.InFrame);
                        assetTempOut = obj.Metadata.GetTimeCode(CasMetadataType.OutFrame);
                    }

                    if (assetTempIn != null)
                        assetSourceIn = assetTempIn.TotalSeconds;

                    if (assetTempOut != null)
                        assetSourceOut = assetTempOut.TotalSeconds;

                    // -1 stands for a missing point. SourceIn is sent for any point at or after 0,
                    // SourceOut only when positive and after the in point. Example: in 5 s and out
                    // 3 s send only SourceIn; no in point and out 3 s send SourceOut, since 3 >
                    // -1.
                    if (assetSourceIn >= 0)
                        package.ParameterCollection.Add("SourceIn", assetSourceIn);

                    if (assetSourceOut > 0)
                    {
                        if (assetSourceOut > assetSourceIn)
                            package.ParameterCollection.Add("SourceOut", assetSourceOut);
                    }
                }
            }
            #endregion

            #region Assign Source File path

            package.ParameterCollection.Add("SourceFilePathUnc", obj.Metadata.GetString(CasMetadataType.UNCFullPath));
            package.ParameterCollection.Add("SourceFilePathLocal", obj.Metadata.GetString(CasMetadataType.LocalFullPath));

            #endregion

            // The default name is the source's UNC file name without extension; single-asset
            // requests may replace it with TargetFileName.
            string scrappedFileName = Path.GetFileNameWithoutExtension(obj.Metadata.GetString(CasMetadataType.UNCFullPath));

            if (settings.SingleAsset)
            {
                if (!String.IsNullOrEmpty(settings.TargetFileName))
                {
                    scrappedFileName = settings.TargetFileName;
                }
            }

            // Non-P2 attachments get the profile name in brackets; example: "clip" with profile
            // "Web" becomes "clip (Web)".
            if (settings.ForAttachment && !toP2)
            {
                scrappedFileName = scrappedFileName + " (" + transcodeProfile.Name + ")";
            }

            if (!string.IsNullOrEmpty(scrappedFileName))
            {
                bool changeExtension = false;
                string ext = null;

                // With auto archive and non-P2 output, the name is replaced by a new GUID,
                // dropping any suffix added above, so each file in the archive place gets a
                // distinct name.
                if (!toP2 && autoArchiveEnabled)
                    scrappedFileName = Guid.NewGuid().ToString();

                ext = MtsMediaFileOperations.GetTranscodeExtension(transcodeProfile);

                if (Path.HasExtension(scrappedFileName))
                {
                    string providedFileExtension = Path.GetExtension(scrappedFileName);

                    if (string.Compare(providedFileExtension, ext, true) != 0)
                        changeExtension = true;
                }
                else
                    changeExtension = true;

                if (changeExtension)
                    scrappedFileName += ext;
            }
            
            string targetFile = null;
            string targetFileUnc = null;

            // Modes that produce a separate file use the folders from settings; ChangeSource and
            // any other mode write into the source file's own folder.
            if (settings.AssetCreation == AssetCreationMode.Attach || settings.AssetCreation == AssetCreationMode.CreateNew || settings.AssetCreation == AssetCreationMode.DoNotTranscodeAndDoNotCreate)
            {
                targetFile = settings.TargetFolderLocal;
                targetFileUnc = settings.TargetFolderUnc;

                // The storage handler is chosen from the local folder, or the UNC one when the
                // local folder is null, and supplies the separator used for both paths.
                IMtsExportStorageHandler storageHandler = StorageHandlerFactory.GetStorageHandlerForPath(targetFile ?? targetFileUnc);

                if (!string.IsNullOrEmpty(targetFile) && !targetFile.EndsWith(storageHandler.DirectorySeparatorChar))
                    targetFile += storageHandler.DirectorySeparatorChar;

                if (!string.IsNullOrEmpty(targetFileUnc) && !targetFileUnc.EndsWith(storageHandler.DirectorySeparatorChar))
                    targetFileUnc += storageHandler.DirectorySeparatorChar;
            }
            else
            {
                // Here the target folder is the directory of the source file's local and UNC
                // paths.
                targetFile = obj.Metadata.GetString(CasMetadataType.LocalFullPath);
                targetFileUnc = obj.Metadata.GetString(CasMetadataType.UNCFullPath);

                IMtsExportStorageHandler storageHandler = StorageHandlerFactory.GetStorageHandlerForPath(targetFile ?? targetFileUnc);

                if (!string.IsNullOrEmpty(targetFile))
                    targetFile = storageHandler.GetDirectoryName(targetFile) + storageHandler.DirectorySeparatorChar;

                if (!string.IsNullOrEmpty(targetFileUnc))
                    targetFileUnc = storageHandler.GetDirectoryName(targetFileUnc) + storageHandler.DirectorySeparatorChar;
            }

            // Same P2 naming rule as the other package builders.
            if (!toP2)
            {
                targetFile += scrappedFileName;
                targetFileUnc += scrappedFileName;
            }
            else
            {
                if (!P2File.IsValidP2FileName(Path.GetFileNameWithoutExtension(scrappedFileName)))
                {
                    string p2FileName = P2File.GenerateP2BaseFileName();
                    targetFile += p2FileName;
                    targetFileUnc += p2FileName;
                }
                else
                {
                    targetFile += scrappedFileName;
                    targetFileUnc += scrappedFileName;
                }
            }

            package.ParameterCollection.Add("TargetFilePath", targetFile);
            package.ParameterCollection.Add("TargetFilePathUnc", targetFileUnc);
            
            if (settings.MPSJobExpirationType == JobExpirationType.Date)
                package.ParameterCollection.Add("JobExpireDate", settings.MPSJobExpireDate);
            else if (settings.MPSJobExpirationType == JobExpirationType.WaitDuration)
                package.ParameterCollection.Add("JobExpireDuration", settings.MPSJobExpireDuration);

            // Sequences also carry their first file number, file count and source frame rate; a
            // missing or non-positive frame rate becomes 24.
            if (obj.AssetType == CasObjectType.Sequence)
            {
                int startIndex = obj.Metadata.GetInt(CasMetadataType.MetadataFirstFileSequenceNumber);
                int sequenceCount = obj.Metadata.GetInt(CasMetadataType.MetadataImageSequenceCount);

                double imageSequenceFrameRate = obj.Metadata.GetDouble(CasMetadataType.MetadataImageSequenceFrameRate);

                if (imageSequenceFrameRate <= 0)
                {
                    imageSequenceFrameRate = 24;
                }

                package.ParameterCollection.Add("SequenceStartIndex", startIndex);
                package.ParameterCollection.Add("SequenceFileCount", sequenceCount);
                package.ParameterCollection.Add("SequenceSourceFrameRate", imageSequenceFrameRate);
            }
            #endregion
            return package;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Silent runs report the message through the application's progress event with this
        /// instance as sender; interactive runs show a message box.
        /// </summary>
        private void Inform(CasObject obj, string msg, MtsTranscodeSettings settings)
        {
            if (settings.Silent)
            {
                MtsProgressArg progressArg = new MtsProgressArg();
                progressArg.ObjectName = obj.ObjectName;
                progressArg.Message = new MtsInfoMessageArg(msg, obj);
                ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent(this, progressArg);
                progressArg.Status = InfoMessage.ErrorOccured;
            }
            else
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(msg);
        }
        
        #endregion

        /// <summary>
        /// Message texts filled by LoadLanguageText; null until it runs.
        /// </summary>
        private static string m_langMsgNoMPSFound = null;
        private static string m_langMsgNoDisk = null;
        private static string m_langMsgSourceDiskNotActive = null;
        private static string m_langMsgServerDisconnected = null;
    }
}
