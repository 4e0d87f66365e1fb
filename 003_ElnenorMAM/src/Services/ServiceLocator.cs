/*
 * Holds one static map from a requested type to the service object registered for it.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.MAM.Services
{
    /// <summary>
    /// DependencyInjection saglayacak sınıf
    /// Registered servisleri tutar
    /// application baslarken servisleri register eder
    /// </summary>
    public static class ServiceLocator
    {
        private static Dictionary<Type,object> m_Services = new Dictionary<Type,object>(12);
        
        public static void RegisterService<T>(object serv)
        {
           // Add throws ArgumentException if T is already registered, and serv is not checked
           // against T, so a mismatch only surfaces as an InvalidCastException in GetService.
           m_Services.Add(typeof(T), serv);
        }

        public static T GetService<T>()
        {
            // Unregistered types return default(T) rather than throwing.
            if (m_Services.ContainsKey(typeof(T)))
                return (T)m_Services[typeof(T)];
            else
                return default(T);
        }

        public static void ClearAll()
        {
            m_Services.Clear();
        }
    }
}
