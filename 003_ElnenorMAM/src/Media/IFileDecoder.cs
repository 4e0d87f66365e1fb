namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Kaynak dosya formatını okuyabilen parçalar için arayüz
    /// </summary>
    public interface IFileDecoder
    {
        /// <summary>
        /// A source can be checked by extension string or by numeric format id.
        /// </summary>
        bool IsSourceSupported(string fileExtension);
        bool IsSourceSupported(int formatId);
    }
}
