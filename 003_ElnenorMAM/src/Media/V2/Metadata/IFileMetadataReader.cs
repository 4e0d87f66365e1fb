using System.Collections.Generic;

namespace Elnenor.MAM.Media.V2.Metadata
{
    /// <summary>
    /// Dosyanın çeşitli özelliklerini okuyan sınıfların implement etmesi için interface.
    /// Ör. Bir video dosyasında en, boy, süre değerlerini okayan reader veya sadece boyutu okuyan reader gibi
    /// </summary>
    public interface IFileMetadataReader : IFileReader
    {
        /// <summary>
        /// Returns the V1 ObmenoFileMetadataItem type, so V1 and V2 readers produce the same items.
        /// </summary>
        IList<Elnenor.MAM.Media.Metadata.ObmenoFileMetadataItem> ReadMetadata(string filePath, int formatId, object extraParams = null);
    }
}
