/*
 * Chooses an H.264 output extension from the muxer type, and for MP4 output also from the video
 * type.
 */
using System;

namespace MI2Settings
{
	public class MI2H264Settings : MIConfigurableSettings
	{
		public override String GetFileExtension()
		{
			// MPEG PS and MPEG TS both give ".mpg", as does any unlisted or missing type.
			string muxertype = (string)GetValue("Muxer Settings", "Type");
			if (muxertype == "MPEG PS" || muxertype == "MPEG TS")
				return ".mpg";
			else if (muxertype == "Elementary")
                return ".h264";
			else if (muxertype == "MXF")
					return ".mxf";
			else if (muxertype == "MP4")
			{
				// A missing video type converts to 0, while non-numeric text makes Convert.ToInt32
				// throw. Flash types give ".f4v", the 3GP type gives ".3gp", and others give
				// ".mp4".
				var videoType = (_MIH264VideoTypes)Convert.ToInt32(GetValue("Video Settings", "Video Type"));
				if ((videoType == _MIH264VideoTypes.H264_FLASH_LOWRES) || (videoType == _MIH264VideoTypes.H264_FLASH_HIGHRES))
					return ".f4v";
				if (videoType == _MIH264VideoTypes.H264_3GP_V)
					return ".3gp";
                else
				return ".mp4";
			}
			else if (muxertype == "AVI")
				return ".avi";
			else if (muxertype == "MOV")
				return ".mov";
			else
			return ".mpg";
		}
	}
}
