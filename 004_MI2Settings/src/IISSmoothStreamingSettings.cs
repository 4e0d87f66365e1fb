/*
 * Multi-profile settings reporting ".ism" that add no fields of their own, so copying and
 * comparison cover only the base preset list.
 */
using System;
using System.Collections.Generic;

namespace MI2Settings
{
  public class IISSmoothStreamingSettings : MultiProfileSettingsBase
  {
    public override string GetFileExtension()
    {
			return ".ism";
    }

		public override void CopyTo(ICopyable dest)
		{
			base.CopyTo(dest);
			IISSmoothStreamingSettings d = (IISSmoothStreamingSettings)dest;
			
		}


		// Additional comparison in the derived class
		internal static bool CheckSame(IISSmoothStreamingSettings set1, IISSmoothStreamingSettings set2)
		{
			// Null arguments are handled inside the base comparison.
			return MultiProfileSettingsBase.CheckSame(set1, set2);
		}
  }
}
