/*
 * Wraps the static ServiceLocator as an IServiceLocator instance; every call goes to one shared
 * static registry, so all instances see the same services.
 */
using Elnenor.MAM.Services;

namespace Elnenor.MAM.Services
{
    public class MtsServiceLocator : IServiceLocator
    {
        public void RegisterService<T>(object serv)
        {
            ServiceLocator.RegisterService<T>(serv);
        }

        public T GetService<T>()
        {
            return ServiceLocator.GetService<T>();
        }

        public void ClearAll()
        {
            ServiceLocator.ClearAll();
        }
    }
}
