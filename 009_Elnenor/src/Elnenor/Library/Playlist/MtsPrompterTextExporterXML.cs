/*
 * Writes prompter text as XML: a PlaylistAssets root holding one Asset element per asset, each
 * with Title, Content and FullText children. createWriter opens a file, writes a standalone
 * declaration and opens the root element; closeWriter ends both, so each open needs a matching
 * close. In single-file mode this pair wraps the whole document through StartDocumentWrite and
 * EndDocumentWrite. With SeperateFiles set, each WriteAsset produces its own complete file.
 */
using Elnenor.MAM;
using System;
using System.Xml;

namespace Elnenor.Library.Playlist
{
    internal class MtsPrompterTextExporterXML : PrompterTextExporter
    {
        private XmlTextWriter m_Writer;

        #region Properties

        public override PrompterFileFormat FileFormat
        {
            get { return PrompterFileFormat.XML; }
        }

        public override string FileExtension
        {
            get { return ".xml"; }
        }
        #endregion

        public override void Dispose()
        {
            if (IsDisposed)
                return;

            if (m_Writer != null)
            {
                try
                {
                    // The reference is cleared in finally, so the writer is dropped even if Close
                    // throws.
                    m_Writer.Close();
                }
                finally
                {
                    m_Writer = null;
                }
            }

            base.Dispose();
            IsDisposed = true;
        }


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

            // All three child elements are always written, so an asset with no title still gets an
            // empty Title element and every Asset has the same shape.
            m_Writer.WriteStartElement("Asset");
            writeTitle(asset, m_Writer);
            writeContent(asset, m_Writer);
            writeFullText(asset, m_Writer);
            m_Writer.WriteEndElement();

            if (PrompterSettings.SeperateFiles)
            {
                closeWriter();
            }
        }

        private void writeTitle(CasObject asset, XmlTextWriter writer)
        {
            writer.WriteElementString("Title", GetTitleText(asset));
        }

        private void writeContent(CasObject asset, XmlTextWriter writer)
        {
            writer.WriteElementString("Content", GetContentText(asset));
        }

        private void writeFullText(CasObject asset, XmlTextWriter writer)
        {
            writer.WriteElementString("FullText", GetFullText(asset));
        }

        private void createWriter(string filePath)
        {
            try
            {
                m_Writer = new XmlTextWriter(filePath, FileEncoding);
            }
            catch (Exception exc)
            {
                throw new System.IO.IOException("Write to xml file failed. Exception:"
                    + exc.Message + ". Check inner exception.", exc);
            }

            // Indented output and the standalone declaration are set up before anything else is
            // written, so each file starts with the declaration followed by the root element.
            m_Writer.Formatting = System.Xml.Formatting.Indented;
            m_Writer.WriteStartDocument(true);
            m_Writer.WriteStartElement("PlaylistAssets");
            
        }

        private void closeWriter()
        {
            // The first end call closes PlaylistAssets. WriteEndDocument then closes anything
            // still open before the file itself is closed.
            m_Writer.WriteEndElement();
            m_Writer.WriteEndDocument();
            m_Writer.Close();
            m_Writer = null;
        }
    }
}
