using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;



namespace MI2Settings
{
  /// <summary>
  /// Multi-profile package: a list of inner presets kept as serialized XML.
  /// </summary>
  public abstract class MultiProfileSettingsBase : IFileFormatSettings, ICopyable
  {
    [XmlArrayItem(ElementName = "Preset")]
    public List<SubPresetItem> Presets;

    #region Container class for a "File Setup" Preset in the multiprofile

    /// <summary>
    /// This class is used by clients such as IISSS, HLS and SMIL to create a list of inner presets.
    /// "Inner Preset" means a preset referenced from a profile rather than a preset in the regular
    /// preset list.
    /// </summary>
    public class SubPresetItem
    {
      [XmlIgnore]
      public string Name
      {
        // Reading Name can deserialize PresetData and throw if the data is invalid; with no preset
        // it gives "".
        get
        {
          GetPreset();
          if (m_Preset != null)
            return m_Preset.Name;
          return "";

        }
      }

      [XmlAttribute]
      public int Format;
      [XmlAttribute]
      public bool IsAudio;//not used
      [XmlAttribute]
      public int Bitrate;//not used

      /// <summary>
      /// Serialized XML of the inner preset; m_Preset is a lazily filled cache of it.
      /// </summary>
      public string PresetData;
      private MI2EncoderCompressionSettings m_Preset = null;

      public SubPresetItem()
      {

      }

      // This is used by some clients to create subpreset item
      public SubPresetItem(MI2EncoderCompressionSettings preset)
      {

        SetPreset(preset);
      }

      public void SetPreset(MI2EncoderCompressionSettings preset)
      {
        m_Preset = preset;
        Format = preset.Format;
        // Format and PresetData are taken from the preset at this moment, so later edits to the
        // preset are not reflected in PresetData.
        PresetData = MtsSerializer.SerializeToXML(preset, true);
      }

      public MI2EncoderCompressionSettings GetPreset()
      {
        if (m_Preset == null)
        {
          // Deserializes once and caches; later changes to PresetData are ignored until m_Preset
          // is reset.
          m_Preset = (MI2EncoderCompressionSettings)MtsSerializer.DeserializeXML(this.PresetData, typeof(MI2EncoderCompressionSettings), true);
        }
        return m_Preset;
      }
      public SubPresetItem Clone()
      {
        // Shallow copy; the clone shares the cached m_Preset object with the original.
        return (SubPresetItem)MemberwiseClone();
      }

      public override string ToString()
      {
        if (m_Preset == null)
          this.GetPreset();
        if (m_Preset != null)
          return m_Preset.ToString();
        return base.ToString();
      }
    };
    #endregion
    public MultiProfileSettingsBase()
    {
      Presets = new List<SubPresetItem>();
    }

    #region Overrides

		public abstract string GetFileExtension();

		/// <summary>
		/// Reuses the destination list when it exists; items are cloned, so the lists are separate
		/// but cached presets are shared.
		/// </summary>
		public virtual void CopyTo(ICopyable dest)
		{
			MultiProfileSettingsBase d = (MultiProfileSettingsBase)dest;
			if (d.Presets == null)
				d.Presets = new List<SubPresetItem>();
			else
				d.Presets.Clear();
			if (this.Presets != null)
			{
				for (int i = 0; i < this.Presets.Count; ++i)
				{
					d.Presets.Add(this.Presets[i].Clone());
				}
			}
		}

		#endregion

		#region Helpers

		// Common comparison function can be used by HLS/IISSS because they have the same type of elements in the list of the profiles
		internal static bool CheckSame(MultiProfileSettingsBase set1, MultiProfileSettingsBase set2)
		{
			if (set1 == null && set2 == null)
				return true;

			if (set1 == null || set2 == null)
				return false;

			// A null list and an empty list count as the same.
			bool set1HasProfiles = set1.Presets != null && set1.Presets.Count > 0;
			bool set2HasProfiles = set2.Presets != null && set2.Presets.Count > 0;
			if (set1HasProfiles != set2HasProfiles)
				return false;
			if (!set1HasProfiles && !set2HasProfiles)
				return true;

			// The counts are compared first, then each inner preset's format and serialized data.
			if (set1.Presets.Count != set2.Presets.Count)
				return false;

			for (int i = 0; i < set1.Presets.Count; ++i)
			{
				if (set1.Presets[i].Format != set2.Presets[i].Format || set1.Presets[i].PresetData != set2.Presets[i].PresetData)
					return false;
			}

			return true;
		}

		#endregion

	}
}
