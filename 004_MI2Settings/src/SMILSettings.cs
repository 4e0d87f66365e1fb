/*
 * Multi-profile settings for ".smil" output that add one flag, which CopyTo and CheckSame include
 * alongside the presets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MI2Settings
{
  public class SMILSettings : MultiProfileSettingsBase
  {
    public bool CreateSubFolderWithBinID;

    public override string GetFileExtension()
    {
			return ".smil";
    }

		public override void CopyTo(ICopyable dest)
		{
			base.CopyTo(dest);
			SMILSettings d = (SMILSettings)dest;
			d.CreateSubFolderWithBinID = this.CreateSubFolderWithBinID;
		}

		// Additional comparison in the derived class
		internal static bool CheckSame(SMILSettings set1, SMILSettings set2)
		{
			// The flag is read before the base null handling, so both arguments must be non-null.
			if (set1.CreateSubFolderWithBinID != set2.CreateSubFolderWithBinID)
				return false;
			return MultiProfileSettingsBase.CheckSame(set1, set2);
		}
	}
}
