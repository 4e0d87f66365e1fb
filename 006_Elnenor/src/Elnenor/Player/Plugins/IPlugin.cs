/*
 * Plugin with Load, which takes a composition host, and Unload.
 */
using Plugins.Host;

namespace Elnenor.Player.Plugins
{
	internal interface IPlugin
	{
		void Load(ICompositionHost host);

		void Unload();
	}
}
