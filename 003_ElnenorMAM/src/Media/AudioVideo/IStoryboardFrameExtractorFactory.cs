namespace Elnenor.MAM.Media.AudioVideo
{
    /// <summary>
    /// İmplemente eden sınıf hangi IStoryboardFramExtractor'u kullanacağını bilir
    /// </summary>
    public interface IStoryboardFrameExtractorFactory
    {
        /// <summary>
        /// Yeni instance üret
        /// </summary>
        IStoryboardFrameExtractor CreateNew();
        /// <summary>
        /// Chosen per file path, unlike CreateNew, which takes no arguments.
        /// </summary>
        IEmbeddedThumbnailsReader CreateEmbeddedReaderFor(string filePath);
    }
}
