namespace Elnenor.Library.Enums
{
	/// <summary>
	/// Byte-sized, implicit from LIBRARY = 0.
	/// </summary>
	public enum CasProjectType : byte
	{
		LIBRARY,
		ARCHIVE,
		MIRS,
		MSS,
		LFMTool,
		MAS,
		MMS,
		MPS,
		TEMPLATE,
		MEDIA,
		/// <summary>
		/// A plain project without archive or media features.
		/// </summary>
		BASIC
	}
}
