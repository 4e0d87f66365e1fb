/*
 * Builds archive-server commands for assets and sends them through Talker. The operations are:
 * deleting proxies, web proxies and attachments, adding attachments, joining several assets into a
 * new video asset, changing an asset's source file and setting a proxy. Most methods follow the
 * same path. They choose an MtsDisk, either by a serial number stored in metadata or by free space
 * through ArchiveServerList. They then take the disk's OwnerServer, stop if it is null or offline,
 * fill package.Job, serialize the package into a CasCommand with MtsConverter.ToByteArray and send
 * it to server.OwnerConnection. State shared across the methods is ArchiveServerList, Talker and
 * the project database. Progress is reported as 0 and then 100 around the send, so it tracks the
 * hand-off to the server, not the server's own work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using System.IO;
using Elnenor.Library.Enums;
using Elnenor.Servers;

using Elnenor.StorageManagement;
using Elnenor.Utility;
using Elnenor.Win32.Network;
using Elnenor.Library.Database;

using Elnenor.Library;
using PridaRex;
using PridaRex.Classes;
using AwsS3Integration;

namespace Elnenor.Library
{
    public partial class CasArchiveProject : IDisposable
    {
        /// <summary>
        /// Works in one of two modes, chosen by whether obj is given. With obj, a Cancel creation
        /// type deletes the request; otherwise the creation type and both destination paths from
        /// package.Job are stored on the object as a serialized MtsArchiveRequestParam. Without
        /// obj, the request is saved only if it exists, result is 0 and the package is not a
        /// cancel. package is dereferenced unchecked in the obj branch, so it must be non-null
        /// there.
        /// </summary>
        private void doRequestWorks(MtsRequest request, int result, CasArchivePackage package, CasObject obj)
        {
            if (obj != null)
            {
                if (package.FileCreationType == CasFileCreationType.Cancel)
                {
                    request.Delete();
                    return;
                }

                MtsArchiveRequestParam p = new MtsArchiveRequestParam();
                p.FileCreationType = package.FileCreationType;
                p.DestinationPath = package.Job.DestinationPath;
                p.ProxyDestinationPath = package.Job.ProxyDestinationPath;

                // The parameters are stored as a byte array under
                // MtsStorageManagementKeys.RequestParams, so any reader must deserialize the same
                // MtsArchiveRequestParam type.
                Project.Database.ObjectPropertiesSet(obj.GUID, MtsStorageManagementKeys.RequestParams, MtsConverter.ToByteArray(p));

            }
            else
            {
                if (request == null)
                    return;

                // Any non-zero result counts as a failure and is checked before the cancel test,
                // so a failed request is deleted whatever the package says.
                if (result != 0)
                {
                    request.Delete();
                    return;
                }

                // Here a null package is allowed and simply skips the cancel test, leading to
                // Save.
                if (package != null && package.FileCreationType == CasFileCreationType.Cancel)
                {
                    request.Delete();
                    return;
                }

                request.Save();
            }
        }

        private void loadChilds(CasObject objTobeArchived)
        {
            // Passes true to LoadChildObjects on the object to be archived.
            objTobeArchived.LoadChildObjects(true);
        }

        /// <summary>
        /// Serializes the package and sends it to the server's connection. It does not check
        /// whether the server is online, so callers must pass a server that is known to be
        /// reachable. server must be non-null because OwnerConnection is read unguarded.
        /// </summary>
        void SendPackage(CasArchivePackage package, MtsArchiverServerInfo server)
        {
            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));

            if (Talker == null)
                return;

            Talker.Send(server.OwnerConnection, command);

            // The command is disposed only after Send has returned.
            command.Dispose();
        }

        /// <summary>
        /// Arşiv Sunucu bilgilerini güncelleme mesajı gönderir.
        /// </summary>
        public void SendReloadStorageManagementInfo()
        {
            // The package carries only its Type, with no Job fields set.
            CasArchivePackage package = new CasArchivePackage();
            package.Type = CasArchiveCommand.UpdateStorageManagementInfo;

            // One command is serialized once and the same instance is sent to every server in the
            // loop.
            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));

            foreach (MtsArchiverServerInfo server in ArchiveServerList)
            {
                // Null or offline servers are skipped silently, so they do not receive the update
                // message.
                if (MtsArchiverServerInfo.IsNullOrOffline(server) == true)
                    continue;

                Talker.Send(server.OwnerConnection, command);
            }


            // Disposed once, after the last send.
            command.Dispose();

        }

        public void DeleteProxy(CasObject obj)
        {
            // Delegates entirely to GetDeleteProxyPackage, which returns nothing and does the
            // sending itself.
            GetDeleteProxyPackage(obj);
        }

        /// <summary>
        /// Bins and containers skip the archived-count check and go straight to the disk lookup.
        /// For assets, the proxy path and name are placed on the job, and the database is asked how
        /// many archived records exist for the proxy file ID. If the count is above one, only this
        /// object's proxy metadata is cleared and no command is sent. For example, a count of 2
        /// clears the metadata and returns, while a count of 1 continues to the delete command.
        /// </summary>
        private void GetDeleteProxyPackage(CasObject obj)
        {
            CasArchivePackage package = new CasArchivePackage();

            if (obj.ObjectType == CasObjectType.Bin || obj.ObjectType == CasObjectType.Container)
            {
            }
            else
            {
                package.Job.ArchiveProxyPath = obj.Metadata.GetString((int)CasMetadataKeys.AssetProxyFilePath);
                package.Job.Name = obj.ObjectName;
                //check wheter the file is archived or not. Count - 1 >= 1
                string getParentObjectid = obj.Metadata.GetString((int)CasMetadataKeys.AssetProxyFileID);
                // count starts at 0, so a lookup that leaves it unchanged leads on to the delete
                // command.
                int count = 0;
                string SignandPath = string.Empty;
                Project.Database.IsObjectProxyFileArchived(getParentObjectid, ref SignandPath, ref count);
                if (count > 1)
                {
                    // false selects the regular proxy metadata; the web-proxy variant passes true.
                    // Saving the metadata and then calling UpdateItem keeps the project item in
                    // step with the stored metadata.
                    CasObject.RemoveProxyMetadata(obj, false);
                    obj.Metadata.Save(false);
                    obj.OwnerProject.UpdateItem(obj);
                    return;
                }
            }

            // The proxy's disk is found by the serial number stored in metadata; ChangeSourceFile
            // treats long.MinValue from GetLong as a missing serial.
            long serialNumber = obj.Metadata.GetLong((int)CasMetadataKeys.AssetProxyDiskSerialNumber);

            MtsDisk owner = ArchiveServerList.GetDiskBySerialNumber(serialNumber);
            // When no known disk has that serial, the proxy metadata is cleared locally and
            // nothing is sent to any server.
            if (owner == null)
            {
                CasObject.RemoveProxyMetadata(obj, false);
                obj.Metadata.Save(false);
                obj.OwnerProject.UpdateItem(obj);
                return;
            }

            MtsArchiverServerInfo server = owner.OwnerServer;
            // When the owning server is offline, the user is warned and the metadata is left as it
            // was, so the delete can be tried again later.
            if (MtsArchiverServerInfo.IsNullOrOffline(server) == true)
            {
                DialogResult dr = MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgServerDisconnected, server), MessageBoxIcon.Warning, MessageBoxButtons.OK);
                return;
            }

            package.Job.ObjectID = obj.ObjectID;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectType = obj.ObjectType;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Type = CasArchiveCommand.DeleteProxy;
            // The job identity fields are filled only after every early exit has passed, just
            // before serialization.
            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));

            // The action is recorded as soon as the command has been handed to Talker, not after
            // the server reports back.
            Talker.Send(server.OwnerConnection, command);

            // userID is null when the project has no current user, and AddAction is called with
            // that null.
            string userID = obj.OwnerProject.CurrentUser != null ? obj.OwnerProject.CurrentUser.UserID : null;

            obj.OwnerProject.Database.AddAction(CasActionGroup.Proxy, obj.ObjectName, CasActionType.ProxyDelete, "", obj.ObjectID, userID);
        }

        public void DeleteWebProxy(CasObject obj)
        {
            // Delegates entirely to GetDeleteWebProxyPackage.
            GetDeleteWebProxyPackage(obj);
        }

        /// <summary>
        /// Follows the same steps as GetDeleteProxyPackage but reads the web-proxy metadata keys,
        /// passes true to RemoveProxyMetadata and sends DeleteWebProxy. Unlike the regular proxy
        /// path, it records no action in the database.
        /// </summary>
        private void GetDeleteWebProxyPackage(CasObject obj)
        {
            CasArchivePackage package = new CasArchivePackage();

            if (obj.ObjectType == CasObjectType.Bin || obj.ObjectType == CasObjectType.Container)
            {
            }
            else
            {
                package.Job.WebProksiArchivePath = obj.Metadata.GetString((int)CasMetadataKeys.AssetWebProxyFilePath);
                package.Job.Name = obj.ObjectName;
                //check wheter the file is archived or not. Count - 1 >= 1
                string getParentObjectid = obj.Metadata.GetString((int)CasMetadataKeys.AssetWebProxyFileID);
                int count = 0;
                string SignandPath = string.Empty;
                // A count above 1 takes the metadata-only path, as in the regular proxy case.
                Project.Database.IsObjectWebProxyFileArchived(getParentObjectid, ref SignandPath, ref count);
                if (count > 1)
                {
                    CasObject.RemoveProxyMetadata(obj, true);
                    obj.Metadata.Save(false);
                    obj.OwnerProject.UpdateItem(obj);
                    return;
                }
            }

            long serialNumber = obj.Metadata.GetLong((int)CasMetadataKeys.AssetWebProxyDiskSerialNumber);

            // An unknown serial leads to clearing the web-proxy metadata locally, with no command
            // sent.
            MtsDisk owner = ArchiveServerList.GetDiskBySerialNumber(serialNumber);
            if (owner == null)
            {
                CasObject.RemoveProxyMetadata(obj, true);
                obj.Metadata.Save(false);
                obj.OwnerProject.UpdateItem(obj);
                return;
            }

            MtsArchiverServerInfo server = owner.OwnerServer;

            // An offline owner shows the disconnected warning and leaves the metadata untouched.
            if (MtsArchiverServerInfo.IsNullOrOffline(server) == true)
            {
                DialogResult dr = MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgServerDisconnected, server), MessageBoxIcon.Warning, MessageBoxButtons.OK);
                return;
            }

            package.Job.ObjectID = obj.ObjectID;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectType = obj.ObjectType;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Type = CasArchiveCommand.DeleteWebProxy;
            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));

            // Nothing follows the send, so no local metadata changes when the command goes out.
            Talker.Send(server.OwnerConnection, command);
        }

        /// <summary>
        /// Loads attachments only when none are loaded yet. Each attachment is then deleted with
        /// silence and fromDeleteAsset both true, so an offline server produces no message box per
        /// attachment and the local file path is included in each job.
        /// </summary>
        public void DeleteAttachments(CasObject obj)
        {
            if (obj.Attachments == null)
            {
                obj.LoadAttachments();
            }

            if (obj.Attachments == null || obj.Attachments.Count == 0)
                return;

            // Each attachment gets its own package and command; one that is skipped for an unknown
            // disk or offline server does not stop the rest.
            foreach (MtsAttachment attachment in obj.Attachments)
            {

                DeleteAttachment(obj, attachment, true, true);
            }
        }
        /// <summary>
        /// Builds a DeleteAttachment command for one attachment, sent to the server owning the disk
        /// whose serial the attachment records. AttachmentPath is set only when fromDeleteAsset is
        /// true. An unknown disk returns without any message even when silence is false. An offline
        /// server shows a warning only when silence is false. CurrentUser is dereferenced
        /// unguarded, so it must be set.
        /// </summary>
        public void DeleteAttachment(CasObject obj, MtsAttachment attachment, bool silence, bool fromDeleteAsset)
        {
            CasArchivePackage package = new CasArchivePackage();


            package.Job.AttachmentID = attachment.ID;
            package.Job.Name = attachment.Name;

            if (fromDeleteAsset)
                package.Job.AttachmentPath = attachment.FileLocalPath;

            long serialNumber = attachment.DiskSerialNumber;

            MtsDisk owner = ArchiveServerList.GetDiskBySerialNumber(serialNumber);
            if (owner == null)
                return;

            MtsArchiverServerInfo server = owner.OwnerServer;

            if (MtsArchiverServerInfo.IsNullOrOffline(server) == true)
            {
                if (silence == true)
                    return;
                DialogResult dr = MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgServerDisconnected, server), MessageBoxIcon.Warning, MessageBoxButtons.OK);
                return;
            }

            package.Job.ObjectID = obj.ObjectID;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectType = obj.ObjectType;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;

            package.Job.CurrentUserID = obj.OwnerProject.CurrentUser.UserID;
            package.Job.CurrentUserName = obj.OwnerProject.CurrentUser.Username;
            package.Job.CurrentWindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;

            package.Type = CasArchiveCommand.DeleteAttachment;
            // Serialized only after every job field, including the user identity, has been filled.
            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));

            Talker.Send(server.OwnerConnection, command);

        }

        /// <summary>
        /// Adds each file in turn. Every file is validated and sent on its own, so a rejected file
        /// does not stop the later ones.
        /// </summary>
        public void AddAttachmet(CasObject obj, string[] files)
        {
            for (int i = 0; i < files.Length; i++)
            {
                AddAttachmet(obj, files[i]);
            }
        }
        /// <summary>
        /// Requires the file's extension to be registered with the project's ExtensionManager;
        /// otherwise it notifies an unsupported type and returns. The disk is chosen by free space,
        /// and its server must be online. Only then is an AddAttachment job built, with a validated
        /// destination name and with the file name without extension used as both Name and
        /// AttachmentName.
        /// </summary>
        public void AddAttachmet(CasObject obj, string file)
        {
            CasExtension ext = obj.OwnerProject.ExtensionManager.FindExtension(Path.GetExtension(file));
            if (ext == null)
            {
                CasObject.NotifyApp(file, InfoMessage.FileValidation, InfoMessage.UnSupportedFileType);
                return;
            }


            CasArchivePackage package = new CasArchivePackage();
            MtsDisk owner = null;

            // Every new attachment goes to a disk chosen by free space, whatever disk the asset
            // itself uses.
            owner = ArchiveServerList.GetDiskByFreeSpace(obj, true);
            if (owner == null || MtsArchiverServerInfo.IsNullOrOffline(owner.OwnerServer))
            {
                MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, string.Format(CasLang.PredefinedLang.m_langMsgNoDisk, obj.ObjectName));
                return;
            }

            // The check fails only when ArchiveBuffer is strictly smaller than the file. For
            // example, a buffer of 500 with a 600-byte file cancels with NoEnoughSpace, while a
            // 500-byte file passes.
            if (owner.ArchiveBuffer < new FileInfo(file).Length)
            {
                CasObject.NotifyApp(obj.ObjectName, InfoMessage.Attach, InfoMessage.Canceled, CasLang.GetStatement(typeof(InfoMessage).Name, InfoMessage.NoEnoughSpace.ToString()));
                return;
            }

            package.Job.DiskSerialNumber = owner.SerialNumber;

            package.Type = CasArchiveCommand.AddAttachment;
            package.Job.ArcProxy = false;
            package.Job.ArcFile = true;
            package.Job.ObjectType = CasObjectType.Asset;
            package.Job.FileCreationType = CasFileCreationType.New;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectID = obj.ObjectID;
            package.Job.ParentObjectGUID = obj.ParentObject.GUID;
            package.Job.OwnerProjectGUID = obj.ParentObject.OwnerProject.GUID;
            package.Job.CurrentUserID = obj.OwnerProject.CurrentUser.UserID;
            package.Job.CurrentUserName = obj.OwnerProject.CurrentUser.Username;
            package.Job.CurrentWindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
            package.Job.FromElnenorOnline = CasStatics.IsElnenorOnline;
            package.Job.Name = Path.GetFileNameWithoutExtension(file);
            package.Job.CanDelete = false;
            package.Job.DestinationPath = MtsArchiveHelper.GetValidFileName(file, null, false); //this validate filename for duplicates for that disk
            // A path that CASUNC reports as a network path is rewritten with CASUNC.GetUNC; any
            // other path is sent as given.
            if (CASUNC.IsNetworkPath(file))
            {
                package.Job.ArchiveSourcePath = CASUNC.GetUNC(file);
            }
            else
                package.Job.ArchiveSourcePath = file;


            package.Job.AttachmentName = package.Job.Name;
            package.Job.AttachmentTag = Path.GetExtension(file);

            package.Job.ProgressArg.ObjectName = package.Job.Name;
            package.Job.ProgressArg.ServerName = CasStatics.PC_FULLNAME;
            package.Job.ProgressArg.Status = InfoMessage.SendingObjectsToArchiveServer;
            package.Job.ProgressArg.Task = InfoMessage.PreparingToArchive;
            package.Job.ProgressArg.Progress(0);

            // The package is serialized here, so the ProgressArg updates made after the send are
            // not part of the command.
            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));


            // Progress jumps to 100 and finishes right after Send returns, so it marks the
            // hand-off, not the completion of the archive work.
            Talker.Send(owner.OwnerServer.OwnerConnection, command);

            package.Job.ProgressArg.Progress(100);
            package.Job.ProgressArg.Status = InfoMessage.Finished;
            package.Job.ProgressArg.Finish();

        }

        /// <summary>
        /// Creates and saves a new Archived video asset under parentObject, together with a
        /// version, before a disk is chosen. As a result, when no disk or online server is found,
        /// the new asset is already in the project. A Join job is then sent that lists the new file
        /// name, the join list and a NetworkConnectionParam for each source object.
        /// </summary>
        public void Join(string objectName, CasObject parentObject, List<AVJoinItem> joinList, CasObjectCollection objList)
        {
            CasObject objTobeArchived = new CasObject(parentObject);
            objTobeArchived.Metadata = new CasMetadata(objTobeArchived);
            objTobeArchived.ObjectName = objectName;

            objTobeArchived.ObjectType = CasObjectType.Asset;
            objTobeArchived.AssetType = CasObjectType.Video;

            // AAC is only an initial value; it is replaced by the result of Validate, or the
            // method returns from the catch.
            CasFormat format = CasFormat.AAC;
            try
            {
                // Validate gives the format used for the joined file and signals a rejected source
                // set by throwing, which the catch turns into a message.
                format = MtsAVEditHelper.Validate(objList, CasPermissionType.Creation);
            }
            catch (Exception ex)
            {
                AVEditException avex = ex as AVEditException;
                // The message text is looked up by the exception type's enum type name and value.
                // When the exception names an asset, that asset is formatted into the message.
                string msg = CasLang.GetStatement(avex.ExceptionType.GetType().Name, avex.ExceptionType.ToString());
                if (avex.Asset == null)
                {
                    MAM.Services.ServiceLocator.GetService<MAM.UI.IUserInterfaceService>().MessageBox.Show(msg);

                }
                else
                {
                    MAM.Services.ServiceLocator.GetService<MAM.UI.IUserInterfaceService>().MessageBox.Show(string.Format(msg, avex.Asset));
                }
                return;
            }

            objTobeArchived.AssetFormat = format;

            objTobeArchived.Metadata.AddCreationMetadata();
            objTobeArchived.Metadata.AddItem((int)CasMetadataKeys.AssetFormat, (int)objTobeArchived.AssetFormat);
            objTobeArchived.Metadata.AddItem((int)CasMetadataKeys.AssetType, (int)objTobeArchived.AssetType);
            // The Archived status is set before the object is saved and before any command is
            // sent.
            objTobeArchived.StatusAdd(CasObjectStatus.Archived);

            objTobeArchived.Save();
            // The version is saved under the current user's name right after the object itself.
            objTobeArchived.Versions.CreateAssetVersion(-1).Save(parentObject.OwnerProject.CurrentUser.Username);


            CasArchivePackage package = new CasArchivePackage();
            MtsDisk owner = null;

            owner = ArchiveServerList.GetDiskByFreeSpace(objTobeArchived, true);

            if (owner == null || MtsArchiverServerInfo.IsNullOrOffline(owner.OwnerServer))
            {
                MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, string.Format(CasLang.PredefinedLang.m_langMsgNoDisk, objTobeArchived.ObjectName));
                return;
            }
            package.Job.DiskSerialNumber = owner.SerialNumber;

            package.Type = CasArchiveCommand.Join;
            package.Job.ArcProxy = false;
            package.Job.ArcFile = true;
            package.Job.ObjectType = CasObjectType.Asset;
            package.Job.FileCreationType = CasFileCreationType.New;
            package.Job.OwnerProjectGUID = objTobeArchived.OwnerProject.GUID;
            package.Job.ObjectGUID = objTobeArchived.GUID;
            package.Job.ObjectID = objTobeArchived.ObjectID;
            package.Job.ParentObjectGUID = parentObject.GUID;
            package.Job.OwnerProjectGUID = parentObject.OwnerProject.GUID;
            package.Job.CurrentUserID = objTobeArchived.OwnerProject.CurrentUser.UserID;
            package.Job.CurrentUserName = objTobeArchived.OwnerProject.CurrentUser.Username;
            package.Job.CurrentWindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
            package.Job.FromElnenorOnline = CasStatics.IsElnenorOnline;
            package.Job.Name = objTobeArchived.ObjectName;
            package.Job.CanDelete = true;

            // The file name is a new GUID with its dashes removed. The default 36-character form
            // such as "xxxxxxxx-xxxx-..." becomes 32 characters.
            string FileName = Guid.NewGuid().ToString();
            FileName = FileName.Replace("-", "");

            if (objectName.Length > 25)
                objectName = objectName.Substring(0, 25);
            // Only MPG, MXF and MP4 give an extension; any other format leaves DestinationPath
            // unset on the job.
            if (format == CasFormat.MPG)
                package.Job.DestinationPath = FileName + ".mpg";
            else if (format == CasFormat.MXF)
                package.Job.DestinationPath = FileName + ".mxf";
            else if (format == CasFormat.MP4)
                package.Job.DestinationPath = FileName + ".mp4";

            package.Job.JoinList = joinList;
            // With a null objList, no connection parameters are sent and JoinList stays as the
            // caller passed it.
            if (objList != null)
            {

                package.Job.NetworkConnectionParams = new List<NetworkConnectionParam>();

                for (int i = 0; i < objList.Count; i++)
                {
                    CasObject obj = objList[i];

                    // One parameter entry is added per source object, in objList order, with the
                    // source path taken from the object's full metadata path.
                    NetworkConnectionParam nPAram = new NetworkConnectionParam();
                    nPAram.sourcePath = obj.Metadata.GetFullPath();
                    nPAram.NetworkConParam = GetConnectionParam(obj);
                    if (nPAram.NetworkConParam == null)
                    {
                        nPAram.NetworkConParam = new CasNetConnParam();
                        if (CasStatics.USERNAME.IndexOf("\\") > -1)
                        {
                            nPAram.NetworkConParam.x = CasStatics.USERNAME;
                        }
                        else
                        {
                            nPAram.NetworkConParam.x = Environment.UserDomainName + "\\" + CasStatics.USERNAME;
                        }
                        nPAram.NetworkConParam.z = CasStatics.PASSWORD;
                    }

                    package.Job.NetworkConnectionParams.Add(nPAram);
                }

                // A join list is computed from objList and the validated format only when the
                // caller did not supply one.
                if (package.Job.JoinList == null)
                {
                    package.Job.JoinList = MtsAVEditHelper.GetJoinList(objList, CasPermissionType.Creation, format);
                }
            }

            package.Job.ProgressArg.ObjectName = package.Job.Name;
            package.Job.ProgressArg.ServerName = CasStatics.PC_FULLNAME;
            package.Job.ProgressArg.Status = InfoMessage.SendingObjectsToArchiveServer;
            package.Job.ProgressArg.Task = InfoMessage.PreparingToArchive;
            package.Job.ProgressArg.Progress(0);

            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));


            // The same progress pattern applies as in AddAttachmet: 0 before the send, then 100
            // and Finish once it is handed off.
            Talker.Send(owner.OwnerServer.OwnerConnection, command);

            package.Job.ProgressArg.Progress(100);
            package.Job.ProgressArg.Status = InfoMessage.Finished;
            package.Job.ProgressArg.Finish();
        }

        public bool ChangeSourceFile(CasObject obj, PrepareUpdateJob pJob)
        {
            // Passing null for allObjects means the job carries no MoveSourceList.
            return ChangeSourceFile(obj, pJob, null);
        }
        /// <summary>
        /// Turns the new file path into a UNC path, picks the target disk from the creation type
        /// and sends a ChangeSource command. It returns false when no disk or no online server is
        /// found, and true once the command has been handed to Talker.
        /// </summary>
        public bool ChangeSourceFile(CasObject obj, PrepareUpdateJob pJob, CasObjectCollection allObjects)
        {

            string path = pJob.FilePath;
            string UNCPath = pJob.FilePath;

            // A shared local path is resolved against this machine's name, and any other path goes
            // through GetUNC. An empty result falls back to the original path.
            if (CASUNC.IsShared(UNCPath))
                UNCPath = CASUNC.GetUNC(Environment.MachineName, UNCPath);
            else
                UNCPath = CASUNC.GetUNC(UNCPath);

            if (string.IsNullOrEmpty(UNCPath))
                UNCPath = path;

            CasArchivePackage package = new CasArchivePackage();

            obj.LoadMetadata(); //update metadata if it is offline at this time
            MtsDisk owner = null;
            // New picks a disk by free space, and Overwrite reuses the disk that holds the current
            // file. Any other creation type leaves owner null and ends in the false return.
            if (pJob.FileCreationType == CasFileCreationType.New)
            {
                owner = ArchiveServerList.GetDiskByFreeSpace(obj, true);
            }
            else if (pJob.FileCreationType == CasFileCreationType.Overwrite)
            {
                long serial = obj.Metadata.GetLong((int)CasMetadataKeys.AssetDiskSerialNumber);
                // A missing serial cannot be overwritten, so a free-space disk is picked and pJob
                // itself is switched to New. The caller sees that change, and so does the package.
                if (serial == long.MinValue)
                {
                    owner = ArchiveServerList.GetDiskByFreeSpace(obj, true);
                    pJob.FileCreationType = CasFileCreationType.New;
                }
                else
                    owner = ArchiveServerList.GetDiskBySerialNumber(serial);

            }

            if (owner == null || MtsArchiverServerInfo.IsNullOrOffline(owner.OwnerServer))
            {
                // FromDynamicBin only suppresses the message; the method still returns false.
                if (!pJob.FromDynamicBin)
                    MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, string.Format(CasLang.PredefinedLang.m_langMsgNoDisk, obj.ObjectName));
                return false;
            }
            package.Job.DiskSerialNumber = owner.SerialNumber;

            package.Job.AutoFolderCreation = pJob.CreateCurrentDateFolder;

            package.Type = CasArchiveCommand.ChangeSource;
            package.FileCreationType = pJob.FileCreationType;
            package.Job.FileSignature = pJob.FileSignature;
            package.Job.ArcProxy = false;
            package.Job.ArcFile = true;
            package.Job.Move = pJob.Move;
            package.Job.ObjectType = CasObjectType.Asset;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectID = obj.ObjectID;
            package.Job.CurrentUserID = obj.OwnerProject.CurrentUser.UserID;
            package.Job.CurrentUserName = obj.OwnerProject.CurrentUser.Username;
            package.Job.CurrentWindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
            package.Job.FromElnenorOnline = CasStatics.IsElnenorOnline;
            package.Job.FormerPath = pJob.FilePath;
            // When UNCPath is null, Name, DestinationPath, ArchiveSourcePath and FolderDate all
            // stay unset. GetValidFileName also fills TotalLength through its ref argument, and
            // FolderDate is the file's creation time.
            if (UNCPath != null)
            {
                package.Job.Name = Path.GetFileName(UNCPath);
                package.Job.DestinationPath = MtsArchiveHelper.GetValidFileName(UNCPath, package.Job.TranscodeEx, false, ref package.Job.TotalLength); //this validate filename for duplicates for that disk
                package.Job.ArchiveSourcePath = UNCPath;
                package.Job.FolderDate = new FileInfo(UNCPath).CreationTime;
            }


            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Job.ObjectID = obj.ObjectID;
            // MoveSourceList carries the ObjectID of each object in allObjects, in iteration
            // order.
            if (allObjects != null)
            {
                package.Job.MoveSourceList = new System.Collections.ArrayList();
                foreach (CasObject o in allObjects)
                    package.Job.MoveSourceList.Add(o.ObjectID);
            }
            package.Job.ProgressArg.ObjectName = package.Job.Name;
            package.Job.ProgressArg.ServerName = CasStatics.PC_FULLNAME;
            package.Job.ProgressArg.Status = InfoMessage.SendingObjectsToArchiveServer;
            package.Job.ProgressArg.Task = InfoMessage.PreparingToArchive;
            package.Job.ProgressArg.Progress(0);

            CasCommand command = new CasCommand(CasCommandTypes.Command, MtsConverter.ToByteArray(package));

            Talker.Send(owner.OwnerServer.OwnerConnection, command);

            package.Job.ProgressArg.Progress(100);
            package.Job.ProgressArg.Status = InfoMessage.Finished;
            package.Job.ProgressArg.Finish();

            // true means only that the command was sent, not that the server finished the change.
            return true;
        }

        /// <summary>
        /// Normalizes the proxy path the same way ChangeSourceFile does, then chooses the
        /// changeDisk flag for the web or regular proxy send. If the asset already has a proxy and
        /// is offline, the proxy is sent with changeDisk true. If its primary source is on tape,
        /// the user is asked: Yes sends with true, No falls through to false and Cancel sends
        /// nothing. In every other case the send uses false.
        /// </summary>
        public void SetProxy(CasObject Obj, string strProxyFilePath, bool isWebProxy)
        {
            string path = strProxyFilePath;

            if (CASUNC.IsShared(strProxyFilePath))
                strProxyFilePath = CASUNC.GetUNC(Environment.MachineName, strProxyFilePath);
            else
                strProxyFilePath = CASUNC.GetUNC(strProxyFilePath);
            if (string.IsNullOrEmpty(strProxyFilePath))
                strProxyFilePath = path;

            if (isWebProxy)
            {
                // Both branches test the same AssetHasProxy key, whether the proxy is a web proxy
                // or a regular one.
                if (Obj.Metadata.GetBool((int)CasMetadataKeys.AssetHasProxy))
                {
                    // The Offline flag is tested bitwise, so other access flags set alongside it
                    // do not change the result.
                    if ((Obj.FileAccesType & MtsFileAccessType.Offline) == MtsFileAccessType.Offline)
                    {
                        SendWebProxyPackage(Obj, strProxyFilePath, null, true);
                        return;
                    }
                    else
                    {
                        if (Obj.IsPrimarySourceOnTape() == true)
                        {
                            DialogResult result = MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgCreateOnlineProxy, Obj.ObjectName), MessageBoxButtons.YesNoCancel);
                            if (result == DialogResult.Yes)
                            {
                                SendWebProxyPackage(Obj, strProxyFilePath, null, true);
                                return;
                            }
                            else if (result == DialogResult.Cancel)
                            {
                                // yapılan işlemden vazgeçtiği için
                                return;
                            }


                        }
                    }

                }
                // Reached when there is no proxy yet, when the object is online and not on tape,
                // or after a No answer.
                SendWebProxyPackage(Obj, strProxyFilePath, null, false);
            }
            else
            {

                // The regular-proxy branch repeats the same decisions but sends through
                // SendProxyPackage.
                if (Obj.Metadata.GetBool((int)CasMetadataKeys.AssetHasProxy))
                {
                    if ((Obj.FileAccesType & MtsFileAccessType.Offline) == MtsFileAccessType.Offline)
                    {
                        SendProxyPackage(Obj, strProxyFilePath, null, true);
                        return;
                    }
                    else
                    {
                        if (Obj.IsPrimarySourceOnTape() == true)
                        {
                            DialogResult result = MAM.Services.ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgCreateOnlineProxy, Obj.ObjectName), MessageBoxButtons.YesNoCancel);
                            if (result == DialogResult.Yes)
                            {
                                SendProxyPackage(Obj, strProxyFilePath, null, true);
                                return;
                            }
                            else if (result == DialogResult.Cancel)
                            {
                                // yapılan işlemden vazgeçtiği için
                                return;
                            }


                        }
                    }
                }
                // Reached on the same conditions as the web-proxy send with changeDisk false.
                SendProxyPackage(Obj, strProxyFilePath, null, false);
            }
        }
        /// <summary>
        /// Forwards to the five-argument overload with false as its last argument.
        /// </summary>
        public void SendProxyPackage(CasObject Obj, string newPath, CasArchivePackage package, bool changeDisk)
        {
            SendProxyPackage(Obj, newPath, package, changeDisk, false);
        }

       
    }

}
