/*
 * Holds one MetadataFields string for DICOM output and always reports ".dcm". It can copy that
 * string onto another instance and compare two instances by it.
 */
namespace MI2Settings
{
	public class DICOMWrapperSettings : IFileFormatSettings, ICopyable
	{
		public string MetadataFields;

		#region ----------------- IFileFormatSettings / ICopyable ------
		public string GetFileExtension()
		{
			return ".dcm";
		}

		public void CopyTo(ICopyable dest)
		{
			var d = (DICOMWrapperSettings)dest;

			d.MetadataFields = MetadataFields;
		}

		#endregion

		#region --------------Helpers Methods---------------

		// Additional comparison function
		internal static bool CheckSame(DICOMWrapperSettings set1, DICOMWrapperSettings set2)
		{
			// Two nulls are equal and one null is not. Otherwise MetadataFields must match
			// exactly, since == on strings is ordinal and case-sensitive, so "a" and "A" differ.
			if (set1 == null && set2 == null)
				return true;

			if (set1 == null || set2 == null)
				return false;

			if (set1.MetadataFields != set2.MetadataFields)
				return false;

			return true;
		}

		#endregion
	}
}
