/*
 * Describes an output that always reports ".ism". It holds an internal settings string plus two
 * optional nested blocks: one of DRM values, and one of captions, audio stream choice and copying
 * of the produced files. CopyTo gives the destination its own copies of both blocks, so later
 * edits to one instance's blocks do not reach the other. Every field of the nested classes is
 * written as an XML attribute.
 */
using System.Xml.Serialization;

namespace MI2Settings
{
  public class ExpressionEncoderSmoothStreamingSettings : IFileFormatSettings, ICopyable
  {
    [XmlAttribute]
    public string InternalSettings;

    public EEDRMSettings DRMSettings;

    public EEOtherSettings OtherSettings;
    

    #region ----------------  IFileFormatSettings / ICopyable ------------------------

    public string GetFileExtension()
    {
			return ".ism";
    }
    public void CopyTo(ICopyable dest)
    {
      ExpressionEncoderSmoothStreamingSettings d = (ExpressionEncoderSmoothStreamingSettings)dest;

      // Each block is duplicated with MemberwiseClone. Its fields are only strings, ints and
      // bools, so the shallow copy is fully independent. A null block stays null on the
      // destination.
      d.DRMSettings = this.DRMSettings != null?this.DRMSettings.Clone() : null;
      d.OtherSettings = this.OtherSettings != null? this.OtherSettings.Clone():null;
    }


    #endregion

    /// <summary>
    /// Holds three caption path and language ID pairs, numbered none, 2 and 3, next to the audio
    /// stream and folder options.
    /// </summary>
    public class EEOtherSettings
    {
      [XmlAttribute]
      public string CaptionFilePath;
      [XmlAttribute]
      public int CaptionLanguageID;
      [XmlAttribute]
      public string CaptionFilePath2;
      [XmlAttribute]
      public int CaptionLanguageID2;
      [XmlAttribute]
      public string CaptionFilePath3;
      [XmlAttribute]
      public int CaptionLanguageID3;
      [XmlAttribute]
      public int AudioStreamIndex;
      [XmlAttribute]
      public string CopyFolder;
      [XmlAttribute]
      public string SecondPresetSettings;
      [XmlAttribute]
      public string OriginalLanguageName;
      [XmlAttribute]
      public string OriginalTargetName;
      [XmlAttribute]
      public string SecondLanguageName;
      [XmlAttribute]
      public string SecondTargetName;
      [XmlAttribute]
      public bool OverwriteFolderForSSFiles;
      [XmlAttribute]
      public bool CopyWithParentFolderForSSFiles;
			[XmlAttribute]
			public bool CreateFolderNameAsFileName;

      public EEOtherSettings Clone()
      {
        return (EEOtherSettings)MemberwiseClone();
      }

    }
    public class EEDRMSettings
    {
      [XmlAttribute]
      public bool Enable;
      [XmlAttribute]
      public string KeySeed;
      [XmlAttribute]
      public string KeyID;
      [XmlAttribute]
      public string ContentKey;
      [XmlAttribute]
      public string LicenseAcquisitionUrl;

      public EEDRMSettings Clone()
      {
        return (EEDRMSettings)MemberwiseClone();
      }

    }

  }
}
