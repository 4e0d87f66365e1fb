/*
 * Renderer device that reports its type flags, name, description and whether it is supported.
 */
using Elnenor.Player.Engine.Renderer;

namespace Elnenor.Player.Renderers
{
	internal interface IRendererDevice
	{
		RendererDeviceType GetDeviceType();

		string Name { get; }

		string GetDescription();

		bool IsSupported();
	}
}
