/*
 * Writes prompter text as plain lines through a StreamWriter: the title, then blank lines, then
 * the content and the full text. In single-file mode StartDocumentWrite opens FilePath, every
 * WriteAsset appends to it with a starred separator, and EndDocumentWrite closes it, so the start
 * call must come first. With SeperateFiles set, the start and end calls do nothing, and WriteAsset
 * opens, fills and closes one file per asset.
 */
using System;
using System.IO;

using Elnenor.MAM;
using Elnenor.MAM.UI;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Playlist
{
    internal class MtsPrompterTextExporterTXT : PrompterTextExporter
    {
        /// <summary>
        /// Holds the open writer. In single-file mode this is the shared document file; otherwise
        /// it is the current asset's file, open only while WriteAsset runs.
        /// </summary>
        private StreamWriter m_FileWriter;

        #region Properties

        public override PrompterFileFormat FileFormat
        {
            get { return PrompterFileFormat.TXT; }
        }

        public override string FileExtension
        {
            get { return ".txt"; }
        }

        #endregion

        #region Public methods
        public override void Dispose()
        {
            if (IsDisposed)
                return;

            // Releases a writer that is still open, for example when EndDocumentWrite was never
            // reached.
            if (m_FileWriter != null)
            {
                m_FileWriter.Dispose();
                m_FileWriter = null;
            }

            base.Dispose();
            IsDisposed = true;
        }
        #endregion

        #region Protected methods
        protected override void StartDocumentWrite()
        {
            if (PrompterSettings.SeperateFiles)
                return;

            createWriter(FilePath);
        }

        protected override void EndDocumentWrite()
        {
            if (PrompterSettings.SeperateFiles)
                return;

            closeWriter();
        }

        protected override void WriteAsset(CasObject asset)
        {
            if (PrompterSettings.SeperateFiles)
            {
                //create asset specific writer
                string assetFilePath = GetFilePathForAsset(asset);
                createWriter(assetFilePath);
            }

            //write data to writer
            if (writeTitle(asset, m_FileWriter))
            {
                // WriteLine has already ended the title line, so this adds exactly
                // TitleContentDistance empty lines. With a distance of 2, the content starts on
                // the third line after the title.
                for (int i = 0; i < PrompterSettings.TitleContentDistance; i++)
                    m_FileWriter.WriteLine();
            }

            if (writeContent(asset, m_FileWriter))
            {
                m_FileWriter.WriteLine();
            }

            // The full text gets no trailing blank line, so in single-file mode the separator
            // follows on the very next line.
            writeFullText(asset, m_FileWriter);

            if (!PrompterSettings.SeperateFiles)
            {
                writeAssetSeperator(asset, m_FileWriter);
            }
            
            if (PrompterSettings.SeperateFiles)
            {
                closeWriter();
            }
        }
        #endregion

        #region Private methods
        private bool writeTitle(CasObject asset, StreamWriter writer)
        {
            string titleText = GetTitleText(asset);
            if (string.IsNullOrEmpty(titleText))
                return false;

            writer.WriteLine(titleText);
            return true;
        }

        private bool writeContent(CasObject asset, StreamWriter writer)
        {
            string contentText = GetContentText(asset);
            if (string.IsNullOrEmpty(contentText))
                return false;

            writer.WriteLine(contentText);
            return true;
        }

        private bool writeFullText(CasObject asset, StreamWriter writer)
        {
            string fullText = GetFullText(asset);
            if (string.IsNullOrEmpty(fullText))
                return false;

            writer.WriteLine(fullText);
            return true;
        }

        private void writeAssetSeperator(CasObject asset, StreamWriter writer)
        {
            writer.WriteLine("******************************");
        }
        #endregion

        #region Private Create-Close Methods
        private void createWriter(string filePath)
        {
            try
            {
                // Passing false overwrites any existing file. A failure to open is rethrown as an
                // IOException with the original as its inner exception.
                m_FileWriter = new StreamWriter(filePath, false, FileEncoding);
            }
            catch (Exception exc)
            {
                throw new IOException("Write to txt file failed. Exception:" + exc.Message
                    + ". Check inner exception.", exc);
            }
        }

        private void closeWriter()
        {
            // Requires an open writer. Setting the field to null afterwards lets Dispose skip a
            // writer that is already closed.
            m_FileWriter.Close();
            m_FileWriter.Dispose();
            m_FileWriter = null;
        }
        #endregion
    }
}
