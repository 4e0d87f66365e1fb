/*
 * Declares the V2 format registry, which is itself a metadata reader and a file reader. Besides
 * formats and trimmer types by format id, it collects metadata readers and thumbnail extractors as
 * components and lets one be preferred per format by component id.
 */
using Elnenor.MAM.Media.V2.Edit;
using Elnenor.MAM.Media.V2.Metadata;
using System;
using System.Collections.Generic;

namespace Elnenor.MAM.Media.V2
{
    /// <summary>
    /// Dosya format yoneticisinin sahip olması gereken özellikler
    /// </summary>
    public interface IFileFormatManager : IFileMetadataReader, IFileReader
    {
        IList<ObmenoFileFormat> Formats { get; }
        void AddFormat(ObmenoFileFormat format);

        void RegisterFileTrimmer(Type trimmer, int formatId);
        IFileTrimmer CreateTrimmer(int formatId);
        bool IsTrimmable(int assetType, int formatId);
    
        /// <summary>
        /// Unlike V1, readers are added without a format id, since each one reports its own
        /// supported formats through IFileProcessor.
        /// </summary>
        void AddMetadataReader(IFileMetadataReader reader);
        void SetPreferredMetadataReader(int formatId, string componentId);

        void AddThumbnailExtractor(IThumbnailExtracter reader);
        void SetPreferredThumbnailExtractor(int formatId, string componentId);

        void AddImageReader(IImageReader reader);
        IImageReader GetImageReader(int formatId);
        IImageReader GetImageReader(string fileExtension);
    }
}
