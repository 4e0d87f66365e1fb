using Elnenor.MAM.Plugins;

namespace Elnenor.MAM.Services
{
    /// <summary>
    /// Provides service location mechanism.
    /// </summary>
    internal class ObmenoServiceLocator : IServiceLocator
    {
        /// <summary>
        /// RegisterService an instance of a service at the specified service locator
        /// </summary>
        /// <typeparam name="T">CasService Type</typeparam>
        /// <param name="serv">CasService Instance</param>
        public void RegisterService<T>(object serv) 
        {
            // Both members simply forward to the static ServiceLocator; this instance keeps no
            // state of its own.
            ServiceLocator.RegisterService<T>(serv);
            
        }

        /// <summary>
        /// Gets a service instance at runtime
        /// </summary>
        /// <typeparam name="T">CasService Type</typeparam>
        /// <returns>CasService Instance</returns>
        public T GetService<T>() 
        {
            return ServiceLocator.GetService<T>();
        }
    }
}
