/*
 * Defines XmlSerializer-shaped classes for an fcpxml document and a static table of supported
 * video formats. FCPXML is the root. Its constructor creates resources and library, and the
 * constructors of FCPLibrary, FCPEvent, FCPProject, FCPSequence and FCPSequenceSpine each create
 * their child. A new FCPXML therefore already holds the chain library, event, project, sequence,
 * spine with an empty clip list. Clip, asset and angle types hold strings and ints that are
 * written as XML attributes or child elements. FCPSupportedVideoFormats builds its format,
 * resolution and frame-rate lists once and turns either ids or measured video properties into an
 * FFVideoFormat enum name. CreateFormatList must run before either lookup, because VideoFormats
 * stays null until then.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Library.Playlist
{
  /// <summary>
  /// Audio part of an angle clip. Property names become attribute names as written, except refId,
  /// which is written as the attribute "ref". Timing values are plain strings, so nothing here
  /// parses or checks them.
  /// </summary>
  public class AngleClipAudio
  {
    [System.Xml.Serialization.XmlAttribute(AttributeName = "ref")]
    public string refId { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string offset { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string start { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string duration { get; set; }
    /// <summary>
    /// As a non-nullable int, lane is always written, including the value 0.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public int lane { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string srcCh { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string outCh { get; set; }
  }

  /// <summary>
  /// Clip element placed in a sequence spine; its video child nests an audio child, giving the
  /// shape clip, video, audio.
  /// </summary>
  public class FcpClipDefinition
  {
    [System.Xml.Serialization.XmlAttribute]
    public string name { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string offset { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string duration { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string tcFormat { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string format { get; set; }
    /// <summary>
    /// Written as a child element named video; when the property is null, XmlSerializer writes no
    /// element for it.
    /// </summary>
    [System.Xml.Serialization.XmlElement]
    public AngleClipVideo video { get; set; }    
  }

  public class AngleClipVideo
  {
    [System.Xml.Serialization.XmlAttribute(AttributeName = "ref")]
    public string refId { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string duration { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string offset { get; set; }
    [System.Xml.Serialization.XmlElement]
    public AngleClipAudio audio { get; set; }
  }

  /// <summary>
  /// Describes one media asset; the int flags and counts are written as numeric attributes.
  /// </summary>
  public class AssetDefinition
  {
    [System.Xml.Serialization.XmlAttribute]
    public string id { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string name { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string uid { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string src { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int hasVideo { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int hasAudio { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int audioSources { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int audioChannels { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public int audioRate { get; set; }

    /// <summary>
    /// CameraNo and FormatId are excluded from serialization and only carry values in memory next
    /// to the written attributes.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public int CameraNo { get; set; }
    [System.Xml.Serialization.XmlIgnore]
    public string FormatId { get; set; }
  }

  public class FCPEvent
  {
    /// <summary>
    /// Like the other container constructors, this creates the child so that serializing a fresh
    /// root yields the full nesting; setting a child to null later drops that element from the
    /// output.
    /// </summary>
    public FCPEvent()
    {
      project = new FCPProject();
    }
    [System.Xml.Serialization.XmlAttribute]
    public string name { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string uid { get; set; }
    [System.Xml.Serialization.XmlElement("project")]
    public FCPProject project { get; set; }
  }

  public class FCPLibrary
  {
    public FCPLibrary()
    {
      fcpEvent = new FCPEvent();
    }
    /// <summary>
    /// Written as the element event, which is a C# keyword and so cannot be used as the property
    /// name.
    /// </summary>
    [System.Xml.Serialization.XmlElement("event")]
    public FCPEvent fcpEvent { set; get; }
  }

  public class FCPProject
  {
    public FCPProject()
    {
      sequence = new FCPSequence();
    }
    [System.Xml.Serialization.XmlAttribute]
    public string name { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string uid { get; set; }
    [System.Xml.Serialization.XmlElement("sequence")]
    public FCPSequence sequence { get; set; }
  }

  public class FCPSequence
  {
    public FCPSequence()
    {
      spine = new FCPSequenceSpine();
    }
    /// <summary>
    /// Duration, tcStart and the other sequence timing fields are free-form strings; no code in
    /// these classes checks their form.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string duration { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string format { get; set; /* Reference to media asset */}
    [System.Xml.Serialization.XmlAttribute]
    public string tcStart { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string tcFormat { get; set; /* NDF or DF */}
    [System.Xml.Serialization.XmlAttribute]
    public string renderFormat { get; set; }

    [System.Xml.Serialization.XmlElement]
    public FCPSequenceSpine spine { get; set; }
  }

  public class FCPSequenceSpine
  {      
    public FCPSequenceSpine()
    {
        Clips = new List<FcpClipDefinition>();
    }

    /// <summary>
    /// XmlElement on a list writes each clip as a repeated clip element directly under spine, with
    /// no wrapper element around them.
    /// </summary>
    [System.Xml.Serialization.XmlElement(ElementName = "clip")]
    public List<FcpClipDefinition> Clips { get; set; }
  }

  /// <summary>
  /// Spine entry that refers to a resource through ref; it shares the empty base FCPSpineItem with
  /// FCPSpineGap.
  /// </summary>
  public class FCPSpineClip : FCPSpineItem
  {
    [System.Xml.Serialization.XmlAttribute(AttributeName = "ref")]
    public string refId { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string name { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string start { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string offset { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string duration { get; set; }
    /// <summary>
    /// Each source becomes an mc-source element. No constructor creates this list, so it stays null
    /// until assigned, and then no mc-source elements are written.
    /// </summary>
    [System.Xml.Serialization.XmlElement(ElementName = "mc-source")]
    public List<FCPSpineClipSource> Sources { get; set; }
  }

  public class FCPSpineClipSource
  {
    /// <summary>
    /// A parameterless constructor is required by XmlSerializer to create instances when reading.
    /// </summary>
    public FCPSpineClipSource()
    {
    }
    public FCPSpineClipSource(int angleId, bool isVideo)
    {
      angleID = angleId;
      // srcEnable becomes "video" when isVideo is true and "audio" otherwise.
      srcEnable = isVideo ? "video" : "audio";
    }
    [System.Xml.Serialization.XmlAttribute]
    public int angleID { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string srcEnable { get; set; }
  }

  public class FCPSpineGap : FCPSpineItem
  {
    [System.Xml.Serialization.XmlAttribute]
    public string name { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string offset { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public string duration { get; set; }
  }

  public class FCPSpineItem
  {
  }

  /// <summary>
  /// Static lookup tables with 1-based ids. Each lookup indexes a list at id - 1, so a list
  /// position must equal the id minus one. CreateFormatList adds formats in id order 1 to 8,
  /// resolutions are added in id order within each format, and createFrameRates adds rates 1 to 10.
  /// An entry added out of order makes the lookups return the wrong definition.
  /// </summary>
  internal class FCPSupportedVideoFormats
  {
    /// <summary>
    /// Master frame-rate list that getFrameRates indexes into; it must be filled before any
    /// resolution table is built.
    /// </summary>
    static List<FrameRateDefinition> m_AllFrameRates;
    /// <summary>
    /// Set only after all tables are built; later CreateFormatList calls return without rebuilding
    /// anything.
    /// </summary>
    static bool m_IsInitialized = false;

    internal static List<VideoFormatDefinition> VideoFormats { get; private set; }

    public static void CreateFormatList()
    {
      if (!m_IsInitialized)
      {
        // The list is created before the create calls because each of them adds its format to it.
        VideoFormats = new List<VideoFormatDefinition>();
        // Frame rates come first, because every resolution's rate list is built by getFrameRates,
        // which reads m_AllFrameRates.
        createFrameRates();
        create4K();
        create2K();
        create1080iHD();
        create1080pHD();
        create720pHD();
        createPAL_SD();
        createNTSC_SD();
        createOther();
        m_IsInitialized = true;
      }
    }

    /// <summary>
    /// Builds the name from a format id, a resolution id within that format and a frame-rate id,
    /// all 1-based. An id of 0 or past the end makes the list indexer throw
    /// ArgumentOutOfRangeException. Example: (4, 1, 6) picks 1080p HD, 1920x1080 and "25p". Width
    /// 1920 drops the width, giving "108025p" and the result "FFVideoFormat108025p".
    /// </summary>
    public static string GetFCPFormatEnumName(int formatId, int resolutionId, int frameRateId)
    {
      string enumName = "";
      VideoFormatDefinition videoFormat = VideoFormats[formatId - 1];
      ResolutionDefinition resolution = videoFormat.AllowedResolutions[resolutionId - 1];
      FrameRateDefinition frameRate = m_AllFrameRates[frameRateId - 1];
      if (formatId == 1 || formatId == 2)     // 4K, 2K
      {
        enumName = resolution.Width + "x" + resolution.Height + frameRate.EnumValText;
      }
      else if (formatId == 3 || formatId == 4)    // HD
      {
        // Full-width HD uses only the height plus the rate text. Narrower widths keep the WxH
        // form, so 1440x1080 at 25i gives "1440x108025i".
        if (resolution.Width == 1920)
        {
          enumName = resolution.Height.ToString() + frameRate.EnumValText;
        }
        else
        {
          enumName = resolution.Width + "x" + resolution.Height + frameRate.EnumValText;
        }
      }
      else if (formatId == 5)  // 720p HD
      {
        if (resolution.Width == 1280)
        {
          enumName = resolution.Height.ToString() + frameRate.EnumValText;
        }
        else
        {
          enumName = resolution.Width + "x" + resolution.Height + frameRate.EnumValText;
        }
      }
      else if (formatId == 6 || formatId == 7)     // PAL,NTSC
      {
        // Example: PAL resolution 1 with rate 9 gives "720x57625i". Its name contains DV, so the
        // prefix makes "DV720x57625i", and because it is anamorphic the suffix below makes
        // "DV720x57625i_16x9".
        enumName = resolution.Width + "x" + resolution.Height + frameRate.EnumValText;
        if (resolution.Name.Contains("DV"))
        {
          enumName = "DV" + enumName;
        }
      }
      else if (formatId == 8)   // Other
      {
        enumName = resolution.Width + "x" + resolution.Height + frameRate.EnumValText;
      }
      // Applied after whichever format branch ran.
      if (resolution.IsAnamorphic)
      {
        enumName = enumName + "_16x9";
      }
      return "FFVideoFormat" + enumName;
    }

    /// <summary>
    /// Scans formats, then resolutions, then frame rates, in list order. It returns the name for
    /// the first entry whose width, height, anamorphic flag and interlacing match and whose rate is
    /// within 0.02. The input counts as anamorphic only when aspectRatio is exactly "16x9".
    /// Example: 1920x1080 at 25.0, progressive and not anamorphic, skips the 1080i entries, whose
    /// rates are interlaced, and matches 1080p HD with "25p". With no match the result is
    /// "FFVideoFormatRateUndefined".
    /// </summary>
    public static string GetFCPFormatEnumName(int width, int height, double frameRate, bool isInterlaced, string aspectRatio)
    {
      bool isAnamorphic = (aspectRatio == "16x9");
      string resVal;
      for (int iLibFormat = 0; iLibFormat < VideoFormats.Count; iLibFormat++)
      {
        VideoFormatDefinition videoFormat = VideoFormats[iLibFormat];
        for (int iRes = 0; iRes < videoFormat.AllowedResolutions.Count; iRes++)
        {
          ResolutionDefinition resolution = videoFormat.AllowedResolutions[iRes];
          if (resolution.Width == width && resolution.Height == height && resolution.IsAnamorphic == isAnamorphic)
          {
            for (int iFR = 0; iFR < resolution.AllowedFrameRates.Count; iFR++)
            {
              FrameRateDefinition frmRate = resolution.AllowedFrameRates[iFR];
              // The 0.02 tolerance lets 23.976 match 23.98, a difference of 0.004, while keeping
              // 29.97 and 30 apart, a difference of 0.03.
              if (frmRate.IsInterlaced == isInterlaced && System.Math.Abs(frmRate.FrameRateValue - frameRate) < 0.02)
              {
                resVal = GetFCPFormatEnumName(videoFormat.Id, resolution.Id, frmRate.Id);
                return resVal;
              }
            }
          }
        }
      }
      resVal = "FFVideoFormatRateUndefined";
      return resVal;
    }

    static void create4K()
    {
      VideoFormatDefinition video4KFormat = new VideoFormatDefinition(1, "4K");
      VideoFormats.Add(video4KFormat);

      // Each resolution gets its own list of the rates named by id; in the 4K and 2K tables ids 1
      // to 8 are the progressive rates.
      video4KFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "4096x3112", 4096, 3112, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video4KFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "4096x2304", 4096, 2304, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video4KFormat.AllowedResolutions.Add(new ResolutionDefinition(3, "4096x2160", 4096, 2160, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video4KFormat.AllowedResolutions.Add(new ResolutionDefinition(4, "4096x2048", 4096, 2048, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
    }
    static void create2K()
    {
      VideoFormatDefinition video2KFormat = new VideoFormatDefinition(2, "2K");
      VideoFormats.Add(video2KFormat);

      video2KFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "2048x1556", 2048, 1556, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video2KFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "2048x1152", 2048, 1152, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video2KFormat.AllowedResolutions.Add(new ResolutionDefinition(3, "2048x1080", 2048, 1080, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video2KFormat.AllowedResolutions.Add(new ResolutionDefinition(4, "2048x1024", 2048, 1024, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
    }
    static void create1080iHD()
    {
      VideoFormatDefinition video1080iFormat = new VideoFormatDefinition(3, "1080i HD");
      VideoFormats.Add(video1080iFormat);

      video1080iFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "1920x1080", 1920, 1080, getFrameRates(new int[] { 9, 10 }), false));
      video1080iFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "1440x1080", 1440, 1080, getFrameRates(new int[] { 9, 10 }), false));
      // This width allows only id 10, 29.97i.
      video1080iFormat.AllowedResolutions.Add(new ResolutionDefinition(3, "1280x1080", 1280, 1080, getFrameRates(new int[] { 10 }), false));
    }
    static void create1080pHD()
    {
      VideoFormatDefinition video1080pFormat = new VideoFormatDefinition(4, "1080p HD");
      VideoFormats.Add(video1080pFormat);

      video1080pFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "1920x1080", 1920, 1080, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video1080pFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "1440x1080", 1440, 1080, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      // Ids 3 and 6, 50p and 25p, are left out for this width.
      video1080pFormat.AllowedResolutions.Add(new ResolutionDefinition(3, "1280x1080", 1280, 1080, getFrameRates(new int[] { 1, 2, 4, 5, 7, 8 }), false));
    }
    static void create720pHD()
    {
      VideoFormatDefinition video720pFormat = new VideoFormatDefinition(5, "720p HD");
      VideoFormats.Add(video720pFormat);

      video720pFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "1280x720", 1280, 720, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
      video720pFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "960x720", 960, 720, getFrameRates(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), false));
    }
    static void createPAL_SD()
    {
      VideoFormatDefinition videoPalFormat = new VideoFormatDefinition(6, "PAL SD");
      VideoFormats.Add(videoPalFormat);

      // Anamorphic and non-anamorphic entries share 720x576, so the last constructor argument is
      // what separates them in the property lookup.
      videoPalFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "720x576 DV Anamorphic", 720, 576, getFrameRates(new int[] { 9 }), true));
      videoPalFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "720x576 DV", 720, 576, getFrameRates(new int[] { 9 }), false));
      videoPalFormat.AllowedResolutions.Add(new ResolutionDefinition(3, "720x576 Anamorphic", 720, 576, getFrameRates(new int[] { 6, 9 }), true));
      videoPalFormat.AllowedResolutions.Add(new ResolutionDefinition(4, "720x576", 720, 576, getFrameRates(new int[] { 6, 9 }), false));
    }
    static void createNTSC_SD()
    {
      VideoFormatDefinition videoNTSCFormat = new VideoFormatDefinition(7, "NTSC SD");
      VideoFormats.Add(videoNTSCFormat);

      videoNTSCFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "720x486 Anamorphic", 720, 486, getFrameRates(new int[] { 5, 8, 10 }), true));
      videoNTSCFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "720x486", 720, 486, getFrameRates(new int[] { 5, 8, 10 }), false));
      videoNTSCFormat.AllowedResolutions.Add(new ResolutionDefinition(3, "720x480 DV Anamorphic", 720, 480, getFrameRates(new int[] { 5, 8, 10 }), true));
      videoNTSCFormat.AllowedResolutions.Add(new ResolutionDefinition(4, "720x480 DV", 720, 480, getFrameRates(new int[] { 5, 8, 10 }), false));
    }
    static void createOther()
    {
      VideoFormatDefinition videoOtherFormat = new VideoFormatDefinition(8, "Other");
      VideoFormats.Add(videoOtherFormat);

      // Both entries here are flagged anamorphic, so the property lookup finds them only when
      // aspectRatio is "16x9".
      videoOtherFormat.AllowedResolutions.Add(new ResolutionDefinition(1, "960x540", 960, 540, getFrameRates(new int[] { 4, 5, 6, 7, 8 }), true));
      videoOtherFormat.AllowedResolutions.Add(new ResolutionDefinition(2, "640x480", 640, 480, getFrameRates(new int[] { 4, 5, 6, 7, 8 }), true));
    }


    #region helper functions

    static void createFrameRates()
    {
      // m_allFrameRates must be initialized before using getFrameRates() helper function
      m_AllFrameRates = new List<FrameRateDefinition>();
      // Each id is its list position plus one. The last flag is true only for the two entries
      // whose text ends in i. The values 25 and 29.97 each appear twice, once with p text and once
      // with i text.
      m_AllFrameRates.Add(new FrameRateDefinition(1, 60.00, "60p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(2, 59.94, "59.94p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(3, 50.00, "50p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(4, 30.00, "30p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(5, 29.97, "29.97p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(6, 25.00, "25p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(7, 24.00, "24p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(8, 23.98, "23.98p", false, false));
      m_AllFrameRates.Add(new FrameRateDefinition(9, 25.00, "25i", false, true));
      m_AllFrameRates.Add(new FrameRateDefinition(10, 29.97, "29.97i", false, true));
    }
    /// <summary>
    /// Maps each id to m_AllFrameRates[id - 1] in the order given; an id outside 1 to 10 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    static List<FrameRateDefinition> getFrameRates(int[] idList)
    {
      List<FrameRateDefinition> frameRatesList = new List<FrameRateDefinition>(idList.Length);
      for (int i = 0; i < idList.Length; i++)
      {
        frameRatesList.Add(m_AllFrameRates[idList[i] - 1]);
      }
      return frameRatesList;
    }

    #endregion
  }

  /// <summary>
  /// Root element fcpxml. The constructor sets version to "1.4" and creates resources and library,
  /// so both are present on a fresh instance.
  /// </summary>
  [System.Xml.Serialization.XmlRoot("fcpxml")]
  public class FCPXML
  {
    public FCPXML()
    {
      this.version = "1.4";
      resources = new ProjectResources();
      library = new FCPLibrary();
    }
    [System.Xml.Serialization.XmlAttribute]
    public string version { get; set; }

    [System.Xml.Serialization.XmlElement("resources")]
    public ProjectResources resources { get; set; }
    [System.Xml.Serialization.XmlElement("library")]
    public FCPLibrary library { get; set; }
  }
}
