using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Ordered list of items on one track of a playlist. It keeps each item's ItemIndex, its
    /// timeline in and out times, and the track's total duration in step with the list, and it
    /// raises change events.
    /// </summary>
    public class MtsPlaylistTrack
    {
        private PlaylistTrackType m_TrackType;
        private MtsPlaylist m_OwnerPlaylist;
        private List<MtsPlaylistItem> m_Items;
        /// <summary>
        /// This read-only view wraps m_Items directly, so callers always see the current contents.
        /// </summary>
        private ReadOnlyCollection<MtsPlaylistItem> m_roItems;
        private bool m_IsModified;
        private bool m_Disposing;
        private bool m_Disposed;
        private long m_TotalDuration;
        private bool m_BulkMove;

        /// <summary>
        /// Gets or sets track type.
        /// </summary>
        public PlaylistTrackType TrackType
        {
            get { return m_TrackType; }
            set { m_TrackType = value; }
        }

        /// <summary>
        /// Gets owner playlist, null if not set.
        /// </summary>
        public MtsPlaylist OwnerPlaylist
        {
            get { return m_OwnerPlaylist; }
            set { m_OwnerPlaylist = value; }
        }


        /// <summary>
        /// Gets read-only collection
        /// </summary>
        public ReadOnlyCollection<MtsPlaylistItem> Items
        {
            get { return m_roItems; }
        }

        /// <summary>
        /// Gets if any track item is modified
        /// </summary>
        public bool IsModified
        {
            get { return m_IsModified; }
            private set
            {
                // The setter raises ModifiedChanged only when the value actually changes.
                if (value == m_IsModified) return;
                m_IsModified = value;
                OnModifiedChanged();
            }
        }

        /// <summary>
        /// Gets number of track items.
        /// </summary>
        public int ItemCount
        {
            get { return m_Items.Count; }
        }

        /// <summary>
        /// Gets total duration in ticks
        /// </summary>
        public long TotalDuration
        {
            get { return m_TotalDuration; }
            private set { m_TotalDuration = value; }
        }

        #region Events

        /// <summary>
        /// This event will be fired if all items are cleared.
        /// </summary>
        public event EventHandler ItemsCleared;

        /// <summary>
        /// This event will be fired when a new item is added to collection.
        /// </summary>
        public event TrackItemEventHandler ItemAdded;

        /// <summary>
        /// This event will be fired when an item is removed from collection.
        /// </summary>
        public event TrackItemEventHandler ItemRemoved;

        /// <summary>
        /// This event will be fired when an item in track is moved to another index.
        /// </summary>
        public event PlaylistItemMovedHandler ItemMoved;

        /// <summary>
        /// This event will be fired if any of the items in are modified.
        /// </summary>
        public event TrackItemEventHandler ItemPropertiesChanged;

        /// <summary>
        /// This event will be fired when total duration of the items in this track changed.
        /// </summary>
        public event EventHandler TotalDurationChanged;

        /// <summary>
        /// This event will be fired when the value of IsModified changed.
        /// </summary>
        public event PlaylistTrackHandler ModifiedChanged;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner playlist.</param>
        public MtsPlaylistTrack(MtsPlaylist owner, PlaylistTrackType trackType)
        {
            m_Items = new List<MtsPlaylistItem>();
            m_roItems = m_Items.AsReadOnly();
            m_OwnerPlaylist = owner;
            m_TrackType = trackType;
            m_IsModified = false;
            m_Disposing = false;
            m_Disposed = false;
            m_TotalDuration = 0;

            //Bind events
            OwnerPlaylist.TimeCodeChanged += new PlaylistEventHandler(OwnerPlaylist_TimeCodeChanged);
        }

        #region Public methods

        #region ADD ITEM METHODS

        /// <summary>
        /// Adds a new item to end of the track.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddItem(MtsPlaylistItem item)
        {
            // This throws if the item belongs to another track or is already in this one.
            checkItemForAdd(item);

            item.OwnerTrack = this;
            item.TrackType = this.TrackType;
            item.OwnerPlaylistID = OwnerPlaylist.ObjectID;

            //Add new item to collection
            m_Items.Add(item);
            // ItemIndex must be set before OnItemAdded runs, because the timeline recalculation
            // and position updates rely on it.
            item.ItemIndex = m_Items.IndexOf(item);
            OnItemAdded(item);
            
            return true;
        }

        /// <summary>
        /// Inserts an item into a specific location in the track.
        /// </summary>
        /// <param name="item">Item to insert.</param>
        /// <param name="index">Intended index of the item.</param>
        /// <returns></returns>
        public bool InsertItem(MtsPlaylistItem item, int index)
        {
            // An index equal to ItemCount is allowed and appends the item at the end.
            if (index < 0 || index > m_Items.Count)
            {
                throw new IndexOutOfRangeException("Index must be between zero and MtsPlaylistTrack.ItemCount");
            }

            checkItemForAdd(item);

            item.OwnerTrack = this;
            item.TrackType = this.TrackType;
            item.OwnerPlaylistID = OwnerPlaylist.ObjectID;

            //Add new clip to collection
            m_Items.Insert(index, item);
            item.ItemIndex = index;

            // ItemIndex is assigned before OnItemAdded runs, because it relies on it.
            OnItemAdded(item);

            return true;
        }

        #endregion

        #region REMOVE ITEM METHODS

        /// <summary>
        /// Removes a specified item from the collection.
        /// </summary>
        /// <param name="item">Item instance to remove from collection.</param>
        /// <returns>Returns true if the item successfully removed.False if the item is not found.</returns>
        public bool RemoveItem(MtsPlaylistItem item)
        {
            // The old index is captured before removal, because it marks where the following items
            // shift from.
            int itemPos = item.ItemIndex;
            if (!m_Items.Remove(item)) return false;
            OnItemRemoved(item, itemPos);

            // Ownership is cleared only after the events fire, so handlers still see OwnerTrack.
            item.OwnerTrack = null;
            return true;
        }


        /// <summary>
        /// Clears all items in the track
        /// </summary>
        public void ClearItems()
        {
            // An empty track returns without raising events or changing IsModified.
            if (m_Items.Count == 0) return;

            // Each item is unsubscribed and released from this track before the list is cleared.
            for (int i = 0; i < m_Items.Count; i++)
            {
                changeItemEventRegistration(m_Items[i], false);
                m_Items[i].OwnerTrack = null;
            }
            m_Items.Clear();
            OnItemsCleared();
        }

        #endregion

        #region MOVE ITEM METHODS

        /// <summary>
        /// Moves an item from one position to new position.
        /// </summary>
        /// <param name="oldIndex">Current position of the clip in collection.</param>
        /// <param name="newIndex">New position of the clip in collection.</param>
        public bool MoveItem(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex) return false;
            if (oldIndex < 0 || oldIndex >= m_Items.Count) return false;

            return MoveItem(m_Items[oldIndex], newIndex);
        }

        /// <summary>
        /// Moves an item from one position to new position.
        /// </summary>
        /// <param name="item">Item instance to move.</param>
        /// <param name="newIndex">New position of the clip in collection.</param>
        public bool MoveItem(MtsPlaylistItem item, int newIndex)
        {
            // An index equal to ItemCount is rejected, because after Remove the list is one
            // shorter.
            if (newIndex < 0 || newIndex >= m_Items.Count) return false;
            if (m_Items.IndexOf(item) < 0) return false;

            // Movement is detected by comparing ItemIndex, not the actual list position.
            int oldPos = item.ItemIndex;
            if (oldPos == newIndex) return false;

            m_Items.Remove(item);
            m_Items.Insert(newIndex, item);

            OnItemMoved(item, oldPos);
            return true;
        }

        #endregion

        /// <summary>
        /// Gets index the index of the specified item.
        /// </summary>
        /// <param name="item">Item whose index will be returned.</param>
        public int IndexOf(MtsPlaylistItem item)
        {
            return m_Items.IndexOf(item);
        }


        /// <summary>
        /// Gets the item at specified index.
        /// </summary>
        public MtsPlaylistItem this[int index]
        {
            get { return m_Items[index]; }
        }

        /// <summary>
        /// Search for interclip in track
        /// </summary>
        /// <returns>Returns true if an interclip found, false otherwise.</returns>
        public bool ContainsInterclip()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].ItemType == PlaylistItemType.InterclipAsset)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts all interclip items to normal clip.
        /// </summary>
        public void ConvertInterclipAssets()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].ItemType == PlaylistItemType.InterclipAsset)
                {
                    m_Items[i].ItemType = PlaylistItemType.Asset;
                }
            }
        }

        /// <summary>
        /// Removes all interclip items.
        /// </summary>
        public void RemoveInterclipAssets()
        {
            // The counter is stepped back after each removal, so the item that shifts into slot i
            // is checked next.
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].ItemType == PlaylistItemType.InterclipAsset)
                {
                    RemoveItem(m_Items[i]);
                    i--;
                }
            }
        }

        /// <summary>
        /// Replaces interclip items from new interclip
        /// </summary>
        /// <param name="newInterclip"></param>
        public void ReplaceInterclipAssets(MtsPlaylistItem newInterclip)
        {
            // Duration and times are recalculated only if at least one interclip was replaced.
            bool flag = false;

            //Iterate items and replace interclip asset
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].ItemType == PlaylistItemType.InterclipAsset)
                {
                    // CopyFrom replaces the interclip's content in place, so the item stays in the
                    // list and keeps its subscriptions.
                    m_Items[i].CopyFrom(newInterclip, false);
                    if (!flag) flag = true;
                }
            }

            if (flag)
            {
                recalculateTotalDuration();
                recalculateItemProperties(0);
            }
        }

        /// <summary>
        /// Shifts list of items one position backward.
        /// ###NOTE: Only items on this track will be effected.
        /// </summary>
        /// <param name="list">List of items to be shifted.</param>
        public void ShiftItems(List<MtsPlaylistItem> list)
        {
            // Rotates the selected asset items one step. For example, items at positions 2, 5 and
            // 7 end up with the item from 5 at 2, the one from 7 at 5 and the one from 2 at 7.
            // Only Asset-type items move, and ownership is checked for the whole list before
            // filtering.
            if (list.Count < 2) return;

            //Check for ownership
            if (!checkItemsForOwnership(list))
            {
                throw new System.InvalidOperationException("One or more items does not belong to this track.");
            }

            //Extract movable items
            List<MtsPlaylistItem> items = getMovableItems(list);
            if (items.Count < 2) return;

            //Sort items according to item index
            SortItemsByIndex(items);

            //Create position-item pairs
            MtsPair<int, MtsPlaylistItem>[] pairArray = getPairArray(items);

            // Each pass swaps neighbours, which carries the first item to the last slot while the
            // slot positions in Value1 stay fixed.
            for (int i = 0; i < pairArray.Length - 1; i++)
            {
                MtsPlaylistItem temp = pairArray[i].Value2;
                pairArray[i].Value2 = pairArray[i + 1].Value2;
                pairArray[i + 1].Value2 = temp;
            }

            moveToPairPositions(pairArray);
        }


        /// <summary>
        /// Reverses list of items order.
        /// ###NOTE: Only items on this track will be effected.
        /// </summary>
        /// <param name="list">List of items to be reversed.</param>
        public void ReverseItems(List<MtsPlaylistItem> list)
        {
            if (list.Count < 2) return;

            //Check for ownership
            if (!checkItemsForOwnership(list))
            {
                throw new System.InvalidOperationException("One or more items does not belong to this track.");
            }

            //Extract movable items
            List<MtsPlaylistItem> items = getMovableItems(list);
            // A count below zero can never occur, so this check does not stop empty or single-item
            // lists.
            if (items.Count < 0) return;

            //Sort items according to item index
            SortItemsByIndex(items);

            // The sorted positions are kept and filled with the items in reverse. For example,
            // positions 1, 3 and 4 receive the items from 4, 3 and 1.
            MtsPair<int, MtsPlaylistItem>[] pairArray = new MtsPair<int, MtsPlaylistItem>[items.Count];
            for (int i = 0; i < pairArray.Length; i++)
            {
                pairArray[i].Value1 = items[i].ItemIndex;
                pairArray[i].Value2 = items[items.Count - i - 1];
            }

            moveToPairPositions(pairArray);
        }

        /// <summary>
        /// Randomizes list of items order.
        /// ###NOTE: Only items on this track will be effected.
        /// </summary>
        /// <param name="list">List of items to be randomized.</param>
        public void RandomizeItems(List<MtsPlaylistItem> list)
        {
            if (list.Count < 2) return;

            //Check for ownership
            if (!checkItemsForOwnership(list))
            {
                throw new System.InvalidOperationException("One or more items does not belong to this track.");
            }

            //Extract movable items
            List<MtsPlaylistItem> items = getMovableItems(list);
            if (items.Count < 2) return;

            // Positions are kept in the list's given order, which is not sorted, and each one is
            // filled with a randomly chosen unfilled item.
            MtsPair<int, MtsPlaylistItem>[] pairArray = new MtsPair<int, MtsPlaylistItem>[items.Count];

            // The seed is the current millisecond, 0 to 999, so there are at most 1000 distinct
            // shuffles.
            Random r = new Random(DateTime.Now.Millisecond);
            for (int i = 0; i < pairArray.Length; i++)
            {
                pairArray[i].Value1 = items[i].ItemIndex;

                int newIndex;
                // This retries until an empty slot is hit. The last items may take many tries, but
                // the loop always ends because a free slot remains.
                do
                {
                    newIndex = r.Next(pairArray.Length);
                } while (pairArray[newIndex].Value2 != null);

                pairArray[newIndex].Value2 = items[i];
            }

            moveToPairPositions(pairArray);
        }

        #region STATIC METHODS

        /// <summary>
        /// Bubble sorting collection of items.
        /// Note: Other than sorting the given list, nothing is done on items or playlist.
        /// </summary>
        /// <param name="list">List to sort</param>
        public static void SortItemsByIndex(List<MtsPlaylistItem> list)
        {
            // Sorts ascending by ItemIndex in place with a stable bubble sort. It is quadratic,
            // and it is meant for small selections.
            if (list.Count < 2) return;

            bool changed = false;
            do
            {
                changed = false;
                for (int i = 0; i < list.Count - 1; i++)
                {
                    if (list[i].ItemIndex > list[i + 1].ItemIndex)
                    {
                        MtsPlaylistItem temp = list[i];
                        list[i] = list[i + 1];
                        list[i + 1] = temp;
                        changed = true;
                    }
                }
            } while (changed);
        }
        #endregion

        /// <summary>
        /// Resets modified status of all items and track.
        /// </summary>
        internal void ResetModifiedStatus()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].ResetModifiedStatus();
            }
            // This sets the field directly, so ModifiedChanged is not raised.
            m_IsModified = false;
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        public void Dispose()
        {
            // The lock makes repeated Dispose calls return once m_Disposed is set.
            lock (this)
            {
                if (m_Disposed) return;
                m_Disposing = true;

                // ItemPropertiesChanged, TotalDurationChanged and ModifiedChanged handlers are
                // left attached.
                ItemsCleared = null;
                ItemAdded = null;
                ItemRemoved = null;
                ItemMoved = null;

                m_Items.Clear();
                if (OwnerPlaylist != null) OwnerPlaylist.TimeCodeChanged -= new PlaylistEventHandler(OwnerPlaylist_TimeCodeChanged);
                OwnerPlaylist = null;

                m_Disposed = true;
                m_Disposing = false;
            }
        }


        #endregion

        #region Events

        #region Event Firing Methods

        /// <summary>
        /// Fires ItemAdded event.
        /// </summary>
        /// <param name="item">Added item.</param>
        protected void OnItemAdded(MtsPlaylistItem item)
        {
            //Recalculate total duration
            if (item.Duration > 0)
            {
                TotalDuration += item.Duration;
                OnTotalDurationChanged();
            }

            recalculateItemProperties(item.ItemIndex);
            changeItemEventRegistration(item, true);

            //Fire external event
            if (ItemAdded != null) ItemAdded(this, item);

            // When the item is not last, ItemIndex is reassigned from that item onward.
            if (item.ItemIndex < (m_Items.Count - 1))
            {
                updateItemPositions(item.ItemIndex);
            }
            IsModified = true;
        }

        /// <summary>
        /// Fires ItemRemoved event.
        /// </summary>
        /// <param name="item">Removed item.</param>
        protected void OnItemRemoved(MtsPlaylistItem item, int itemPos)
        {
            //Unregister events
            changeItemEventRegistration(item, false);

            //Fire external event
            if (ItemRemoved != null) ItemRemoved(this, item);

            //Recalculate total duration
            if (item.Duration > 0)
            {
                TotalDuration -= item.Duration;
                OnTotalDurationChanged();
            }

            recalculateItemProperties(itemPos);
            updateItemPositions(itemPos);
            IsModified = true;
        }

        /// <summary>
        /// Fires ItemPropertiesChanged event.
        /// </summary>
        /// <param name="item">Changed item.</param>
        protected void OnItemPropertiesChanged(MtsPlaylistItem item)
        {
            if (ItemPropertiesChanged != null) ItemPropertiesChanged(this, item);
        }

        /// <summary>
        /// Refreshes IsModified value.
        /// </summary>
        /// <param name="item">Item whose IsModified value is changed.</param>
        protected void OnItemModifiedChanged(MtsPlaylistItem item)
        {
            // When the item's state already matches the track's state, nothing can change.
            if (IsModified == item.IsModified) return;
            if (item.IsModified)
            {
                IsModified = true;
                return;
            }

            // When an item reverts to unmodified, the track clears its flag only if no other item
            // is still modified.
            bool anyItemModified = false;
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].IsModified)
                {
                    anyItemModified = true;
                    break;
                }
            }

            if (!anyItemModified)
            {
                IsModified = false;
            }
        }

        /// <summary>
        /// Recalculates item times and total duration after in/out change.
        /// </summary>
        /// <param name="item">Changed item.</param>
        protected void OnItemInOutChanged(MtsPlaylistItem item)
        {
            recalculateItemProperties(item.ItemIndex);
            recalculateTotalDuration();
        }

        /// <summary>
        /// Fires ItemMoved event.
        /// </summary>
        /// <param name="item">Moved item.</param>
        protected void OnItemMoved(MtsPlaylistItem item, int oldIndex)
        {
            // During a bulk move, recalculation and position updates are deferred to
            // moveToPairPositions, which runs them once at the end.
            int startPos = 0;
            if (!m_BulkMove)
            {
                // The recalculation starts at the lower of the old and new positions, because
                // items before it are unaffected.
                startPos = (item.ItemIndex < oldIndex) ? item.ItemIndex : oldIndex;
                recalculateItemProperties(startPos);
            }

            // The event is raised only when there are subscribers; positions and IsModified are
            // updated either way.
            if (ItemMoved != null)
            {
                PlaylistItemMovedArgs eventArgs = new PlaylistItemMovedArgs(this, item,
                                                                    oldIndex, item.ItemIndex);
                ItemMoved(this, eventArgs);
            }
            if (!m_BulkMove)
            {
                updateItemPositions(startPos);
            }
            IsModified = true;
        }

        /// <summary>
        /// Fires ItemsCleared event.
        /// </summary>
        protected void OnItemsCleared()
        {
            if (ItemsCleared != null) ItemsCleared(this, EventArgs.Empty);
            TotalDuration = 0;
            OnTotalDurationChanged();
            IsModified = true;
        }

        /// <summary>
        /// Fires TotalDurationChanged event.
        /// </summary>
        protected void OnTotalDurationChanged()
        {
            if (TotalDurationChanged != null) TotalDurationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fires ModifiedChanged event.
        /// </summary>
        protected void OnModifiedChanged()
        {
            if (ModifiedChanged != null) ModifiedChanged(this, this);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Recalculates start and end positions of the clips.
        /// </summary>
        /// <param name="startPos">Start position for recalculation in clip collectin.</param>
        private void recalculateItemProperties(int startPos)
        {
            recalculateTimelineTimes();
        }

        /// <summary>
        /// Recalculates timeline times of all items in timeline.
        /// </summary>
        private void recalculateTimelineTimes()
        {
            // Times are accumulated in ticks. timelineIn is the base, which is the playlist
            // timecode when scheduled, and timelineOut is the running offset.
            long timelineIn = 0, timelineOut = 0;

            //First find timecode on scheduling and set item in, out times
            if (OwnerPlaylist.PlayOnSchedule)
            {
                timelineIn = OwnerPlaylist.TimeCode;
            }
            MtsPlaylistItem item;
            for (int i = 0; i < m_Items.Count; i++)
            {
                item = m_Items[i];
                item.SuspendEvents = true;
                if (item.HasFixedStartTime)
                {
                    // An item with a fixed start resets the base to zero and restarts the offset
                    // at its fixed time. For example, a DayOffset of 1 adds 864,000,000,000 ticks,
                    // which is one day.
                    timelineIn = 0;
                    // A negative DayOffset on a non-everyday item leaves the offset running on
                    // from the previous item.
                    if (item.DayOffset == 0 || item.Everyday)
                    {
                        timelineOut = item.FixedStartTime;
                    }
                    else if (item.DayOffset > 0)
                    {
                        timelineOut = item.FixedStartTime + 864000000000L * item.DayOffset;
                    }
                }

                item.TimelineIn = timelineIn + timelineOut;
                timelineOut += item.Duration;
                // Events are suspended while TimelineIn is set and re-enabled before TimelineOut
                // is set, so only the TimelineOut change can raise item events.
                item.SuspendEvents = false;
                item.TimelineOut = timelineIn + timelineOut;
            }
        }

        /// <summary>
        /// Updates the total duration.
        /// </summary>
        private void recalculateTotalDuration()
        {
            long totalDur = 0;
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].Duration > 0) totalDur += m_Items[i].Duration;
            }

            TotalDuration = totalDur;
            OnTotalDurationChanged();
        }

        /// <summary>
        /// Checks item for adding.
        /// Throws if the item belongs to another track or already exists in this track.
        /// </summary>
        /// <param name="item">Item to check.</param>
        private void checkItemForAdd(MtsPlaylistItem item)
        {
            if (item.OwnerTrack != null && item.OwnerTrack != this)
            {
                throw new System.InvalidOperationException("This item already belongs to another track.");
            }
            if (m_Items.IndexOf(item) >= 0)
            {
                throw new System.InvalidOperationException("This item already exist. Item cannot be added multiple times.");
            }
        }

        /// <summary>
        /// Checks the ownership of item list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool checkItemsForOwnership(List<MtsPlaylistItem> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (m_Items.IndexOf(list[i]) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets list of movable items.
        /// </summary>
        /// <param name="list">Original item list</param>
        /// <returns>List of movable items</returns>
        private List<MtsPlaylistItem> getMovableItems(List<MtsPlaylistItem> list)
        {
            List<MtsPlaylistItem> items = new List<MtsPlaylistItem>();
            for (int i = 0; i < list.Count; i++)
            {
                // Only plain Asset items can be reordered. Interclips and other types keep their
                // positions.
                if (list[i].ItemType == PlaylistItemType.Asset)
                {
                    items.Add(list[i]);
                }
            }

            return items;
        }

        /// <summary>
        /// Converts a list of items to pair array(new position, item).
        /// </summary>
        /// <param name="list">List of items</param>
        /// <returns>Pair array(new position, item).</returns>
        private MtsPair<int, MtsPlaylistItem>[] getPairArray(List<MtsPlaylistItem> list)
        {
            MtsPair<int, MtsPlaylistItem>[] pairArray = new MtsPair<int, MtsPlaylistItem>[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                pairArray[i].Value1 = list[i].ItemIndex;
                pairArray[i].Value2 = list[i];
            }

            return pairArray;
        }

        /// <summary>
        /// Moves all items to their pair positions in array.
        /// </summary>
        /// <param name="pairArray"></param>
        private void moveToPairPositions(MtsPair<int, MtsPlaylistItem>[] pairArray)
        {
            // m_BulkMove suppresses the per-move recalculation while each item is moved to its
            // target.
            m_BulkMove = true;
            int length = pairArray.Length;
            // The starting position is found before the moves, using both the targets and the
            // items' current indexes.
            int startPos = findSmallestIndex(pairArray);
            for (int i = 0; i < length; i++)
            {
                MoveItem(pairArray[i].Value2, pairArray[i].Value1);
            }
            m_BulkMove = false;

            recalculateItemProperties(startPos);
            // Positions are updated once here after a bulk move, because OnItemMoved skips that
            // step while m_BulkMove is set.
            updateItemPositions(startPos);
        }

        /// <summary>
        /// Finds the smallest index in a pair array of items and new position.
        /// </summary>
        /// <param name="pairArray">Key-value array of clip and new event index</param>
        /// <returns>Smallest index.</returns>
        private int findSmallestIndex(MtsPair<int, MtsPlaylistItem>[] pairArray)
        {
            // An empty array returns int.MaxValue.
            int returnVal = int.MaxValue;
            for (int i = 0; i < pairArray.Length; i++)
            {
                if (pairArray[i].Value1 < returnVal) returnVal = pairArray[i].Value1;
                if (pairArray[i].Value2.ItemIndex < returnVal) returnVal = pairArray[i].Value2.ItemIndex;
            }

            return returnVal;
        }
        /// <summary>
        /// Registers or unregisters item events.
        /// </summary>
        private void changeItemEventRegistration(MtsPlaylistItem item, bool register)
        {
            if (register)
            {
                item.InOutChanged += new PlaylistItemHandler(Item_InOutChanged);
                item.PropertiesChanged += new PlaylistItemHandler(Item_PropertiesChanged);
                item.ModifiedChanged += new PlaylistItemHandler(Item_ModifiedChanged);
            }
            else
            {
                // Fresh delegates to the same instance methods compare equal, so the -= calls
                // remove the handlers that were added earlier.
                item.InOutChanged -= new PlaylistItemHandler(Item_InOutChanged);
                item.PropertiesChanged -= new PlaylistItemHandler(Item_PropertiesChanged);
                item.ModifiedChanged -= new PlaylistItemHandler(Item_ModifiedChanged);
            }
        }

        /// <summary>
        /// Recalculates item index of all items. 
        /// </summary>
        private void updateItemPositions(int startIndex)
        {
            for (int i = startIndex; i < m_Items.Count; i++)
            {
                // Each item's ItemIndex is set to its current position in the list.
                m_Items[i].ItemIndex = i;
            }
        }

        #endregion

        #region Private Event Handlers

        private void OwnerPlaylist_TimeCodeChanged(object sender, MtsPlaylist playlist)
        {
            recalculateTimelineTimes();
        }

        private void Item_InOutChanged(object sender, MtsPlaylistItem item)
        {
            OnItemInOutChanged(item);
        }

        private void Item_PropertiesChanged(object sender, MtsPlaylistItem item)
        {
            OnItemPropertiesChanged(item);
        }

        private void Item_ModifiedChanged(object sender, MtsPlaylistItem item)
        {
            OnItemModifiedChanged(item);
        }
        #endregion

        #endregion
    }
}
