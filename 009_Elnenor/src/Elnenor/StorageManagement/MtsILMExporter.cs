/*
 * Exports a rule's eligible assets to the rule's target folder plus a sub-path. It also records on
 * each exported asset that the rule was applied. The constructor copies the rule's export
 * parameters and naming format. Export fills in a default naming format, then the private export
 * runs in two passes. The first pass reloads each listed object from the project database and
 * keeps only assets the rule has not yet been applied to. The second pass writes the source file,
 * proxy, storyboard and metadata for each kept asset according to the base class's Can* flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using System.IO;
using PridaRex.Classes.Utilities;

namespace Elnenor.StorageManagement
{
    /// <summary>
    /// Exports the files, <see cref="Storyboard"/>s and <see cref="Metadata"/>s of a given <see cref="CollectionBase"/> of assets to a given directory.
    /// </summary>
    public class MtsILMExporter : MtsBaseExporter
    {
        #region Properties
        public MLProject OwnerProject { get; set; }
        public CasObjectCollection ObjectList { get; set; }
        public MtsILMExportParams ILMParam { get; set; }
        public MtsILMRule Rule { get; set; }
        public string SubPath { get; set; }
        #endregion

        #region Constructors
        public MtsILMExporter(MLProject project, CasObjectCollection objList, MtsILMRule rule, string subPath)
        {
            this.OwnerProject = project;
            this.ObjectList = objList;
            this.Rule = rule;
            this.ILMParam = rule.ExportParams;
            // m_TargetFolder belongs to the base class; export later normalises it and appends
            // SubPath to build the output folder.
            this.m_TargetFolder = rule.ExportParams.Target;
            this.SubPath = subPath;

            this.CustomNameFormatter = new MtsCustomNameFormatter();
            // An empty format here is replaced in Export with the database default, so a rule
            // without a formatter still names its files.
            this.CustomNameFormatter.NamingFormat = rule.ExportParams.NameFormatter;
        }
        #endregion
       

        public override void Export()
        {
            if (string.IsNullOrEmpty(CustomNameFormatter.NamingFormat))
            { CustomNameFormatter.NamingFormat = MtsCustomNameFormatter.GetDefaultNamingFormat(this.OwnerProject.Database); }
            export();
        }
        
        private void export()
        {
            Storage.Fix(this.Rule.ExportParams.Target);
            m_TargetFolder = Storage.FixEndString(m_TargetFolder);
            string exportPath = Storage.Fix(m_TargetFolder + this.SubPath);

            Storage.MakeFolder(exportPath);
            
            List<CasObject> exportObjectCollection = new List<CasObject>();

            for (int i = 0; i < ObjectList.Count; i++)
            {
                CasObject ca = this.ObjectList[i];
                // The list entry is replaced by a fresh copy loaded by ObjectID, so the metadata
                // loaded next is current before the applied-rule check reads it.
                ca = this.OwnerProject.Database.ObjectGet(ca.ObjectID);
                ca.LoadMetadata();

                //if rule applied before then it will be eligible for deletion
                if (MtsILManager.CheckedAppliedBefore(ca, this.Rule))
                {
                    continue;
                }

                if (ca.ObjectType == CasObjectType.Asset)
                {
                    exportObjectCollection.Add(ca);
                }
            }

            // Both maps are built up front over the whole asset set, so names can be grouped
            // across assets; an asset missing from a map is skipped for that format by the
            // ContainsKey checks below.
            Dictionary<CasObject, string> sourceFilePaths = buildGroupedFileNames(exportPath, exportObjectCollection, getSourceFilePath, string.Empty, "{0} ({1})");
            Dictionary<CasObject, string> proxyFilePaths = buildGroupedFileNames(exportPath, exportObjectCollection, getProxyFileName, "_Proxy", "{0}({1})");

            for (int i = 0; i < exportObjectCollection.Count; i++)
            {
                if (Canceled)
                {
                    // Cancelling stops before the next asset; assets already processed keep their
                    // exported files and applied-rule marks.
                    return;
                }

                CasObject ca = exportObjectCollection[i];
                
                bool isSrcOK = false;
                bool isProxyOK = false;
                
                string sourceFileName = null;
                string exportedSourceFileName = null;
                if (CanExportFile && sourceFilePaths.ContainsKey(ca))
                {
                    sourceFileName = sourceFilePaths[ca];
                    CasTrimParamater trimParam = CasTrimParamater.CreateFromAsset(ca, ILMParam.Trim, true);
                    if (ILMParam.AddCDNMetadata)
                    {
                        // When CDN metadata is on, item 2553 is saved as 2 before the copy starts
                        // and overwritten with 3 or 1 after it.
                        ca.Metadata.AddItem(2553, 2);
                        ca.Metadata.Save(false);
                    }
                    // exportFile takes the name by ref and may change it; the returned name
                    // decides where the proxy, storyboard and metadata go.
                    isSrcOK = exportFile(ca, ref sourceFileName, trimParam);
                    if (isSrcOK && !string.IsNullOrEmpty(sourceFileName))
                    {
                        exportedSourceFileName = sourceFileName;
                        // exportPath is declared outside the loop, so this folder stays in use for
                        // later assets until another source export succeeds.
                        exportPath = Path.GetDirectoryName(sourceFileName);
						exportPath = Storage.Fix(exportPath);
					}
                }

                if (CanExportProxy && proxyFilePaths.ContainsKey(ca))
                {
                    CasTrimParamater trimParam = CasTrimParamater.CreateFromAsset(ca, ILMParam.Trim, false);
                    string proxyFileName = proxyFilePaths[ca];
                    if (!string.IsNullOrEmpty(sourceFileName))
                    {
                        // When a source name exists, the proxy keeps its own file name but moves
                        // into the source file's folder, so both copies sit together.
                        proxyFileName = Path.GetDirectoryName(sourceFileName) + "\\" + Path.GetFileName(proxyFileName);
                        proxyFileName = Storage.Fix(proxyFileName);
                    }
                    isProxyOK = exportProxy(ca, proxyFileName, trimParam);
                }

                if (CanExportStoryBoard)
                {
                    exportStoryBoard(ca, exportPath);
                }

                if (CanExportMetadata)
                {
                    exportMetadata(ca, exportPath);
                }

                // just mark those which are successfully exported at least one format or nothing will export
                // do not mark when export failed
                if ((!CanExportFile || isSrcOK) && (isSrcOK || isProxyOK))
                {
                    // With CanExportFile on, only a successful source export marks the asset,
                    // whatever the proxy result. With it off, a successful proxy is needed. For
                    // example, source off and proxy true gives (true) && (true).
                    MtsILManager.AddAppliedRule(ca, this.Rule.GUID, this.Rule.Name);
                }

                if (ILMParam.AddCDNMetadata)
                {
                    if (isSrcOK)
                    {
                        UriBuilder b = new UriBuilder(exportedSourceFileName);
                        // UriBuilder turns the exported local file name into a URI, and its Path
                        // part is stored as item 2551.
                        ca.Metadata.AddItem(2551, b.Path);
                        ca.Metadata.AddItem(2553, 3);
                        ca.Metadata.Save(false);
                    }
                    else
                    {
                        ca.Metadata.AddItem(2553, 1);
                        ca.Metadata.Save(false);
                    }
                }
                // Each exported asset's reloaded copy is disposed after its metadata is saved.
                ca.Dispose();
            }
            return;
        }
    }

    /// <summary>
    /// Parameters child class, for <see cref="MtsILMExporter"/> class.
    /// </summary>
    [Serializable]
    public class MtsILMExportParams
    {
        public string NameFormatter { get; set; }
        public bool IsNameFormatterActive { get; set; }
        public string FolderFormatter { get; set; }
        public bool FolderAsBinStructure { get; set; }
        /// <summary>
        /// Target folder of export operation.
        /// </summary>
        public string Target { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool AddCDNMetadata { get; set; }
        /// <summary>
        /// Export original asset formats.
        /// </summary>
        public bool ExportSource { get; set; }
        /// <summary>
        /// Export proxy asset formats.
        /// </summary>
        public bool ExportProxy { get; set; }
        /// <summary>
        /// Export metadatas.
        /// </summary>
        public bool ExportMetadata { get; set; }
        /// <summary>
        /// Export storyboard metadatas.
        /// </summary>
        public bool ExportStoryboard { get; set; }
        /// <summary>
        /// Passed to CasTrimParamater.CreateFromAsset with true for the source file and false for
        /// the proxy.
        /// </summary>
        public MtsTrimMode Trim { get; set; }
    }
}
