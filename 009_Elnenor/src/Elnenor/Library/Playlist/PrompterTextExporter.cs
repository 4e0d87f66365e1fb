/*
 * Exports prompter text to files, taking assets either from a playlist or from a plain asset list,
 * with format-specific subclasses doing the writing. Either Export overload stores its inputs and
 * calls export. export runs PrepareForExport, which reads the settings from the prompter's
 * metadata, builds the asset list, picks the output folder and works out the single-file path. It
 * then calls StartDocumentWrite, WriteAsset for each asset and EndDocumentWrite, which subclasses
 * implement using GetTitleText, GetContentText, GetFullText and FilePath or GetFilePathForAsset.
 * Progress is reported through per-asset events and PercentChanged, and Cancel stops the loop
 * before the next asset.
 */
using Elnenor.MAM.Enums;
namespace Elnenor.Library.Playlist
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using Elnenor.Utility;

    /// <summary>
    /// Each Export call overwrites the instance fields below and every later step reads them, so
    /// one instance holds the state of one export at a time.
    /// </summary>
    public abstract class PrompterTextExporter : IDisposable
    {
        private MtsPlaylist m_Playlist;
        private CasObject m_Prompter;
        /// <summary>
        /// Working list built by PrepareAssets and cleared when export ends; m_OriginalAssets is
        /// the caller's list from the asset-list overload and is null for the playlist overload.
        /// </summary>
        private List<CasObject> m_Assets;
        private List<CasObject> m_OriginalAssets;
        private MLProject m_Project;
        private MtsPrompterSettings m_PrompterSettings;
        private string m_FileName;
        private string m_FilePath;
        private string m_PlaylistName;
        private string m_TargetFolder;
        /// <summary>
        /// Set to -1 in PrepareForExport so the first computed percentage always differs from it
        /// and raises PercentChanged.
        /// </summary>
        private int m_PercentCompleted;
        private bool m_IsDisposed;
        private bool m_IsCancelled;
        private RealizeTrackOption m_TracksToRealize;
        /// <summary>
        /// Created on the first RTF conversion, reused for later ones and released by Dispose.
        /// </summary>
        private RichTextBox m_HelperRtfControl;
        private Encoding m_FileEncoding;

        public event EventHandler AssetExportStarting;
        public event EventHandler AssetExportCompleted;
        public event EventHandler PercentChanged;

        public MtsOperationResult Export(MtsPlaylist playlist, RealizeTrackOption tracks, CasObject prompter, string fileName, Encoding enc)
        {
            // A null encoding falls back to Encoding.GetEncoding(0).
            m_FileEncoding = enc != null ? enc : Encoding.GetEncoding(0);
            m_Playlist = playlist;
            m_Prompter = prompter;
            m_FileName = fileName;
            m_PlaylistName = playlist.ObjectName;
            m_TracksToRealize = tracks;
            // Nulling the other source tells PrepareAssets which one to use: m_OriginalAssets
            // here, m_Playlist in the other overload.
            m_OriginalAssets = null;
            return this.export();
        }

        public MtsOperationResult Export(List<CasObject> assetList, CasObject prompter, string playlistName, string fileName, Encoding enc)
        {
            m_FileEncoding = enc != null ? enc : Encoding.GetEncoding(0);
            m_OriginalAssets = assetList;
            m_Prompter = prompter;
            m_PlaylistName = playlistName;
            m_FileName = fileName;
            m_Playlist = null;
            return this.export();
        }

        /// <summary>
        /// Only sets a flag. export checks it before each asset, so the asset being written
        /// finishes, EndDocumentWrite still runs and the result is Cancelled.
        /// </summary>
        public void Cancel() => 
            this.IsCancelled = true;

        /// <summary>
        /// Order matters. The project must be set before ReadPrompterSettings resolves fields
        /// through its database, and the settings must exist before PrepareTarget picks the folder.
        /// TargetFolder must be set before ConstructSingleFilePath combines it into FilePath.
        /// Missing settings or a failed folder creation throw out of Export instead of returning a
        /// result.
        /// </summary>
        protected void PrepareForExport()
        {
            m_Project = m_Prompter.OwnerProject;
            m_PercentCompleted = -1;
            this.IsCancelled = false;
            this.ReadPrompterSettings();
            PrepareAssets();
            PrepareTarget();
            // With separate files the caller's file name is dropped and FilePath stays unset;
            // subclasses get one path per asset from GetFilePathForAsset.
            if (m_PrompterSettings.SeperateFiles)
            {
                m_FileName = null;
            }
            else
            {
                this.ConstructSingleFilePath();
            }
        }

        /// <summary>
        /// Throws MissingSettingException when the output folder is empty or when none of the
        /// title, content and full-text fields is configured. A field tag of zero or less leaves
        /// that field null, and getFieldValue then yields null for it.
        /// </summary>
        protected void ReadPrompterSettings()
        {
            m_PrompterSettings = new MtsPrompterSettings();
            m_PrompterSettings.ComputerAddress = m_Prompter.Metadata.GetString(3417);
            m_PrompterSettings.OutputFolder = m_Prompter.Metadata.GetString(3601);
            if (string.IsNullOrEmpty(m_PrompterSettings.OutputFolder))
            {
                throw new MissingSettingException("'Output Folder' setting is empty.");
            }
            m_PrompterSettings.CreateFolderForPlaylist = m_Prompter.Metadata.GetBool(3603);
            m_PrompterSettings.SeperateFiles = m_Prompter.Metadata.GetBool(3604);
            m_PrompterSettings.TitleContentDistance = m_Prompter.Metadata.GetInt(3607);
            int tagValue = m_Prompter.Metadata.GetInt(3609);
            if (tagValue > 0)
            {
                m_PrompterSettings.TitleField = m_Project.Database.FieldGet(tagValue);
            }
            tagValue = m_Prompter.Metadata.GetInt(3610);
            if (tagValue > 0)
            {
                m_PrompterSettings.ContentField = m_Project.Database.FieldGet(tagValue);
            }
            tagValue = m_Prompter.Metadata.GetInt(3611);
            if (tagValue > 0)
            {
                m_PrompterSettings.FullTextField = m_Project.Database.FieldGet(tagValue);
            }
            if (((m_PrompterSettings.TitleField == null) && (m_PrompterSettings.ContentField == null)) && (m_PrompterSettings.FullTextField == null))
            {
                throw new MissingSettingException("None of the promter fields is set.");
            }
            // The formatting template is loaded only for separate files, where GetFilePathForAsset
            // uses it to name each file; with empty template data FormattingInfo stays null.
            if (m_PrompterSettings.SeperateFiles)
            {
                string data = m_Prompter.Metadata.GetString(3605);
                if (!string.IsNullOrEmpty(data))
                {
                    m_PrompterSettings.FormattingInfo = new Elnenor.Library.Formatting.MtsFormattingTemplate();
                    m_PrompterSettings.FormattingInfo.LoadFromXML(data, m_Project);
                }
            }
        }

        protected void PrepareAssets()
        {
            // A new list on every export, so the caller's list is copied and the Clear at the end
            // of export never touches it.
            m_Assets = new List<CasObject>();
            if (m_Playlist == null)
            {
                m_Assets.AddRange(m_OriginalAssets);
            }
            else
            {
                // The playlist is filled before its tracks are read. Video assets come before
                // audio assets, and the audio track is included only when the flags request it and
                // the playlist has it enabled.
                MtsPlaylistHelper.FillPlaylist(m_Playlist, true);
                if ((m_TracksToRealize & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack)
                {
                    m_Playlist.GetTrackAssets(m_Assets, m_Playlist.VideoTrack);
                }
                if (m_Playlist.AudioTrackEnabled && ((m_TracksToRealize & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack))
                {
                    m_Playlist.GetTrackAssets(m_Assets, m_Playlist.AudioTrack);
                }
            }
        }

        protected void PrepareTarget()
        {
            // Without a per-playlist folder, files go straight into the output folder and nothing
            // is created.
            if (!this.PrompterSettings.CreateFolderForPlaylist)
            {
                m_TargetFolder = this.PrompterSettings.OutputFolder;
            }
            else
            {
                // An empty playlist name becomes a name built from the current date and time, with
                // invalid characters replaced by '_'.
                if (string.IsNullOrEmpty(m_PlaylistName))
                {
                    m_PlaylistName = MtsFileHelper.ReplaceInvalidChars("Unknown Playlist " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), '_');
                }
                m_TargetFolder = System.IO.Path.Combine(this.PrompterSettings.OutputFolder, m_PlaylistName);
                // An existing folder is never reused. If 'News' exists under the output folder,
                // the loop tries 'News 1', 'News 2' and so on until a name is free, and the
                // playlist name takes the same suffix.
                if (System.IO.Directory.Exists(m_TargetFolder))
                {
                    int index = 0;
                    do
                    {
                        index++;
                        m_TargetFolder = System.IO.Path.Combine(this.PrompterSettings.OutputFolder, m_PlaylistName + " " + index);
                    }
                    while (System.IO.Directory.Exists(m_TargetFolder));
                    m_PlaylistName = m_PlaylistName + " " + index;
                }
                try
                {
                    System.IO.Directory.CreateDirectory(m_TargetFolder);
                }
                catch (Exception e)
                {
                    // The wrapping exception carries the folder path and keeps the original as its
                    // inner exception.
                    throw new Exception("Cannot create output folder. Folder path='" + m_TargetFolder + "' Exception:" + e.Message, e);
                }
            }
        }

        /// <summary>
        /// Runs only when separate files are off. Without a caller name it builds 'Prompter_Text_'
        /// plus the current date and time, turning the culture's date and time separators (for
        /// example '/' and ':') into '_'. A caller name gets FileExtension only if it has no
        /// extension. A rooted name is used as the full path, and any other name lands in
        /// TargetFolder.
        /// </summary>
        protected void ConstructSingleFilePath()
        {
            if (string.IsNullOrEmpty(m_FileName))
            {
                m_FileName = "Prompter_Text_";
                m_FileName = m_FileName + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
                m_FileName = m_FileName.Replace(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator, "_");
                m_FileName = m_FileName.Replace(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator, "_");
                m_FileName = m_FileName + FileExtension;
                m_FilePath = System.IO.Path.Combine(TargetFolder, m_FileName);
            }
            else
            {
                if (!System.IO.Path.HasExtension(m_FileName))
                {
                    m_FileName = m_FileName + FileExtension;
                }
                if (System.IO.Path.IsPathRooted(m_FileName))
                {
                    m_FilePath = m_FileName;
                }
                else
                {
                    m_FilePath = System.IO.Path.Combine(TargetFolder, m_FileName);
                }
            }
        }

        /// <summary>
        /// The name comes from the formatting template when it yields text, otherwise from the
        /// asset's object name. Invalid characters become '_', and FileExtension is then appended.
        /// </summary>
        protected string GetFilePathForAsset(CasObject asset)
        {
            string fileName = PrompterSettings.FormattingInfo != null ? PrompterSettings.FormattingInfo.GenerateDataString(asset) : null;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = asset.ObjectName;
            }
            if (!MtsFileHelper.IsValidFileName(fileName))
            {
                fileName = MtsFileHelper.ReplaceInvalidChars(fileName, '_');
            }
            fileName = fileName + FileExtension;
            return System.IO.Path.Combine(TargetFolder, fileName);
        }

        /// <summary>
        /// The three text getters return null when their field is not configured or the asset holds
        /// no value for it.
        /// </summary>
        protected string GetTitleText(CasObject asset) => 
            this.getFieldValue(PrompterSettings.TitleField, asset);

        protected string GetContentText(CasObject asset) => 
            this.getFieldValue(PrompterSettings.ContentField, asset);

        protected string GetFullText(CasObject asset) => 
            this.getFieldValue(PrompterSettings.FullTextField, asset);

        protected void OnAssetExportStarting(CasObject asset)
        {
            if (this.AssetExportStarting != null)
            {
                this.AssetExportStarting(this, new AssetExportEventArgs(asset));
            }
        }

        protected void OnAssetExportCompleted(CasObject asset)
        {
            if (this.AssetExportCompleted != null)
            {
                this.AssetExportCompleted(this, new AssetExportEventArgs(asset));
            }
        }

        protected void OnPercentChanged()
        {
            if (this.PercentChanged != null)
            {
                this.PercentChanged(this, EventArgs.Empty);
            }
        }

        private MtsOperationResult export()
        {
            this.PrepareForExport();
            if (m_IsCancelled)
            {
                return MtsOperationResult.Cancelled;
            }
            StartDocumentWrite();
            for (int index = 0; index < m_Assets.Count; index++)
            {
                if (m_IsCancelled)
                {
                    break;
                }
                CasObject asset = m_Assets[index];
                this.OnAssetExportStarting(asset);
                WriteAsset(asset);
                this.OnAssetExportCompleted(asset);
                // With 3 assets the percentage goes 33, 66, 100, since the int cast truncates.
                // With 200 assets the first asset gives 0, which still differs from -1 and fires
                // PercentChanged; an asset that repeats the previous value raises nothing.
                int percent = (int) ((((double) (index + 1)) / ((double) m_Assets.Count)) * 100.0);
                if (percent != m_PercentCompleted)
                {
                    this.PercentCompleted = percent;
                }
            }
            this.EndDocumentWrite();
            // After this, TotalAssets reports 0 instead of the -1 it gives before any export.
            m_Assets.Clear();
            return m_IsCancelled ? MtsOperationResult.Cancelled : MtsOperationResult.Succeded;
        }

        private string getFieldValue(CasField field, CasObject asset)
        {
            if (field == null)
            {
                return null;
            }
            object fieldValue = asset.Metadata.GetObject(field.ID);
            if (fieldValue == null)
            {
                return null;
            }
            // RTF values are converted to plain text; every other field type is returned through
            // ToString.
            if (field.Type == Library.Enums.CasFieldType.RTF)
            {
                return this.convertRTF_ToText(fieldValue.ToString());
            }
            return fieldValue.ToString();
        }

        /// <summary>
        /// Parses RTF with one hidden RichTextBox and reads back its Text. Clear runs first, so
        /// when setting Rtf throws (the exception is swallowed) the result is the cleared control's
        /// text and not the previous asset's.
        /// </summary>
        private string convertRTF_ToText(string rtfText)
        {
            if (string.IsNullOrEmpty(rtfText))
            {
                return rtfText;
            }
            if (m_HelperRtfControl == null)
            {
                m_HelperRtfControl = new RichTextBox();
            }
            m_HelperRtfControl.Clear();
            try
            {
                m_HelperRtfControl.Rtf = rtfText;
            }
            catch
            {
            }
            return m_HelperRtfControl.Text;
        }

        /// <summary>
        /// A negative metadata value keeps TXT, and any other value is cast to PrompterFileFormat.
        /// The overload below returns null for values other than TXT, RTF and XML.
        /// </summary>
        public static PrompterTextExporter CreateExporter(CasObject promter)
        {
            PrompterFileFormat txt = PrompterFileFormat.TXT;
            int data = promter.Metadata.GetInt(3606);
            if (data >= 0)
            {
                txt = (PrompterFileFormat) data;
            }
            return CreateExporter(txt);
        }

        public static PrompterTextExporter CreateExporter(PrompterFileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case PrompterFileFormat.TXT:
                    return new MtsPrompterTextExporterTXT();

                case PrompterFileFormat.RTF:
                    return new MtsPrompterTextExporterRTF();

                case PrompterFileFormat.XML:
                    return new MtsPrompterTextExporterXML();
            }
            return null;
        }

        /// <summary>
        /// Releases only the helper RichTextBox; virtual so subclasses can add their own cleanup.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_HelperRtfControl != null)
            {
                m_HelperRtfControl.Dispose();
                m_HelperRtfControl = null;
            }
        }

        protected abstract void StartDocumentWrite();
        protected abstract void EndDocumentWrite();
        protected abstract void WriteAsset(CasObject asset);

        public abstract PrompterFileFormat FileFormat { get; }

        public abstract string FileExtension { get; }

        protected MtsPlaylist Playlist =>
            m_Playlist;

        protected CasObject Prompter =>
            m_Prompter;

        /// <summary>
        /// Returns -1 until an export has built the asset list.
        /// </summary>
        public int TotalAssets
        {
            get
            {
                if (m_Assets != null)
                {
                    return m_Assets.Count;
                }
                return -1;
            }
        }

        public int PercentCompleted
        {
            get => 
                this.m_PercentCompleted;
            // Private so that only export updates it; each assignment raises PercentChanged.
            private set
            {
                this.m_PercentCompleted = value;
                this.OnPercentChanged();
            }
        }

        protected MtsPrompterSettings PrompterSettings =>
            m_PrompterSettings;

        private string FileName =>
            m_FileName;

        protected string FilePath =>
            m_FilePath;

        protected string TargetFolder =>
            m_TargetFolder;

        public Encoding FileEncoding =>
            m_FileEncoding;

        public bool IsDisposed
        {
            get => 
                this.m_IsDisposed;
            protected set
            {
                this.m_IsDisposed = value;
            }
        }

        protected bool IsCancelled
        {
            get => 
                this.m_IsCancelled;
            // Changed only by Cancel and by PrepareForExport, which resets it to false at the
            // start of each export.
            private set
            {
                if (value != this.m_IsCancelled)
                {
                    this.m_IsCancelled = value;
                }
            }
        }

        /// <summary>
        /// Filled once per export by ReadPrompterSettings. Each field reference is null when its
        /// tag is not positive, and FormattingInfo is set only for separate files with template
        /// data.
        /// </summary>
        protected class MtsPrompterSettings
        {
            public string ComputerAddress;
            public string OutputFolder;
            public bool CreateFolderForPlaylist;
            public bool SeperateFiles;
            public Elnenor.Library.Formatting.MtsFormattingTemplate FormattingInfo;
            public int TitleContentDistance;
            public CasField TitleField;
            public CasField ContentField;
            public CasField FullTextField;
        }

        /// <summary>
        /// Sent with AssetExportStarting and AssetExportCompleted to identify the asset being
        /// written.
        /// </summary>
        public class AssetExportEventArgs : EventArgs
        {
            private CasObject m_Asset;

            public AssetExportEventArgs(CasObject asset)
            {
                this.m_Asset = asset;
            }

            public CasObject Asset =>
                this.m_Asset;
        }
    }
}
