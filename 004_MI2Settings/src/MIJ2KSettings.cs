using System;

namespace MI2Settings
{
	public class MIJ2KSettings : MIConfigurableSettings
	{
		public override string GetFileExtension()
		{
			// Elementary output gets ".h264"; every other type uses the base mapping.
			if ((string)GetValue("Muxer Settings", "Type") == "Elementary")
				return ".h264";
			return base.GetFileExtension();
		}
	}
}
