using System.Drawing;
using M = Elnenor.MAM;

namespace Elnenor.MAM.Media.V2
{
    /// <summary>
    /// Resim okumak islemi icin gerekli arayuz
    /// </summary>
    public interface IImageReader : IFileReader, IFileProcessor
    {
        /// <summary>
        /// Unlike the older reader, thumbnails and metadata come through separate V2 contracts.
        /// </summary>
        Size GetDimensions(string filePath);

        Image LoadImage(string filePath);
    }
}
