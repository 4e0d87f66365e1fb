/*
 * Describes one media file format by id, GUID, name, main type and extensions, and offers service
 * getters for trimming, common file operations, metadata reading and thumbnail extraction. All
 * properties have protected setters, so only subclasses fill them in. Each getter returns null
 * here, and a subclass overrides only the services its format supports, so callers must test each
 * result for null.
 */
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Media.Metadata;
using System.Collections.Generic;

namespace Elnenor.MAM.Media
{
    #region ObmenoFileFormat
    public class ObmenoFileFormat
    {
        public int FormatId { get; protected set; }
        public string FormatGUID { get; protected set; }
        public string FormatName { get; protected set; }
        public MtsFileMainType MainType { get; protected set; }
        public string DefaultExtension { get; protected set; }
        /// <summary>
        /// The constructor does not create this list, so it stays null until a subclass assigns it.
        /// </summary>
        public List<string> Extensions { get; protected set; }
        public bool IsMultiFileFormat { get; protected set; }

        //Services
        public virtual IFileTrimmer GetTrimmer()
        {
            return null;
        }

        public virtual ICommonFileOperations GetCommonOperations()
        {
            return null;
        }

        public virtual IFileMetadataReader GetMetadataReader()
        {
            return null;
        }

        public virtual IThumbnailExtracter GetThumbnailExtracter()
        {
            return null;
        }
    }
    #endregion
}
