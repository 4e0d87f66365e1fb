namespace MI2SettingsTypes
{
    // Encoder enums that the presets store as plain ints. Only the members the code reads are
    // declared; counts and rates hold their own number (ACC_2 = 2, ASR_48000 = 48000).

    public enum PCMMediaSubtypes
    {
        MEDIASUBTYPE_PCM = 1
    }

    public enum AudioTypes
    {
        Stereo = 2
    }

    public enum AudioChannelCountTypes
    {
        ACC_2 = 2
    }

    public enum AudioSampleRateTypes
    {
        ASR_48000 = 48000
    }

    public enum AudioBitsPerSampleTypes
    {
        ABPS_16 = 16
    }

    public enum AudioLayerTypes
    {
        AudioLayer_I = 1
    }

    public enum Channel2Stream
    {
        AS_Single = 0
    }

    public static class AVTypes
    {
        public enum _EncoderAVType
        {
            AVType_AV_COMPRESSION = 1
        }
    }

    /// <summary>
    /// Container formats of MI2EncoderCompressionSettings.Format. 0 is no format; the complex
    /// preset codes (MIComplexPresetTypes) start at 1000.
    /// </summary>
    public enum _MIFormatTypes
    {
        FormatType_AVI = 1,
        FormatType_MXF = 2,
        FormatType_QuickTime = 3,
        FormatType_QuickTimePro = 4
    }
}
