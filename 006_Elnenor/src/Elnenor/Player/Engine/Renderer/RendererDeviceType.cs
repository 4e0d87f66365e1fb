/*
 * Bit flags for renderer device kinds; Both (0x3) is Video | Audio combined.
 */
using System;

namespace Elnenor.Player.Engine.Renderer
{
	[Flags]
	public enum RendererDeviceType
	{
		Video = 0x1,
		Audio = 0x2,
		Both = 0x3
	}
}
