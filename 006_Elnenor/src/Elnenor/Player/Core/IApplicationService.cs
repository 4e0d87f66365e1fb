/*
 * Named service with an Initialize step returning a bool and a matching Deinitalize.
 */
namespace Elnenor.Player.Core
{
	public interface IApplicationService
	{
		string Name { get; }

		bool Initialize();

		void Deinitalize();
	}
}
