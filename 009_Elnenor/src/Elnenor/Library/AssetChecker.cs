/*
 * Walks the asset objects under a bin or project and checks each one's media file on disk,
 * reporting progress through events. Run pulls assets lazily from flatten, which descends through
 * bins and yields only non-bin objects that pass ObjectFilter, so a Cancelled flag set by an event
 * handler stops the walk between assets. For each asset, processAsset raises AssetChecking and
 * refreshes the asset's file metadata from the database. It then decides whether the file exists
 * and, through CheckFileSizeandSignature, whether its size or hash differs from what was stored,
 * and raises AssetChecked with the outcome.
 */
using Elnenor.Library.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Elnenor.Library
{
    /// <summary>
    /// Event data for AssetChecking, which is raised for an asset before its path metadata is
    /// reloaded and before its file is looked at.
    /// </summary>
    public class AssetCheckingEventArgs: EventArgs
    {
        public AssetCheckingEventArgs(CasObject item)
        {
            Asset = item;
        }

        public CasObject Asset { get; set; }
    }

    public class AssetFileChecker
    {
        private MLProject m_Project;
        /// <summary>
        /// Taken from the project in the constructor and used by flatten to load each bin's
        /// children.
        /// </summary>
        private Elnenor.Library.Database.ICasProjectDatabase m_Database;

        /// <summary>
        /// Raised once per asset that has at least one non-empty path; an asset whose two paths are
        /// both empty gets AssetChecking but never AssetChecked.
        /// </summary>
        public event EventHandler<AssetFileCheckResult> AssetChecked;
        public event EventHandler<AssetCheckingEventArgs> AssetChecking;
        /// <summary>
        /// Raised at the end of Run, after every asset the walk yielded has been processed.
        /// </summary>
        public event EventHandler<EventArgs> Completed;

        /// <summary>
        /// A filter that designates which asset objects to verify. Default checks all
        /// </summary>
        public Predicate<CasObject> ObjectFilter { get; set; }

        /// <summary>
        /// Gets or sets the parent object for which files will be checked. 
        /// If null, then the whole project is considered
        /// </summary>
        public CasObject ParentObject { get; set; }


        /// <summary>
        /// Gets or sets the value indicating whether the checker should cease execution
        /// </summary>
        public bool Cancelled { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether it will check the content hash signatures of the actual files
        /// </summary>
        /// <remarks>
        /// Default is false because of performance
        /// </remarks>
        public bool CheckHash { get; set; }


        public AssetFileChecker(MLProject project, bool checkHash)
        {
            m_Project = project;
            // The default filter accepts every non-bin object, so without a custom predicate every
            // asset found is checked.
            ObjectFilter = (o) => true;
            m_Database = project.Database;
            CheckHash = checkHash;
        }

        /// <summary>
        /// Executes the file checking process
        /// </summary>
        public void Run()
        {
            // The walk starts at ParentObject, or at the project when it is null. Completed is
            // not raised after a cancellation.
            var list = flatten(ParentObject ?? m_Project, ObjectFilter);
            // The sequence is lazy: flatten produces each asset only when this loop asks for it,
            // so the database is queried bin by bin as the walk goes on rather than all up front.
            foreach (var item in list)
            {
                if (Cancelled)
                {
                    return;
                }
                processAsset(item);
            }
            OnCompleted();
        }

        private void processAsset(CasObject asset)
        {
            if (Cancelled)
            {
                return;
            }

            // The name is loaded only when missing, and before AssetChecking is raised, so
            // handlers of that event see it.
            if (string.IsNullOrEmpty(asset.ObjectName))
            {
                asset.LoadName();
            }
            OnAssetChecking(asset);

            // reloadPaths runs first so that the two path getters below work on the file metadata
            // just fetched from the database.
            reloadPaths(asset);
            var fullPath = asset.Metadata.GetFullPath();
            var localPath = asset.Metadata.GetFullLocalPath();
            // An asset with no path at all is skipped without any event or issue reason.
            if (string.IsNullOrEmpty(fullPath) && string.IsNullOrEmpty(localPath))
            {   
                return;
            }

            // Either path counts: the file exists if it is found at the full path or at the local
            // path.
            bool exists = File.Exists(fullPath) || File.Exists(localPath);

            FileIssueReason reason = FileIssueReason.None;
            if (exists)
            {
                // Only reached when a file exists, so the result here is None, FileSize or Hash; a
                // missing file is always NotExist.
                reason = CheckFileSizeandSignature(asset, exists, fullPath, localPath);                
            }
            else
            {
                reason = FileIssueReason.NotExist;
            }

            OnAssetChecked(asset, exists, fullPath, localPath, reason);
        }

        /// <summary>
        /// Returns the first mismatch between the file on disk and the stored metadata, trying the
        /// local path before the full path; if a file is at the local path, the full path is not
        /// looked at. Example: a stored FileSize of 1000 and a 998-byte local file give FileSize
        /// without hashing. With equal sizes and CheckHash on, the MD5 result is compared to
        /// OriginalFileSignature.
        /// </summary>
        private FileIssueReason CheckFileSizeandSignature(CasObject asset, bool exists, string fullPath, string localPath)
        {
            // processAsset only calls this with exists set to true.
            if (!exists)
            {
                return FileIssueReason.None;
            }

            if (asset.Metadata.GetBool(MetadataCategoryID.AIFileSearch))
            {
               return FileIssueReason.None;  //Check Size and Hash for AI related files (Web Indexer, SceneDetection) is not appropriate.
            }

            var storedFileSize = asset.Metadata.GetLong(MetadataCategoryID.FileSize);
            // A negative stored size skips every check, including the hash, so the file is
            // reported with no issue.
            if (storedFileSize < 0)
            {
                return FileIssueReason.None;
            }
            
            if (File.Exists(localPath))
            {
                var info = new FileInfo(localPath);
                if (info.Length != storedFileSize)
                {
                    return FileIssueReason.FileSize;
                }
                if (CheckHash)
                {
                    var hash = ObmenoFileHasher.ComputeMD5Hash(localPath);
                    // An empty or null hash result is not counted as a mismatch.
                    if (!string.IsNullOrEmpty(hash) && hash != asset.OriginalFileSignature)
                    {
                        return FileIssueReason.Hash;
                    }
                }
                return FileIssueReason.None;
            }
            // Reached only when no file is at the local path; the full path gets the same
            // size-then-hash comparison.
            if (File.Exists(fullPath))
            {
                var info = new FileInfo(fullPath);
                if (info.Length != storedFileSize)
                {
                    return FileIssueReason.FileSize;
                }
                if (CheckHash)
                {
                    var hash = ObmenoFileHasher.ComputeMD5Hash(fullPath);
                    if (!string.IsNullOrEmpty(hash) && hash != asset.OriginalFileSignature)
                    {
                        return FileIssueReason.Hash;
                    }
                }
               
            }
            return FileIssueReason.None;
        }

        private void OnAssetChecking(CasObject item)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null reference.
            var ev = AssetChecking;
            if (ev != null)
            {
                ev(this, new AssetCheckingEventArgs(item));
            }
        }

        private void OnCompleted()
        {
            var ev = Completed;
            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }

        private void OnAssetChecked(CasObject item, bool exists, string fullPath, string localPath, FileIssueReason reason)
        {
            var ev = AssetChecked;
            if (ev != null)
            {
                ev(this, new AssetFileCheckResult(item, exists, fullPath, localPath, reason));
            }
        }


        /// <summary>
        /// Depth-first walk using a stack. The parent itself is never yielded, and bins are pushed
        /// to be opened later and are never yielded. Every other child gets current as its
        /// ParentObject and is yielded if the filter accepts it. All siblings of a bin are yielded
        /// before that bin's own children are loaded.
        /// </summary>
        private IEnumerable<CasObject> flatten(CasObject parent, Predicate<CasObject> filter)
        {
            Stack<CasObject> queue = new Stack<CasObject>();
            queue.Push(parent);            
            while (queue.Count > 0)
            {
                var current = queue.Pop();

                // Children are loaded only when their bin is popped, with one database call per
                // bin.
                m_Database.ObjectGetChildObjects(current);
                var children = current.ChildObjects;

                foreach (CasObject obj in children)
                {
                    if (obj.ObjectType == CasObjectType.Bin)
                    {
                        queue.Push(obj);
                    }
                    else
                    {
                        // The link is set before the filter runs, so a filter can use
                        // ParentObject.
                        obj.ParentObject = current;
                        if (filter(obj))
                        {
                            yield return obj;
                        }
                    }
                }
                // Clearing happens only after the consumer has handled the last yielded child, so
                // the objects stay in the bin's list while they are processed. If the consumer
                // stops early, as Run does on cancellation, this line is not reached for that bin.
                children.Clear();
            }
        }

        /// <summary>
        /// Fetches each file-related metadata item for the asset from its owner project's database
        /// and adds the non-null ones to obj.Metadata, creating the metadata collection when it is
        /// missing; categories with no stored item are not added.
        /// </summary>
        private void reloadPaths(CasObject obj)
        {
            // The proxy item is read before Metadata is checked for null, but added last, after
            // the five other categories.
            CasMetadataItem mdProxyFileDBID = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, MetadataCategoryID.ProxyFileDBID);

            if (obj.Metadata == null)
            {
                obj.Metadata = new CasMetadata(obj);
            }

            CasMetadataItem mdFilePath = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, MetadataCategoryID.VersionFolder);

            if (mdFilePath != null)
            {
                obj.Metadata.AddItem(mdFilePath);
            }

            mdFilePath = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, MetadataCategoryID.HiresFolder);

            if (mdFilePath != null)
            {
                obj.Metadata.AddItem(mdFilePath);
            }

            mdFilePath = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, MetadataCategoryID.FileName);

            if (mdFilePath != null)
            {
                obj.Metadata.AddItem(mdFilePath);
            }
            
            mdFilePath = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, MetadataCategoryID.FileSize);

            if (mdFilePath != null)
            {
                obj.Metadata.AddItem(mdFilePath);
            }

            mdFilePath = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, MetadataCategoryID.AIFileSearch);
            
            if (mdFilePath != null)
            {
                obj.Metadata.AddItem(mdFilePath);
            }

            if (mdProxyFileDBID != null)
            {
                obj.Metadata.AddItem(mdProxyFileDBID);
            }

            try
            {
                // For archive projects the paths are then rewritten by
                // ArchiveProject.ReplacePathsWithIP. Any exception is logged and swallowed, so the
                // check goes on with the paths as loaded.
                if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                {
                    obj.OwnerProject.ArchiveProject.ReplacePathsWithIP(obj);
                }
            }
            catch (Exception ex)
            {
                Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().WriteLog("Replace: " + ex.ToString());
            }


        }
    }

    /// <summary>
    /// Event data for AssetChecked, holding the asset, whether its file was found at either path,
    /// both paths, and the issue reason.
    /// </summary>
    public class AssetFileCheckResult : EventArgs
    {
        public AssetFileCheckResult(CasObject item, bool exists, string fullPath, string localPath, FileIssueReason issueReason)
        {
            Item = item;
            Exists = exists;
            FullPath = fullPath;
            LocalPath = localPath;
            FileIssueReason = issueReason;
        }

        public CasObject Item { get; set; }

        public bool Exists { get; set; }

        public string FullPath { get; set; }

        public string LocalPath { get; set; }

        public FileIssueReason FileIssueReason { get; set; }
    }
}
