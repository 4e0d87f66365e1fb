/*
 * Sends one bin's watcher operations to the dynamic bin service. Each operation posts a request
 * keyed by project GUID and bin ID through the owner manager's ServiceCommunicator. The local path
 * and flags change only when the response reports success, and failures are logged. For project
 * admins, a background task polls GetBinInfo, copies the service's watching and scanning state and
 * queue counts into this object, and posts a UI status update when they differ. A fresh poll is
 * started after each round until Dispose sets the disposed flag.
 */
using DynamicBinService.Common;
using DynamicBinService.Models;
using Elnenor.Library.Enums;
using System;
using Elnenor.MAM;
using Elnenor.MAM.Collections;
using Elnenor.MAM.UI;
using Elnenor.Utility;
using System.Threading.Tasks;
using ServiceLocator = Elnenor.MAM.Services.ServiceLocator;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
	public class RemoteDynamicBinWatcher : IDynamicBinWatcher
	{
		CasObject _ownerObj;
		RemoteDynamicBinWatcherManager _ownerManager;

		/// <summary>
		/// Dinemik Bin klasoru altinda ve bu klasorun belirtilen subklasorunde, dosyalar DB den silinsinler mi ?
		/// </summary>
		private bool m_blnDeleteAsset;

		/// <summary>
		/// Bin, klasor altindaki masterlari tarama yapiyor mu
		/// </summary>
		private bool m_blnScaning;

		/// <summary>
		/// Watcher activated ? 
		/// </summary>
		private bool m_IsWatching;
		///<summary>
		///Enabled/Disable for watching of subfolders
		/// DynamicBin property field
		/// </summary>
		private bool m_WatchSubFolders;

		private string m_strPath;


		bool m_IsDisposed;


		/// <summary>
		/// These queues' counts are overwritten from the service's reported IndexCount and
		/// QueueCount.
		/// </summary>
		Elnenor.MAM.Collections.FakeConcurrentQueue<string> m_IndexFiles;

		Elnenor.MAM.Collections.FakeConcurrentQueue<string> m_QueuePaths;


		public CasObject OwnerObject { get { return _ownerObj; } }

		public string TargetFolderPath { get { return m_strPath; } }

		public bool DeleteAssets { get { return m_blnDeleteAsset; } set { m_blnDeleteAsset = value; } }

		public bool WatchSubFolders { get { return m_WatchSubFolders; } set { m_WatchSubFolders = value; } }

		public Elnenor.MAM.Collections.IConcurrentQueue<string> IndexFiles
		{
			get { return m_IndexFiles; }
		}

		public Elnenor.MAM.Collections.IConcurrentQueue<string> QueuePaths
		{
			get { return m_QueuePaths; }
		}

		public bool IsScaning
		{
			get { return m_blnScaning; }
		}

		public bool IsWatching
		{
			get { return m_IsWatching; }
		}

		public RemoteDynamicBinWatcher(CasObject ownerObj,  string path, IDynamicBinWatcherManager ownerManager)
		{
			_ownerObj = ownerObj;

			m_strPath = path;

			// The manager comes from the project, not from the ownerManager argument. The cast
			// assumes that manager is the remote one, which the factory pairs with this watcher.
			_ownerManager = (RemoteDynamicBinWatcherManager)_ownerObj.OwnerProject.DynamicBinMngr;

			m_IndexFiles = new FakeConcurrentQueue<string>();
			m_QueuePaths = new FakeConcurrentQueue<string>();

			// If the properties are null, DeleteAsset stays false and status polling is not
			// started.
			_ownerObj.Properties = _ownerObj.OwnerProject.Database.ObjectPropertiesGetAll(_ownerObj.GUID);

			if (_ownerObj.Properties == null)
				return ;

			
			object deleteOption = _ownerObj.Properties["DeleteAsset"];

			if (deleteOption != null)
				m_blnDeleteAsset = Convert.ToBoolean(deleteOption);

			// Only project admins poll the service for bin status.
			if (ownerObj.OwnerProject.CurrentUserIsProjectAdmin)
			{
				Task.Factory.StartNew(() => { refreshBinStatus(); });
			}
		}

		public void Dispose()
		{
			m_IsDisposed = true;
		}

        public void SetPath(string path)
        {
	        var request = new SetBinPathRequest
	        {
				ProjectGUID = _ownerObj.OwnerProject.GUID,
				BinId = _ownerObj.ObjectID,
				DirectoryPath = path
	        };

	        // On failure the path stays as before and the failure is only logged.
	        APIResponseMessage result = _ownerManager.ServiceCommunicator.Post<APIResponseMessage>("WatcherSetPath", request);

	        if (result.IsSuccess)
	        {
				m_strPath = path;
	        }
	        else
	        {
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("SetPath failed. Project:" + _ownerObj.OwnerProject.ObjectName + ", Bin:" + _ownerObj.ObjectName);
			}

		}

        public void Scan()
        {
	        var request = new BinOperationRequest
	        {
		        ProjectGUID = _ownerObj.OwnerProject.GUID,
		        BinId = _ownerObj.ObjectID
	        };

	        APIResponseMessage result = _ownerManager.ServiceCommunicator.Post<APIResponseMessage>("WatcherScan", request);
	        if (result.IsSuccess)
	        {
				m_blnScaning = true;
			}
	        else
	        {
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("Scan failed. Project:" + _ownerObj.OwnerProject.ObjectName + ", Bin:" + _ownerObj.ObjectName);
			}

		}

        public void StopScanning()
        {
	        var request = new BinOperationRequest
	        {
		        ProjectGUID = _ownerObj.OwnerProject.GUID,
		        BinId = _ownerObj.ObjectID
	        };

	        APIResponseMessage result = _ownerManager.ServiceCommunicator.Post<APIResponseMessage>("WatcherStopScanning", request);
	        if (result.IsSuccess)
	        {
				m_blnScaning = false;
			}
	        else
	        {
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("StopScanning failed. Project:" + _ownerObj.OwnerProject.ObjectName + ", Bin:" + _ownerObj.ObjectName);
			}
		}

        public void StartWatching()
        {
	        var request = new BinOperationRequest
	        {
		        ProjectGUID = _ownerObj.OwnerProject.GUID,
		        BinId = _ownerObj.ObjectID
	        };

	        APIResponseMessage result = _ownerManager.ServiceCommunicator.Post<APIResponseMessage>("WatcherStartWatching", request);
	        if (result.IsSuccess)
	        {
				m_IsWatching = true;
			}
	        else
	        {
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("StartWatching failed. Project:" + _ownerObj.OwnerProject.ObjectName + ", Bin:" + _ownerObj.ObjectName);
			}
		}

        public void StopWatching()
        {
	        var request = new BinOperationRequest
	        {
		        ProjectGUID = _ownerObj.OwnerProject.GUID,
		        BinId = _ownerObj.ObjectID
	        };

	        APIResponseMessage result = _ownerManager.ServiceCommunicator.Post<APIResponseMessage>("WatcherStopWatching", request);

	        if (result.IsSuccess)
	        {
		        m_IsWatching = false;
	        }
	        else
	        {
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("StopWatching failed. Project:" + _ownerObj.OwnerProject.ObjectName + ", Bin:" + _ownerObj.ObjectName);
			}
		}

        public bool IndexFileExists(string FileSignature)
		{
			// Signature lookups are answered by the manager, so a call here always throws.
			throw new NotSupportedException("Use owner manager's IndexFileExists method.");
		}

		/// <summary>
		/// Each round waits three seconds, fetches BinInfo, copies any changes and schedules the
		/// next round. Rounds stop when the object is disposed before a round starts or the user is
		/// no longer a project admin.
		/// </summary>
		private async void refreshBinStatus()
		{
			if (m_IsDisposed)
				return;

			await Task.Delay(3000);

			bool shouldRefreshUI = false;

			try
			{
				var request = new BinOperationRequest
				{
					ProjectGUID = _ownerObj.OwnerProject.GUID,
					BinId = _ownerObj.ObjectID
				};

				APIResponseMessage<BinInfo> result = _ownerManager.ServiceCommunicator.Post<APIResponseMessage<BinInfo>>("GetBinInfo", request);

				if (result.IsSuccess)
				{
					BinInfo binInfo = result.Data;

					// Any difference in the four values copies all four and causes one UI refresh.
					// Example: local watching is false, the service reports true and the rest
					// match, so all four are copied and a refresh is posted.
					if (m_IsWatching != binInfo.IsWatching 
						|| m_blnScaning != binInfo.IsScanning 
						 || m_QueuePaths.Count != binInfo.QueueCount 
						 || m_IndexFiles.Count != binInfo.IndexCount)
					{
						shouldRefreshUI = true;
						m_IsWatching = binInfo.IsWatching;
						m_blnScaning = binInfo.IsScanning;
						m_QueuePaths.Count = binInfo.QueueCount;
						m_IndexFiles.Count = binInfo.IndexCount;
					}
				}

			}
			catch (Exception x)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(x));

			}

			if (shouldRefreshUI)
			{
				// UpdateItem is marshalled to the UI synchronization context because this round
				// runs on a pool thread, and any error there is ignored.
				ServiceLocator.GetService<IUserInterfaceService>().UISynchronizationContext.Post((_) =>
				{
					try
					{
						_ownerObj.OwnerProject.UpdateItem(_ownerObj, new MtsExplorerUpdateParam(false, MtsExplorerUpdate.Status));
					}
					catch
					{
					}
				}, null);


			}


			try
			{
				if (_ownerObj.OwnerProject.CurrentUserIsProjectAdmin)
				{
					// The next round is started as a new task instead of looping in this one.
					Task.Factory.StartNew(() =>
					{
						refreshBinStatus();
					});
				}

			}
			catch (Exception x)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(x));
			}
		}

	}
}
