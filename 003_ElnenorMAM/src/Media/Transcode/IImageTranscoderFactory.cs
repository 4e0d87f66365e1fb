using System;

namespace Elnenor.MAM.Media.Transcode
{
    /// <summary>
    /// Resim ceviricilerin üretilmesi için kullanılan factory
    /// </summary>
    public interface IImageTranscoderFactory
    {
        /// <summary>
        /// Registers a transcoder type. GetTranscoder picks one by numeric format.
        /// </summary>
        void RegisterTranscoder(Type typ);
        IMtsImageTranscoder GetTranscoder(int format);
    }
}
