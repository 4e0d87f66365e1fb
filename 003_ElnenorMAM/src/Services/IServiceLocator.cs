/*
 * Registers service objects under a type key T and returns them by that T.
 */
namespace Elnenor.MAM.Services
{

    public interface IServiceLocator
    {

        void RegisterService<T>(object serv);


        T GetService<T>();

    }

}
