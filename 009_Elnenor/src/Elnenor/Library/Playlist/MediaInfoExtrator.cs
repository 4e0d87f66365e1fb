/*
 * Reads technical details of a media file through the MediaInfo library and turns them into a
 * MediaInformation object. GetInfo opens the file and sets a custom Inform template so the library
 * prints one key:value line per property. It then hands that text to Parse, which walks the lines,
 * splits each at its first colon and assigns known keys to fields. Numeric values are converted
 * with the invariant culture, unknown keys are skipped, and a later line with the same key
 * overwrites an earlier one.
 */
using System;
using MediaInfoLib;
using System.Globalization;
using System.IO;

namespace Elnenor.Library.Playlist
{
    public class MediaInfoExtrator : IMediaInfoExtractor
    {
        /// <summary>
        /// The verbatim string keeps each \r\n as literal text, which MediaInfo turns into line
        /// breaks. The key before each colon must match a case label in Parse. The Audio section
        /// starts with a break because the Video section's last line has none.
        /// </summary>
        private const string TEMPLATE = 
@"General;Format:%Format%\r\n;
Video;VideoStreamCount:%StreamCount%\r\nVideoFormat:%Format%\r\nFormatProfile:%Format_Profile%\r\nCommercialFormat:%Format_Commercial_IfAny%\r\nFrameRate:%FrameRate%\r\nDuration:%Duration%\r\nWidth:%Width%\r\nHeight:%Height%\r\nAspectRatio:%AspectRatio/String%\r\nScanType:%ScanType%\r\nScanOrder:%ScanOrder%;
Audio;\r\nAudioStreamCount:%StreamCount%\r\nAudioFormat:%Format%\r\nAudioChannels:%Channel(s)%\r\nAudioSamplingRate:%SamplingRate%\r\n";

        /// <summary>
        /// Returns null when the Inform output is empty or whitespace, since Parse does.
        /// </summary>
        public MediaInformation GetInfo(string fileName)
        {
            MediaInfo info = new MediaInfo();
            info.Open(fileName);
            // The template has to be set before Inform is called so the report follows it.
            info.Option("Inform", TEMPLATE);
            string result = info.Inform();

            MediaInformation mediaInfo = Parse(result);

            info.Close();
            return mediaInfo;
        }

        private static MediaInformation Parse(string info)
        {
            if (string.IsNullOrWhiteSpace(info))
                return null;

            MediaInformation parsedInfo = new MediaInformation();
            
            StringReader reader = new StringReader(info);
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                // A limit of 2 keeps later colons in the value, so AspectRatio:16:9 gives the key
                // AspectRatio and the value 16:9.
                string[] arr = line.Split(new string[] { ":" }, 2, StringSplitOptions.None);
                // Lines without any colon, such as blank ones, are skipped.
                if (arr.Length == 2)
                {
                    string val = arr[1];
                    // Keys must match exactly and case-sensitively; other keys fall through with
                    // no effect.
                    switch (arr[0])
                    {
                        
                        case "Duration":
                            // Duration comes from the Video section, so an audio-only file keeps
                            // 0. For the numeric keys, a non-empty value that is not an integer
                            // throws FormatException out of GetInfo, and an empty one leaves 0.
                            // The invariant culture matches MediaInfo's dot decimals.
                            if (val.Length > 0) parsedInfo.Duration = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "FrameRate":
                            // The fraction is kept, so 29.970 parses to 29.97.
                            if (val.Length > 0) parsedInfo.FrameRate = double.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "Width":
                            if (val.Length > 0) parsedInfo.Width = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "Height":
                            if (val.Length > 0) parsedInfo.Height = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "BitRate":
                            if (val.Length > 0) parsedInfo.BitRate = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        // Only the General section prints Format, so this holds the container
                        // format; stream formats arrive as VideoFormat and AudioFormat.
                        case "Format":
                            parsedInfo.Format = val;
                            break;
                        case "VideoFormat":
                            parsedInfo.VideoFormat = val;
                            break;
                        case "FormatProfile":
                            parsedInfo.FormatProfile = val;
                            break;
                        case "AspectRatio":
                            parsedInfo.AspectRatio = val;
                            break;
                        case "CommercialFormat":
                            parsedInfo.CommercialFormat = val;
                            break;
                        // MediaFile compares this count with zero to decide HasVideo.
                        case "VideoStreamCount":
                            if (val.Length > 0) parsedInfo.VideoStreamCount = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "AudioStreamCount":
                            if (val.Length > 0) parsedInfo.AudioStreamCount = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "AudioFormat":
                            parsedInfo.AudioFormat = val;
                            break;
                        case "AudioChannels":
                            if (val.Length > 0) parsedInfo.AudioChannels = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "AudioSamplingRate":
                            if (val.Length > 0) parsedInfo.AudioSamplingRate = int.Parse(val, CultureInfo.InvariantCulture);
                            break;
                        case "ScanType":
                            parsedInfo.ScanType = val;
                            break;
                        case "ScanOrder":
                            parsedInfo.ScanOrder = val;
                            break;
                            
                    }
                }
            }
            // Fields whose keys never appear keep their constructor values: 0, null, or empty text
            // for CommercialFormat.
            return parsedInfo;
        }
    }
}
