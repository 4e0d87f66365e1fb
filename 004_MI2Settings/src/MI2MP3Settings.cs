/*
 * Standalone MP3 settings kept as five integer XML attributes rather than as property groups. It
 * reports ".mp3", copies all five fields onto another instance, and compares two instances field
 * by field.
 */
using System.Xml.Serialization;

namespace MI2Settings
{
  public class MI2MP3Settings : IFileFormatSettings, ICopyable
  {
    [XmlAttribute]
    public int AudioMode;
    [XmlAttribute]
    public int SampleRate;
    [XmlAttribute]
    public int SampleBitrate;
    [XmlAttribute]
    public int Bitrate;
    [XmlAttribute]
    public int Quality;

    public MI2MP3Settings()
    {

    }

    #region ----------------------------------  ICopyable / IFileFormatSettings -----------------------------
    public void CopyTo(ICopyable dest)
    {
      // dest must be an MI2MP3Settings; otherwise the cast throws InvalidCastException before any
      // field is written.
      MI2MP3Settings d = (MI2MP3Settings)dest;
      d.AudioMode = AudioMode;
      d.SampleBitrate = SampleBitrate;
      d.SampleRate = SampleRate;
			d.Bitrate = Bitrate;
			d.Quality = Quality;
    }

    public string GetFileExtension()
    {
      return ".mp3";
    }
    #endregion

    // Additional comparison function
    internal static bool CheckSame(MI2MP3Settings set1, MI2MP3Settings set2)
    {
      // Two nulls are equal and one null is not; otherwise any single differing field makes the
      // pair unequal.
      if (set1 == null && set2 == null)
        return true;

      if (set1 == null || set2 == null)
        return false;

      if (set1.AudioMode != set2.AudioMode
        || set1.SampleRate != set2.SampleRate
        || set1.SampleBitrate != set2.SampleBitrate
				|| set1.Bitrate != set2.Bitrate
				|| set1.Quality != set2.Quality)
        return false;
      return true;
    }
  }
}
