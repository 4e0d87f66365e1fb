/*
 * Stores thumbnails and storyboard frames as ThumbnailItem documents in two MongoDB collections,
 * Thumbnails and Storyboards. The constructor only copies connection settings. Connect must be
 * called next: it builds the client, creates any missing collection and the unique ObjectID index
 * on Thumbnails, and binds the collection fields the other methods use. Thumbnails holds one
 * document per ObjectID; Storyboards holds many frames per ObjectID. The read, write and delete
 * methods catch their own exceptions, report them to IApplicationInformer when that service is
 * available, and return rather than throw. A nested enumerator walks a whole collection for bulk
 * transfer.
 */
using System;
using System.Collections.Generic;


using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Library.Database;

using MongoDB.Driver;
using MongoDB.Bson.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;


namespace MongoDB.Thumbnails {
    class ThumbnailDatabase : IThumbnailDatabase, IDisposable {
        /// <summary>
        /// These stay null until Connect. Before that, a read, write or delete method fails inside
        /// its own catch, and an enumerator fails when Open runs.
        /// </summary>
        MongoClient                                     m_dbClient;
        IMongoDatabase                                  m_Database;
        IMongoCollection<ThumbnailItem>                 m_ThumbnailCollection;
        IMongoCollection<ThumbnailItem>                 m_StoryboardCollection;

        /// <summary>
        /// Copied from the settings at construction, so later changes to that MongoDbSettings
        /// object do not reach this instance.
        /// </summary>
        readonly string                                 m_ServerAddress;
        readonly int                                    m_Port;
        readonly string                                 m_DatabaseName;
        readonly bool                                   m_Authenticate;
        readonly string                                 m_UserName;
        readonly string                                 m_Password;


        public ThumbnailDatabase(MongoDbSettings dbSettings)
        {
            m_ServerAddress                         =                              dbSettings.ServerAddress;
            m_Port                                  =                              dbSettings.PortNo;
            m_DatabaseName                          =                              dbSettings.DatabaseName;
            m_Authenticate                          =                              dbSettings.Authenticate;
            m_UserName                              =                              dbSettings.UserName;
            m_Password                              =                              dbSettings.Password;
        }

        
        // IThumbnailDatabase
        public bool Connect() {
            string                                  uri = "mongodb://";
            if (m_Authenticate)
                                                    uri += m_UserName + ":" + m_Password + "@";
                                                    uri += m_ServerAddress + ":" + m_Port;
            m_dbClient                              = new MongoClient(uri);
            m_Database                              = m_dbClient.GetDatabase(m_DatabaseName);
            checkAndAddCollections();
            checkThumbnailIndexes();
            // Always true; failures arrive as exceptions instead.
            return true;
        } // Connect

        public void Dispose()
        {
        } // Dispose()


        /// <summary>
        /// Looks up existing collections by name so neither is created twice, and creates and binds
        /// any that are missing. Calling Connect again on the same instance re-binds both without
        /// creating anything.
        /// </summary>
        void checkAndAddCollections()
        {
            List<BsonDocument> cols                 = m_Database.ListCollections().ToList();
            for (int i = 0; i < cols.Count; ++i) {
                string name                         = cols[i].GetValue("name").AsString;
                if (name == "Thumbnails") {
                    m_ThumbnailCollection           = m_ThumbnailCollection = m_Database.GetCollection<ThumbnailItem>("Thumbnails");
                }
                else if (name == "Storyboards") {
                    m_StoryboardCollection          = m_Database.GetCollection<ThumbnailItem>("Storyboards");
                }
            }

            if (m_ThumbnailCollection == null) {
                m_Database.CreateCollection("Thumbnails");
                m_ThumbnailCollection               = m_ThumbnailCollection = m_Database.GetCollection<ThumbnailItem>("Thumbnails");
            }

            if (m_StoryboardCollection == null) {
                m_Database.CreateCollection("Storyboards");
                m_StoryboardCollection              = m_Database.GetCollection<ThumbnailItem>("Storyboards");
            }
        } // checkAndAddCollections
 
        /// <summary>
        /// Adds a unique ascending index on ObjectID to Thumbnails unless one named ObjectID_1, the
        /// name MongoDB gives such an index by default, is already there. Because of that
        /// uniqueness a second insert for the same ObjectID fails, which is why ThumbWrite checks
        /// for an existing document and updates it instead. Storyboards gets no index here, so it
        /// can hold many frames per ObjectID.
        /// </summary>
        void checkThumbnailIndexes()
        {
            var indexes                             = m_ThumbnailCollection.Indexes.List().ToList();
            for (int i = 0; i < indexes.Count; ++i) {
                if (indexes[i].GetValue("name") == "ObjectID_1") {   // assume that if name='ObjectID_1' then we have already done this
                                                    return;
                }
            }
            m_ThumbnailCollection.Indexes.CreateOne(Builders<ThumbnailItem>.IndexKeys.Ascending(x => x.ObjectID), new CreateIndexOptions { Unique = true });
        } // checkThumbnailIndexes


        // IStoryboardDatabase
        //---------------------------------------------------------------------
        // GetFramesOfStory
        public CasStoryboard        StoryRead                                   (int objectID)
        {
            CasStoryboard                           storyboard              = new CasStoryboard();
            try
            {
                // Frames come back in whatever order the server returns them, since no sort is
                // applied. Each one is converted with FromStoryboard set.
                List<ThumbnailItem>                 list                    = m_StoryboardCollection.Find(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID)).ToList();
                for (int i = 0; i < list.Count; ++i)
                {
                    CasThumbnail                    thumb                   = convertToCasThumbnail(list[i], true);
                    storyboard.Add(thumb);
                }
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
            } // catch

            // Both an object with no frames and a query that failed at once give null. An
            // exception after some frames were added returns those frames.
            if (storyboard.Count == 0)
                return null;

            return storyboard;
        } // getFramesOfStory

        //---------------------------------------------------------------------
        // WriteStoryboard
        public bool                 StoryWrite                                  (int objectID, CasStoryboard storyBoard,
                                                                                 bool bDelOld, CasStoryboardType type)
        {
            try
            {
                // With bDelOld, MAM_STORYBOARD_ALL clears every frame of the object through
                // StoryDelete. Any other type removes only the frames whose ThumbType equals that
                // type, leaving other types in place.
                if (bDelOld)
                {
                    if (type == CasStoryboardType.MAM_STORYBOARD_ALL)
                        StoryDelete(objectID);
                    else
                        m_StoryboardCollection.DeleteMany(Builders<ThumbnailItem>.Filter.And(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID),
                                                          Builders<ThumbnailItem>.Filter.Eq("ThumbType", (int)type)));
                }

                for (int i = 0; i < storyBoard.Count; ++i)
                {
                    CasThumbnail                    thumb                   = storyBoard[i];
                    // Only frames of the requested type are written, or every frame when the type
                    // is MAM_STORYBOARD_ALL. For example, with type T and a storyboard holding one
                    // T frame and one other frame, only the T frame is inserted.
                    if ((type == thumb.Type) || (type == CasStoryboardType.MAM_STORYBOARD_ALL))
                    {
                        // Frames already marked as coming from the database are skipped unless
                        // the old frames were deleted, so rewriting a loaded storyboard without
                        // deleting inserts only new frames.
                        if (thumb.FromDB == false || bDelOld)
                        {
                            ThumbnailItem               dbthumb                 = convertToThumbnailItem(objectID, thumb);
                            m_StoryboardCollection.InsertOne(dbthumb);
                            // Marked so that a later StoryWrite without bDelOld does not insert
                            // this frame again.
                            thumb.FromDB                                        = true;
                        }
                    }
                }
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
                // Stops at the first failure; frames inserted before it stay in the collection.
                return false;
            } // catch

            return true;
        } // WriteFramesOfStory

        //---------------------------------------------------------------------
        // WriteStoryboard
        public bool                 StoryThumbnailWrite                          (int objectID, CasThumbnail thumbnail)
        {
            try
            {
                // Inserts one frame with no delete and no duplicate check. A GUID already stored
                // as _id makes InsertOne throw, which ends up here as false.
                ThumbnailItem                       dbthumb                 = convertToThumbnailItem(objectID, thumbnail);
                m_StoryboardCollection.InsertOne(dbthumb);
                thumbnail.FromDB                    = true;
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
                return false;
            } // catch

            return true;
        } // WriteFramesOfStory

 
        //---------------------------------------------------------------------
        // DeleteFramesOfStory
        public int                  StoryDelete                                 (int objectID)
        {
            // Same as StoryDeleteAll: every frame of the object is removed, whatever its type.
            return StoryDeleteAll(objectID);
        } // DeleteFramesOfStory

        //---------------------------------------------------------------------
        // DeleteAllFramesOfStory
        public int                  StoryDeleteAll                              (int objectID)
        {
            try
            {
                long                                rows                    = m_StoryboardCollection.DeleteMany(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID)).DeletedCount;
                // The driver's long count is cast to int to fit the interface.
                return (int)rows;
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
                return 0;
            } // catch
        } // DeleteFramesOfStory


 
        // GetAllStoryboards
        //---------------------------------------------------------------------
        public IDbItemEnumerator<CasThumbnail>      GetStoryboardThumbnailsEnumerator()
        {
            // The enumerator is not opened here. The caller must call Open before GetNext and
            // dispose the enumerator afterwards.
            return new ThumbnailItemEnumerator(m_StoryboardCollection);
        } // GetAllStoryboards



        // IThumbnailDatabase
        //---------------------------------------------------------------------
        // ReadThumb
        public CasThumbnail         ThumbRead                                   (int objectID)
        {
            try
            {
                // FirstOrDefault is enough because the unique ObjectID index allows at most one
                // match. Null means either no thumbnail or an error.
                ThumbnailItem                       thumbItem               = m_ThumbnailCollection.Find(p => p.ObjectID == objectID).FirstOrDefault();
                if (thumbItem == null)
                    return null;

                return convertToCasThumbnail(thumbItem, false);
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ThumbRead: ", ex));
            } // catch

            return null;
        } // ReadThumbnail

        //---------------------------------------------------------------------
        // WriteThumb
        public bool                 ThumbWrite                                  (int objectID, CasThumbnail thumb)
        {
            // When FromDB is true, the existence query is skipped and the write goes straight to
            // an update.
            bool                               updateData                          = thumb.FromDB;

            try
            {
                // Otherwise the count decides. For example, a new thumbnail for an object that
                // already has one gives a count of 1, so the existing document is updated instead
                // of a second insert breaking the unique index.
                if (updateData == false)
                    updateData                      = m_ThumbnailCollection.Count(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID)) > 0;

                ThumbnailItem                       newItem                 = convertToThumbnailItem(objectID, thumb);

                // The update changes Data, TC and ThumbType but keeps the stored _id, so the
                // thumbnail's GUID is not written on updates.
                if (updateData == false)
                    m_ThumbnailCollection.InsertOne(newItem);
                else
                    m_ThumbnailCollection.UpdateOne(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID), Builders<ThumbnailItem>.Update.Set("Data", newItem.Thumbnail).Set("TC", newItem.TimeCode).Set("ThumbType", newItem.ThumbType));

                // Set after either path so the next write of this thumbnail skips the count.
                thumb.FromDB                        = true;
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("ThumbWrite: ", ex));
                return false;
            } // catch

            return true;
        } // WriteThumbnail


        //---------------------------------------------------------------------
        // DeleteThumb
        public int                  ThumbDelete                                 (int objectID)
        {
            try
            {
                // DeleteOne is enough because the unique index keeps one thumbnail per object; the
                // result is 0 or 1.
                return (int)m_ThumbnailCollection.DeleteOne(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID)).DeletedCount;
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
                return 0;
            } // catch
        } // DeleteThumbnail

        public int                  ThumbDelete                                 (int objectID, CasThumbnail thumb)
        {
            // Time codes are matched as text, so TimeCode.ToString must give exactly the string
            // convertToThumbnailItem stored. A null time code maps to the same 00:00:00.00 default
            // used there. Each branch deletes at most one document.
            try
            {
                // Chapter thumbnails are found only by their GUID as _id in Storyboards, ignoring
                // objectID and time code.
                if (thumb.Type == CasStoryboardType.MAM_STORYBOARD_CHAPTER_THUMB)
                    return (int)m_StoryboardCollection.DeleteOne(Builders<ThumbnailItem>.Filter.Eq("_id", thumb.GUID)).DeletedCount;

                // this can happen when we delete an item from the database
                // if it is a chapter. We also delete all our Stoyboard Chapter items here
                if (thumb.FromStoryboard == true)
                    return (int)m_StoryboardCollection.DeleteOne(Builders<ThumbnailItem>.Filter.And( Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID),
                                                                 Builders<ThumbnailItem>.Filter.Eq("TC", thumb.TimeCode != null ? thumb.TimeCode.ToString() : "00:00:00.00"),
                                                                 Builders<ThumbnailItem>.Filter.Eq("ThumbType", (int)thumb.Type))).DeletedCount;
                else
                    return (int)m_ThumbnailCollection.DeleteOne(Builders<ThumbnailItem>.Filter.And(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID),
                                                                 Builders<ThumbnailItem>.Filter.Eq("TC", thumb.TimeCode != null ? thumb.TimeCode.ToString() : "00:00:00.00"))).DeletedCount;
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
                return 0;
            } // catch
        } // DeleteThumbnail


        //---------------------------------------------------------------------
        // DeleteAllThumbnails
        public int                  ThumbDeleteAll(int objectID)
        {
            try
            {
                // Removes every thumbnail document of the object; with the unique index that is at
                // most one.
                long                                rows                    = m_ThumbnailCollection.DeleteMany(Builders<ThumbnailItem>.Filter.Eq("ObjectID", objectID)).DeletedCount;
                return (int)rows;
            } // try
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
                return 0;
            } // catch
        } // DeleteAllThumbnails

        //---------------------------------------------------------------------
        // GetAllThumbnails
        public IDbItemEnumerator<CasThumbnail>      GetThumbnailsEnumerator()
        {
            return new ThumbnailItemEnumerator(m_ThumbnailCollection);
        } // GetThumbnailsEnumerator


        // private functions
        // convertToThumbnailItem
        //---------------------------------------------------------------------
        ThumbnailItem               convertToThumbnailItem                      (int objectID, CasThumbnail thumb)
        {
            // A null or empty GUID gets a fresh one, so every inserted frame has a distinct _id. A
            // non-empty GUID is kept, which lets ThumbDelete find chapter frames by it. A null
            // time code is stored as 00:00:00.00.
            ThumbnailItem                           thumbItem               = new ThumbnailItem()
                                                    {
                                                        ID                      = !String.IsNullOrEmpty(thumb.GUID) ? thumb.GUID : Guid.NewGuid().ToString(),
                                                        ObjectID                = objectID,
                                                        TimeCode                = thumb.TimeCode != null ? thumb.TimeCode.ToString() : "00:00:00.00",
                                                        Thumbnail               = thumb.Buffer,
                                                        ThumbType               = (int)thumb.Type
                                                    };
            return thumbItem;
        } // convertToThumbnailItem

        /// <summary>
        /// ThumbType is cast through byte, so only its low 8 bits survive: a stored 257 comes back
        /// as 1 before the enum cast.
        /// </summary>
        CasThumbnail                convertToCasThumbnail                       (ThumbnailItem thumbItem, bool forStoryboard)
        {
            // Items read back are marked FromDB, which turns the next ThumbWrite into an update
            // and makes StoryWrite skip them unless it deletes the old frames.
            CasThumbnail                            thumb                   = new CasThumbnail(thumbItem.Thumbnail)
                                                    {
                                                        TimeCode                = new CasTimeCode(thumbItem.TimeCode),
                                                        Type                    = (CasStoryboardType)(int)(byte)thumbItem.ThumbType,
                                                        GUID                    = thumbItem.ID,
                                                        FromDB                  = true,
                                                        FromStoryboard          = forStoryboard
                                                    };
            return thumb;
        } // convertToCasThumbnail



        /// <summary>
        /// Walks every document of one collection. Open counts them and opens a cursor, as the
        /// project databases' enumerators do with their tables.
        /// </summary>
        class ThumbnailItemEnumerator : IDbItemEnumerator<CasThumbnail> {
            readonly IMongoCollection<ThumbnailItem>    m_Collection;
            /// <summary>
            /// The driver cursor wrapped as a plain enumerator; null before Open and after Close.
            /// </summary>
            IEnumerator<ThumbnailItem>                  m_Items;
            long                                        m_TotalCount;
            /// <summary>
            /// Counts the items GetNext has returned.
            /// </summary>
            long                                        m_CurrentIndex;

            public ThumbnailItemEnumerator(IMongoCollection<ThumbnailItem> collection)
            {
                m_Collection                        = collection;
            }

            public long                 TotalCount                              => m_TotalCount;
            public long                 CurrentIndex                            => m_CurrentIndex;

            public bool                 Open()
            {
                // Count and Find are two separate queries, so documents added or removed between
                // them make TotalCount differ from what the cursor yields. GetNext returns null
                // once the cursor is exhausted.
                m_TotalCount                        = m_Collection.Count(FilterDefinition<ThumbnailItem>.Empty);
                m_Items                             = m_Collection.Find(FilterDefinition<ThumbnailItem>.Empty).ToEnumerable().GetEnumerator();
                return true;
            } // Open

            public void                 Close()
            {
                // A second Close finds null and does nothing.
                if (m_Items != null)
                    m_Items.Dispose();
                m_Items                             = null;
            } // Close

            public void                 Dispose()
            {
                Close();
            } // Dispose

            public CasThumbnail         GetNext()
            {
                // Throws if called before Open, because m_Items is still null.
                if (!m_Items.MoveNext())
                    return null;
                ++m_CurrentIndex;

                ThumbnailItem                       item                    = m_Items.Current;
                // Unlike convertToCasThumbnail, this sets ObjectID and sets neither FromDB nor
                // FromStoryboard. ThumbType goes through the same byte cast.
                return new CasThumbnail(item.Thumbnail)
                                                    {
                                                        GUID                    = item.ID,
                                                        ObjectID                = item.ObjectID,
                                                        Type                    = (CasStoryboardType)(byte)item.ThumbType,
                                                        TimeCode                = new CasTimeCode(item.TimeCode)
                                                    };
            } // GetNext
        } // class ThumbnailItemEnumerator

    } // class ThumbnailDatabase

} // namespace MongoDB.Thumbnails
