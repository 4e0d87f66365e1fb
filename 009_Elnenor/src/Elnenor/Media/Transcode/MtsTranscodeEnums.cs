using System;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// The kind of files a transcode profile makes.
    /// </summary>
    [Serializable]
    public enum MtsTranscodeProfileCategory
    {
        Undefined = 0,
        Video = 1,
        Audio = 2,
        Image = 3
    }

    /// <summary>
    /// The transcoder a profile is meant for.
    /// </summary>
    [Serializable]
    public enum MtsTranscodeSystemType
    {
        ElnenorLibrary = 0,
        CarbonCoder = 1
    }
}
