using System;

namespace Elnenor.Servers.MPS
{
	/// <summary>
	/// Whether a processing server may transcode a file of the given extension. MXF needs a
	/// licence that no session of this suite carries, so ".mxf" is refused; other formats need none.
	/// </summary>
	public static class MXFLicenseCheck
	{
		public static bool CanTranscodeMXF(string extension)
		{
			return !string.Equals(extension, ".mxf", StringComparison.OrdinalIgnoreCase);
		}
	}
}
