/*
 * Byte MAS states numbered 0 to 10; Idle is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
	public enum CasMASStatus : byte
	{
		Idle,
		File_Archiving,
		Proxy_Archiving,
		Thumbnail_Archiving,
		StoryBoard_Archiving,
		File_Removing,
		Proxy_Removing,
		Thumbnail_Removing,
		StoryBoard_Removing,
		File_Retrieving,
		Proxy_Retrieving
	}
}
