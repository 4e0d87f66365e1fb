/*
 * XDCAM settings built on the configurable settings type; the Video Settings/Video Type value
 * selects .mp4 for the three EX types and .mxf for all others.
 */
using System;
using System.Xml.Serialization;


namespace MI2Settings
{
	public class MI2XDCAMSettings : MIConfigurableSettings
	{
        public override string GetFileExtension()
        {
            if (IsEx())
                return ".mp4";
            else
                return ".mxf";
        }

        /// <summary>
        /// The stored value goes through Convert.ToInt32 before the enum cast, so a null value
        /// becomes 0 and a non-numeric string throws.
        /// </summary>
        public bool IsEx()
        {
           return CheckIsEX((_MIMPEGTypes)Convert.ToInt32(GetValue("Video Settings", "Video Type")));
        }

        internal static bool CheckIsEX(_MIMPEGTypes typ)
        {
            if (typ == _MIMPEGTypes.MpegType_MPEG_XDCAM_EX_1920 || typ == _MIMPEGTypes.MpegType_MPEG_XDCAM_EX_1440 || typ == _MIMPEGTypes.MpegType_MPEG_XDCAM_EX_1280)
                return true;
            return false;
        }


        /// <summary>
        /// After the usual null checks, compares only the Settings collections through
        /// CompareSettings.
        /// </summary>
        internal static bool CheckSame(MI2XDCAMSettings set1, MI2XDCAMSettings set2)
        {
            // Both are null
            if (set1 == null && set2 == null) return true;
            // At least one is null (the other one is not null)
            if (set1 == null || set2 == null) return false;

            return MIConfigurableSettings.CompareSettings(set1.Settings, set2.Settings); ;
        }
    }
}
