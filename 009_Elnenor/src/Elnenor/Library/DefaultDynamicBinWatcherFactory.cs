/*
 * Chooses between the remote and local manager and watcher implementations. Outside service mode,
 * a project whose settings enable RunDynamicBinsAtService gets the remote ones, and every other
 * project gets the local ones. In service mode the local ones are built without reading settings.
 */
using Elnenor.Library;

namespace Elnenor.Library
{
	public class DefaultDynamicBinWatcherFactory : IDynamicBinWatcherFactory
	{
		/// <summary>
		/// When true, both methods skip the project settings and return the local implementations.
		/// </summary>
		private bool _serviceMode;

		public DefaultDynamicBinWatcherFactory(bool serviceMode = false)
        {
			_serviceMode = serviceMode;

		}
		public IDynamicBinWatcherManager CreateManager(MLProject project)
		{
			if (!_serviceMode)
			{
				var settings = project.GetProjectDynamicBinSettings();
				if (settings.RunDynamicBinsAtService)
				{
					return new RemoteDynamicBinWatcherManager(project);
				}
			}
			return new CasDynamicBinWatcherManager(project);
		}

		public IDynamicBinWatcher CreateWatcher(CasObject ownerObj, string path, IDynamicBinWatcherManager ownerManager)
		{
			if (!_serviceMode)
			{
				var settings = ownerObj.OwnerProject.GetProjectDynamicBinSettings();
				if (settings.RunDynamicBinsAtService)
				{
					return new RemoteDynamicBinWatcher(ownerObj, path, ownerManager);
				}
			}
			return new CasDynamicBinWatcher(ownerObj, path, ownerManager);
		}
	}
}
