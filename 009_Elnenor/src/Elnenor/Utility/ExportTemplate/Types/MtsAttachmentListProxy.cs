using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;

namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// Attachment proxies are made once in the constructor; a null source gives an empty list.
    /// </summary>
    public class MtsAttachmentListProxy : IEnumerable<MtsAttachmentProxy>
    {
        private readonly List<MtsAttachmentProxy> m_attachmentProxies;

        public MtsAttachmentListProxy(IEnumerable<MtsAttachment> attachments)
        {
            m_attachmentProxies = new List<MtsAttachmentProxy>();

            if (attachments != null)
                m_attachmentProxies.AddRange(attachments.Select(x=> new MtsAttachmentProxy(x)));
        }
        
        public IEnumerator<MtsAttachmentProxy> GetEnumerator()
        {
            return m_attachmentProxies.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns null when no attachment has the given GUID; the match is exact and
        /// case-sensitive.
        /// </summary>
        public MtsAttachmentProxy Get(string attachmentGUID)
        {
            return this.FirstOrDefault(x => x.GUID == attachmentGUID);
        }
    }
}
