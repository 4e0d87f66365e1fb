/*
 * Models a playlist made of one video track and one audio track, stored as a project object whose
 * settings live in numbered metadata fields; the properties read those fields and fall back to
 * defaults when metadata is absent. The constructor wires every event of both tracks to private
 * forwarders. These raise the playlist's own events, queue stored items that were removed for
 * later deletion, apply a cached metadata template to added items and re-run the interclip rules
 * on the video track. Save writes the playlist object first and logs an add or edit action. When
 * asked, it then deletes queued items and inserts or updates the items of the video track and then
 * the audio track, before clearing the modified flags. Setting Loading suppresses template
 * application, interclip checks and modified tracking while a playlist is being filled.
 */
using System.Collections.Generic;
using System;
using Elnenor.Library.Enums;
using System.ServiceModel;
using System.Data;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Builds on CasObject members such as ObjectID, Metadata, OwnerProject, ParentObject and the
    /// parameterless Save and Update; the playlist adds two tracks, change tracking and interclip
    /// rules on top.
    /// </summary>
    public class MtsPlaylist : CasObject
    {
        #region |    Variables    |

        /// <summary>
        /// Written by the private PlaylistStatus setter, but the getter reads metadata, so the
        /// stored metadata value is what callers see.
        /// </summary>
        PlaylistStatus m_PlaylistStatus;
        bool m_IsModified;

        MtsPlaylistItem m_VideoInterclip;
        MtsPlaylistItem m_AudioInterclip;
        /// <summary>
        /// Stored items (ItemID above zero) removed from either track since the last save; created
        /// on the first such removal, drained by deleteDeletedItems and cleared by
        /// ResetModifiedStatus.
        /// </summary>
        List<MtsPlaylistItem> m_DeletedItems;
        /// <summary>
        /// Template cache loaded lazily under MetadataTemplateName; SetMetadataTemplate sets it to
        /// null so the next use reloads it under the new name.
        /// </summary>
        MtsPlaylistMetadataTemplate m_MetadataTemplate;
        bool m_ReadOnly;
        bool m_Loading;
        bool m_Disposing;
        bool m_Disposed;
        string m_ExportedPlaylistID;
        /// <summary>
        /// Re-entry guard for CheckInterclipRules, true only while that method is editing the video
        /// track.
        /// </summary>
        bool m_CheckingInterclips;

        #endregion

        #region |    Properties    |
        /// <summary>
        /// Both tracks are created once in the constructor and set to null by Dispose.
        /// </summary>
        public MtsPlaylistTrack VideoTrack { get; private set; }
        public MtsPlaylistTrack AudioTrack { get; private set; }

        /// <summary>
        /// Id supplied by the user that identifies this playlist uniquely from a service perspective.
        /// </summary>
        public string PlaylistID
        {
            get { return m_ExportedPlaylistID; }
            set { m_ExportedPlaylistID = value; }
        }

        #region Metadata Properties

        /// <summary>
        /// Save refuses to write an existing playlist with this flag set, and MoveTo refuses to
        /// move one; false when metadata is not loaded.
        /// </summary>
        public bool ArchivedPlaylist
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3319);
            }
        }

        public bool PlayOnSchedule
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3301);
            }
        }

        public DateTime ScheduleDate
        {
            get
            {
                if (Metadata == null) return DateTime.MinValue;
                return Metadata.GetDateTime(3302);
            }
        }

        /// <summary>
        /// Shares one metadata field with TimeCode; the setter stores the value and then raises
        /// TimeCodeChanged.
        /// </summary>
        public CasTimeCode ScheduleTime
        {
            get
            {
                if (Metadata == null) return null;
                return Metadata.GetTimeCode(3303);
            }
            set
            {
                Metadata.AddItem(3303, value);
                OnTimeCodeChanged();
            }
        }

        /// <summary>
        /// Reads the same field as ScheduleTime, as a long; zero, negative values and missing
        /// metadata all come back as 0.
        /// </summary>
        public long TimeCode
        {
            get
            {
                if (Metadata == null) return 0;
                long val = Metadata.GetLong(3303);
                if (val <= 0)
                {
                    return 0;
                }

                return val;
            }
        }

        public bool PushFiles
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3304);
            }
        }

        /// <summary>
        /// The returned time code is restamped with this playlist's FrameRate so its frames are
        /// read at this playlist's rate, 25 when none is stored.
        /// </summary>
        public CasTimeCode DurationToMeet
        {
            get
            {
                if (Metadata == null) return null;
                CasTimeCode tc = Metadata.GetTimeCode(3318);
                if (tc != null)
                    tc.FrameRate = FrameRate;
                return tc;
            }
        }

        /// <summary>
        /// The setter does nothing when metadata is not loaded, so a value set before loading is
        /// lost.
        /// </summary>
        public bool LimitAssetLengths
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3321);
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3321, value);
            }
        }

        /// <summary>
        /// Like MaxAssetLength, non-positive stored values map to 0, so an explicit 0 and an unset
        /// field look the same to callers.
        /// </summary>
        public long MinAssetLength
        {
            get
            {
                if (Metadata == null) return 0;
                long val = Metadata.GetLong(3305);
                if (val <= 0)
                {
                    return 0;
                }

                return val;
            }
        }

        public long MaxAssetLength
        {
            get
            {
                if (Metadata == null) return 0;
                long val = Metadata.GetLong(3306);
                if (val <= 0)
                {
                    return 0;
                }

                return val;
            }
        }

        /// <summary>
        /// Gates ContainsUnsupportedAssets and RemoveUnsupportedAssets; while false, both do
        /// nothing.
        /// </summary>
        public bool LimitAssetFormats
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3322);
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3322, value);
            }
        }

        /// <summary>
        /// Read from project settings, not playlist metadata. Without an owner project every Accept
        /// property returns true; with one, a missing setting falls back to its own default: true
        /// for video and audio, false for image, sequence and document.
        /// </summary>
        public bool AcceptVideo
        {
            get
            {
                if (OwnerProject == null)
                    return true;

                return OwnerProject.ProjectInfo.GetBooleanValue("PL_AcceptVideo", true);
            }
        }

        public bool AcceptAudio
        {
            get
            {
                if (OwnerProject == null)
                    return true;

                return OwnerProject.ProjectInfo.GetBooleanValue("PL_AcceptAudio", true);
            }
        }

        public bool AcceptImage
        {
            get
            {
                if (OwnerProject == null)
                    return true;

                return OwnerProject.ProjectInfo.GetBooleanValue("PL_AcceptImage", false);
            }
        }

        public bool AcceptSequence
        {
            get
            {
                if (OwnerProject == null)
                    return true;

                return OwnerProject.ProjectInfo.GetBooleanValue("PL_AcceptSequence", false);
            }
        }
        
        public bool AcceptDocument
        {
            get
            {
                if (OwnerProject == null)
                    return true;

                return OwnerProject.ProjectInfo.GetBooleanValue("PL_AcceptDocument", false);
            }
        }

        /// <summary>
        /// Negative stored values and missing metadata read as Pending. The private setter is
        /// reached only from AdminApproval, so the status follows admin approval.
        /// </summary>
        public PlaylistStatus PlaylistStatus
        {
            get
            {
                if (Metadata == null) return PlaylistStatus.Pending;
                int stts = Metadata.GetInt(3311);
                if (stts >= 0)
                {
                    return (PlaylistStatus)stts;
                }

                return PlaylistStatus.Pending;
            }
            private set
            {
                m_PlaylistStatus = value;
                Metadata.AddItem(3311, (int)m_PlaylistStatus);
            }
        }

        /// <summary>
        /// Decoded like PlaylistStatus: a negative stored value, or no metadata, gives
        /// PlaybackStatusNotKnown.
        /// </summary>
        public PlaylistState PlaylistState
        {
            get
            {
                if (Metadata == null) return PlaylistState.PlaybackStatusNotKnown;
                int val = Metadata.GetInt(3341);
                if (val >= 0)
                {
                    return (PlaylistState)val;
                }

                return PlaylistState.PlaybackStatusNotKnown;
            }
            set
            {
                Metadata.AddItem(3341, (int)value);
            }
        }

        /// <summary>
        /// Source item that CheckInterclipRules copies into the video track; the rules run from
        /// item events only when this is set and UseVideoInterclip is true.
        /// </summary>
        public MtsPlaylistItem VideoInterclip
        {
            get { return m_VideoInterclip; }
            set { m_VideoInterclip = value; }
        }

        public MtsPlaylistItem AudioInterclip
        {
            get { return m_AudioInterclip; }
            set { m_AudioInterclip = value; }
        }

        public bool UseVideoInterclip
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3307);
            }
        }

        /// <summary>
        /// Returns false regardless of metadata.
        /// </summary>
        public bool UseAudioInterclip
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// When true, CheckInterclipRules keeps the gap between the first and second content items
        /// free of interclips; CreateNewPlaylist seeds this and NoInterclipInLastGap as true.
        /// </summary>
        public bool NoInterclipInFirstGap
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3309);
            }
        }

        public bool NoInterclipInLastGap
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3310);
            }
        }

        /// <summary>
        /// Decides whether audio items count in ContainsUnsupportedAssets and GetUsedAssets; false
        /// when metadata is missing.
        /// </summary>
        public bool AudioTrackEnabled
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3314);
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3314, value);
            }
        }

        public DateTime RealizationDate
        {
            get
            {
                if (Metadata == null) return DateTime.MinValue;
                return Metadata.GetDateTime(3312);
            }
        }

        /// <summary>
        /// Falls back to 25 when metadata is missing or the stored value is not positive; the
        /// negated comparison also catches NaN. The setter compares against this effective value,
        /// so setting 25 on a playlist with nothing stored writes nothing and raises no
        /// FrameRateChanged.
        /// </summary>
        public double FrameRate
        {
            get
            {
                if (Metadata == null) return 25;
                double val = Metadata.GetDouble(3323);
                if (!(val > 0))
                {
                    return 25;
                }

                return val;
            }
            set
            {
                if (Metadata == null) return;
                if (value == FrameRate) return;
                Metadata.AddItem(3323, value);
                OnFrameRateChanged();
            }
        }

        public bool LoopPlaylist
        {
            get
            {
                if (Metadata == null) return false;
                return Metadata.GetBool(3320);
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3320, value);
            }
        }

        /// <summary>
        /// Negative stored values are clamped to 0 before the cast; ApprovalStatus exposes only
        /// this value.
        /// </summary>
        public MtsApprovalStatus TechnicalApproval
        {
            get
            {
                if (Metadata == null) return MtsApprovalStatus.Pending;
                int val = Metadata.GetInt(3327);
                if (val < 0)
                {
                    val = 0;
                }

                return (MtsApprovalStatus)val;
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3327, (int)value);
            }
        }

        public MtsApprovalStatus AdminApproval
        {
            get
            {
                if (Metadata == null) return MtsApprovalStatus.Pending;
                int val = Metadata.GetInt(3328);
                if (val < 0)
                {
                    val = 0;
                }

                return (MtsApprovalStatus)val;
            }
            set
            {
                if (Metadata == null) return;
                Metadata.AddItem(3328, (int)value);
                // Storing the approval also moves PlaylistStatus: Approved sets the status to
                // Approved, and any other value sets it to Pending. Each status write happens only
                // when the status actually differs.
                if (value == MtsApprovalStatus.Approved)
                {
                    if (PlaylistStatus != PlaylistStatus.Approved)
                    {
                        PlaylistStatus = PlaylistStatus.Approved;
                    }
                }
                else if (PlaylistStatus != PlaylistStatus.Pending)
                {
                    PlaylistStatus = PlaylistStatus.Pending;
                }
            }
        }

        public MtsApprovalStatus ApprovalStatus
        {
            get { return TechnicalApproval; }
        }

        /// <summary>
        /// Null or empty means no template, and OnItemAdded then skips template application.
        /// </summary>
        public string MetadataTemplateName
        {
            get
            {
                if (Metadata == null) return null;
                return Metadata.GetString(3516);
            }
        }
        #endregion

        public bool IsModified
        {
            get { return m_IsModified; }
            private set
            {
                // Early return keeps ModifiedChanged from firing when the value does not change.
                if (value == m_IsModified) return;
                m_IsModified = value;
                OnModifiedChanged();
            }
        }

        /// <summary>
        /// Marks the playlist as read-only.
        /// </summary>
        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        /// <summary>
        /// When true, the class is loading a playlist, so interclip checks, template updates and modification tracking are skipped.
        /// </summary>
        public bool Loading
        {
            get { return m_Loading; }
            set { m_Loading = value; }
        }

        public bool Disposed
        {
            get { return m_Disposed; }
        }

        public bool Disposing
        {
            get { return m_Disposing; }
        }
        #endregion

        #region |    Events    |

        public event TrackItemEventHandler ItemAdded;

        public event TrackItemEventHandler ItemRemoved;
        public event PlaylistItemMovedHandler ItemMoved;
        public event TrackItemEventHandler ItemPropertiesChanged;
        public event PlaylistTrackHandler TrackCleared;
        public event PlaylistTrackHandler TrackDurationChanged;
        public event PlaylistEventHandler ModifiedChanged;
        public event PlaylistEventHandler FrameRateChanged;
        public event PlaylistEventHandler TimeCodeChanged;
        #endregion

        #region |    Constructors    |

        /// <summary>
        /// Both tracks are created here, and each of their seven events is routed to a forwarder.
        /// The video and audio forwarders do the same work, so subscribers to the playlist events
        /// can tell the tracks apart only through the item's OwnerTrack or the track argument.
        /// </summary>
        public MtsPlaylist()
        {
            m_ReadOnly = false;
            m_Loading = false;
            m_Disposing = false;
            m_Disposed = false;
            m_PlaylistStatus = PlaylistStatus.Pending;

            ObjectType = CasObjectType.Playlist;
            VideoTrack = new MtsPlaylistTrack(this, PlaylistTrackType.Video);
            AudioTrack = new MtsPlaylistTrack(this, PlaylistTrackType.Audio);

            VideoTrack.ItemAdded += VideoTrack_ItemAdded;
            VideoTrack.ItemRemoved += VideoTrack_ItemRemoved;
            VideoTrack.ItemMoved += VideoTrack_ItemMoved;
            VideoTrack.ItemPropertiesChanged += VideoTrack_ItemPropertiesChanged;
            VideoTrack.ItemsCleared += VideoTrack_ItemsCleared;
            VideoTrack.TotalDurationChanged += VideoTrack_TotalDurationChanged;
            VideoTrack.ModifiedChanged += VideoTrack_ModifiedChanged;

            AudioTrack.ItemAdded += AudioTrack_ItemAdded;
            AudioTrack.ItemRemoved += AudioTrack_ItemRemoved;
            AudioTrack.ItemMoved += AudioTrack_ItemMoved;
            AudioTrack.ItemPropertiesChanged += AudioTrack_ItemPropertiesChanged;
            AudioTrack.ItemsCleared += AudioTrack_ItemsCleared;
            AudioTrack.TotalDurationChanged += AudioTrack_TotalDurationChanged;
            AudioTrack.ModifiedChanged += AudioTrack_ModifiedChanged;
        }

        #endregion

        #region |    Events    |

        /// <summary>
        /// Runs for items added to either track. Unless loading, the named template is loaded once
        /// into m_MetadataTemplate and applied before ItemAdded fires, so subscribers already see
        /// the template metadata.
        /// </summary>
        protected void OnItemAdded(MtsPlaylistItem item)
        {
            // If there is a metadata template defined, apply that to the item.
            if (!Loading && !string.IsNullOrEmpty(MetadataTemplateName))
            {
                if (m_MetadataTemplate == null)
                {
                    m_MetadataTemplate = MtsPlaylistMetadataHelper.GetTemplate(OwnerProject, MetadataTemplateName);
                }

                if (m_MetadataTemplate != null)
                {
                    item.RefreshCustomMetadata(m_MetadataTemplate);
                }
            }

            if (ItemAdded != null)
            {
                ItemAdded(this, item);
            }

            // Interclip rules are re-checked only for video track changes involving assets, empty
            // time or interclips, and only when a video interclip is configured and enabled.
            if (!Loading && item.OwnerTrack == VideoTrack && VideoInterclip != null && UseVideoInterclip)
            {
                if (item.ItemType == PlaylistItemType.Asset || item.ItemType == PlaylistItemType.EmptyTime || item.ItemType == PlaylistItemType.InterclipAsset)
                {
                    CheckInterclipRules(PlaylistTrackType.Video);
                }
            }
        }

        protected void OnItemRemoved(MtsPlaylistItem item)
        {
            // Only items with a database ID are queued, since an item never saved has no row to
            // delete; Save deletes the queue before writing the tracks.
            if (item.ItemID > 0)
            {
                if (m_DeletedItems == null)
                {
                    m_DeletedItems = new List<MtsPlaylistItem>();
                }

                m_DeletedItems.Add(item);
            }

            if (ItemRemoved != null)
            {
                ItemRemoved(this, item);
            }

            if (!Loading && item.OwnerTrack == VideoTrack && VideoInterclip != null && UseVideoInterclip)
            {
                if (item.ItemType == PlaylistItemType.Asset || item.ItemType == PlaylistItemType.EmptyTime || item.ItemType == PlaylistItemType.InterclipAsset)
                {
                    CheckInterclipRules(PlaylistTrackType.Video);
                }
            }
        }

        protected void OnItemPropertiesChanged(MtsPlaylistItem item)
        {
            if (ItemPropertiesChanged != null)
            {
                ItemPropertiesChanged(this, item);
            }
        }

        protected void OnItemMoved(PlaylistItemMovedArgs e)
        {
            // ItemMoved fires before the interclip rules run, so subscribers see the move before
            // any interclips the rules insert or remove.
            if (ItemMoved != null)
            {
                ItemMoved(this, e);
            }

            if (!Loading && e.Item.OwnerTrack == VideoTrack && VideoInterclip != null && UseVideoInterclip)
            {
                if (e.Item.ItemType == PlaylistItemType.Asset || e.Item.ItemType == PlaylistItemType.EmptyTime || e.Item.ItemType == PlaylistItemType.InterclipAsset)
                {
                    CheckInterclipRules(PlaylistTrackType.Video);
                }
            }
        }

        protected void OnTrackCleared(MtsPlaylistTrack track)
        {
            if (TrackCleared != null)
            {
                TrackCleared(this, track);
            }
        }

        protected void OnTrackDurationChanged(MtsPlaylistTrack track)
        {
            if (TrackDurationChanged != null)
            {
                TrackDurationChanged(this, track);
            }
        }

        protected void OnModifiedChanged()
        {
            if (ModifiedChanged != null)
            {
                ModifiedChanged(this, this);
            }
        }

        protected void OnFrameRateChanged()
        {
            if (FrameRateChanged != null)
            {
                FrameRateChanged(this, this);
            }
        }

        protected void OnTimeCodeChanged()
        {
            if (TimeCodeChanged != null)
            {
                TimeCodeChanged(this, this);
            }
        }

        #endregion

        #region |    Public Methods    |

        /// <summary>
        /// Saves the playlist and, optionally, its track items along with deleted items.
        /// </summary>
        public bool Save(bool saveItems)
        {
            // Needs an owner project and a parent. An existing playlist flagged archived is left
            // untouched and reported as not saved.
            if (OwnerProject == null) return false;
            if (ParentObject == null) return false;
            if (ObjectID > 0 && ArchivedPlaylist) return false;
            if (ObjectID <= 0)
            {
                // A new playlist whose name clashes with another under the same parent throws
                // DuplicateNameException instead of returning false; new archived playlists skip
                // the check.
                if (!ArchivedPlaylist)
                {
                    if (OwnerProject.Database.ObjectCheckNameExists(ObjectName, ParentObject.ObjectID))
                    {
                        throw new DuplicateNameException(string.Format(CasLang.GetStatement("ElnenorLibraryOperations", "DupName"), ObjectName));
                    }
                }

                // The add action is logged with whatever ObjectID the base Save leaves, and with a
                // null user when nobody is signed in.
                if (!Save()) return false;
                string user = OwnerProject.CurrentUser != null ? OwnerProject.CurrentUser.UserID : null;
                OwnerProject.Database.AddAction(CasActionGroup.Playlist, ObjectName, CasActionType.PlaylistAdd, "", ObjectID, user);
            }
            else
            {
                // For a stored playlist, the saved name is read back and compared ignoring case,
                // so the duplicate check runs only on a real rename; renaming "News" to "NEWS"
                // skips it.
                CasMetadataItem m = OwnerProject.Database.MetadataGet(ObjectID, 1009);
                if (string.Compare(m.Value.ToString(), ObjectName, true) != 0)
                {
                    if (OwnerProject.Database.ObjectCheckNameExists(ObjectName, ParentObject.ObjectID))
                    {
                        throw new DuplicateNameException(string.Format(CasLang.GetStatement("ElnenorLibraryOperations", "DupName"), ObjectName));
                    }
                }

                if (!Update()) return false;
                string user = OwnerProject.CurrentUser != null ? OwnerProject.CurrentUser.UserID : null;
                OwnerProject.Database.AddAction(CasActionGroup.Playlist, ObjectName, CasActionType.PlaylistEdit, "", ObjectID, user);
            }

            // Queued deletions go first, then video items, then audio items. Any failure returns
            // false at once, leaving earlier writes in place and the modified flags set, so a
            // later Save picks up the rest.
            if (saveItems)
            {
                if (!deleteDeletedItems()) return false;
                if (!saveTrack(VideoTrack)) return false;
                if (!saveTrack(AudioTrack)) return false;
                ResetModifiedStatus();
            }

            return true;
        }

        public bool ContainsInterclip()
        {
            // The non-short-circuit | makes both tracks get queried even when video already has an
            // interclip.
            return ContainsInterclip(PlaylistTrackType.Video) | ContainsInterclip(PlaylistTrackType.Audio);
        }

        public bool ContainsInterclip(PlaylistTrackType track)
        {
            // Only video and audio are handled; any other track type throws.
            if (track == PlaylistTrackType.Video)
                return VideoTrack.ContainsInterclip();
            else if (track == PlaylistTrackType.Audio)
                return AudioTrack.ContainsInterclip();
            throw new Exception("This track type is not supported.");
        }

        /// <summary>
        /// Rebuilds the interclip layout of the video track in place. It walks the assets, empty
        /// time and interclips in order and inserts copies of VideoInterclip between content items.
        /// It drops leading, doubled and trailing interclips and honours the first- and last-gap
        /// flags. With both gap flags false, A, B, C becomes A, I, B, I, C. With both true, A, B, C
        /// stays A, B, C, because the interclip inserted before C is removed again by the last-gap
        /// step.
        /// </summary>
        public void CheckInterclipRules(PlaylistTrackType trackType)
        {
            // Edits below go through track.InsertItem and track.RemoveItem. If those raise item
            // events, the events reach OnItemAdded or OnItemRemoved and call back here; this flag
            // stops that nested run.
            if (m_CheckingInterclips)
                return;
            // Only the video track is handled; other types throw NotImplementedException.
            if (trackType != PlaylistTrackType.Video)
                throw new NotImplementedException("This case is not implemented");

            if (!UseVideoInterclip) return;
            m_CheckingInterclips = true;
            MtsPlaylistTrack track = VideoTrack;
            MtsPlaylistItem itc = VideoInterclip;

            // Fewer than two items leave no gap to fill, and without an interclip item there is
            // nothing to insert.
            if (track.ItemCount < 2 || itc == null)
            {
                m_CheckingInterclips = false;
                return;
            }

            // Works on a filtered copy in track order. The same index i is used for this list and
            // for the track, and each edit is mirrored in both, with i adjusted so the loop
            // resumes at the right element.
            List<MtsPlaylistItem> items = getAssetSequence(track);
            bool ignoreFirstGap = NoInterclipInFirstGap;
            bool ignoreLastGap = NoInterclipInLastGap;
            bool hasItc = false;
            // itemCounter counts content items (asset or empty time) seen so far; hasItc records
            // whether the element just before was an interclip.
            int itemCounter = 0;
            MtsPlaylistItem lastItem = null;

            for (int i = 0; i < items.Count; i++)
            {
                lastItem = items[i];

                if (lastItem.ItemType == PlaylistItemType.Asset || lastItem.ItemType == PlaylistItemType.EmptyTime)
                {
                    itemCounter++;
                    // The first content item needs nothing: any interclip before it has already
                    // been removed.
                    if (itemCounter == 1)
                    {
                    }
                    else if (itemCounter == 2)
                    {
                        // Second content item, the first gap: when the flag allows filling it and
                        // no interclip precedes it, a copy is inserted ahead of it and i skips
                        // past the insert.
                        if (ignoreFirstGap == hasItc)
                        {
                            if (hasItc)
                            {
                                track.RemoveItem(lastItem);
                                items.Remove(lastItem);
                                i--;
                            }
                            else
                            {
                                MtsPlaylistItem insertItem = new MtsPlaylistItem(itc, false);
                                track.InsertItem(insertItem, i);
                                items.Insert(i, insertItem);
                                i++;

                            }
                        }
                    }
                    else
                    {
                        // Third and later content items get an interclip in front unless one is
                        // already there.
                        if (!hasItc)
                        {
                            MtsPlaylistItem insertItem = new MtsPlaylistItem(itc, false);
                            track.InsertItem(insertItem, i);
                            items.Insert(i, insertItem);
                            i++;
                        }
                    }

                    hasItc = false;
                }
                else if (lastItem.ItemType == PlaylistItemType.InterclipAsset)
                {
                    // An interclip before any content item is removed; i-- keeps the loop on the
                    // element that slid into its slot.
                    if (itemCounter == 0)
                    {
                        track.RemoveItem(lastItem);
                        items.Remove(lastItem);
                        i--;
                    }
                    else if (itemCounter == 1 && ignoreFirstGap)
                    {
                        if (ignoreFirstGap)
                        {
                            // An interclip right after the first content item is dropped when the
                            // first gap must stay empty. hasItc stays false, so the next content
                            // item is treated as having none in front.
                            track.RemoveItem(lastItem);
                            items.Remove(lastItem);
                            i--;
                            hasItc = false;
                            continue;
                        }
                    }
                    else if (hasItc)
                    {
                        // An interclip directly after another interclip is a duplicate and is
                        // removed.
                        track.RemoveItem(lastItem);
                        items.Remove(lastItem);
                        i--;
                    }

                    hasItc = true;
                }
            }

            // check last item
            if (hasItc)
            {
                // The loop ended on an interclip, so it trails the last content item and is
                // removed from the track.
                track.RemoveItem(lastItem);
                items.Remove(lastItem);
            }

            // With the trailing interclip gone, the element before the final item sits in the last
            // gap. If that gap must stay empty and the element is an interclip, it is removed.
            if (items.Count > 2)
            {
                MtsPlaylistItem lastAsset = items[items.Count - 2];
                hasItc = lastAsset.ItemType == PlaylistItemType.InterclipAsset;

                if (ignoreLastGap == hasItc)
                {
                    if (hasItc)
                    {
                        track.RemoveItem(lastAsset);
                    }
                    else
                    {
                        track.AddItem(new MtsPlaylistItem(itc, false));
                    }
                }
            }

            m_CheckingInterclips = false;
        }

        public bool ContainsUnsupportedAssets()
        {
            // Checks nothing unless LimitAssetFormats is set; the audio track counts only when
            // AudioTrackEnabled is true.
            if (!LimitAssetFormats) return false;
            List<MtsFileFormat> allowedFormats = GetAllAllowedFormats();
            if (AudioTrackEnabled && containsUnsupportedAssets(AudioTrack, allowedFormats))
                return true;
            return containsUnsupportedAssets(VideoTrack, allowedFormats);
        }

        public void RemoveUnsupportedAssets()
        {
            // Does nothing unless LimitAssetFormats is set, and removes from both tracks without
            // looking at AudioTrackEnabled.
            if (!LimitAssetFormats) return;
            List<MtsFileFormat> allowedFormats = GetAllAllowedFormats();
            removeUnsupportedAssets(AudioTrack, allowedFormats);
            removeUnsupportedAssets(VideoTrack, allowedFormats);
        }

        public MtsPlaylistTrack GetTrack(PlaylistTrackType trackType)
        {
            // Returns null for any type other than video or audio.
            if (trackType == PlaylistTrackType.Video)
                return VideoTrack;
            if (trackType == PlaylistTrackType.Audio)
                return AudioTrack;
            return null;
        }

        internal void ResetModifiedStatus()
        {
            // Clears both tracks' flags and forgets queued deletions, so it belongs after those
            // deletions have been written, as in Save; IsModified turning false raises
            // ModifiedChanged.
            VideoTrack.ResetModifiedStatus();
            AudioTrack.ResetModifiedStatus();
            if (m_DeletedItems != null)
            {
                m_DeletedItems.Clear();
            }
            IsModified = false;
        }

        public void ResetEntryIDs()
        {
            // Clears PlaylistEntryID on every item of both tracks; GetSaveAsCopy calls this when
            // asked.
            for (int i = 0; i < VideoTrack.ItemCount; i++)
            {
                VideoTrack[i].PlaylistEntryID = null;
            }

            for (int i = 0; i < AudioTrack.ItemCount; i++)
            {
                AudioTrack[i].PlaylistEntryID = null;
            }
        }

        public CasTimeCode GetTotalDuration()
        {
            // Uses the longer track: video 1500 and audio 1200 give a time code of 1500 at the
            // playlist's frame rate, 25 when none is stored.
            long videoDuration = VideoTrack.TotalDuration;
            long audioDuration = AudioTrack.TotalDuration;
            long duration = videoDuration > audioDuration ? videoDuration : audioDuration;

            return new CasTimeCode(duration, FrameRate);
        }

        /// <summary>
        /// Creates a copy of the playlist
        /// </summary>
        public MtsPlaylist GetSaveAsCopy(bool resetEntryIds)
        {
            // The copy is built from what the database returns for this ObjectID and then filled
            // by the helper, so changes not yet saved on this instance are not in it.
            MtsPlaylist newPlaylist = (MtsPlaylist)OwnerProject.Database.ObjectGet(ObjectID);
            if (newPlaylist == null) return null;
            newPlaylist.LoadObjectWithAtributes(false, true, true, false, false, true);
            MtsPlaylistHelper.FillPlaylist(newPlaylist, false);
            // ObjectID -1 sends the copy down Save's new-object path. It keeps the same parent, so
            // if its name matches the source's, Save's duplicate-name check under that parent
            // applies.
            newPlaylist.ObjectID = -1;
            newPlaylist.GUID = Guid.NewGuid().ToString();
            newPlaylist.ParentObject = ParentObject;
            // Every metadata item is flagged as added so it is written as new rows; one field is
            // then dropped from the copy entirely.
            for (int i = 0; i < newPlaylist.Metadata.Items.Count; i++)
            {
                newPlaylist.Metadata.Items[i].IsAdded = true;
            }
            
            if (newPlaylist.Metadata.Items.Contains(3338))
            {
                newPlaylist.Metadata.Items.Remove(3338);
            }

            // Setting items to IsAdded = true ensures we have a new playlist
            for (int i = 0; i < newPlaylist.VideoTrack.ItemCount; i++)
            {
                newPlaylist.VideoTrack[i].IsAdded = true;
            }

            for (int i = 0; i < newPlaylist.AudioTrack.ItemCount; i++)
            {
                newPlaylist.AudioTrack[i].IsAdded = true;
            }

            if (resetEntryIds)
            {
                newPlaylist.ResetEntryIDs();
            }

            return newPlaylist;
        }

        public void RemoveRealizationMetadata()
        {
            // Marks a fixed set of fields removed, including the ones RealizationDate and
            // ArchivedPlaylist read and the one GetSaveAsCopy drops.
            Metadata.MarkRemoved(3312);
            Metadata.MarkRemoved(3313);
            Metadata.MarkRemoved(3339);
            Metadata.MarkRemoved(3317);
            Metadata.MarkRemoved(3402);
            Metadata.MarkRemoved(3401);
            Metadata.MarkRemoved(3337);
            Metadata.MarkRemoved(3344);
            Metadata.MarkRemoved(3404);
            Metadata.MarkRemoved(3340);
            Metadata.MarkRemoved(3336);
            Metadata.MarkRemoved(3315);
            Metadata.MarkRemoved(3316);
            Metadata.MarkRemoved(3319);
            Metadata.MarkRemoved(3338);
        }

        public void AddRealizedItemsMetadata(List<MtsPlaylistItem> items)
        {
            // Writes one list-field row per item that has an asset, straight to the database under
            // this ObjectID. Row IDs count only those items, so items A, (no asset), B get IDs 0
            // and 1. Each row carries the export ID, asset ID, full path and file format, plus a
            // column set to 0. An exception ends the work quietly and keeps rows already added.
            try
            {
                CasField listField = OwnerProject.Database.FieldGet(3336);
                OwnerProject.FieldLoadListColumns(listField);
                DataTable table = MtsListFieldhelper.CreateDataTableFromListField(OwnerProject, listField);
                int i = 0;
                foreach (MtsPlaylistItem item in items)
                {
                    if (item.Asset != null)
                    {
                        DataRow row = table.NewRow();
                        row[MtsDataColumn.RowIDIDString] = i;
                        row[3343.ToString()] = item.UniqueExportID;
                        row[1008.ToString()] = item.Asset.ObjectID;
                        row[3334.ToString()] = item.Asset.Metadata.GetFullPath();
                        row[2021.ToString()] = (int)item.Asset.GetFileFormat();
                        row[3335.ToString()] = 0;
                        CasMetadataItem mItem = new CasMetadataItem(listField, row);
                        mItem.LanguageIndex = OwnerProject.BaseLanguageIndex;
                        mItem.ObjectID = ObjectID;
                        OwnerProject.Database.MetadataAdd(mItem);
                        i++;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public List<MtsFileFormat> GetAllowedVideoFormats()
        {
            return GetFormatList(3510);
        }

        public List<MtsFileFormat> GetAllowedAudioFormats()
        {
            return GetFormatList(3511);
        }

        public List<MtsFileFormat> GetAllowedImageFormats()
        {
            return GetFormatList(3512);
        }

        public List<MtsFileFormat> GetAllAllowedFormats()
        {
            // Concatenates the video, audio and image lists in that order without removing
            // duplicates; the result is sized up front to their total count.
            List<MtsFileFormat> videoFormats = GetAllowedVideoFormats();
            List<MtsFileFormat> audioFormats = GetAllowedAudioFormats();
            List<MtsFileFormat> imageFormats = GetAllowedImageFormats();
            List<MtsFileFormat> formatList = new List<MtsFileFormat>(videoFormats.Count + audioFormats.Count + imageFormats.Count);
            formatList.AddRange(videoFormats);
            formatList.AddRange(audioFormats);
            formatList.AddRange(imageFormats);

            return formatList;
        }

        public List<CasObject> GetUsedAssets()
        {
            // Video assets first, then audio when AudioTrackEnabled; an asset used several times
            // appears once, in first-seen order.
            List<CasObject> assets = new List<CasObject>();
            GetTrackAssets(assets, VideoTrack);
            if (AudioTrackEnabled)
            {
                GetTrackAssets(assets, AudioTrack);
            }

            return assets;
        }

        public void GetTrackAssets(List<CasObject> assetList, MtsPlaylistTrack track)
        {
            // Appends into the caller's list, skipping items without an asset and assets whose
            // ObjectID is already present, including ones the caller put there.
            for (int i = 0; i < track.ItemCount; i++)
            {
                CasObject asset = track[i].Asset;
                if (asset != null && !containsAssetID(assetList, asset))
                {
                    assetList.Add(asset);
                }
            }
        }

        public void SetMetadataTemplate(string name, bool apply)
        {
            // Drops the cached template so the next lookup loads the one stored under the new
            // name; with apply set, every item is refreshed at once.
            m_MetadataTemplate = null;
            Metadata.AddItem(3516, name);

            if (apply)
            {
                RefreshCustomMetadata();
            }
        }

        public void RefreshCustomMetadata()
        {
            // Loads the template only if none is cached, then hands the same instance to each item
            // of both tracks, even if the lookup returned null.
            if (m_MetadataTemplate == null)
            {
                m_MetadataTemplate = MtsPlaylistMetadataHelper.GetTemplate(OwnerProject, MetadataTemplateName);
            }

            for (int i = 0; i < VideoTrack.ItemCount; i++)
            {
                VideoTrack[i].RefreshCustomMetadata(m_MetadataTemplate);
            }

            for (int i = 0; i < AudioTrack.ItemCount; i++)
            {
                AudioTrack[i].RefreshCustomMetadata(m_MetadataTemplate);
            }
        }

        public void RefreshInOutMetadata()
        {
            for (int i = 0; i < VideoTrack.ItemCount; i++)
            {
                VideoTrack[i].RefreshInOutMetadata();
            }

            for (int i = 0; i < AudioTrack.ItemCount; i++)
            {
                AudioTrack[i].RefreshInOutMetadata();
            }
        }

        public void RefreshCustomMetadata(MtsPlaylistItem item)
        {
            // Single-item form of RefreshCustomMetadata, sharing the same cached template.
            if (m_MetadataTemplate == null)
            {
                m_MetadataTemplate = MtsPlaylistMetadataHelper.GetTemplate(OwnerProject, MetadataTemplateName);
            }

            item.RefreshCustomMetadata(m_MetadataTemplate);
        }
        #endregion

        #region |    Overrides     |

        public override void Dispose()
        {
            // Locks the instance and returns at once if already disposed, so repeated calls do
            // nothing; Disposing is true only while the body runs.
            lock (this)
            {
                if (m_Disposed) return;
                m_Disposing = true;

                // Base disposal runs before the tracks are released. Afterwards both track
                // properties are null, so members that reach VideoTrack or AudioTrack will throw.
                Dispose(true);

                // dispose event objects
                ItemAdded = null;
                ItemRemoved = null;
                ItemMoved = null;
                ItemPropertiesChanged = null;
                TrackCleared = null;

                VideoTrack.Dispose();
                AudioTrack.Dispose();
                VideoTrack = null;
                AudioTrack = null;
                if (m_DeletedItems != null)
                {
                    m_DeletedItems.Clear();
                }

                m_Disposed = true;
                m_Disposing = false;
            }
        }

        public override bool MoveTo(CasObject parent)
        {
            // Refuses moves across projects. Metadata is loaded first when absent or empty, so
            // ArchivedPlaylist reflects the stored flag rather than an empty collection.
            if (OwnerProject != parent.OwnerProject) return false;
            if (Metadata == null || Metadata.Items.Count == 0)
            {
                LoadMetadata();
            }

            if (ArchivedPlaylist) return false;
            return base.MoveTo(parent);
        }
        #endregion

        #region |    Private Methods    |

        /// <summary>
        /// Linear scan by ObjectID, so two separate instances of the same stored asset count as
        /// one.
        /// </summary>
        private bool containsAssetID(List<CasObject> assetList, CasObject ast)
        {
            for (int i = 0; i < assetList.Count; i++)
            {
                if (assetList[i].ObjectID == ast.ObjectID) return true;
            }

            return false;
        }

        private List<MtsPlaylistItem> getAssetSequence(MtsPlaylistTrack track)
        {
            // Keeps only assets, interclips and empty time, in track order; other item types are
            // invisible to the interclip rules.
            List<MtsPlaylistItem> items = new List<MtsPlaylistItem>();
            for (int i = 0; i < track.ItemCount; i++)
            {
                MtsPlaylistItem item = track[i];
                if (item.ItemType == PlaylistItemType.Asset || item.ItemType == PlaylistItemType.InterclipAsset || item.ItemType == PlaylistItemType.EmptyTime)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        private bool deleteDeletedItems()
        {
            // Deletes from the head of the queue and dequeues only after success, so a failure
            // leaves that item and the rest queued for the next Save.
            if (m_DeletedItems != null && m_DeletedItems.Count > 0)
            {
                while (m_DeletedItems.Count > 0)
                {
                    if (!OwnerProject.Database.PlaylistDeleteItem(m_DeletedItems[0])) return false;
                    m_DeletedItems.RemoveAt(0);
                }
            }

            return true;
        }

        private bool saveTrack(MtsPlaylistTrack track)
        {
            // Stops at the first item that fails; items before it are already written.
            for (int i = 0; i < track.ItemCount; i++)
            {
                if (!savePlaylistItem(track[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private bool savePlaylistItem(MtsPlaylistItem item)
        {
            bool saved = true;
            // items added before the playlist's first save took no ID from it
            item.OwnerPlaylistID = ObjectID;
            // New items (flagged added, or without an ID) are inserted, and stored items are
            // updated only when modified; an unchanged stored item counts as saved without a
            // database call. Success clears both flags so the next Save skips the item.
            if (item.IsAdded || item.ItemID <= 0)
            {
                saved = OwnerProject.Database.PlaylistAddItem(item);
            }
            else if (item.IsModified)
            {
                saved = OwnerProject.Database.PlaylistUpdateItem(item);
            }

            if (saved)
            {
                item.IsAdded = false;
                item.ResetModifiedStatus();
            }

            return saved;
        }

        private void addInterclipForItem(MtsPlaylistItem item)
        {
            bool useFirstGap = true;
            bool useLastGap = !NoInterclipInLastGap;

            if (item.OwnerTrack.ItemCount == 0) return;

            if (item.OwnerTrack.ItemCount == 1 && NoInterclipInFirstGap)
            {
                useFirstGap = false;
            }

            int index = item.ItemIndex;

            MtsPlaylistItem itemBefore = null;
            MtsPlaylistItem itemAfter = null;

            if (useFirstGap)
            {
                int indexBefore = index - 1;
                if (indexBefore < 0 || item.OwnerTrack[indexBefore].ItemType != PlaylistItemType.InterclipAsset)
                {
                    itemBefore = new MtsPlaylistItem(VideoInterclip, false);
                }
            }

            if (useLastGap)
            {
                int indexAfter = index + 1;
                if (indexAfter >= item.OwnerTrack.ItemCount || item.OwnerTrack[indexAfter].ItemType != PlaylistItemType.InterclipAsset)
                {
                    itemAfter = new MtsPlaylistItem(VideoInterclip, false);
                }
            }

            if (itemBefore == null && itemAfter == null) return;

            if (itemBefore != null)
            {
                item.OwnerTrack.InsertItem(itemBefore, item.ItemIndex);
            }

            if (itemAfter != null)
            {
                item.OwnerTrack.InsertItem(itemAfter, item.ItemIndex + 1);
            }
        }

        private void updateModifiedStatus()
        {
            // Ignored while loading. Otherwise IsModified becomes true when either track reports
            // changes and false when neither does.
            if (Loading) return;
            bool isModified = false;

            if (VideoTrack.IsModified)
            {
                isModified = true;
            }

            if (AudioTrack.IsModified)
            {
                isModified = true;
            }

            if (isModified != IsModified)
            {
                IsModified = isModified;
            }
        }

        private bool containsUnsupportedAssets(MtsPlaylistTrack track, List<MtsFileFormat> supportList)
        {
            // A null list means nothing counts as unsupported. Only assets and interclips that
            // carry an asset are checked.
            if (supportList == null) return false;

            for (int i = 0; i < track.ItemCount; i++)
            {
                MtsPlaylistItem item = track[i];

                if (item.Asset == null)
                {
                    continue;
                }

                if (item.ItemType != PlaylistItemType.Asset && item.ItemType != PlaylistItemType.InterclipAsset)
                {
                    continue;
                }

                MtsFileFormat format = item.Asset.GetFileFormat();
                if (supportList.Contains(format)) continue;
                // QT and MOV stand in for each other: a MOV asset passes when only QT is allowed,
                // and the reverse. The method returns true at the first asset whose format fails
                // both tries.
                if (format == MtsFileFormat.QT)
                {
                    format = MtsFileFormat.MOV;
                }
                else if (format == MtsFileFormat.MOV)
                {
                    format = MtsFileFormat.QT;
                }

                if (supportList.Contains(format)) continue;

                return true;
            }

            return false;
        }

        private void removeUnsupportedAssets(MtsPlaylistTrack track, List<MtsFileFormat> supportList)
        {
            // Matches the exact file format only. After a removal, i-- keeps the loop on the item
            // that moved into the freed slot.
            for (int i = 0; i < track.ItemCount; i++)
            {
                MtsPlaylistItem item = track[i];
                if (item.Asset == null)
                {
                    continue;
                }

                if (item.ItemType != PlaylistItemType.Asset && item.ItemType != PlaylistItemType.InterclipAsset)
                {
                    continue;
                }

                if (!supportList.Contains(item.Asset.GetFileFormat()))
                {
                    track.RemoveItem(item);
                    i--;
                }
            }
        }
        #endregion

        #region |    Event Callbacks    |

        void VideoTrack_ItemsCleared(object sender, EventArgs e)
        {
            // Cleared and duration events pass the sender on as a track; the cast yields null if
            // the sender is not a track.
            OnTrackCleared(sender as MtsPlaylistTrack);
        }

        void VideoTrack_ItemMoved(object sender, PlaylistItemMovedArgs e)
        {
            OnItemMoved(e);
        }

        void VideoTrack_ItemPropertiesChanged(object sender, MtsPlaylistItem item)
        {
            OnItemPropertiesChanged(item);
        }

        void VideoTrack_ItemRemoved(object sender, MtsPlaylistItem item)
        {
            OnItemRemoved(item);
        }

        void VideoTrack_ItemAdded(object sender, MtsPlaylistItem item)
        {
            OnItemAdded(item);
        }

        void VideoTrack_TotalDurationChanged(object sender, EventArgs e)
        {
            OnTrackDurationChanged(sender as MtsPlaylistTrack);
        }

        void VideoTrack_ModifiedChanged(object sender, MtsPlaylistTrack track)
        {
            // Both tracks' ModifiedChanged events feed updateModifiedStatus, which recomputes the
            // flag from both tracks rather than copying the sender's state.
            updateModifiedStatus();
        }
        void AudioTrack_ItemsCleared(object sender, EventArgs e)
        {
            OnTrackCleared(sender as MtsPlaylistTrack);
        }

        void AudioTrack_ItemMoved(object sender, PlaylistItemMovedArgs e)
        {
            OnItemMoved(e);
        }

        void AudioTrack_ItemPropertiesChanged(object sender, MtsPlaylistItem item)
        {
            OnItemPropertiesChanged(item);
        }

        void AudioTrack_ItemRemoved(object sender, MtsPlaylistItem item)
        {
            OnItemRemoved(item);
        }

        void AudioTrack_ItemAdded(object sender, MtsPlaylistItem item)
        {
            OnItemAdded(item);
        }

        void AudioTrack_TotalDurationChanged(object sender, EventArgs e)
        {
            OnTrackDurationChanged(sender as MtsPlaylistTrack);
        }

        void AudioTrack_ModifiedChanged(object sender, MtsPlaylistTrack track)
        {
            updateModifiedStatus();
        }
        #endregion

        #region |    Static Methods    |

        public static MtsPlaylist CreateNewPlaylist(CasObject parentObj, string plName)
        {
            // Builds an in-memory playlist under parentObj and its project; nothing reaches the
            // database until Save is called.
            MtsPlaylist pl = new MtsPlaylist();
            pl.Metadata = new CasMetadata(pl);
            pl.ParentObject = parentObj;
            pl.OwnerProject = parentObj.OwnerProject;
            pl.ObjectName = plName;

            // Seeds defaults that the properties read: push files, play on schedule, video
            // interclip use and the audio track all off, both interclip gap exclusions on, a
            // stored status value of 1 and a frame rate of 25.
            pl.Metadata.AddItem(2020, 19);
            pl.Metadata.AddItem(3304, false);
            pl.Metadata.AddItem(3311, 1);
            pl.Metadata.AddItem(3301, false);
            pl.Metadata.AddItem(3307, false);
            pl.Metadata.AddItem(3309, true);
            pl.Metadata.AddItem(3310, true);
            pl.Metadata.AddItem(3314, false);
            pl.Metadata.AddItem(3323, 25.0);

            // Marks the new playlist as modified; nothing is subscribed yet, so the change event
            // reaches no handler.
            pl.IsModified = true;

            return pl;
        }

        public static MtsPlaylist CreateFromBin(CasObject bin)
        {
            // Names the playlist after the bin and adds the bin's direct child video and audio
            // assets, in child order, all to the video track; other children are skipped. Each
            // asset's metadata is loaded before its item is built.
            MtsPlaylist pl = CreateNewPlaylist(bin, bin.ObjectName);
            for (int i = 0; i < bin.ChildObjects.Count; i++)
            {
                CasObject asset = bin.ChildObjects[i];
                if (asset.ObjectType == CasObjectType.Asset)
                {
                    if (asset.AssetType == CasObjectType.Video || asset.AssetType == CasObjectType.Audio)
                    {
                        asset.LoadMetadata();
                        MtsPlaylistItem item = MtsPlaylistHelper.CreatePlaylistItem(asset);
                        pl.VideoTrack.AddItem(item);
                    }
                }
            }

            return pl;
        }
        #endregion
    }
}
