/*
 * Imports parts of one project into another. ImportProjectParams carries the chosen sections as
 * flags, the source path and projects, and a progress object. CreateImporter reads the source
 * project's version and picks an importer for it. StartTransfer then runs PrepareForImport and
 * each selected section in a fixed order, checking for cancellation before each one and updating
 * status and progress. In this base class each section method does nothing and returns false, so a
 * version-specific subclass must override them to do the work.
 */
using System;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    public class ImportProjectParams
    {
        /// <summary>
        /// Flags value: a section counts as selected only when all of that section's bits are set
        /// here.
        /// </summary>
        public ImportableProjectSections ImportSections;
        public string SourceProjectPath;
        public MLProject SourceProject;
        public MLProject TargetProject;
        public MtsProgressArg Progress;

        #region publicFunctions
        /// <summary>
        /// How many sections ar selected to import. (for progressbar)
        /// </summary>
        /// <returns></returns>
        public int GetSelectedSectionCount()
        {
            // Tests nine sections one by one and adds one for each whose bits are all present, so
            // the result is always between 0 and 9; the tests follow the same order as
            // StartTransfer.
            int counter = 0;
            if ((this.ImportSections & ImportableProjectSections.UsersAndGroups) == ImportableProjectSections.UsersAndGroups)
                counter++;
            if ((this.ImportSections & ImportableProjectSections.Fields) == ImportableProjectSections.Fields )
                counter++;
            if((this.ImportSections & ImportableProjectSections.Categories) == ImportableProjectSections.Categories )
                counter ++;
            if ((this.ImportSections & ImportableProjectSections.SearchCriteriaFields) == ImportableProjectSections.SearchCriteriaFields)
                counter++;
            if ((this.ImportSections & ImportableProjectSections.FieldViewerProperties) == ImportableProjectSections.FieldViewerProperties)
                counter++;
            if ((this.ImportSections & ImportableProjectSections.SupportedFiles) == ImportableProjectSections.SupportedFiles)
                counter++;
            if ((this.ImportSections & ImportableProjectSections.Properties) == ImportableProjectSections.Properties)
                counter++;
            if ((this.ImportSections & ImportableProjectSections.TranscodeProfiles) == ImportableProjectSections.TranscodeProfiles)
                counter++;
            if ((this.ImportSections & ImportableProjectSections.ProjectItems) == ImportableProjectSections.ProjectItems)
                counter++;
            return counter;
        }

        /// <summary>
        /// Checks if Section parameter is selected or not.
        /// </summary>
        /// <param name="sect"></param>
        /// <returns></returns>
        public bool IsSectionSelected(ImportableProjectSections sect)
        {
            // A sect made of several flags returns true only if every one of them is set; a sect
            // of zero always returns true, since x & 0 == 0.
            return ((this.ImportSections & sect) == sect);
        }

        #endregion
    }

    public class MtsProjectImporter : IDisposable
    {
        public event EventHandler Finished;

        #region ///privateVars///


        /// <summary>
        /// Holds the settings and progress object that every transfer stage reads; it is set only
        /// by the constructor.
        /// </summary>
        protected ImportProjectParams m_ImportParameters;

        #endregion ///privateVaRs///

        #region ///constructors///

        /// <summary>
        /// Protected, so instances come from CreateImporter or from a subclass constructor.
        /// </summary>
        protected MtsProjectImporter(ImportProjectParams importParams)
        {
            this.m_ImportParameters = importParams;
        }

        #endregion ///constructors///

        #region ///publicProperties///
        #endregion ///publicProperties///

        #region ///publicMethods///


        /// <summary>
        /// Creates the importer for source project version.
        /// </summary>
        /// <param name="importParams"></param>
        /// <returns></returns>
        public static MtsProjectImporter CreateImporter(ImportProjectParams importParams)
        {
            // A null or empty version string stops the import here with a null result.
            string sourceVersion = MLProject.GetProjectVersion(importParams.SourceProjectPath);
            if (string.IsNullOrEmpty(sourceVersion))
            {
                return null;
            }
            MtsProjectImporter importer = null;
            // The choice rests on the first character only: "2…" gives the 2-to-3 importer and
            // "3…" the 3-to-3 one; any other version also returns null, so callers must check the
            // result for null.
            if (sourceVersion.StartsWith("2"))
            {
                importer = new MtsProjectImporter2To3(importParams);
            }
            else if (sourceVersion.StartsWith("3"))
            {
                importer = new MtsProjectImporter3To3(importParams);
            }
            return importer;
        }

        public void StartTransfer()
        {
            // Runs before any cancellation check, so preparation happens even if the user has
            // already cancelled.
            PrepareForImport();
            // The return values of the Transfer methods are ignored, so a stage that returns false
            // does not stop the later ones.
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.UsersAndGroups) == ImportableProjectSections.UsersAndGroups)
            {
                // Throws if the user has cancelled. Stages already done stay done, the rest are
                // skipped, and Finish and Finished are never reached.
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingUsersAndGroups;
                TransferUsersAndGroups();
                // Each completed stage except the items stage advances progress by 10; the items
                // stage gets no fixed step here.
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.Fields) == ImportableProjectSections.Fields)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingFields;
                TransferFields();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.Categories) == ImportableProjectSections.Categories)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingCategories;
                TransferCategories();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.SearchCriteriaFields) == ImportableProjectSections.SearchCriteriaFields)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingSearchCriteria;
                TransferSearchCriterias();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.FieldViewerProperties) == ImportableProjectSections.FieldViewerProperties)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingFieldViewer;
                TransferFieldViewerProperties();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.SupportedFiles) == ImportableProjectSections.SupportedFiles)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingExtensions;
                TransferSupportedFiles();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.Properties) == ImportableProjectSections.Properties)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingProjectProperties;
                TransferProjectProperties();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.TranscodeProfiles) == ImportableProjectSections.TranscodeProfiles)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingTranscodeProfiles;
                TransferTranscodeProfiles();
                m_ImportParameters.Progress.Progress(10);
            }
            if ((this.m_ImportParameters.ImportSections & ImportableProjectSections.ProjectItems) == ImportableProjectSections.ProjectItems)
            {
                this.CheckCancelStatus();
                this.m_ImportParameters.Progress.Status = InfoMessage.ImportingItems;
                this.TransferProjectItems();
            }
            // Reached only when no stage threw, so Finish and the Finished event mark a full run.
            this.m_ImportParameters.Progress.Finish();
            if (Finished != null)
            {
                // Raised on the thread that called StartTransfer.
                Finished(this, EventArgs.Empty);
            }
        }

        protected void CheckCancelStatus()
        {
            if (this.m_ImportParameters.Progress.IsCancelled)
            {
                // Callers of StartTransfer must catch this to tell a cancelled run from a failed
                // one.
                throw new OperationCanceledException("Operation cancelled by the user.");
            }
        }
        public void Cancel()
        {
            // Only marks the progress object as cancelled; the import stops at the next
            // CheckCancelStatus, between stages, and a running stage is not cut short here.
            this.m_ImportParameters.Progress.Cancel();
        }
        #endregion ///publicMethods///

        #region ///protectedMethods///
        
        /// <summary>
        /// Override point that runs once before any section is transferred.
        /// </summary>
        protected virtual void PrepareForImport()
        {
            //NOTHING Done Here.
        }
        protected virtual bool TransferUsersAndGroups()
        {
            // The base version does no work; StartTransfer does not read the result.
            return false;
        }
        protected virtual bool TransferFields()
        {
            return false;
        }
        protected virtual bool TransferSearchCriterias()
        {
            return false;
        }
        protected virtual bool TransferFieldViewerProperties()
        {
            return false;
        }
        protected virtual bool TransferCategories()
        {
            return false;
        }
        protected virtual bool TransferSupportedFiles()
        {
            return false;
        }
        protected virtual bool TransferProjectProperties()
        {
            return false;
        }
        protected virtual bool TransferProjectItems()
        {
            return false;
        }
        protected virtual bool TransferTranscodeProfiles()
        {
            return false;
        }

       
        #endregion ///protectedMethods///

        #region IDisposable Members
        /// <summary>
        /// The base importer holds nothing to release; subclasses may override.
        /// </summary>
        public virtual void Dispose()
        {
            
        }
        #endregion
    }
}
