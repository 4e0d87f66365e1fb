using System;
using Elnenor.Library;

namespace Elnenor.Media.Transcode
{
    /// <summary>
    /// A CarbonCoder preset as the profile holds it: its name, module and preset GUIDs and the
    /// preset file.
    /// </summary>
    [Serializable]
    public class MtsCarbonCoderAVProfile
    {
        public string Name { get; set; }
        public string ModuleGUID { get; set; }
        public string PresetGUID { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Finds transcode profiles. A profile is kept in the project's settings as its XML (with its
    /// preset data) under "TranscodeProfile:" and its identity; a profile named by text is either
    /// that XML or the identity of a kept one.
    /// </summary>
    public static class MtsTranscodeProfileHelper
    {
        public const string ProfileKeyPrefix = "TranscodeProfile:";

        /// <summary>
        /// The profile that <paramref name="profile"/> names: a profile XML, or the identity of a
        /// profile kept in the project; null when there is none.
        /// </summary>
        public static MtsTranscodeProfile GetProfile(MLProject project, string profile)
        {
            if (string.IsNullOrEmpty(profile))
                return null;
            if (profile.TrimStart().StartsWith("<"))
                return MtsTranscodeProfile.FromXML(profile);
            if (project == null || project.ProjectInfo == null)
                return null;
            string xml = project.ProjectInfo.GetStrValue(ProfileKeyPrefix + profile);
            return string.IsNullOrEmpty(xml) ? null : MtsTranscodeProfile.FromXML(xml);
        }

        /// <summary>
        /// The profile with its preset data: itself when it has it, else loaded from the project.
        /// </summary>
        public static MtsTranscodeProfile GetProfile(MLProject project, MtsTranscodeProfile profile)
        {
            LoadProfile(project, profile);
            return profile;
        }

        /// <summary>
        /// Gives a profile that came without its preset data (e.g. from a bin's options) the data
        /// of the project's profile of the same identity.
        /// </summary>
        public static void LoadProfile(MLProject project, MtsTranscodeProfile profile)
        {
            if (profile == null || profile.Profile != null || string.IsNullOrEmpty(profile.ProfileIdentity))
                return;
            MtsTranscodeProfile kept = GetProfile(project, profile.ProfileIdentity);
            if (kept != null && kept.Profile != null)
                profile.SetProfile(kept.Profile);
        }
    }
}
