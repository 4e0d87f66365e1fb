/*
 * Settings for an export whose extension comes from the exporter's Format, with an optional
 * hinted-movie block beside it. CopyTo gives the destination its own copies of both nested blocks.
 */
using System.Xml.Serialization;

namespace MI2Settings
{
  public class MIQTExportSettings : IFileFormatSettings, ICopyable
  {
    public ExporterSettings Exporter;
    public HintedSettings Hinted;


    #region ----------------- IFileFormatSettings / ICopyable ------
    public string GetFileExtension()
    {
      // Exporter must be set before this is called. A Format of "mov" gives ".mov".
      return "." + this.Exporter.Format;
    }

    public void CopyTo(ICopyable dest)
    {
      MIQTExportSettings d = (MIQTExportSettings)dest;

      // MemberwiseClone is enough for the nested blocks, because their fields are only strings and
      // ints. A null block stays null on the destination.
      d.Exporter = this.Exporter != null ? this.Exporter.Clone() : null;
      d.Hinted = this.Hinted != null ? this.Hinted.Clone() : null;
    }

    public class ExporterSettings
    {
      [XmlAttribute]
      public string Format;
      [XmlAttribute]
      public string InternalSettings;

      public ExporterSettings Clone()
      {
        return (ExporterSettings)MemberwiseClone();
      }

    }

    // Hinted settings are per preset settings for HintedMovie Parameters 
    public class HintedSettings
    {
      [XmlAttribute]
      public int Exist;
      [XmlAttribute]
      public string InternalSettings;

      public HintedSettings Clone()
      {
        return (HintedSettings)MemberwiseClone();
      }
    }
    #endregion

    #region --------------Helpers Methods---------------

    // Additional comparison function
    internal static bool CheckSame(MIQTExportSettings set1, MIQTExportSettings set2)
    {
      if (set1 == null && set2 == null)
        return true;

      if (set1 == null || set2 == null)
        return false;

      //Currently there are no other setting to check
      return true;
    }

    #endregion
  }
}
