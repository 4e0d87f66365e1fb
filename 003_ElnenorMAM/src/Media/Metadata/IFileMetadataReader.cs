using System.Collections.Generic;

namespace Elnenor.MAM.Media.Metadata
{
    /// <summary>
    /// Dosyanın çeşitli özelliklerini okuyan sınıfların implement etmesi için interface.
    /// Ör. Bir video dosyasında en, boy, süre değerlerini okayan reader veya sadece boyutu okuyan reader gibi
    /// </summary>
    public interface IFileMetadataReader
    {
        /// <summary>
        /// formatId and extraParams let one reader serve several formats. extraParams is optional
        /// and untyped.
        /// </summary>
        IList<ObmenoFileMetadataItem> ReadMetadata(string filePath, int formatId, object extraParams = null);
    }
}
