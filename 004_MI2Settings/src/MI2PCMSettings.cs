/*
 * PCM settings that always report ".wav". They keep channels, sample rate, sample bit rate and a
 * target channel count (default -1) as XML attributes next to the inherited groups.
 */
using System.Xml.Serialization;

namespace MI2Settings
{
  public class MI2PCMSettings : MIConfigurableSettings, IFileFormatSettings, ICopyable
  {
    [XmlAttribute]
    public int Channels;
    [XmlAttribute]
    public int SampleRate;
    [XmlAttribute]
    public int SampleBitrate;
    [XmlAttribute]
    public int TargetChannelCount = -1;

    public MI2PCMSettings()
    {

    }

    public override string GetFileExtension()
    {
      return ".wav";
    }

    /// <summary>
    /// Hides the base CopyTo. The class lists ICopyable again, so a call through that interface
    /// reaches this method. A call through an MIConfigurableSettings reference, as in Clone, runs
    /// the base copy of Settings instead.
    /// </summary>
    public void CopyTo(ICopyable dest)
    {
      MI2PCMSettings destSettings = (MI2PCMSettings)dest;
      destSettings.Channels = Channels;
      destSettings.SampleBitrate = SampleBitrate;
      destSettings.SampleRate = SampleRate;
			destSettings.TargetChannelCount = this.TargetChannelCount;

    }


    internal static bool CheckSame(MI2PCMSettings set1, MI2PCMSettings set2)
    {
      if (set1 == null && set2 == null)
        return true;

      if (set1 == null || set2 == null)
        return false;

      if (set1.Channels != set2.Channels
        || set1.SampleRate != set2.SampleRate
        || set1.SampleBitrate != set2.SampleBitrate
				|| set1.TargetChannelCount != set2.TargetChannelCount)
        return false;
      return true;
    }

  }
}
