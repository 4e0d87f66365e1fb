/*
 * Describes one encoder preset stored as XML under an MI2Preset root: identity and category
 * strings, integer format codes, and one format-specific settings object held in a single untyped
 * field. Each typed property, such as X264 or QT, reads that field with an as-cast, so only a
 * property matching the stored object's type returns non-null. Setting any of them to a non-null
 * value replaces whatever was stored. Queries for extension, bitrate, frame rate and channel count
 * first try the stored object as a generic configurable or file-format type, then fall back to
 * per-type handling. Static helpers load, save, compare, convert timecodes and resize an audio
 * mixer's channel list.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime;
using MI2Settings.Utility;
using MI2SettingsTypes;


namespace MI2Settings
{
    /// <summary>
    /// XmlRoot names the document element MI2Preset, so Save, ToXML and the FileInfo property write
    /// that element and the Load overloads expect it.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("MI2Preset")]
	public class MI2EncoderCompressionSettings
	{
		#region Serializable Data
		[XmlAttribute]
		public string GUID;
		[XmlAttribute]
		public string Filename;
		[XmlAttribute]
		public string CategoryName;
		[XmlAttribute]
		public string Name;
		[XmlAttribute]
		public string Description;
		[XmlAttribute]
		public int Format;
		[XmlAttribute]
		public int AVUseType;
		[XmlAttribute]
		public bool IsCustom;

		/// <summary>
		/// Backing store shared by every typed format property below. XmlIgnore on FormatSettings
		/// keeps the untyped object out of the XML, so the format data is written through whichever
		/// typed property matches its runtime type.
		/// </summary>
		private object m_FormatSettings;
		[XmlIgnore]
		public object FormatSettings
		{
			get { return m_FormatSettings; }
			set { m_FormatSettings = value; }
		}

        /// <summary>
        /// This getter and setter pattern repeats for every format property that follows. The
        /// getter yields null unless the stored object has this type, and the setter ignores null,
        /// so assigning null here never clears the stored settings. When XML holds several format
        /// elements, each non-null one is assigned in turn and the last read wins.
        /// </summary>
        public MI2DV100Settings DV100
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return (m_FormatSettings as MI2DV100Settings);
            }
            set { if (value != null) m_FormatSettings = value; }
        }

		public MI2X264Settings X264
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2X264Settings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}
		public MI2MPEGSettings MPEG
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2MPEGSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public MI2WMSettings WM
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2WMSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public MI2H264Settings H264
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2H264Settings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public MI2XDCAMSettings XDCAM
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2XDCAMSettings;
			}
			set { if (value != null) m_FormatSettings = value; }
		}

		public MI2MP3Settings MP3
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2MP3Settings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public MI2PCMSettings PCM
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2PCMSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public MI2AACSettings AAC
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2AACSettings;
			}
			set { if (value != null) m_FormatSettings = value; }
		}

		public MI2QTSettings QT
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2QTSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}
		public MIQTExportSettings QTExport
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MIQTExportSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public ExpressionEncoderSmoothStreamingSettings EESmoothStreaming
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as ExpressionEncoderSmoothStreamingSettings;
			}
			set { if (value != null) m_FormatSettings = value; }
		}

		public IISSmoothStreamingSettings IISSmoothStreaming
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as IISSmoothStreamingSettings;
			}
			set { if (value != null) m_FormatSettings = value; }
		}

		public HLSSettings HLS
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as HLSSettings;
			}
			set { if (value != null) m_FormatSettings = value; }
		}

		public MP4MultiProfile MP4Multi
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as MP4MultiProfile;
			}
			set { if (value != null) m_FormatSettings = value; }
		}
		public SMILSettings SMIL
		{
			get
			{
				if (m_FormatSettings == null)
					return null;
				return m_FormatSettings as SMILSettings;
			}
			set { if (value != null) m_FormatSettings = value; }
		}

		public MI2UncompressedSettings Uncompressed
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MI2UncompressedSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}

		public MIIntelAVCSettings IntelAVC
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MIIntelAVCSettings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}
        public MICudaAVCSettings CudaAVC
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as MICudaAVCSettings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }
        public MICCudaNVENCAVCSettings CudaNVENCAVC
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as MICCudaNVENCAVCSettings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }
        public MIVC3Settings VC3
		{
			get
			{
				if(m_FormatSettings == null)
					return null;
				return m_FormatSettings as MIVC3Settings;
			}
			set {if(value != null) m_FormatSettings = value;}
		}


        public DNxHDSettings DNxHD
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as DNxHDSettings;
            }
            set {if (value != null) m_FormatSettings = value;}
        }
        public WebMSettings WebM
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as WebMSettings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }
        public MIJ2KSettings J2K
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as MIJ2KSettings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }
        public GenericFormatSettings Generic
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as GenericFormatSettings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }
        public FFV1Settings FFV1
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;
                return m_FormatSettings as FFV1Settings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }

        public DICOMWrapperSettings DICOMWrapper
        {
            get
            {
                if (m_FormatSettings == null)
                    return null;

                return m_FormatSettings as DICOMWrapperSettings;
            }
            set { if (value != null) m_FormatSettings = value; }
        }

        /// <summary>
        /// Mixer and gain settings sit beside the format object rather than inside it, so CopyTo
        /// and CheckSame handle them separately.
        /// </summary>
        public MI2AudioMixerSettings AudioMixerSettings { get; set; }

        public MI2AudioGainSettings AudioGainSettings { get; set; }
        #endregion Serializable Data

        /// <summary>
        /// Return temp file that represent current settings.
        /// </summary>
        /// <returns></returns>
        [XmlIgnoreAttribute]
        public FileInfo FileInfo
        {
            // Each read serializes the preset to a new, uniquely named .xml file in the temp
            // folder and returns its info. Nothing here deletes that file, so the caller owns it.
            get
            {
                string outpath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), (Guid.NewGuid().ToString()) + ".xml");
                XmlSerializer serializer = new XmlSerializer(typeof(MI2EncoderCompressionSettings));
                TextWriter textWriter = new StreamWriter(outpath);
                serializer.Serialize(textWriter, this);
                textWriter.Close();

                return new FileInfo(outpath);
            }
        }

        /// <summary>
        /// New presets default to the compression use type and get a fresh GUID wrapped in braces.
        /// XmlSerializer also runs this constructor, and a GUID attribute read from the file then
        /// overwrites the fresh one.
        /// </summary>
        public MI2EncoderCompressionSettings()
        {
            this.AVUseType = (int)AVTypes._EncoderAVType.AVType_AV_COMPRESSION;
            this.GUID = "{" + Guid.NewGuid().ToString() + "}";
        }

        /// <summary>
        /// Order matters: the MXF code and the two QuickTime codes win over anything the settings
        /// object reports. Next, an IFileFormatSettings object supplies its own extension, and then
        /// the AVI code applies; any other case gives an empty string. For example, Format set to
        /// MXF returns .mxf even when the stored settings would report .mp4.
        /// </summary>
        public string GetFileExtension()
        {
            if (this.Format == (int)_MIFormatTypes.FormatType_MXF) return ".mxf";
            if (this.Format == (int)_MIFormatTypes.FormatType_QuickTime || this.Format == (int)_MIFormatTypes.FormatType_QuickTimePro) return ".mov";

            IFileFormatSettings settings = m_FormatSettings as IFileFormatSettings;
            if (settings != null) return settings.GetFileExtension();

            if (this.Format == (int)_MIFormatTypes.FormatType_AVI) return ".avi";

            return "";
        }

        /// <summary>
        /// Only configurable settings carry an aspect-ratio conversion; any other type, or null,
        /// gives ARCONV_UNKNOWN.
        /// </summary>
        public MtsMI2ARConversionMethod GetARConversion()
        {
            MIConfigurableSettings conf = m_FormatSettings as MIConfigurableSettings;
            if (conf != null) return conf.GetARConversion();

            return MtsMI2ARConversionMethod.ARCONV_UNKNOWN;
        }

        /// <summary>
        /// Sum of the two getters below, each of which is 0 unless the stored object is
        /// configurable settings. For example, 5000 video plus 192 audio gives 5192, in whatever
        /// unit those settings report.
        /// </summary>
        public int GetTotalBitrate()
        {
            return GetVideoBitrate() + GetAudioBitrate();
        }

        public int GetVideoBitrate()
        {
            MIConfigurableSettings conf = m_FormatSettings as MIConfigurableSettings;
            if (conf != null)
                return conf.GetVideoBitrate();

            return 0;
        }

        public int GetAudioBitrate()
        {
            MIConfigurableSettings conf = m_FormatSettings as MIConfigurableSettings;
            if (conf != null)
                return conf.GetAudioBitrate();

            return 0;
        }

        /// <summary>
        /// Configurable settings answer first. For WM settings, the first stream config's
        /// VideoFrameRate is divided by 100, so a stored 2997 becomes 29.97. A null or empty config
        /// list, QT settings and any other type give 0.
        /// </summary>
        public double GetFrameRate()
        {
            MIConfigurableSettings conf = m_FormatSettings as MIConfigurableSettings;
            if (conf != null)
                return conf.GetFrameRate();

            if (WM != null)
            {
                if (WM.StreamConfig != null && WM.StreamConfig.Count > 0)
                    return ((MI2WMStreamConfig)(WM.StreamConfig[0])).VideoFrameRate / 100.0;
            }
            else if (QT != null)
            {
                //currently frame rate is hard coded in quick time
                return 0; 
            }

            return 0;
        }

        /// <summary>
        /// Tries the stored object as configurable settings, then as QT, PCM and WM settings, and
        /// passes the first match to the static overload; anything else gives 0.
        /// </summary>
        public int GetAudioChannelCount(bool total)
        {
            MIConfigurableSettings conf = m_FormatSettings as MIConfigurableSettings;
            if (conf != null)
                return GetAudioChannelCount(conf, total);

            if (QT != null)
                return GetAudioChannelCount(QT, total);

            if (PCM != null)
                return GetAudioChannelCount(PCM, total);

            if (WM != null)
                return GetAudioChannelCount(WM, total);

            return 0;
        }

        /// <summary>
        /// Dispatches on the runtime type of the argument, and null gives 0. Because the
        /// configurable test comes first, any object that is an MIConfigurableSettings takes that
        /// branch before the later type tests are reached.
        /// </summary>
        public static int GetAudioChannelCount(object audioSettings, bool total)
        {
            if (audioSettings == null)
                return 0;

            if (audioSettings is MIConfigurableSettings)
            {
                MIConfigurableSettings conf = (MIConfigurableSettings)audioSettings;
                int channels = Convert.ToInt32(conf.GetValue("Audio Settings", "Channel Count"));
                // Without total, the per-stream count is returned before the Audio Process values
                // are read.
                if (!total) return channels;

                object useAudio = conf.GetValue("Audio Process", "Select");
                if (useAudio as string == "Use Channel To Stream")
                {
                    // For example, Channel Count 2 and a Channel To Stream value whose second
                    // space-separated word is 4 give 8. The value must be non-null, with at least
                    // two words and a numeric second word, or the split, the index or
                    // Convert.ToInt32 throws.
                    string ch2stream = conf.GetValue("Audio Process", "Channel To Stream") as string;
                    string[] parts = ch2stream.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    int nCount = Convert.ToInt32(parts[1]);
                    return channels * nCount;
                }
                else return channels;
            }
            else if (audioSettings is MI2DVSettings)
            {
                // DV settings read the audio block's Channels field directly, with no key lookup.
                MI2DVSettings dv = (MI2DVSettings)audioSettings;
                return dv.AudioBasic.Channels;
            }
            else if (audioSettings is MI2PCMAudioSettings)
            {
                MI2PCMAudioSettings pcm = (MI2PCMAudioSettings)audioSettings;
                return pcm.ChannelCount;
            }
            else if (audioSettings is MI2PCMSettings)
            {
                MI2PCMSettings pcm = (MI2PCMSettings)audioSettings;
                // -1 passes through unchanged and marks an unspecified ("X") channel count;
                // CheckAndUpdateAudioMixerSettings then takes the mixer's source count instead.
                if (pcm.TargetChannelCount == -1)
                    return -1; //X channels
                return pcm.TargetChannelCount;
            }
            else if (audioSettings is MI2WMSettings)
            {
                MI2WMSettings wms = (MI2WMSettings)audioSettings;
                // Only the first stream config's audio format name is examined. A case-sensitive
                // match on "mono" gives 1, and anything else, including no configs, gives 2.
                if (wms.StreamConfig != null && wms.StreamConfig.Count > 0 && ((MI2WMStreamConfig)(wms.StreamConfig[0])).AudioFormatName.Contains("mono"))
                    return 1; //mono
    
                return 2; //assume stereo
            }
            else if (audioSettings is MI2QTSettings)
            {
                    MI2QTSettings qt = (MI2QTSettings)audioSettings;
                    // Layout names map to counts by exact, case-sensitive match, and an unlisted
                    // layout falls through to the final return of 0.
                    object layout = qt.GetValue("Compression Settings", "Layout");
                    if (layout is null || string.IsNullOrEmpty(layout as string))
                        return 0;

                    switch(layout as string)
                {
                    case "mono":
                        return 1;
                    case "stereo":
                        return 2;
                    case "Quadraphonic":
                        return 4;
                    case "Pentagonal":
                        return 5;
                    case "Hexagonal":
                        return 6;
                    case "Octagonal":
                        return 8;
                }
            }
            return 0;
        }

        /// <summary>
        /// Resizes the mixer's channel list to the output channel count. Extra channels are removed
        /// from the end, and new ones get target number Count+1, mapped 1:1 to the same source
        /// channel only when that source exists. For example, with source 2, old target 2 and new
        /// count 4, channels 3 and 4 are added with no source, while 1 and 2 keep their mappings.
        /// mixerSettings must be non-null.
        /// </summary>
        public static void CheckAndUpdateAudioMixerSettings(object audioSettings, MI2AudioMixerSettings mixerSettings)
        {
            //if audio settings is removed - reset the mixer settings, so the encoder will recreate it by default
            if (audioSettings == null)
            {
                mixerSettings.SourceChannelCount = 0;
                mixerSettings.TargetChannelCount = 0;
                if (mixerSettings.Channels != null)
                    mixerSettings.Channels.Clear();
            }

            // With null audio settings, the reset above leaves TargetChannelCount at 0 and this
            // returns 0, so the method stops at the equality check below.
            int channelCount = GetAudioChannelCount(audioSettings, false);
            // -1 from PCM settings means an unspecified count, so the target follows the mixer's
            // source count.
            if (channelCount == -1)//X Channels
               channelCount = mixerSettings.SourceChannelCount;

            // An unchanged target count returns early and leaves the existing channel mappings
            // untouched.
            if (mixerSettings.TargetChannelCount == channelCount)
                return; //no changes in channel count

            mixerSettings.TargetChannelCount = channelCount;
            // A missing list is created first, because both resizing loops read its Count.
            if (mixerSettings.Channels == null)
                mixerSettings.Channels = new List<MI2AudioMixerChannel>((int)channelCount);

            while(mixerSettings.Channels.Count > channelCount)//too many channels in mixer? Remove them!            
                mixerSettings.Channels.RemoveAt(mixerSettings.Channels.Count - 1);
            
            while (mixerSettings.Channels.Count < channelCount)//Create the rest of the channles (to have 1:1 mapping by default)
            {
                // Target channels are numbered from 1, so the next one is the current Count plus
                // 1.
                MI2AudioMixerChannel mixerChannel = new MI2AudioMixerChannel(mixerSettings.Channels.Count + 1);
                if(mixerChannel.TargetChannel <= mixerSettings.SourceChannelCount) //do not assign channels to not existing source channel, leave it empty!
                    mixerChannel.AddSourceChannel(mixerChannel.TargetChannel);//1:1 mapping
                mixerSettings.Channels.Add(mixerChannel);
            }
        }

        /// <summary>
        /// Writes two-digit groups separated by single spaces; for example, 1 h 2 m 3 s 4 f gives
        /// "01 02 03 04". Each part is expected to be in the range 0 to 99, because ToString("00")
        /// only pads and GetTCFromString reads fixed two-character slots.
        /// </summary>
        public static string GetTCString(TimeCode tc)
        {
            return tc.Hour.ToString("00") + " " + tc.Minute.ToString("00") + " " + tc.Second.ToString("00") + " " + tc.Frame.ToString("00");
        }

        public static string GetTCString(int hour, int min, int sec, int frm)
        {
            return hour.ToString("00") + " " + min.ToString("00") + " " + sec.ToString("00") + " " + frm.ToString("00");
        }

        /// <summary>
        /// Reads two-character fields at offsets 0, 3, 6 and 9 without checking the separator
        /// characters, so it accepts GetTCString output. Null or empty input gives TimeCode.Empty,
        /// while a string shorter than 11 characters or with a non-numeric field throws.
        /// </summary>
        public static TimeCode GetTCFromString(string tcString)
        {
            if (string.IsNullOrEmpty(tcString))
                return TimeCode.Empty;

            int h = int.Parse(tcString.Substring(0, 2));
            int m = int.Parse(tcString.Substring(3, 2));
            int s = int.Parse(tcString.Substring(6, 2));
            int f = int.Parse(tcString.Substring(9, 2));
            return new TimeCode(h, m, s,f);
        }

        /// <summary>
        /// Returns true for MPEG settings whose TC Source is exactly "VTR", and for any QT
        /// settings. Because of the else, QT is tested only when the stored object is not MPEG
        /// settings.
        /// </summary>
        public bool IsNeedUpdateFileTC()
        {
            if (MPEG != null)
            {
                object o = MPEG.GetValue("TC In Settings", "TC Source");
                if (o != null && (string)o == "VTR")
                    return true;
            }
            else if (QT != null)
                return true;

            return false;
        }

        /// <summary>
        /// CategoryName must be non-null, and the prefix test is case-sensitive.
        /// </summary>
        public bool IsP2()
        {
            return this.CategoryName.StartsWith("P2.");
        }


		#region Public methods

        /// <summary>
        /// Copies the identity and format fields but keeps the destination's GUID unless copyGUID
        /// is set, so a copy can remain a separate preset.
        /// </summary>
        public void CopyTo(MI2EncoderCompressionSettings _dest, bool copyGUID)
        {
            _dest.AVUseType = this.AVUseType;
            _dest.Filename = this.Filename;
            _dest.CategoryName = this.CategoryName;
            _dest.Name = this.Name;
            _dest.Description = this.Description;
            _dest.Format = this.Format;	
            if(copyGUID)
                _dest.GUID = this.GUID;

            // A new instance of the stored runtime type is created, which needs a parameterless
            // constructor, and it is filled through CopyTo only when the type implements
            // ICopyable; otherwise it stays default-constructed. When the source holds null, the
            // destination keeps its existing format object.
            ICopyable copyableSettings = m_FormatSettings as ICopyable;
            if (m_FormatSettings != null)
                _dest.m_FormatSettings = Activator.CreateInstance(m_FormatSettings.GetType());

            if(copyableSettings != null)
                copyableSettings.CopyTo(_dest.m_FormatSettings as ICopyable);    

            // The mixer settings are copied into a new object and the gain settings are cloned, so
            // the copy shares neither object with the source. A null on the source clears the
            // destination's value.
            if (this.AudioMixerSettings != null)
            {
                _dest.AudioMixerSettings = new MI2AudioMixerSettings();
                this.AudioMixerSettings.CopyTo(_dest.AudioMixerSettings);
            }
            else
                _dest.AudioMixerSettings = null;

            if (this.AudioGainSettings != null)
                _dest.AudioGainSettings = this.AudioGainSettings.Clone();
            else
                _dest.AudioGainSettings = null;
        }

        /// <summary>
        /// Returns Settings XML without format.
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            // Serializes into a memory buffer and decodes the bytes as UTF-8, the same encoding
            // FromXML uses to turn the string back into bytes.
            XmlSerializer serializer = new XmlSerializer(typeof(MI2EncoderCompressionSettings));
            MemoryStream mem = new MemoryStream();
            serializer.Serialize(mem, this);
            mem.Position = 0;
            string ret = System.Text.Encoding.UTF8.GetString(mem.ToArray());
            mem.Dispose();
            return ret;
        }

        /// <summary>
        /// This method is used to display settings in clip presets profile combo box.
        /// </summary>
        /// <returns>Name of the preset.</returns>
        public override string ToString()
        {
            return this.Name;
        }

		/// <summary>
		/// A null filename returns null. A missing or malformed file throws from FileStream or
		/// Deserialize.
		/// </summary>
		public static MI2EncoderCompressionSettings Load(string _filename)
		{
			if(_filename == null) return null;
        
			XmlSerializer serializer = new XmlSerializer(typeof(MI2EncoderCompressionSettings));

			FileStream stream = new FileStream(_filename, FileMode.Open, FileAccess.Read);
			MI2EncoderCompressionSettings settings = (MI2EncoderCompressionSettings)serializer.Deserialize(stream);
			stream.Close();
			return settings;
		}

		/// <summary>
		/// Rewinds the stream before reading, so the stream must be seekable. A failure to build
		/// the serializer returns null, while an error during deserialization propagates to the
		/// caller.
		/// </summary>
		public static MI2EncoderCompressionSettings Load(Stream _stream)
		{
			if(_stream == null)
				return null;

			XmlSerializer serializer = null;
			try
			{
				serializer = new XmlSerializer(typeof(MI2EncoderCompressionSettings));
			}
			catch(Exception)
			{
				return null; //Old snapshot version
			}
			_stream.Position = 0;
			return (MI2EncoderCompressionSettings)serializer.Deserialize(_stream);
		}

        /// <summary>
        /// Encodes the string as UTF-8 into a memory stream and reuses Load(Stream), so a
        /// serializer construction failure yields null; strXML must be non-null.
        /// </summary>
        public static MI2EncoderCompressionSettings FromXML(string strXML)
        {
            MemoryStream mem = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strXML));
            mem.Position = 0;
            MI2EncoderCompressionSettings ret = Load(mem);
            mem.Dispose();
            return ret;
        }

		/// <summary>
		/// Creates or overwrites the file at _filename and returns true whenever it finishes; any
		/// error surfaces as an exception.
		/// </summary>
		public static bool Save(MI2EncoderCompressionSettings _settings, string _filename)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(MI2EncoderCompressionSettings));
			TextWriter textWriter = new StreamWriter(_filename);
			serializer.Serialize(textWriter, _settings);
			textWriter.Close();
			return true;
		}


		#endregion Public methods

		/// <summary>
		/// Compares 2 instances of MI2EncoderCompressionSettings class.
		/// </summary>
		/// <param name="set1">First instance to be compared.</param>
		/// <param name="set2">Second instance.</param>
		/// <param name="checkIdentity">Check GUID and Name of presets.</param>
		/// <returns></returns>
		public static bool CheckSame(MI2EncoderCompressionSettings set1, MI2EncoderCompressionSettings set2, bool checkIdentity)
		{
			// Both are null
			if (set1 == null && set2 == null) return true;
			// At least one is null (the other one is not null)
			if (set1 == null || set2 == null) return false;
			// Different type of format settings
			if(set1.FormatSettings?.GetType() != set2.FormatSettings?.GetType()) return false;

			// The identity check is optional, so presets with different GUIDs or names can still
			// compare equal on content.
			if (checkIdentity)
			{
				if (set1.GUID != set2.GUID) return false;
				if (set1.Name != set2.Name) return false;
			}
			if (set1.AVUseType != set2.AVUseType) return false;
			if (set1.Format != set2.Format) return false;	
			
			// These are exact type tests, so a subclass of MIConfigurableSettings skips this
			// branch. Plain configurable, IIS and HLS settings return their own comparison result
			// directly, so the mixer and gain comparisons below apply only to other format types.
			if (set1.FormatSettings?.GetType() == typeof(MIConfigurableSettings))
				return MIConfigurableSettings.CheckSame((MIConfigurableSettings)set1.FormatSettings, (MIConfigurableSettings)set2.FormatSettings);
			
			if (set1.FormatSettings?.GetType() == typeof(IISSmoothStreamingSettings))
				return IISSmoothStreamingSettings.CheckSame(set1.IISSmoothStreaming, set2.IISSmoothStreaming);
			
			if (set1.FormatSettings?.GetType() == typeof(HLSSettings))
				return HLSSettings.CheckSame(set1.HLS, set2.HLS);
			// Both sides hold the same runtime type, so a property that does not match that type
			// is null on both sides.
			if (!MI2WMSettings.CheckSame(set1.WM, set2.WM)) return false;
			if (!MI2MP3Settings.CheckSame(set1.MP3, set2.MP3)) return false;
			if (!MI2PCMSettings.CheckSame(set1.PCM, set2.PCM)) return false;
		
			// QT and Uncompressed are compared through the base configurable comparison.
			if (!MIConfigurableSettings.CheckSame(set1.QT, set2.QT)) return false;
			if (!MIConfigurableSettings.CheckSame(set1.Uncompressed, set2.Uncompressed)) return false;

            if (!MI2AudioMixerSettings.CheckSame(set1.AudioMixerSettings, set2.AudioMixerSettings)) return false;
            if (!MI2AudioGainSettings.CheckSame(set1.AudioGainSettings, set2.AudioGainSettings)) return false;

			return true;
		}
	}
}
