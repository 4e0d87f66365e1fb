/*
 * Builds prompter text as RTF. Each asset's title, content and full text are appended to an
 * in-memory RichTextBox, each part in its own font, and the control's Rtf markup is then saved to
 * disk. StartDocumentWrite creates the control, which WriteAsset needs, and EndDocumentWrite
 * disposes it. With SeperateFiles set, each asset is saved to its own file as soon as it is
 * filled, and the control is cleared. Otherwise all assets accumulate, separated by a dashed line,
 * and one file is written at the end.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Elnenor.MAM;

namespace Elnenor.Library.Playlist
{
    internal class MtsPrompterTextExporterRTF : PrompterTextExporter
    {
        /// <summary>
        /// Created by StartDocumentWrite and set back to null by EndDocumentWrite or Dispose. It is
        /// used only to build RTF markup and is never shown.
        /// </summary>
        private RichTextBox m_RtfControl;
        /// <summary>
        /// The three fonts are created once in the constructor, outlive every document and are
        /// disposed only in Dispose.
        /// </summary>
        private Font m_TitleFont;
        private Font m_ContentFont;
        private Font m_FullTextFont;

        public MtsPrompterTextExporterRTF()
        {
            m_TitleFont = new Font("Arial", 12, FontStyle.Bold);
            m_ContentFont = new Font("Arial", 10);
            m_FullTextFont = new Font("Arial", 10);
        }

        #region Properties

        public override PrompterFileFormat FileFormat
        {
            get { return PrompterFileFormat.RTF; }
        }

        public override string FileExtension
        {
            get { return ".rtf"; }
        }
        #endregion

        #region Public methods
        public override void Dispose()
        {
            if (IsDisposed)
                return;

            if (m_RtfControl != null)
            {
                m_RtfControl.Dispose();
                m_RtfControl = null;
            }

            m_TitleFont.Dispose();
            m_ContentFont.Dispose();
            m_FullTextFont.Dispose();

            base.Dispose();
            IsDisposed = true;
        }
        #endregion

        #region Protected methods
        protected override void StartDocumentWrite()
        {
            m_RtfControl = new RichTextBox();
        }

        /// <summary>
        /// In single-file mode this is the only point where the accumulated text reaches disk. In
        /// separate-file mode WriteAsset has already written every asset.
        /// </summary>
        protected override void EndDocumentWrite()
        {
            if (!PrompterSettings.SeperateFiles)
            {
                writeRtfToFile(FilePath);
            }

            m_RtfControl.Dispose();
            m_RtfControl = null;
        }

        protected override void WriteAsset(CasObject asset)
        {
            fillRtf(asset);

            if (PrompterSettings.SeperateFiles)
            {
                string path = GetFilePathForAsset(asset);
                writeRtfToFile(path);
            }
        }
        #endregion

        #region Private methods
        private void fillRtf(CasObject asset)
        {
            if (writeTitle(asset))
            {
                // The title is appended without a line break, so the first break ends the title
                // line and the rest leave TitleContentDistance empty lines. With a distance of 2,
                // three breaks are appended.
                for (int i = 0; i <= PrompterSettings.TitleContentDistance; i++)
                    m_RtfControl.AppendText("\r\n");
            }

            if (writeContent(asset))
            {
                m_RtfControl.AppendText("\r\n");
            }

            if (writeFullText(asset))
            {
                m_RtfControl.AppendText("\r\n");
            }

            if (!PrompterSettings.SeperateFiles)
            {
                writeAssetSeperator(asset);
            }
        }

        private void writeRtfToFile(string filePath)
        {
            StreamWriter writer = null;
            try
            {
                // The target file is overwritten, not appended to, using the base class's
                // FileEncoding.
                writer = new StreamWriter(filePath, false, FileEncoding);
                writer.Write(m_RtfControl.Rtf);
            }
            catch (Exception exc)
            {
                // Any failure, including a bad path, is rethrown as an IOException that carries
                // the original exception as its inner exception.
                throw new IOException("Write to rtf file failed. Exception:" + exc.Message
                    + ". Check inner exception.", exc);
            }
            finally
            {
                // Clearing in finally empties the control even when the write failed. The next
                // asset or document therefore starts from nothing, and unwritten text is dropped.
                m_RtfControl.Clear();
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        private bool writeTitle(CasObject asset)
        {
            string titleText = GetTitleText(asset);
            if (string.IsNullOrEmpty(titleText))
                return false;

            // Moving the caret to the end before setting SelectionFont makes the following
            // AppendText use this font rather than whichever font was active last.
            m_RtfControl.SelectionStart = m_RtfControl.TextLength;
            m_RtfControl.SelectionFont = m_TitleFont;
            m_RtfControl.AppendText(titleText);
            return true;
        }

        private bool writeContent(CasObject asset)
        {
            string contentText = GetContentText(asset);
            if (string.IsNullOrEmpty(contentText))
                return false;

            m_RtfControl.SelectionStart = m_RtfControl.TextLength;
            m_RtfControl.SelectionFont = m_ContentFont;
            m_RtfControl.AppendText(contentText);
            return true;
        }

        private bool writeFullText(CasObject asset)
        {
            string fullText = GetFullText(asset);
            if (string.IsNullOrEmpty(fullText))
                return false;

            m_RtfControl.SelectionStart = m_RtfControl.TextLength;
            m_RtfControl.SelectionFont = m_FullTextFont;
            m_RtfControl.AppendText(fullText);
            return true;
        }

        private void writeAssetSeperator(CasObject asset)
        {
            m_RtfControl.SelectionStart = m_RtfControl.TextLength;
            m_RtfControl.SelectionFont = m_ContentFont;
            m_RtfControl.AppendText("----------------------------------------\r\n");
        }
        #endregion
    }

}
