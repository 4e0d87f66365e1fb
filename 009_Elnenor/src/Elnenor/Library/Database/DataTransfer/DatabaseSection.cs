/*
 * Lists the database sections a transfer can copy: thumbnails, storyboards, or None.
 */
namespace Elnenor.Library.Database.DataTransfer
{
	public enum DatabaseSection
	{ 
		None,
		Thumbnails,
		Storyboards
	}

}
