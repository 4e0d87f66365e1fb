/*
 * Declares attachment actions on a CasObject: view, add from file paths, retrieve, delete and
 * check missing copies, plus setting the window title and showing properties; only
 * DeleteAttachments returns a result.
 */
using System.Collections.Generic;
using Elnenor.Library;

namespace PridaRex.Classes.Common
{
    public interface IAttachmentWindowHelper
    {
        void ViewAttachment(CasObject obj, MtsAttachment attachment);
        void CheckMissingCopy(CasObject currentObject);
        void AddAttachments(CasObject obj, string[] files);
        void RetrieveAttachments(CasObject obj, IEnumerable<MtsAttachment> attachments);
        bool DeleteAttachments(CasObject obj, IEnumerable <MtsAttachment> attachments);
        void SetAttachmentWindowTitle(string title);
        void ShowAttachmentProperties(MtsAttachment attachment);
    }
}
