/*
 * Always reports ".mp4", whatever the muxer type property holds.
 */
using System;

namespace MI2Settings
{
	public class MI2X264Settings : MIConfigurableSettings
	{
		public override String GetFileExtension()
		{
				return ".mp4";
		}

	}
}
