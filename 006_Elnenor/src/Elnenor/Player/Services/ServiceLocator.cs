/*
 * Maps each type to one shared instance kept in a static dictionary.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.Player.Services
{
    public static class ServiceLocator
    {
        private static Dictionary<Type, Object> _services = new Dictionary<Type, Object>(12);
        
        public static T RegisterService<T>(T serv)
        {
            // Keyed by the declared T, not the runtime type; registering the same T twice throws.
            _services.Add(typeof(T), serv);
            return serv;
        }
        
        public static T GetService<T>()
        {
            // Throws KeyNotFoundException if nothing was registered under T.
            return (T)_services[typeof(T)];
        }
    }
}
