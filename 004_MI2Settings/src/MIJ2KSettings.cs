using System;

namespace MI2Settings
{
	public class MIJ2KSettings : MIConfigurableSettings
	{
		public override string GetFileExtension()
		{
			// Elementary output gets ".j2k"; every other type uses the base mapping.
			if ((string)GetValue("Muxer Settings", "Type") == "Elementary")
				return ".j2k";
			return base.GetFileExtension();
		}
	}
}
