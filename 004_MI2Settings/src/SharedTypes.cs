using System;


namespace MI2Settings
{
    public interface ICopyable
    {
        /// <summary>
        /// Copy current object to another destination object. Properties in destination object would be overwritten.
        /// Object must be copied using deep copy.
        /// </summary>
        /// <param name="dest">target object to receive copied source.</param>
        void CopyTo(ICopyable dest);
    }

    public interface IFileFormatSettings : ICopyable
    {
        /// <summary>
        /// Get default file extension, starting with "."
        /// </summary>
        /// <returns>String with the leading dot</returns>
        string GetFileExtension();
    }

    #region Enumerations
    /// <summary>
    /// These codes are explicit numbers starting at 1000. Renumbering changes the meaning of stored
    /// values.
    /// </summary>
    public enum MIComplexPresetTypes
    {
        IISSmoothStreaming = 1000,
        HLS = 1001,
        MP4Multi = 1002,
        SMIL = 1003
    };

    /// <summary>
    /// external media format to export the video
    /// </summary>
    public enum MIExternalFormats
    {
        /// <summary>
        /// External format codes start at 2001, apart from the preset codes.
        /// </summary>
        DICOMVideo = 2001  // DICOM sample video
    };

    #endregion // Enumerations
}
