/*
 * Maps the root Language element for XmlSerializer: Code and Name come from attributes, and each
 * Group child of the Groups element becomes one translation group.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Player.Localization
{
    [XmlRoot("Language")]
    public class XmlLanguageData
    {
        private string _languageCode;
        private string _languageName;
        private List<XmlLanguageTranslationGroup> _groups;
        [XmlAttribute] public string Code { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlArrayItem("Group")] public List<XmlLanguageTranslationGroup> Groups { get; set; }
    }
}
