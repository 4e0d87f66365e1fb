using System.Collections.Generic;

namespace MI2Settings
{
    /// <summary>
    /// This interface supports function from MotionDynamicPropertySettingsControl project
    /// </summary>
    public interface IMtsDynamicSettings : IFileFormatSettings
    {
        /// <summary>
        /// Get settings.
        /// </summary>
        List<MI2CompPropertyGroupInfo> Settings 
        {
            get; 
            set;
        }

        /// <summary>
        /// Get value from a specific property in settings.
        /// Accepted types : int, long, float, double, string.
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <param name="name">property name</param>
        /// <returns></returns>
        object GetValue(string groupName, string name);

        /// <summary>
        /// Get a specific property inside settings.
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <param name="name">property name</param>
        /// <returns>property information</returns>
        MI2CompPropertyInfo GetProperty(string groupName, string name);

        /// <summary>
        /// Check if current setting is "Elementary,  this determines whether there is a library to the left of the "browse button"
        /// </summary>
        /// <returns>true for Elementary</returns>
        bool IsElementary();

        /// <summary>
        /// Check if audio is enabled.
        /// </summary>
        /// <returns>true indicates enabled.</returns>
        bool IsAudioEnabled();

        /// <summary>
        /// Get default audio extension
        /// </summary>
        /// <returns>returns audio extension. 
        /// Example: returns "wav" if audio type is PCM</returns>
        string GetAudioFileExtension();
    }
    #region MPEG Properties
    /// <summary>
    /// Explicit values 0-2. IfExists sits between always using and never using audio.
    /// </summary>
    enum _MIAudioUsing
    {
        AudioUsing_Use	 = 0,
        AudioUsing_IfExists	 = 1,
        AudioUsing_DontUse  = 2 
    }
    
    /// <summary>
    /// There is no zero member, so default(_MIMPEGAudioTypes) matches no named value.
    /// </summary>
    enum _MIMPEGAudioTypes
    {
        MPEGAudioType_MPEG1Layer1    = 1,
        MPEGAudioType_MPEG1Layer2    = 2,
        MPEGAudioType_MPEG1Layer3    = 3,
        /// <summary>
        /// Same number, 4, as PCM_AudioLayer in _MIPCMAudioLayer.
        /// </summary>
        MPEGAudioType_PCM_Audio      = 4,
        MPEGAudioType_AC3_Audio      = 5,
        MPEGAudioType_MPEG2_AAC_Audio        = 6,
        MPEGAudioType_MPEG4_AAC_Audio        = 7,
        MPEGAudioType_DTS_Audio              = 8,
        MPEGAudioType_SDDS_Audio             = 9,
    };

    /// <summary>
    /// This enum represents different types of mpeg files
    /// </summary>
    enum _MIMPEGTypes {
        /// <summary>
        /// Values run contiguously from 0 to 47. NONE is 7, not 0, so the default value is MPEG1.
        /// </summary>
        MpegType_MPEG1 = 0,
        MpegType_VCD = 1,
        MpegType_MPEG2 = 2,
        MpegType_SVCD = 3,
        MpegType_DVD = 4,
        MpegType_TS = 5,
        MpegType_PVA = 6,
        MpegType_NONE = 7,
        MpegType_DVB = 8,
        MpegType_MMV = 9,
        MpegType_DVHS = 10,
        MpegType_ATSC = 11,
        MpegType_ATSCHI = 12,
        MpegType_DVD_MPEG1 = 13,
        MpegType_DVD_DVR = 14,
        MpegType_DVD_DVR_MPEG1 = 15,
        MpegType_DVD_PVR = 16,
        MpegType_DVD_PVR_MPEG1 = 17,
        MpegType_HDV_HD1 = 18,
        MpegType_HDV_HD2 = 19,
        MpegType_D10_25 = 20,
        MpegType_D10_30 = 21,
        MpegType_D10_40 = 22,
        MpegType_D10_50 = 23,
        MpegType_MPEG_CABLELABS = 24,
        MpegType_MPEG_HD_DVD = 25,
        MpegType_MPEG_BD = 26,
        MpegType_MPEG_BD_HDMV = 27,
        MpegType_MPEG_XDCAM_IMX_25 = 28,
        MpegType_MPEG_XDCAM_IMX_30 = 29,
        MpegType_MPEG_XDCAM_IMX_40 = 30,
        MpegType_MPEG_XDCAM_IMX_50 = 31,
        MpegType_MPEG_XDCAM_1080_CBR_25 = 32,
        MpegType_MPEG_XDCAM_1080_VBR_17_5 = 33,
        MpegType_MPEG_XDCAM_1080_VBR_35 = 34,
        MpegType_MPEG_XDCAM_540_CBR_12_5 = 35,
        MpegType_MPEG_XDCAM_540_VBR_8_75 = 36,
        MpegType_MPEG_XDCAM_540_VBR_17_5 = 37,
        MpegType_MPEG_XDCAM_HD_420_1280 = 38,
        MpegType_MPEG_XDCAM_HD_422_1920 = 39,
        MpegType_MPEG_XDCAM_HD_422_1280 = 40,
        MpegType_MPEG_XDCAM_EX_1920 = 41,
        MpegType_MPEG_XDCAM_EX_1440 = 42,
        MpegType_MPEG_XDCAM_EX_1280 = 43,
        MpegType_MPEG_AVCHD = 44,
        MpegType_MPEG_1SEG = 45,
        MpegType_MPEG_XDCAM_HD_422_1920_540 = 46,
        MpegType_MPEG_ATT = 47
    };
	#endregion

    #region WMV Properties

    /// <summary>
    /// Stored in TimelineSourceItem.ARConversionMethod. An unset field reads as ARCONV_DO_NOTHING,
    /// not ARCONV_UNKNOWN.
    /// </summary>
    public enum MtsMI2ARConversionMethod
    {
        ARCONV_DO_NOTHING = 0,      //! ARCONV_DO_NOTHING = 0  Assume Anomorphic, ar methd = 16:9 (1:1.185)
        ARCONV_LETTER_BOX = 1,      //! ARCONV_LETTER_BOX = 1  Full resolution video from source rescaled to fit target dimensions and has empty bars (at top/bottom) colored black
        ARCONV_CROP = 2,            //! ARCONV_CROP       = 2  Video is scaled to fill target dimensions ie pillar box or letter box with crop
        ARCONV_UNKNOWN = 3          //! ARCONV_UNKNOWN    = 3  no info/don't know
    }

    /// <summary>
    /// The values are not contiguous: 4, then 10-13.
    /// </summary>
    internal enum _MIPCMAudioLayer
    {
        PCM_AudioLayer = 4,
        AES3_302M_AudioLayer = 10,
        AES3_331M_AudioLayer = 11,
        AES3_382M_AudioLayer = 12,
        HDMV_LPCM_AudioLayer = 13,
    }
    #endregion

    #region XAVC

    /// <summary>
    /// Values run contiguously from 0 to 26, and the default value is H264_BASELINE.
    /// </summary>
    internal enum _MIH264VideoTypes {
        H264_BASELINE = 0,
        H264_CIF = 1,
        H264_MAIN = 2,
        H264_SVCD = 3,
        H264_D1 = 4,
        H264_HIGH = 5,
        H264_DVD = 6,
        H264_HD_DVD = 7,
        H264_BD = 8,
        H264_BD_HDMV = 9,
        H264_PSP = 10,
        H264_HDTV_720p = 11,
        H264_HDTV_1080i = 12,
        H264_iPOD = 13,
        H264_AVCHD = 14,
        H264_iPOD_640x480 = 15,
        H264_1SEG = 16,
        H264_INTRA_HIGH_10 = 17,
        H264_INTRA_CLASS_50 = 18,
        H264_INTRA_CLASS_100 = 19,
        H264_PSP_480x270 = 20,
        H264_PSP_640x480 = 21,
        H264_DIVX = 22,
        H264_FLASH_LOWRES = 23,
        H264_FLASH_HIGHRES = 24,
        H264_3GP_V = 25,
        H264_SILVERLIGHT = 26,
    };

    #endregion
}
