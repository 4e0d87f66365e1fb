/*
 * Gathers on-disk size, file count and folder count for archive projects on this server's disks,
 * then either sends them as project statistics or stores them per disk in the owner database.
 * GetProjectStatistics loads the shared m_CasDirectoryInfo with the project's existing directories
 * and starts its scan, and m_CasDirectoryInfo_OnDirInfoFound turns such a result into a
 * SendProjectStatistics call. getElnenorFileSize uses one new searcher per disk, and its handler
 * saves the directory record, stores this project's size for the disk and then re-sums the
 * recorded directories on that disk. Every result arrives as an object array read at indexes 0, 2,
 * 3 and 4.
 */
using System;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Database;
using Elnenor.StorageManagement;
using Elnenor.Utility;

namespace Elnenor.Servers
{
	public partial class CasArchiveServerManager : IDisposable
	{
		public static string TempName = "ElnenorSystemTemp";
		
		private static CasNetConnecter m_CasNetConnecter = new CasNetConnecter();
		
		#region get Elnenor Info From Disk

		void GetProjectStatistics(CasArchiveJob Job)
		{			
			MtsArchiverServerInfo oserver =  this.OwnServerInfo;
			if (oserver == null)
				return;
			if (oserver.DiskList == null)
				return;	
			
			// The searcher is a shared field reused across jobs, so it is cleared before this
			// job's paths are added.
			m_CasDirectoryInfo.Clear();
			string projID = Job.OwnerProjectGUID;
			// A job without its own project GUID falls back to the owner project's GUID.
			if (string.IsNullOrEmpty(projID)) projID = this.OwnerProject.GUID;
			m_CasDirectoryInfo.ProjectID = projID;
			
			MtsDisk disc = null;
			for (int i = 0; i < oserver.DiskList.Count; i++)
			{
				disc = oserver.DiskList[i];
				string dirPath = "";
				// Removed disks are skipped. A SmartPool disk holds one folder per project under
				// the disk name, and any other disk is scanned whole.
				if (disc.State != MtsDiskState.Removed)
				{
					if (disc.SubType == CasArchiveDiskSubType.SmartPool)
						dirPath = disc.Name + "\\" + projID;
					else
						dirPath = disc.Name;
                    // Only directories that exist are added, so a project with no folder on a disk
                    // adds no path for that disk.
                    if (Directory.Exists(dirPath))
                        m_CasDirectoryInfo.PathList.Add(dirPath); 
				}
			}

			m_CasDirectoryInfo.GetFolderInfo();
		}
		
		void getElnenorFileSize()
		{
			MtsArchiverServerInfo oserver =  this.OwnServerInfo;
			if (oserver == null)
				return;
			if (oserver.DiskList == null)
				return;
			
			MtsDisk disc = null;
			CasDirectoryInfo directorySearcher;
			for (int i = 0; i < oserver.DiskList.Count; i++)
			{
				disc = oserver.DiskList[i];
				// Each disk gets its own searcher so that the handler can map the result back to
				// the disk through sender.Disk.
				directorySearcher = new CasDirectoryInfo();
				directorySearcher.Disk = disc;
				
				// If the disk has no project folder, no scan runs and the handler is called
				// directly with zero size and counts, so the disk still gets 0 recorded for this
				// project.
				if (disc.ProjectFolderExists)
				{
					directorySearcher.OnDirInfoFound += _directorySearcherForThisProject_OnDirInfoFound;
					string projID = this.OwnerProject.GUID; 
					directorySearcher.ProjectID = projID;
					string dirPath = "";
					if (disc.SubType == CasArchiveDiskSubType.SmartPool)
						dirPath = disc.Name + "\\" + this.OwnerProject.GUID;
					else
						dirPath = disc.Name;
					directorySearcher.PathList.Add(dirPath); 
					directorySearcher.GetFolderInfo();
				}
				else
					_directorySearcherForThisProject_OnDirInfoFound(directorySearcher, new Object[] {this.OwnerProject.GUID, null, 0, 0, 0} );
			}
			
		}
		
		void setOtherProjectSizeFromFile(MtsDisk disk)
		{
			long busy = 0;

			if (MultiArchiver.ArchiveDirectories == null)
				return;
			if (MultiArchiver.ArchiveDirectories.DirectoryList == null)
				return;
			
			foreach(MtsProjectDirectoryInfo projectDir in MultiArchiver.ArchiveDirectories.DirectoryList)
			{
				// The disk name is lowercased before matching. For disk "D:" with recorded
				// directories "d:\\p1" (100) and "d:\\p2" (50), busy becomes 150.
				if (projectDir.Name.StartsWith(disk.Name.ToLower()))
					busy += projectDir.Size;
			}
			// long.MinValue tells updateElnenorFilesSize to write only DiskElnenorFileSize.
			updateElnenorFilesSize(disk, busy, long.MinValue);
		}
		
		void _directorySearcherForThisProject_OnDirInfoFound(CasDirectoryInfo sender, object args)
		{	
			object[] values = (object[])args;
			CasProjectStatistics projectStatistics = new CasProjectStatistics();
			if (values.Length > 0) 
			{
				projectStatistics.ProjectID = (string)values[0];
				projectStatistics.TotalSize = Convert.ToDouble(values[2]);
				projectStatistics.FileCount = (int)values[3];
				projectStatistics.FolderCount = (int)values[4];
			}

			if (sender.ProjectID != null)
			{
				string dirPath = "";
				if (sender.Disk.SubType == CasArchiveDiskSubType.SmartPool)
					dirPath = sender.Disk.Name + "\\" + sender.ProjectID;
				else
					dirPath = sender.Disk.Name;
				// The double size is truncated to long before it is saved for the directory path,
				// which is rebuilt the same way as in getElnenorFileSize.
				MultiArchiver.ArchiveDirectories.SetAndSave(dirPath, (long)projectStatistics.TotalSize, projectStatistics.FileCount, projectStatistics.FolderCount);
			}
			updateElnenorFilesSizeForThisProject(sender.Disk, (long)projectStatistics.TotalSize);
			// This runs after SetAndSave, so if SetAndSave updates DirectoryList, the disk total
			// already includes the size just found.
			setOtherProjectSizeFromFile(sender.Disk);
			// The per-disk searcher is disposed here because nothing else keeps it after its
			// single result.
			sender.Dispose();
			sender = null;
		}
		
		private void updateElnenorFilesSizeForThisProject(MtsDisk disc, long size)
		{
			OwnerDatabase.ObjectPropertiesSet(disc.GUID, MtsStorageManagementKeys.DiskElnenorFileSizeForThisProject, size);
		}
		
		private void _directorySearcher_OnDirInfoFound(CasDirectoryInfo sender, object args)
		{
			object[] values = (object[])args;
			CasProjectStatistics projectStatistics = new CasProjectStatistics();
			if (values.Length > 0) 
			{
				projectStatistics.ProjectID = (string)values[0];
				projectStatistics.TotalSize = Convert.ToDouble(values[2]);
				projectStatistics.FileCount = (int)values[3];
				projectStatistics.FolderCount = (int)values[4];
			}

			sender.Dispose();
			sender = null;
		}

		private void updateElnenorFilesSize(MtsDisk disc, long size, long all)
		{
			OwnerDatabase.ObjectPropertiesSet(disc.GUID, MtsStorageManagementKeys.DiskElnenorFileSize, size);
			// Passing long.MinValue leaves DiskElnenorFileSizeEx unchanged. Any other value is
			// written.
			if (long.MinValue != all)
				OwnerDatabase.ObjectPropertiesSet(disc.GUID, MtsStorageManagementKeys.DiskElnenorFileSizeEx, all);
		}
		#endregion
		
		#region project statistics server
		/// <summary>
		/// The field is created when needed, filled and sent, then set to null so the next result
		/// starts from a new object. An empty array still sends an object with default values.
		/// </summary>
		private void m_CasDirectoryInfo_OnDirInfoFound(object sender, object args)
		{
			object[] values = (object[])args;
			if (m_ProjectStatistics == null)
				m_ProjectStatistics = new CasProjectStatistics();
			
			if (values.Length > 0) 
			{
				m_ProjectStatistics.ProjectID = (string)values[0];
				m_ProjectStatistics.TotalSize = Convert.ToDouble(values[2]);
				m_ProjectStatistics.FileCount = (int)values[3];
				m_ProjectStatistics.FolderCount = (int)values[4];
			}
			SendProjectStatistics(m_ProjectStatistics);
			m_ProjectStatistics = null;
		}
		#endregion

		#region cas error messages
		private void  m_CasSession_OnError(object sender, object arg)
		{
			// arg must be an Exception. Its message is logged as a warning.
			MultiArchiver.WriteLog(sender, ((Exception)arg).Message, System.Diagnostics.EventLogEntryType.Warning);
		}
		private void m_CasSession_OnInformation(object sender, object arg)
		{
			MultiArchiver.WriteLog(sender, arg.ToString(), System.Diagnostics.EventLogEntryType.Information);
		}
		#endregion
	}
}
