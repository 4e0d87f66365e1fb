/*
 * Recovery choices; ShowForm is 0 and Delete is 2.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsArchiveRecoveryOptions
	{
		ShowForm,
		Rearchive,
		Delete
	}
}
