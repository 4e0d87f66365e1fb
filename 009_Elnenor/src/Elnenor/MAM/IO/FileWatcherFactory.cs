/*
 * Creates file watchers from a registered type ID by instantiating the mapped type through its
 * parameterless constructor. One ID, mapped to SystemFileWatcher, is registered at construction,
 * and an unknown ID yields null.
 */
using System;
using Elnenor.IO;
using System.Collections.Generic;

namespace Elnenor.MAM.IO
{
	public class FileWatcherFactory : IFileWatcherFactory
	{
        private Dictionary<string, Type> m_WatcherTypes;

		public FileWatcherFactory()
		{
            m_WatcherTypes = new Dictionary<string, Type>();
            m_WatcherTypes.Add( "{EC3169C3-8D34-4C84-8D28-A469F3032FF2}", typeof(Elnenor.IO.SystemFileWatcher));
     
		}
        public void RegisterWatcher(string typeId, Type watcherType)
        {
            // Registering an ID that is already present throws from Dictionary.Add.
            this.m_WatcherTypes.Add(typeId, watcherType);
        }

        public IFileWathcer CreateWatcher(string typeId)
        {
            if (m_WatcherTypes.ContainsKey(typeId))
            {
                return (IFileWathcer)Activator.CreateInstance(m_WatcherTypes[typeId]);
                
            }
            return null;
        }
	}
}
