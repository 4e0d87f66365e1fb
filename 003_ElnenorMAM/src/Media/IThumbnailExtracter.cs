using System.Drawing;

namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Dosyadan thumbnail cikarmak icin gerekli arayuz
    /// </summary>
    public interface IThumbnailExtracter
    {
        /// <summary>
        /// The requested thumbnail size is passed as width and height.
        /// </summary>
        Image GetThumbnail(string filePath, int width, int height);
    }
}
