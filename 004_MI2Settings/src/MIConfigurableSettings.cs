/*
 * Holds encoder settings as a list of named property groups and reads typed values from them by
 * group and property name through GetValue. These values include the extension, audio state,
 * aspect-ratio method, frame rate and bit rates. Lookups search only the first top-level group and
 * the groups nested in it, matching names exactly. Copying shares the group objects, while
 * comparison walks the group trees in order. Derived classes override GetFileExtension, and CopyTo
 * is virtual so that Clone reaches their own copying.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;

namespace MI2Settings
{
	public class MIConfigurableSettings : IMtsDynamicSettings, IFileFormatSettings, ICopyable
	{
		[XmlArrayItem(ElementName="PropertyGroup")]
		public List<MI2CompPropertyGroupInfo> Settings { get; set; }
        public string CustomSettings;


		public MIConfigurableSettings()
		{
			Settings = new List<MI2CompPropertyGroupInfo>();
		}

		#region Clone

		public virtual void CopyTo(ICopyable dest)
		{
			// The destination's list object is kept and refilled, but the groups are not
			// duplicated. Afterwards both instances hold the same group objects, so a changed
			// property value shows in both.
			MIConfigurableSettings d = (MIConfigurableSettings)dest;
			d.Settings.Clear();
			d.Settings.AddRange(Settings);
		}

		public MIConfigurableSettings Clone()
		{
			// Needs a public parameterless constructor on the runtime type. The copy has that same
			// type, so cloning a WebMSettings gives a WebMSettings.
			MIConfigurableSettings copy = (MIConfigurableSettings)Activator.CreateInstance(this.GetType());
			CopyTo(copy);
			return copy;
		}
		#endregion


		#region Commmon Methods


		public virtual String GetFileExtension()
		{
			// "MP4" and "FMP4" both give ".mp4". Unlisted types and a missing Type give ".mpg".
			string muxertype = (string)GetValue("Muxer Settings", "Type");
			if (muxertype == "MPEG PS")
				return ".mpg";
			else if (muxertype == "MPEG TS")
				return ".ts";
			else if (muxertype == "MP4")
				return ".mp4";
			else if (muxertype == "Elementary")
				return ".h264";
			else if (muxertype == "MXF")
				return ".mxf";
			else if (muxertype == "AVI")
				return ".avi";
			else if (muxertype == "MOV")
				return ".mov";
			else if (muxertype == "DIF")
				return ".dif";
			else if (muxertype == "FMP4")
				return ".mp4";
			else
				return ".mpg";
		}

		public bool IsElementary()
		{
			// Any exception during the lookup is swallowed, so the answer is false rather than a
			// throw.
			try
			{
				string muxertype = (string)GetValue("Muxer Settings", "Type");
				if (muxertype == "Elementary")
					return true;
			}
			catch
			{
			}
			return false;
		}

		public bool IsAudioEnabled()
		{
			try
			{
				string audioEnable = (string)GetValue("Audio Settings", "Use Audio");
				// Only the exact text "If Exist" counts as enabled.
				if (audioEnable == "If Exist")
					return true;
			}
			catch
			{
			}
			return false;
		}

		public string GetAudioFileExtension()
		{
			try
			{
				string audiotype = (string)GetValue("Audio Settings", "Type");
				if (audiotype == "AAC")
					return ".aac";
				if (audiotype == "PCM")
					return ".wav";
				if (audiotype == "MPEG")
					return ".mpa";
			}
			catch
			{
			}
			return null;
		}


		public MtsMI2ARConversionMethod GetARConversion()
		{
			// Names must match the stored data character for character, since GetProperty compares
			// with ==. An unmatched or missing value gives ARCONV_UNKNOWN.
			string convsion = GetValue("Aspect Ratio Convertion", "Convertion Method") as string;
			if (convsion != null)
			{
				switch (convsion)
				{
					case "Do Nothing":
						return MtsMI2ARConversionMethod.ARCONV_DO_NOTHING;
					case "Crop":
						return MtsMI2ARConversionMethod.ARCONV_CROP;
					case "LetterBox":
						return MtsMI2ARConversionMethod.ARCONV_LETTER_BOX;
					default:
						break;
				}
			}
			return MtsMI2ARConversionMethod.ARCONV_UNKNOWN;
		}


		public double GetFrameRate()
		{
			// A missing or blank value gives 0. Other text is parsed with the current culture and
			// throws if it is not a number.
			string fpsstr = (string)this.GetValue("Video Settings", "Frame Rate");
			if (fpsstr == null) return 0;
			fpsstr = fpsstr.Trim();
			if (string.IsNullOrEmpty(fpsstr)) return 0;
			//migrated to .net 2, need specify the culture info
			string DecSym = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			// Either separator is turned into the culture's decimal separator before parsing. With
			// "," as the separator, "29.97" becomes "29,97" and parses as 29.97.
			if (fpsstr.IndexOf(',') > -1 && DecSym != ",") fpsstr = fpsstr.Replace(",", DecSym);
			if (fpsstr.IndexOf('.') > -1 && DecSym != ".") fpsstr = fpsstr.Replace(".", DecSym);

			return Double.Parse(fpsstr);

		}

		public int GetTotalBitrate()
		{
			return GetVideoBitrate() + GetAudioBitrate();
		}

		public int GetVideoBitrate()
		{
			string vbitratestr = (string)GetValue("Video Settings", "Target Bitrate");
			if (vbitratestr == null) return 0;
			int brt = 0;
			// The stored value is in thousands, so "1500" gives 1500000. Values above 2147483 do
			// not fit in an int after scaling.
			if (Int32.TryParse(vbitratestr, out brt))
				return brt * 1000;
			else
				return 0;
		}

		public int GetAudioBitrate()
		{
			string abitratestr = (string)GetValue("Audio Settings", "Bitrate");
			if (abitratestr == null) return 0;
			int brt = 0;
			if (Int32.TryParse(abitratestr, out brt))
				return brt * 1000;
			else
				return 0;
		}
		#endregion

		#region static helpers

		internal static bool CheckSame(MIConfigurableSettings set1, MIConfigurableSettings set2)
		{
			if (set1 == null && set2 == null)
				return true;

			if (set1 == null || set2 == null)
				return false;

			if (!CompareSettings(set1.Settings, set2.Settings))
				return false;
			return true;
		}

		/// <summary>
		/// Group counts are compared, then each group in order with its nested properties.
		/// </summary>
		protected static bool CompareSettings(List<MI2CompPropertyGroupInfo> set1, List<MI2CompPropertyGroupInfo> set2)
		{
			// Two null lists are equal. A null list and a non-null list are not, even when the
			// non-null one is empty.
			if (set1 == null && set2 == null)
				return true;

			if (set1 == null || set2 == null)
				return false;

			if (set1.Count != set2.Count)
				return false;
			for (int i = 0; i < set1.Count; ++i)
			{
				if (!compareProperties(set1[i], set2[i]))
					return false;
			}
			return true;
		}

		private static bool compareProperties(MI2CompProperty prop1, MI2CompProperty prop2)
		{
			// Properties match on Name and Value only; Type, UpdatePolicy, IsVisible and
			// Serializable are ignored. A property never equals a group.
			if (prop1 is MI2CompPropertyInfo)
			{
				MI2CompPropertyInfo info1 = (MI2CompPropertyInfo)prop1;
				MI2CompPropertyInfo info2 = prop2 as MI2CompPropertyInfo;
				if (info2 == null)
					return false;
				if (info1.Name != info2.Name || info1.Value != info2.Value)
					return false;
			}
			else if (prop1 is MI2CompPropertyGroupInfo)
			{
				MI2CompPropertyGroupInfo group1 = (MI2CompPropertyGroupInfo)prop1;
				MI2CompPropertyGroupInfo group2 = prop2 as MI2CompPropertyGroupInfo;

				if (group2 == null)
					return false;

				// Groups match on Name, then element by element on Properties, recursing into
				// subgroups. Two null lists end the check as equal.
				if (group1.Name != group2.Name)
					return false;

				//Also compare sub properties
				if (group1.Properties == null && group2.Properties == null)
					return true;

				if (group1.Properties == null || group2.Properties == null)
					return false;

				if (group1.Properties.Count != group2.Properties.Count)
					return false;

				for (int j = 0; j < group1.Properties.Count; ++j)
				{
					MI2CompProperty item1 = group1.Properties[j];
					MI2CompProperty item2 = group2.Properties[j];
					if (!compareProperties(item1, item2))
						return false;
				}
			}
			return true;
		}

		#endregion

		#region IMtsDynamicSettings

		public object GetValue(string groupName, string name)
		{
			MI2CompPropertyInfo prop = GetProperty(groupName, name);
			if (prop != null)
				return prop.Value;
			return null;
		}

		public MI2CompPropertyInfo GetProperty(string groupName, string name)
		{
			// Only Settings[0] and the groups nested in it are searched; later top-level groups
			// are never looked at.
			if (this.Settings != null && this.Settings.Count > 0)
				return GetProperty(this.Settings[0], groupName, name);
			return null;
		}

		MI2CompPropertyInfo GetProperty(MI2CompPropertyGroupInfo group, string groupName, string name)
		{
			// When this group has the wanted name, only its direct properties are checked. A miss
			// here returns null without descending into its subgroups.
			if (group.Name == groupName && group.Properties != null)
			{
				for (int j = 0; j < group.Properties.Count; ++j)
				{
					MI2CompPropertyInfo property = group.Properties[j] as MI2CompPropertyInfo;
					if (property != null && property.Name == name)
						return property;
				}
			}
			else
			{
				// to return the value for sub setting properties
				if (group.Properties != null)
				{
					// Otherwise subgroups are searched depth-first in list order, so a name
					// repeated in two subgroups resolves to the earlier one.
					for (int j = 0; j < group.Properties.Count; ++j)
					{
						MI2CompPropertyGroupInfo subGroup = group.Properties[j] as MI2CompPropertyGroupInfo;
						if (subGroup != null)
						{
							MI2CompPropertyInfo found = GetProperty(subGroup, groupName, name);
							if (found != null)
								return found;
						}
					}
				}
			}

			return null;
		}


		#endregion
	}
}
