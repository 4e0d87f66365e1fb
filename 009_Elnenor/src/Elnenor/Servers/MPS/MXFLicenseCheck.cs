using System;

namespace Elnenor.Servers.MPS
{
	/// <summary>
	/// Whether a processing server may transcode a file of the given extension. MXF needs a
	/// licence, which is not held, so ".mxf" is always refused; other formats need none.
	/// </summary>
	public static class MXFLicenseCheck
	{
		public static bool CanTranscodeMXF(string extension)
		{
			return !string.Equals(extension, ".mxf", StringComparison.OrdinalIgnoreCase);
		}
	}
}
