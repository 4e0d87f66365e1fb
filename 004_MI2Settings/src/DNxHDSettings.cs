/*
 * Settings for ".aaf" output that add interlace and frame-rate attributes to the inherited
 * property groups.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MI2Settings
{
	public class DNxHDSettings : MIConfigurableSettings
	{
		[XmlAttribute]
		public bool IsInterlaced { get; set; }
        [XmlAttribute]
        public int FrameRate { get; set; }

		public override string GetFileExtension()
		{
			return ".aaf";
		}

		public override void CopyTo(ICopyable dest)
		{
			// dest must be a DNxHDSettings or this cast throws. The two attributes are copied,
			// then the base copies Settings.
			var d = (DNxHDSettings)dest;
			d.FrameRate = this.FrameRate;
			d.IsInterlaced = this.IsInterlaced;
			base.CopyTo(dest);
		}

	}
}
