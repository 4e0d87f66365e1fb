using System.Drawing;
using M = Elnenor.MAM;
namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Resim okumak islemi icin gerekli arayuz
    /// </summary>
    public interface IImageReader : IThumbnailExtracter, Metadata.IFileMetadataReader,  IFileDecoder
    {
        /// <summary>
        /// Combines decoding, thumbnail extraction and metadata reading in one reader.
        /// </summary>
        Size GetDimensions(string filePath);
        Image LoadImage(string filePath);
    }
}
