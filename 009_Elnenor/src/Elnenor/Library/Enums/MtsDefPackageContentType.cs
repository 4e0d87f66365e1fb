/*
 * Content kinds where String shares 0 with Text and None is 100.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsDefPackageContentType
	{
		Text = 0,
		Image,
		Number,
		String = Text,
		None = 100
	}
}
