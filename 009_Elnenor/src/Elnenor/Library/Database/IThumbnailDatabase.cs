/*
 * Declares a store for per-object thumbnails and storyboards, addressed by int object id, with an
 * enumerator for bulk reading each kind; the owner disposes it.
 */
namespace Elnenor.Library.Database
{
	using System;

	public interface IThumbnailDatabase: IDisposable
	{
		bool Connect();

		CasThumbnail ThumbRead(int objectID);
		bool ThumbWrite(int objectID, CasThumbnail thumb);
		int ThumbDelete(int objectID);
		int ThumbDelete(int objectID, CasThumbnail thumb);
		int ThumbDeleteAll(int objectID);
		IDbItemEnumerator<CasThumbnail> GetThumbnailsEnumerator();

		CasStoryboard StoryRead (int objectID);
		bool StoryWrite(int objectID , CasStoryboard storyBoard , bool bDelOld ,Elnenor.Library.Enums.CasStoryboardType type);
		int StoryDelete(int objectID);
		int StoryDeleteAll(int objectID);
		/// <summary>
		/// Yields CasThumbnail items, not CasStoryboard.
		/// </summary>
		IDbItemEnumerator<CasThumbnail> GetStoryboardThumbnailsEnumerator();
	}
}
