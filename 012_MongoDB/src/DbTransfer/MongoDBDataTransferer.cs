/*
 * Copies thumbnails and storyboard frames from a project database into MongoDB on a background
 * thread. StartTransfer records the source and the chosen sections and starts transferThread,
 * which runs the thumbnail section and then the storyboard section. Each section uses its own
 * source enumerator and its own ThumbnailDatabase connection. Status changes, section boundaries,
 * progress and errors are all raised as events from that thread, so handlers run off the caller's
 * thread. Cancel only sets a flag, which the loops check before each item and transferThread
 * checks between sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;

using Elnenor.Library.Database;
using Elnenor.Library.Database.DataTransfer;
using Elnenor.MAM;
using Elnenor.MAM.Enums;

using MongoDB.Thumbnails;
using Elnenor.Library;


namespace MongoDB.DbTransfer {
    class MongoDBDataTransferer : IDataTransferer {
        MtsOperationResult                             m_Result;
        MtsOperationStatus                             m_Status;

        /// <summary>
        /// Set by Cancel on the caller's thread and read by the transfer thread. Nothing clears it,
        /// so once Cancel is called every later check in this instance sees it.
        /// </summary>
        bool                                        m_CancelRequested;
        DatabaseSection                             m_CurrentSection;

        MongoDbSettings                             m_DbSettings;

        ICasProjectDatabase                         m_SourceDatabase;

        List<DatabaseSection>                       m_Sections;
        Thread                                      m_thrTransfer;


        // IDataTransferer
        //---------------------------------------------------------------------
        public MtsOperationResult                      Result
        {
            get { return m_Result; }
            private set { m_Result = value; }
        }

        public MtsOperationStatus                      Status
        {
            get { return m_Status; }
            // Every assignment raises StatusChanged, even when the value is unchanged, on the
            // thread that assigns it. Running and Completed are both set on the transfer thread.
            private set
            {
                m_Status                            = value;
                raiseStatusChanged(value);
            }
        }


        // Events
        //---------------------------------------------------------------------
        public event OperationStatusHandler         StatusChanged;
        public event TransferSectionChangedHandler  BeginTransferSection;
        public event TransferSectionChangedHandler  EndTransferSection;
        public event TransferProgressChangedHandler TransferProgressChanged;
        public event TransferErrorHandler           ErrorOccured;



        // CTor
        //---------------------------------------------------------------------
        public MongoDBDataTransferer(MongoDbSettings dbSettings)
        {
            m_DbSettings                                = dbSettings;
        } // CTor


        // ITransferer
        //---------------------------------------------------------------------
        // Cancel
        public void                         Cancel                                              ()
        {
            // Stops nothing directly: a running section loop returns before its next item, so the
            // item currently being written finishes first.
            m_CancelRequested                               = true;
        } // Cancel

        // StartTransfer
        public void                         StartTransfer                                       (ICasProjectDatabase sourceDatabase,
                                                                                                 IList<DatabaseSection> sections)
        {
            m_SourceDatabase                                =  sourceDatabase;
            // ToList copies the caller's sections, so changing that list after StartTransfer does
            // not change which sections run.
            m_Sections                                      = sections.ToList();

            m_thrTransfer                                   = new Thread(transferThread);
            m_thrTransfer.Name                              = "DbTransferThread";
            // Returns straight away. Completion is known from the Completed status, and Result is
            // set just before it.
            m_thrTransfer.Start();                                               
        } // StartTransfer


        // raise functions
        //---------------------------------------------------------------------
        // raiseStatusChanged
        void                                raiseStatusChanged                                  (MtsOperationStatus status)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot turn the call into a null invocation. Every raise
            // method below uses the same pattern.
            OperationStatusHandler                      StatusChanged           = this.StatusChanged;
            if (StatusChanged != null)
                StatusChanged(this, status);
        } // raiseStatusChanged

        // raiseBeginTransferSection
        void                                raiseBeginTransferSection                           (DatabaseSection section, long totalItems)
        {
            TransferSectionChangedHandler               beginTransferSection    = this.BeginTransferSection;
            if (beginTransferSection != null)
                beginTransferSection(this, section, totalItems);
        } // raiseBeginTransferSection

        // raiseEndTransferSection
        void                                raiseEndTransferSection                             (DatabaseSection section, long totalItems)
        {
            TransferSectionChangedHandler               endTransferSection      = this.EndTransferSection;
            if (endTransferSection != null)
                endTransferSection(this, section, totalItems);
        } // raiseEndTransferSection

        // raiseTransferProgressChanged
        void                                raiseTransferProgressChanged                        (DatabaseSection section, long completedCount)
        {
            TransferProgressChangedHandler              transferProgressChanged = this.TransferProgressChanged;
            if (transferProgressChanged != null)
               transferProgressChanged(this, section, completedCount);
        } // raiseTransferProgressChanged

        // raiseErrorOccured
        void                                raiseErrorOccured                                   (Exception ex)
        {
            TransferErrorHandler                        errorOccured            = this.ErrorOccured;
            if (errorOccured != null)
                errorOccured(this, ex);
        } // raiseErrorOccured



        // transfer thread
        //---------------------------------------------------------------------
        void                                transferThread                                      ()
        {
            bool                                hasError                = false;
            Status                                  = MtsOperationStatus.Running;

            try
            {
                // Sections run in a fixed order, thumbnails first, whatever the order of the
                // caller's list. Section values other than these two are ignored.
                if (m_Sections.Contains(DatabaseSection.Thumbnails))
                    transferThumbnails();

                // A cancel during thumbnails skips storyboards. This return still runs finally, so
                // Result becomes Cancelled.
                if (m_CancelRequested)
                    return;

                if (m_Sections.Contains(DatabaseSection.Storyboards))
                    transferStoryboards();
            } // try
            catch (Exception ex)
            {
                // An exception from either section ends the run here, so a failure in thumbnails
                // means storyboards are not attempted.
                hasError                            = true;
                raiseErrorOccured(ex);
            } // catch
            finally
            {
                // Cancellation wins over failure: if Cancel was called and an exception also
                // occurred, Result is Cancelled. Failed needs an exception that escaped a section.
                // Per-item write errors never do, because ThumbWrite and StoryThumbnailWrite catch
                // their own and return false.
                if (m_CancelRequested)
                    Result                          = MtsOperationResult.Cancelled;
                else if (hasError)
                    Result                          = MtsOperationResult.Failed;
                else
                    Result                          = MtsOperationResult.Succeded;

                // Set last, so listeners woken by Completed already see the final Result.
                Status                              = MtsOperationStatus.Completed;
            } // finally
        } // transferThread


        // transferThumbnails
        //---------------------------------------------------------------------
        void                                transferThumbnails                                  ()
        {
            // The enumerator is requested before the try, so an exception here skips the finally
            // and no EndTransferSection is raised.
            IDbItemEnumerator<CasThumbnail>     thumbnailEnumerator     = m_SourceDatabase.GetThumbnailsEnumerator();
            ThumbnailDatabase                       destDatabase            = null;

            // Stays 0 if Open or Connect throws. The EndTransferSection raised from finally then
            // reports 0 items, with no BeginTransferSection before it.
            long                                totalCount              = 0;

            try
            {
                // open enumerator to source database
                thumbnailEnumerator.Open();

                // determine now many thumbnails are there to transfer
                totalCount                          = thumbnailEnumerator.TotalCount;

                // open connection to destination database
                destDatabase                        = new ThumbnailDatabase(m_DbSettings);
                // Connect creates the Thumbnails and Storyboards collections and the unique
                // ObjectID index if they are missing. Its exceptions propagate to transferThread's
                // catch.
                destDatabase.Connect();

                // raise BeginTransferSection event
                raiseBeginTransferSection(DatabaseSection.Thumbnails, totalCount);

                // iterate through each thumbnail
                for (long i = 0; i < totalCount; ++i)
                {
                    // Checked before each item, so a cancel takes effect after the current write.
                    // Finally still disposes both sides and raises EndTransferSection.
                    if (m_CancelRequested)
                        return;

                    // get next thumbnail
                    CasThumbnail                        thumbnail               = thumbnailEnumerator.GetNext();
                    // Ends the section without error when the source yields fewer items than
                    // TotalCount reported. Otherwise the item is written and progress reports i +
                    // 1 as the completed count, so three items give 1, 2, 3. A failed write is
                    // reported by ThumbWrite itself and the loop goes on.
                    if (thumbnail == null)  // this shouldn't happen, but -- just in case
                        return;

                    // write to new db
                    destDatabase.ThumbWrite(thumbnail.ObjectID, thumbnail);

                    // raise progress event
                    raiseTransferProgressChanged(DatabaseSection.Thumbnails, i + 1);
                } // iterate through each thumbnail
            } // try
            finally
            {
                // Both sides are released whether the loop finished, was cancelled or threw, and
                // only then is EndTransferSection raised.
                if (thumbnailEnumerator != null)
                    thumbnailEnumerator.Dispose();

                if (destDatabase != null)
                    destDatabase.Dispose();

                // Carries the total reported at the start, not the number of items actually
                // written.
                raiseEndTransferSection(DatabaseSection.Thumbnails, totalCount);
            } // finally
        } // transferThumbnails


        // transferStoryboards
        //---------------------------------------------------------------------
        void                                transferStoryboards                                 ()
        {
            // Works like transferThumbnails but uses the storyboard enumerator and
            // StoryThumbnailWrite, with the same cancellation, early-end and cleanup rules.
            IDbItemEnumerator<CasThumbnail>     storyboardEnumerator    = m_SourceDatabase.GetStoryboardThumbnailsEnumerator();
            ThumbnailDatabase                    destDatabase            = null;

            long                                totalCount              = 0;

            try
            {
                // open enumerator to source database
                storyboardEnumerator.Open();

                // determine now many thumbnails are there to transfer
                totalCount                          = storyboardEnumerator.TotalCount;

                // open connection to destination database
                destDatabase                        = new ThumbnailDatabase(m_DbSettings);
                destDatabase.Connect();

                // raise BeginTransferSection event
                raiseBeginTransferSection(DatabaseSection.Storyboards, totalCount);

                // iterate through each thumbnail
                for (long i = 0; i < totalCount; ++i)
                {
                    if (m_CancelRequested)
                        return;

                    // get next thumbnail
                    CasThumbnail                        thumbnail               = storyboardEnumerator.GetNext();
                    // StoryThumbnailWrite always inserts. A frame whose GUID is already an _id in
                    // Storyboards makes the insert fail; it reports that and returns false, and
                    // the loop moves on.
                    if (thumbnail == null)  // this shouldn't happen, but -- just in case
                        return;

                    // write to new db
                    destDatabase.StoryThumbnailWrite(thumbnail.ObjectID, thumbnail);

                    // raise progress event
                    raiseTransferProgressChanged(DatabaseSection.Storyboards, i + 1);
                } // iterate through each thumbnail
            } // try
            finally
            {
                if (storyboardEnumerator != null)
                    storyboardEnumerator.Dispose();

                if (destDatabase != null)
                    destDatabase.Dispose();

                raiseEndTransferSection(DatabaseSection.Storyboards, totalCount);
            } // finally
        } // transferStoryboards




    } // MongoDBDataTransferer




} // namespace MongoDB.DbTransfer
