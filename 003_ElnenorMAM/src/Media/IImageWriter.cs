using System.Drawing;
using System.Drawing.Imaging;

namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Resim kaydetmek icin gerekli arayuz
    /// </summary>
    public interface IImageWriter : IFileEncoder
    {
        /// <summary>
        /// Resmi kaydet
        /// </summary>
        /// <param name="img"></param>
        /// <param name="writerParams">Writer'ın parametreleri, ör. Tiff için Compression tipi gibi. İmplemente eden koda göre değişmek zorunda</param>
        bool Save(Image img, object writerParams);
    }
}
