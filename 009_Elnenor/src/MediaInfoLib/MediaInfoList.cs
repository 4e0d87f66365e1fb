/*
 * Declares the option and kind enums used with MediaInfo queries: file options, stream kinds, info
 * kinds and info options.
 */
namespace MediaInfoLib
{
    public enum InfoFileOptions
        {
            /// <summary>
            /// File option values are distinct bits, 0x01, 0x02 and 0x04, with Nothing as zero.
            /// </summary>
            FileOption_Nothing=0x00,
            FileOption_NoRecursive=0x01,
            FileOption_CloseAll=0x02,
            FileOption_Max= 0x04
        }
    public enum StreamKind
        {
            General,
            Video,
            Audio,
	        Text,
            Chapters,
            Image
        }

    public enum InfoKind
        {
            Name,
            Text,
            Measure,
            Options,
            NameText,
            MeasureText,
            Info,
            HowTo
        }

    public enum InfoOptions
        {
            ShowInInform,
            Support,
            ShowInSupported,
            TypeOfValue      
        }
}
