/*
 * Maps the "Muxer Settings" type to an extension for MPEG-family settings. Unlike the base
 * mapping, "Elementary" gives ".mpv" and "MKV" gives ".mkv". "MOV" is not listed, so it falls
 * through to ".mpg".
 */
using System;



namespace MI2Settings
{
	public class MI2MPEGSettings : MIConfigurableSettings
	{

		public override String GetFileExtension()
		{
			string muxertype = (string)GetValue("Muxer Settings", "Type");
			if (muxertype == "MPEG PS")
				return ".mpg";
			else if (muxertype == "MPEG TS")
				return ".ts";
			else if (muxertype == "MP4")
				return ".mp4";
			else if (muxertype == "Elementary")
                return ".mpv";
			else if (muxertype == "MXF")
				return ".mxf";
			else if (muxertype == "AVI")
				return ".avi";
            else if (muxertype == "MKV")
                return ".mkv";
            else
				return ".mpg";
		}

	}
}
