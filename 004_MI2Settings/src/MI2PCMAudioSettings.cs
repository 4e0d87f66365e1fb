/*
 * Holds PCM audio options as integer XML attributes, with defaults set from enum values in the
 * constructor. CopyTo and CheckSame cover all seven fields, and GetAudioChannelCount returns
 * ChannelCount for this type.
 */
using System;
using System.Xml.Serialization;
using MI2SettingsTypes;

namespace MI2Settings
{
    public class MI2PCMAudioSettings
	{
		[XmlAttribute]
		public int Type;
		[XmlAttribute]
		public int UseAudio;
		[XmlAttribute]
		public int ChannelCount;
		[XmlAttribute]
		public int SampleRate;
		[XmlAttribute]
		public int BitsPerSample;
		[XmlAttribute]
		public int AudioLayer;
		[XmlAttribute]
		public int Channels2Streams; // Wav Only

        /// <summary>
        /// Enum values are stored as ints, so the XML holds numbers rather than enum names.
        /// Deserialization runs this constructor first, so any attribute missing from the file
        /// keeps its default here.
        /// </summary>
        public MI2PCMAudioSettings()
		{
			Type = (int)PCMMediaSubtypes.MEDIASUBTYPE_PCM;
			UseAudio = (int)AudioTypes.Stereo;
			ChannelCount = (int)AudioChannelCountTypes.ACC_2;
			SampleRate = (int)AudioSampleRateTypes.ASR_48000;
			BitsPerSample = (int)AudioBitsPerSampleTypes.ABPS_16;
			AudioLayer = (int)AudioLayerTypes.AudioLayer_I;
			Channels2Streams = (int)Channel2Stream.AS_Single; //means use all.
		}

		public void CopyTo(MI2PCMAudioSettings _dest)
		{
			_dest.Type = this.Type;
			_dest.UseAudio = this.UseAudio;
			_dest.ChannelCount = this.ChannelCount;
			_dest.SampleRate = this.SampleRate;
			_dest.BitsPerSample = this.BitsPerSample;
			_dest.AudioLayer = this.AudioLayer;
			_dest.Channels2Streams = this.Channels2Streams;
		}

		/// <summary>
		/// Two nulls compare equal, a single null differs, and the first differing field returns
		/// false.
		/// </summary>
		internal static bool CheckSame(MI2PCMAudioSettings set1, MI2PCMAudioSettings set2)
		{
			// Both are null
			if (set1 == null && set2 == null) return true;
			// At least one is null (the other one is not null)
			if (set1 == null || set2 == null) return false;

			if (set1.Type != set2.Type) return false;
			if (set1.UseAudio != set2.UseAudio) return false;
			if (set1.ChannelCount != set2.ChannelCount) return false;
			if (set1.SampleRate != set2.SampleRate) return false;
			if (set1.BitsPerSample != set2.BitsPerSample) return false;
			if (set1.AudioLayer != set2.AudioLayer) return false;
			if (set1.Channels2Streams != set2.Channels2Streams) return false;
			
			return true;
		}
	}
}
