using System.Drawing;

namespace Elnenor.MAM.Media.V2
{
    /// <summary>
    /// Dosyadan thumbnail cikarmak icin gerekli arayuz
    /// </summary>
    public interface IThumbnailExtracter : IFileReader, IFileProcessor
    {
        /// <summary>
        /// Registered on the V2 manager and chosen per format by component id.
        /// </summary>
        Image GetThumbnail(string filePath, int width, int height);
    }
}
