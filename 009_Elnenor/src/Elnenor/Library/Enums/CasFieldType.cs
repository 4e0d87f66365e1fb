namespace Elnenor.Library.Enums
{
	/// <summary>
	/// Field type codes with gaps: 7 and 13 to 19 are unused, and Set starts again at 20.
	/// </summary>
	public enum CasFieldType : byte
	{
		Group = 0,
		Boolean = 1,
		Date = 2,
		Number = 3,
		String = 4,
		Time = 5,
		Text = 6,
		Empty = 7,
		List = 8,
		Image = 9,
		ImageList = 10,
		RTF = 11,
		Decimal = 12,
		Set = 20,
		AutoNumber = 21,
		/// <summary>A field whose type is not known (yet); no value is stored for it.</summary>
		Undefined = 255
	}//enum CasFieldType
}//namespace
