/*
 * Multi-profile settings for ".m3u8" playlists that add a SegmentDuration, defaulting to 6, to the
 * inherited preset list. Copying and comparison are extended to include it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MI2Settings
{
	public class HLSSettings : MultiProfileSettingsBase
	{
		[XmlAttribute]
		public int SegmentDuration = 6;

		public override string GetFileExtension()
		{
			return ".m3u8";
		}

		public override void CopyTo(ICopyable dest)
		{
			base.CopyTo(dest);
			HLSSettings d = (HLSSettings)dest;
			d.SegmentDuration = this.SegmentDuration;
		}

		// Additional comparison in the derived class
		internal static bool CheckSame(HLSSettings set1, HLSSettings set2)
		{
			// Nulls are settled here, before the base preset comparison, which runs ahead of the
			// duration check.
			if (set1 == null && set2 == null)
				return true;

			if (set1 == null || set2 == null)
				return false;

			if (!MultiProfileSettingsBase.CheckSame(set1, set2))
				return false;

			if (set1.SegmentDuration != set2.SegmentDuration)
				return false;
			return true;
			
		}
	}
}
