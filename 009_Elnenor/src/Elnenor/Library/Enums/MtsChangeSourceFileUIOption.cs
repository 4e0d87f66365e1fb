/*
 * Serializable choice; AskUser is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable]
	public enum MtsChangeSourceFileUIOption
	{
		AskUser,
		Save,
		DoNotSave
	}
}
