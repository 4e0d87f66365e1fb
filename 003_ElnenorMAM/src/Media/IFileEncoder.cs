namespace Elnenor.MAM.Media
{
    /// <summary>
    /// Hedef dosya formatına yazabilen parçalar için arayüz
    /// </summary>
    public interface IFileEncoder
    {
        /// <summary>
        /// Targets are checked by extension or by numeric format id, matching IFileDecoder.
        /// </summary>
        bool IsTargetSupported(string fileExtension);
        bool IsTargetSupported(int formatId);
    }
}
