/*
 * Always reports ".webm", whatever the muxer type property holds.
 */
using System;

namespace MI2Settings
{
	public class WebMSettings : MIConfigurableSettings
	{
		public override String GetFileExtension()
		{
			return ".webm";
		}
	}
}
