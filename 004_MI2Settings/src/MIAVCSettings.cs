/*
 * Picks an AVC output extension in two passes: first from the muxer type, then possibly overridden
 * by the muxer format and compatibility values.
 */
using System;

namespace MI2Settings
{
	public class MIAVCSettings : MI2MPEGSettings
	{
		public override String GetFileExtension()
		{
		  string muxertype = (string)GetValue("Muxer Settings", "Type");
		  string formattype = (string)GetValue("Muxer Settings", "Format");
		  string videocomp = (string)GetValue("Muxer Settings", "Compatibility");
                
          string ext = ".mpg"; // default to MPEG PS container
		  if (muxertype == "MPEG PS" || muxertype == "MPEG TS")
			ext = ".mpg";
		  else if (muxertype == "MP4")
			ext = ".mp4";
		  else if (muxertype == "Elementary")
			ext = ".h264";

		  // deal with formattype and videocomp
		  if (formattype == "MP4")
		  {
			// An MP4 format changes the result only with "Flash" compatibility, giving ".f4v";
			// otherwise the first pass stands.
			if (videocomp == "Flash")
			  ext = ".f4v";
		  }
		  else if (formattype == "3GP")
		  {
			// Overrides any muxer type: Type "Elementary" with Format "3GP" gives ".3gp", not
			// ".h264".
			ext = ".3gp";
		  }
			return ext;
		}
	}
}
