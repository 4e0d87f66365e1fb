/*
 * Filters an object collection in place, keeping only the objects that a copy, cut or move may act
 * on. Each method walks the collection by index, removes disallowed entries and steps the index
 * back so the next element is not skipped. Copy applies the move rules first, then also drops
 * template bins.
 */
using System.Collections.Generic;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
	public static class MtsCopyPasteHelper
	{
		public static void RemoveUnCopiableObjects(CasObjectCollection col)
		{
			RemoveUnMovableObjects(col);
			for(int i = 0; i < col.Count; i++)
			{
				CasObject curObject = col[i];

				bool IsAllowed = true;

				if(curObject.ObjectSubType == CasObjectType.TemplateBin)
				{
					IsAllowed = false;
				}

                if (!IsAllowed)
                {
                    col.RemoveAt(i);
                    // Stepping back keeps the element that slid into position i from being
                    // skipped.
                    i--;
                }
			}
		}

        /// <summary>
        /// Cut rules are stricter than move rules. Besides deleted objects, virtual items, playout
        /// servers, projects, archived-playlist bins and device bins, they also exclude prompters,
        /// file objects and archived playlists.
        /// </summary>
        public static void RemoveUnCuttableObjects(CasObjectCollection col)
        {
            for (int i = 0; i < col.Count; i++)
            {
                bool IsAllowed = true;

                CasObject curObject = col[i];
                if (curObject.IsDeleted)
                {
                    IsAllowed = false;
                }
                CasObjectType type = curObject.ObjectType;
                CasObjectType subType = curObject.ObjectSubType;
                if (IsAllowed)
                {
                    switch (type)
                    {
                        case CasObjectType.VirtualItem:
                        case CasObjectType.PlayoutServer:
                        case CasObjectType.Prompter:
                        case CasObjectType.File:
                            IsAllowed = false;
                            break;
                    }
                    if (subType == CasObjectType.Project || subType == CasObjectType.ArchivedPlaylistsBin || subType == CasObjectType.DevicesBin)
                        IsAllowed = false;
                }

                // The playlist cast runs only when the type is Playlist and the object passed the
                // earlier checks.
                if (IsAllowed && type == CasObjectType.Playlist)
                {
                    if (((Playlist.MtsPlaylist)curObject).ArchivedPlaylist)
                        IsAllowed = false;
                }

                if (!IsAllowed)
                {
                    col.Remove(curObject);
                    i--;
                }
            }
        }

		/// <summary>
		/// Removes deleted objects, virtual items, playout servers, and objects whose subtype is
		/// Project, ArchivedPlaylistsBin or DevicesBin; everything else stays.
		/// </summary>
		public static void RemoveUnMovableObjects(CasObjectCollection col)
		{
			for(int i = 0; i < col.Count; i++)
			{
                bool IsAllowed = true;

                CasObject curObject = col[i];
                if(curObject.IsDeleted)
                {
                    IsAllowed = false;
                }
				CasObjectType type = curObject.ObjectType;
				CasObjectType subType = curObject.ObjectSubType;
                if (IsAllowed)
                {
                    switch (type)
                    {
                        case CasObjectType.VirtualItem:
                        case CasObjectType.PlayoutServer:
                            IsAllowed = false;
                            break;
                    }
                    if (subType == CasObjectType.Project || subType == CasObjectType.ArchivedPlaylistsBin || subType == CasObjectType.DevicesBin)
                        IsAllowed = false;
                }
                if (!IsAllowed)
                {
                    col.Remove(curObject);
                    i--;
                }
			}
		}
	}
}
