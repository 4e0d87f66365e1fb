/*
 * Field state: None 0, or Requested 1.
 */
namespace Elnenor.Library.Enums
{
	public enum FieldStatus
	{
		None = 0,
		Requested = 1
	}
}
