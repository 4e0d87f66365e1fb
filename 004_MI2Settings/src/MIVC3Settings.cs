/*
 * Maps the VC-3 muxer type to an extension. MPEG PS and TS give ".mpg", "Elementary" gives ".vc3",
 * and anything unlisted or missing gives ".mpg".
 */
using System;

namespace MI2Settings
{
	public class MIVC3Settings : MIConfigurableSettings
	{
		public override String GetFileExtension()
		{
			string muxertype = (string)GetValue("Muxer Settings", "Type");
			if (muxertype == "MPEG PS" || muxertype == "MPEG TS")
				return ".mpg";
			else if (muxertype == "MP4")
				return ".mp4";
			else if (muxertype == "Elementary")
				return ".vc3";
			else if (muxertype == "MXF")
				return ".mxf";
			else if (muxertype == "AVI")
				return ".avi";
			else
				return ".mpg";
		}
	}
}
