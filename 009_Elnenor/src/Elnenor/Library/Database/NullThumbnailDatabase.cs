/*
 * Stands in for a thumbnail and storyboard store that keeps nothing. Each IThumbnailDatabase
 * member does no work and returns either success or an empty result, so code that needs an
 * IThumbnailDatabase can run without a real store.
 */
using Elnenor.Library.Enums;

namespace Elnenor.Library.Database
{
    internal class NullThumbnailDatabase : IThumbnailDatabase
    {
        #region IThumbnailDatabase Members

        public bool Connect()
        {
            // Connect reports success, so callers go on as if a store were attached.
            return true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// No enumerator is created here or in GetThumbnailsEnumerator, so callers that enumerate
        /// must check for null.
        /// </summary>
        public IDbItemEnumerator<CasThumbnail> GetStoryboardThumbnailsEnumerator()
        {
            return null;
        }

        public IDbItemEnumerator<CasThumbnail> GetThumbnailsEnumerator()
        {
            return null;
        }

        public int StoryDelete(int objectID)
        {
            return 0;
        }

        public int StoryDeleteAll(int objectID)
        {
            return 0;
        }

        public CasStoryboard StoryRead(int objectID)
        {
            return null;
        }

        /// <summary>
        /// Writes report failure (false) and deletes report zero rows, so nothing is ever stored or
        /// removed.
        /// </summary>
        public bool StoryWrite(int objectID, CasStoryboard storyBoard, bool bDelOld, CasStoryboardType type)
        {
            return false;
        }

        public int ThumbDelete(int objectID)
        {
            return 0;
        }

        public int ThumbDelete(int objectID, CasThumbnail thumb)
        {
            return 0;
        }

        public int ThumbDeleteAll(int objectID)
        {
            return 0;
        }

        public CasThumbnail ThumbRead(int objectID)
        {
            return null;
        }

        public bool ThumbWrite(int objectID, CasThumbnail thumb)
        {
            return false;
        }

        #endregion
    }
}
