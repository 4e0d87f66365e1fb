using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// One automatic transcoding preset: its name (the name of what it makes) and, for each asset
    /// kind, the transcode profile and overlay XML.
    /// </summary>
    [Serializable]
    public class MtsTranscodeAutomationParam
    {
        public string Name { get; set; }
        public string VideoProfile { get; set; }
        public string AudioProfile { get; set; }
        public string ImageProfile { get; set; }
        public string SequenceProfile { get; set; }
        public string Overlay { get; set; }
        public string SequenceOverlay { get; set; }

        /// <summary>The profile XML for an asset kind; null for kinds without one.</summary>
        public string GetProfile(CasObjectType assetType)
        {
            switch (assetType)
            {
                case CasObjectType.Video: return VideoProfile;
                case CasObjectType.Audio: return AudioProfile;
                case CasObjectType.Image: return ImageProfile;
                case CasObjectType.Sequence: return SequenceProfile;
                default: return null;
            }
        }
    }

    /// <summary>
    /// The project's automatic transcoding presets (kept as XML in the project setting
    /// TranscodeAutomationPresets) and which of them an asset still lacks.
    /// </summary>
    public static class MtsTranscodeAutomationHelper
    {
        public const string PresetsKey = "TranscodeAutomationPresets";

        public static List<MtsTranscodeAutomationParam> LoadPresets(MLProject project)
        {
            string xml = project == null || project.ProjectInfo == null ? null : project.ProjectInfo.GetStrValue(PresetsKey);
            if (string.IsNullOrEmpty(xml))
                return new List<MtsTranscodeAutomationParam>();
            XmlSerializer serializer = new XmlSerializer(typeof(List<MtsTranscodeAutomationParam>));
            using (StringReader reader = new StringReader(xml))
                return (List<MtsTranscodeAutomationParam>)serializer.Deserialize(reader);
        }

        /// <summary>
        /// The presets (the project's when <paramref name="presets"/> is null) that have a
        /// profile for the asset's kind and whose result the asset has not got yet: no attachment
        /// of the asset bears the preset's name.
        /// </summary>
        public static List<MtsTranscodeAutomationParam> GetMissingList(CasObject obj, List<MtsTranscodeAutomationParam> presets)
        {
            if (obj == null)
                return null;
            if (presets == null)
                presets = LoadPresets(obj.OwnerProject);
            List<MtsTranscodeAutomationParam> missing = new List<MtsTranscodeAutomationParam>();
            foreach (MtsTranscodeAutomationParam preset in presets)
            {
                if (string.IsNullOrEmpty(preset.GetProfile(obj.AssetType)))
                    continue;
                if (obj.Attachments != null && obj.Attachments.Exists(a => a.Name == preset.Name))
                    continue;
                missing.Add(preset);
            }
            return missing;
        }
    }
}
