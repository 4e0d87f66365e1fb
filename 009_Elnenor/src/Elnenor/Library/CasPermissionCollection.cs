/*
 * Keeps a typed list of CasPermission entries for one CasSecurity owner and tracks pending changes
 * through each entry's IsAdded, IsModified and IsDeleted flags. Adding normally marks an entry as
 * added. MarkAsRemoved either drops a newly added entry or flags an existing one as deleted, so
 * HasChanges can report pending adds, edits and deletes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Elnenor.Library
{
    [Serializable()]
    public class CasPermissionCollection : CollectionBase
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized collection has no owner until
        /// OwnerSecurity is set.
        /// </summary>
        [NonSerialized]
        private CasSecurity m_ownerSecurity = null;

        public CasPermissionCollection()
        {
        }

        public CasPermissionCollection(CasSecurity owner)
        {
            this.m_ownerSecurity = owner;
        }

        public CasSecurity OwnerSecurity
        {
            get { return this.m_ownerSecurity; }
            set { this.m_ownerSecurity = value; }
        }

        public CasPermission this[int index]
        {
            get { return this.List[index] as CasPermission; }
        }

        /// <summary>
        /// Returns the first entry with exactly this UserID, or null; user and group entries share
        /// the same lookup.
        /// </summary>
        public CasPermission this[string UserID]
        {
            get
            {
                foreach (CasPermission csPermission in List)
                {
                    if (csPermission.UserID == UserID)
                    {
                        return csPermission;
                    }
                }
                return null;
            }
        }
        #region Methods

        public int IndexOf(CasPermission permission)
        {
            return List.IndexOf(permission);
        }

        public bool HasChanges()
        {
            foreach (CasPermission obj in List)
            {
                if (obj.IsAdded || obj.IsModified || obj.IsDeleted)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// List.Add returns the new index, so the entry is marked added whenever it is stored.
        /// </summary>
        public int Add(CasPermission permission)
        {
            int x = List.Add(permission);
            if (x > -1)
            {
                permission.IsAdded = true;
            }
            return x;
        }

		/// <summary>
		/// Passing false stores the entry without touching its change flags.
		/// </summary>
		public int Add(CasPermission permission, bool changeModifyStatus)
		{
			int x = List.Add(permission);
			if (changeModifyStatus && x > -1)
			{
				permission.IsAdded = true;
			}
			return x;
		}

        /// <summary>
        /// CasPermission does not override Equals, so this matches only the same instance.
        /// </summary>
        public bool Contains(CasPermission Permisison)
        {
            return List.Contains(Permisison);
        }

        public bool Contains(string UserID)
        {
            foreach (CasPermission csPermission in List)
            {
                if (csPermission.UserID == UserID)
                {
                    return true;
                }
            }
            return false;
        }

        public void Remove(CasPermission permisison)
        {
            List.Remove(permisison);
        }

        /// <summary>
        /// Removes only the first entry with this UserID and does nothing if none is found.
        /// </summary>
        public void Remove(string UserID)
        {
            CasPermission csPermission = this[UserID];
            if (csPermission == null)
            {
                return;
            }
            List.Remove(csPermission);
        }

		/// <summary>
		/// Entries not in the list are ignored. An entry marked added is taken out of the list at
		/// once, while any other entry stays in it with IsDeleted set, so HasChanges still counts
		/// it and the indexers still return it.
		/// </summary>
		public void MarkAsRemoved(CasPermission permission)
		{
			if (List.Contains(permission))
			{
				if (permission.IsAdded)
				{
					Remove(permission);
     			}
				else
				{
					permission.IsDeleted = true;
				}
			}
		}

        #endregion  //Methods
    }

}
