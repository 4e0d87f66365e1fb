using Elnenor.Library;
using MI2Settings;

namespace Elnenor.Media.Transcode
{
	/// <summary>
	/// A project's overlay presets: each is kept as XML in the project's properties under
	/// PropertyPrefix + its GUID.
	/// </summary>
	public static class MtsOverlayPresetsHelper
	{
		public const string PropertyPrefix = "OverlayPreset:";

		/// <summary>
		/// The project's preset with this GUID or name, or null.
		/// </summary>
		public static MtsOverlaySettings GetProfile(MLProject project, string guidOrName)
		{
			if (project == null || project.Database == null || string.IsNullOrEmpty(guidOrName))
				return null;
			string[] keys = project.Database.ObjectPropertiesGetKeys(project.GUID);
			if (keys == null)
				return null;
			foreach (string key in keys)
			{
				if (!key.StartsWith(PropertyPrefix))
					continue;
				object xml = project.Database.ObjectPropertiesGet(project.GUID, key);
				MtsOverlaySettings preset = xml == null ? null : MtsOverlaySettings.FromXML(xml.ToString());
				if (preset != null && (preset.GUID == guidOrName || preset.Name == guidOrName))
					return preset;
			}
			return null;
		}

		/// <summary>
		/// The project's stored copy of a preset (same GUID); the preset itself when the project
		/// has none.
		/// </summary>
		public static MtsOverlaySettings GetProfile(MLProject project, MtsOverlaySettings preset)
		{
			if (preset == null)
				return null;
			return GetProfile(project, preset.GUID) ?? preset;
		}

		/// <summary>
		/// Puts the asset's values into the text items bound to a field, then lays the items out
		/// on a frame of the given size (none when the size is 0).
		/// </summary>
		public static void FillBoundPresetItems(MLProject project, CasObject obj, MtsOverlaySettings preset, int frameWidth, int frameHeight)
		{
			foreach (OverlayFilterItem item in preset.OverlayItems)
			{
				TextOverlayItem text = item as TextOverlayItem;
				int fieldID;
				if (text != null && text.FieldID != null && int.TryParse(text.FieldID, out fieldID))
					text.Content = obj.Metadata.GetString(fieldID);
				if (frameWidth > 0 && frameHeight > 0)
					item.UpdateRegion(frameWidth, frameHeight);
			}
		}
	}
}
