/*
 * Multi-profile settings that add three integer modes to the preset list. FileMode 0 gives ".mp4",
 * and any other value gives ".3gp".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MI2Settings
{
	public class MP4MultiProfile : MultiProfileSettingsBase
	{
		public int   FileCompatibility;
		public int   FileMode;
		public int AtomMode;

		public override string GetFileExtension()
		{
			if (this.FileMode == 0)
				return ".mp4";
			return ".3gp";
		}

		public override void CopyTo(ICopyable dest)
		{
			base.CopyTo(dest);
			MP4MultiProfile d = (MP4MultiProfile)dest;
			d.FileCompatibility = this.FileCompatibility;
			d.FileMode = this.FileMode;
			d.AtomMode = this.AtomMode;
		}

		// Additional comparison in the derived class
		internal static bool CheckSame(MP4MultiProfile set1, MP4MultiProfile set2)
		{
			// Both arguments must be non-null, because these fields are read before the base check
			// that handles nulls. The three modes are compared first, then the presets.
			if (set1.FileCompatibility != set2.FileCompatibility
				|| set1.FileMode != set2.FileMode
				|| set1.AtomMode != set2.AtomMode)
				return false;
			return MultiProfileSettingsBase.CheckSame(set1, set2);
		}
	}
}
