/*
 * Holds one translation entry, read from the Name and Value attributes of an Item element.
 */
using System.Xml.Serialization;

namespace Elnenor.Player.Localization
{
    public struct XmlLanguageTranslationItem {
        private string _name;
        private string _value;

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Value { get; set; }
    }
}
