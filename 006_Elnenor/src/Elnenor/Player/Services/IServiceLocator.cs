/*
 * Service registry keyed by generic type, with register and get.
 */
namespace Elnenor.Player.Services
{
	public interface IServiceLocator
	{
		T RegisterService<T>(T serv);

		T GetService<T>();
	}
}
