/*
 * Copies the media files behind a playlist's assets into a folder, then writes a playlist file
 * there in a chosen format. Export stores its arguments in fields and runs three stages in order.
 * First, prepareForExport loads the playlist, collects assets from the selected tracks and points
 * items at those asset objects. Next, exportAssetFiles copies each asset's file and records the
 * destination path in its metadata. Last, exportPlaylistFile hands the playlist to a
 * format-specific writer. A shared cancel flag is checked between stages and during each copy, and
 * progress goes out through the StatusInfo event and the Status property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Elnenor.Library;
using Elnenor.Library.Enums;
using System.IO;
using Elnenor.Utility;
using System.Linq;
using Elnenor.MAM.Enums;

namespace Elnenor.Library.Playlist
{
    public class MtsPlaylistExporter : IDisposable
    {
        /// <summary>
        /// Values raised through StatusInfo, the last of which is kept as Status. Cancelled and
        /// ErrorOccured end an export that returns false, and Finished ends one that returns true.
        /// </summary>
        public enum ExporterInfoType
        {
            Idle,
            LoadingPlaylist,
            CopyingFile,
            WritingPlaylistFile,
            ErrorOccured,
            Cancelled,
            Finished
        }

        /// <summary>
        /// What prm holds depends on infoType. CopyingFile passes the asset name and destination
        /// path, WritingPlaylistFile the playlist file path, and ErrorOccured the caught exception.
        /// LoadingPlaylist and Cancelled pass a null array, and Finished an empty one.
        /// </summary>
        public delegate void StatusInfoHandler(ExporterInfoType infoType, params object[] prm);


        private MtsPlaylist m_Playlist;
        private string m_FolderPath;
        private string m_FileName;
        private RealizeTrackOption m_TracksToExport;
        private PlaylistFileFormat m_FileFormat;
        /// <summary>
        /// Assets gathered from the selected tracks. The same objects are assigned to playlist
        /// items and then given destination paths by copyFile.
        /// </summary>
        private List<CasObject> m_Assets;
        /// <summary>
        /// Filled by exportAssetFiles with each asset returned by copyFile, in the order of
        /// m_Assets.
        /// </summary>
        private List<CasObject> m_NewAssets;
        /// <summary>
        /// Created anew in exportAssetFiles for each export. The progress handler uses it to stop a
        /// running copy.
        /// </summary>
        private FileCopyClass m_FileCopier;
        /// <summary>
        /// The user whose permissions copyFile checks before copying each asset's file.
        /// </summary>
        private CasUser m_ExporterUser;

        /// <summary>
        /// Set by Cancel and cleared when prepareForExport starts. It is read by checkCancelStatus
        /// and by the copy progress handler.
        /// </summary>
        private bool m_IsCancelled;

        private ExporterInfoType m_LastStatus;


        public MtsPlaylist Playlist 
        {
            get { return m_Playlist; }
            private set { m_Playlist = value; }
        }
        public string FolderPath 
        {
            get { return m_FolderPath;  }
            private set {m_FolderPath = value; }
        }
        public string FileName 
        {
            get { return m_FileName; }
            private set { m_FileName = value; }
        }
        public RealizeTrackOption TracksToExport 
        {
            get { return m_TracksToExport; }
            private set { m_TracksToExport = value; }
        }
        public PlaylistFileFormat FileFormat 
        {
            get { return m_FileFormat; }
            private set { m_FileFormat = value; }
        }

        public bool IsCanceled
        {
            get { return m_IsCancelled; }
        }

        public ExporterInfoType Status
        {
            get { return m_LastStatus; }
        }

        /// <summary>
        /// When false, copyFile first looks for a matching file already in the folder and reuses
        /// it, and a name clash gets a generated name. When true, an existing destination file is
        /// deleted before copying.
        /// </summary>
        public bool OverwriteExistingFiles { get; set; }
        /// <summary>
        /// When true, a failed copy does not stop the export, and the asset still gets its planned
        /// destination path recorded.
        /// </summary>
        public bool DiscardFileCopyErrors { get; set; }


        public event StatusInfoHandler StatusInfo;




        /// <summary>
        /// Stores the status before raising the event, so Status already holds the new value inside
        /// a handler.
        /// </summary>
        private void OnStatusInfo(ExporterInfoType infoType, params object[] prm)
        {
            m_LastStatus = infoType;
            if (StatusInfo != null)
                StatusInfo(infoType, prm);
        }

        /// <summary>
        /// Returns true only if all three stages complete. Any exception from them becomes a
        /// Cancelled or ErrorOccured status and a false result, so callers learn of failure from
        /// the return value and StatusInfo rather than by catching.
        /// </summary>
        public bool Export(MtsPlaylist playlist, CasUser usr, string folderPath, string fileName, RealizeTrackOption tracks, PlaylistFileFormat fileFormat)
        {
            m_ExporterUser = usr;
            // Resets Status so a reused exporter does not show an earlier run's outcome before the
            // first new status is raised.
            m_LastStatus = ExporterInfoType.Idle;
            this.Playlist = playlist;
            this.FolderPath = folderPath;
            this.FileName = fileName;
            this.TracksToExport = tracks;
            this.FileFormat = fileFormat;

            try
            {
                prepareForExport();
                checkCancelStatus();

                exportAssetFiles();
                checkCancelStatus();

                exportPlaylistFile();
            }
            catch (OperationCanceledException)
            {
                // Passing null as the params argument gives handlers a null array, not an empty
                // one.
                OnStatusInfo(ExporterInfoType.Cancelled, null);
                return false;
            }
            catch (OperationFailedExcepton ex)
            {
                OnStatusInfo(ExporterInfoType.ErrorOccured, ex);
                return false;
            }
            catch (Exception ex)
            {
                OnStatusInfo(ExporterInfoType.ErrorOccured, ex);
                return false;
            }
            
            OnStatusInfo(ExporterInfoType.Finished);

            return true;
        }

        /// <summary>
        /// Private, so it never leaves Export. It marks failures the stages detect themselves, such
        /// as a denied permission or a failed copy or playlist write.
        /// </summary>
        private class OperationFailedExcepton : Exception
        {
            public OperationFailedExcepton(string msg)
                : base(msg)
            {}
            public OperationFailedExcepton(string msg, Exception inEx)
                : base(msg, inEx)
            {}
        }



        /// <summary>
        /// Only sets the flag. The running export stops at its next checkCancelStatus call or copy
        /// progress callback, and Export then returns false with a Cancelled status.
        /// </summary>
        public void Cancel()
        {
            m_IsCancelled = true;
        }


        /// <summary>
        /// Turning the flag into OperationCanceledException lets a cancel unwind from any depth
        /// straight to Export's handler.
        /// </summary>
        private void checkCancelStatus()
        {
            if (m_IsCancelled)
                throw new OperationCanceledException();
        }

        private void prepareForExport()
        {
            // Because the flag is cleared here, a Cancel made before Export starts has no effect
            // on this run.
            m_IsCancelled = false;
            OnStatusInfo(ExporterInfoType.LoadingPlaylist, null);

            // Must run before getAssets, which reads the tracks' items.
            MtsPlaylistHelper.FillPlaylist(m_Playlist, true);
            checkCancelStatus();

            getAssets();

            // Must follow getAssets, because it looks up each item's asset in m_Assets.
            setItemAssets();
        }
        private void exportAssetFiles()
        {
            // Copies assets in list order and checks for cancel before each one. A null from
            // copyFile ends the loop early.
            m_NewAssets = new List<CasObject>(m_Assets.Count);
            m_FileCopier = new FileCopyClass();

            for (int i = 0; i < m_Assets.Count; i++)
            {
                checkCancelStatus();
                CasObject newAsset = copyFile(m_Assets[i]);
                if (newAsset == null)
                    break;

                m_NewAssets.Add(newAsset);
            }
        }

        private void getAssets()
        {
            m_Assets = new List<CasObject>();

            // Tracks are chosen by flag bits. For example, with VideoTrack|AudioTrack requested
            // but AudioTrackEnabled false, only video assets are collected. setItemAssets and
            // getPlaylistItems use the same two tests, so all three see the same tracks.
            if ((m_TracksToExport & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack)
                m_Playlist.GetTrackAssets(m_Assets, m_Playlist.VideoTrack);
            if (m_Playlist.AudioTrackEnabled && (m_TracksToExport & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack)
                m_Playlist.GetTrackAssets(m_Assets, m_Playlist.AudioTrack);
        }

        private void setItemAssets()
        {
            if ((m_TracksToExport & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack)
                replaceTrackAssets(m_Playlist.VideoTrack);
            if (m_Playlist.AudioTrackEnabled && (m_TracksToExport & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack)
                replaceTrackAssets(m_Playlist.AudioTrack);
        }
        private void replaceTrackAssets(MtsPlaylistTrack track)
        {
            for (int i = 0; i < track.ItemCount; i++)
            {
                MtsPlaylistItem item = track[i];
                // Items with an AssetID of 0 or below are skipped. The first asset with a matching
                // ObjectID becomes the item's Asset, so the metadata that copyFile later adds to
                // that object is visible through the item.
                if (item.AssetID > 0)
                {
                    CasObject asset = m_Assets.FirstOrDefault(x => x.ObjectID == item.AssetID);
                    if (asset != null)
                    {
                        item.Asset = asset;
                    }
                }
            }
        }


        /// <summary>
        /// Checks the user's permission, picks a destination name, and copies the file unless a
        /// matching one is already in the folder. It then records the resulting path in the asset's
        /// metadata under keys 1034 and 1033 and returns the same asset object.
        /// </summary>
        private CasObject copyFile(CasObject asset)
        {
            // Archive assets also need Retrieve permission on top of the basic check. An
            // Authenticate result below 1 counts as denied and fails the export.
            if (asset.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
            {
                CasAuthenticateParam authParm = new CasAuthenticateParam(asset, m_ExporterUser, CasPermissionType.None, true, false, true);

                if (asset.OwnerProject.Authenticate(authParm) < 1)
                    throw new OperationFailedExcepton("User cannot read the source file of this asset. Asset ID=" + asset.ObjectID);

                authParm.permissionType = CasPermissionType.Retrieve;
                if (asset.OwnerProject.Authenticate(authParm) < 1)
                    throw new OperationFailedExcepton("User cannot retrieve the source file of this asset. Asset ID=" + asset.ObjectID);
            }
            else
            {
                CasAuthenticateParam authParm = new CasAuthenticateParam(asset, m_ExporterUser, CasPermissionType.None, true, false, true);

                if (asset.OwnerProject.Authenticate(authParm) < 1)
                    throw new OperationFailedExcepton("User cannot read the source file of this asset. Asset ID=" + asset.ObjectID);
            }

            string sourceFilePath = asset.Metadata.GetFullPath();
            string assetFileName = System.IO.Path.GetFileName(sourceFilePath);

            // For formats other than the one tested here, an archive asset is renamed after its
            // trimmed object name plus the source extension. For example, name " Intro " with
            // source "a1.mxf" gives ReplaceInvalidChars("Intro", '_') + ".mxf". A blank name keeps
            // the source file name.
            if (asset.OwnerProject.ProjectType == CasProjectType.ARCHIVE
                && m_FileFormat != PlaylistFileFormat.Aveco_Astra
                && !String.IsNullOrEmpty(asset.ObjectName.Trim()))
            {
                assetFileName = MtsFileHelper.ReplaceInvalidChars(asset.ObjectName.Trim(), '_')
                                + System.IO.Path.GetExtension(assetFileName);
            }
            string destinationFile = System.IO.Path.Combine(m_FolderPath, assetFileName);

            try
            {
                string existingFilePath = null;

                // The folder is searched for an existing copy only when not overwriting, matched
                // by file name and the value of metadata key 1032. A hit skips the copy and reuses
                // that path.
                if (OverwriteExistingFiles == false)
                    existingFilePath = MtsFileHelper.SearchFileInFolder(m_FolderPath, assetFileName, asset.Metadata.GetLong(1032));

                if (existingFilePath == null)
                {
                    // When no file is reused, a clash on the destination name is resolved by
                    // deleting the old file when overwriting, or by generating another name
                    // otherwise.
                    if (File.Exists(destinationFile))
                    {
                        if (OverwriteExistingFiles)
                        {
                            MtsFileHelper.DeleteFile(destinationFile);
                        }
                        else
                        {
                            destinationFile = MtsFileHelper.GenerateFileName(destinationFile);
                        }
                    }

                    // The progress handler is attached only for this copy and removed right after,
                    // so handlers do not accumulate on the shared copier across assets.
                    m_FileCopier.OnProgress += new FileCopyClassEventHander(FileCopier_OnProgress);

                    OnStatusInfo(ExporterInfoType.CopyingFile, asset.ObjectName, destinationFile);

                    CopyParam copyParam = new CopyParam();
                    copyParam.SourcePath = sourceFilePath;
                    copyParam.DestinationPath = destinationFile;
                    copyParam.ConsiderSeparateFile = true;
                    copyParam.IsSequence = asset.AssetType == CasObjectType.Sequence;

                    bool copySuccessful = m_FileCopier.Copy(copyParam);
                    if (copySuccessful)
                    {
                        // The copier reports the path it actually used, and that path replaces the
                        // planned one.
                        destinationFile = copyParam.FinalPathAfterCopy;
                    }

                    m_FileCopier.OnProgress -= new FileCopyClassEventHander(FileCopier_OnProgress);

                    // A copy stopped by the progress handler surfaces here as a cancel rather than
                    // as a copy error.
                    checkCancelStatus();

                    if (copySuccessful == false && this.DiscardFileCopyErrors == false)
                        throw new OperationFailedExcepton("File could not be copied or replaced: " + destinationFile);
                }
                else
                {
                    destinationFile = existingFilePath;
                    checkCancelStatus();
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown unchanged so the general handler below does not wrap a cancel as a copy
                // failure.
                throw;
            }
            catch (Exception ex)
            {
                // This also catches the failure thrown above and wraps it as "File copy failed",
                // with the original as the inner exception. With DiscardFileCopyErrors set,
                // execution continues and the asset is returned with its planned path recorded.
                if (DiscardFileCopyErrors == false)
                    throw new OperationFailedExcepton("File copy failed", ex);
            }
            
            asset.Metadata.AddItem(1034, destinationFile);
            asset.Metadata.AddItem(1033, destinationFile);
            return asset;
        }

        /// <summary>
        /// Passes Cancel on to a copy in progress: on the first progress report after the flag is
        /// set, the copier is told to stop.
        /// </summary>
        private void FileCopier_OnProgress(object sender, CasProgress progress)
        {
            if (m_IsCancelled)
                m_FileCopier.Cancel();
        }

        /// <summary>
        /// Compares every item of the selected tracks against every asset by ID, so if assetList
        /// holds duplicate IDs the last match wins.
        /// </summary>
        private void changePlaylistItemAssets(List<CasObject> assetList)
        {
            List<MtsPlaylistItem> items = getPlaylistItems();
            for (int i = 0; i < items.Count; i++)
            {
                MtsPlaylistItem item = items[i];
                for (int j = 0; j < assetList.Count; j++)
                {
                    CasObject asset = assetList[j];
                    if (item.AssetID == asset.ObjectID)
                    {
                        item.Asset = asset;
                    }
                }
            }
        }

        private List<MtsPlaylistItem> getPlaylistItems()
        {
            List<MtsPlaylistItem> items = new List<MtsPlaylistItem>();
            if ((m_TracksToExport & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack)
            {
                for (int i = 0; i < m_Playlist.VideoTrack.ItemCount; i++)
                {
                    items.Add(m_Playlist.VideoTrack[i]);
                }
            }
            if (m_Playlist.AudioTrackEnabled && (m_TracksToExport & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack)
            {
                for (int i = 0; i < m_Playlist.AudioTrack.ItemCount; i++)
                {
                    items.Add(m_Playlist.AudioTrack[i]);
                }
            }

            // Drops items without an Asset. The index steps back after RemoveAt so the item that
            // shifts into the same slot is still checked.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Asset == null)
                {
                    items.RemoveAt(i);
                    i--;
                }
            }

            return items;
        }


        /// <summary>
        /// Writes to FolderPath combined with FileName, using the writer that PlaylistFileExporter
        /// picks for m_FileFormat. A Failed result becomes an exception, so Export reports
        /// ErrorOccured.
        /// </summary>
        private void exportPlaylistFile()
        {
            string filePath = System.IO.Path.Combine(m_FolderPath, m_FileName);

            OnStatusInfo(ExporterInfoType.WritingPlaylistFile, filePath);

            PlaylistFileExporter fileExporter = PlaylistFileExporter.GetFileExporter(m_FileFormat);

            fileExporter.Export(m_Playlist, filePath, null, false);

            if (fileExporter.ExportResult == MtsOperationResult.Failed)
            {
                throw new OperationFailedExcepton("Export playlist file failed.");
            }
        }

        #region Member Functions

        /// <summary>
        /// Also disposes the playlist given to Export, so the caller gives up that playlist once
        /// the exporter is disposed. Any exception during disposal is swallowed, including the one
        /// raised when Export was never called and m_Playlist is null.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_FileCopier != null)
                    m_FileCopier.Dispose();

                m_Playlist.Dispose(true);
            }
            catch
            {}
        }

        #endregion Member Functions
    }
}
