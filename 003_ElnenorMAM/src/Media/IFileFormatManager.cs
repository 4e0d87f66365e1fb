/*
 * Declares a format registry that is itself a metadata reader. It keeps the known formats, maps
 * format ids to trimmer types, metadata readers and image readers, and holds one default
 * audio/video metadata reader.
 */
using System;
using System.Collections.Generic;
using MM=Elnenor.MAM.Media.Metadata;
using Elnenor.MAM.Media.Edit;

namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Dosya format yoneticisinin sahip olması gereken özellikler
    /// </summary>
    public interface IFileFormatManager : MM.IFileMetadataReader
    {
        IList<ObmenoFileFormat> Formats { get; }
        void AddFormat(ObmenoFileFormat format);

        /// <summary>
        /// Trimmers are registered as a Type, while CreateTrimmer returns an IFileTrimmer for the
        /// same format id.
        /// </summary>
        void RegisterFileTrimmer(Type trimmer, int formatId);
        IFileTrimmer CreateTrimmer(int formatId);
        bool IsTrimmable(int assetType, int formatId);
    
        void AddMetadataReader(MM.IFileMetadataReader reader, int formatId);
        void AddImageReader(IImageReader reader);
        void SetDefaultAVMetadataReader(MM.IFileMetadataReader reader);
        /// <summary>
        /// Takes the same arguments as ReadMetadata but goes to the reader set by
        /// SetDefaultAVMetadataReader.
        /// </summary>
        IList<MM.ObmenoFileMetadataItem> ReadWithDefaultAVMetadataReader(string filePath, int formatId, object extraParams = null);
        IImageReader GetImageReader(int formatId);
        IImageReader GetImageReader(string fileExtension);
    }
}
