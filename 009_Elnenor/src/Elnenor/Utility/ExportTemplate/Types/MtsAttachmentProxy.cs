using System;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// Snapshot of an attachment taken at construction; later changes to the source are not seen.
    /// </summary>
    public class MtsAttachmentProxy
    {
        private readonly int m_ID;
        private readonly int m_ObjectID;
        private readonly string m_GUID;
        private readonly string m_Tag;
        private readonly CasObjectType m_Type;
        private readonly CasFormat m_Format;
        private readonly DateTime m_CreationDateTime;
        private readonly long m_FileSize;
        private readonly string m_Name;

        public MtsAttachmentProxy(MtsAttachment attachment)
        {
            m_ID = attachment.ID;
            m_GUID = attachment.GUID;
            m_CreationDateTime = attachment.CreationDateTime;
            m_ObjectID = attachment.ObjectID;
            m_Tag = attachment.Tag;
            m_Type = attachment.Type;
            m_Format = attachment.Format;
            // Only the file name part of the local path is kept, so "C:\media\clip.mxf" gives
            // "clip.mxf".
            FileName = Path.GetFileName(attachment.FileLocalPath);
            m_FileSize = attachment.FileSize;
            m_Name = attachment.Name;
            // Checksum stays settable so scripts can override it without touching the attachment.
            Checksum = attachment.Checksum;
        }
        

        public int ID => m_ID;

        public int ObjectID => m_ObjectID;

        public string GUID => m_GUID;

        public string Tag => m_Tag;

        public CasFormat Format => m_Format;

        public CasObjectType Type => m_Type;

        public string FileName { get; internal set; }

        public DateTime CreationDateTime => m_CreationDateTime;
        
        public long FileSize => m_FileSize;

        public string Name => m_Name;

        public string Checksum { get; set; }
    }
}
