/*
 * Maps one translation group: its Name attribute, plus its Item elements, which sit directly under
 * the group with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elnenor.Player.Localization
{
    public struct XmlLanguageTranslationGroup {
        private string _name;
        private List<XmlLanguageTranslationItem> _items;
        [XmlAttribute] public string Name { get; set; }

        [XmlElement("Item")]
        public List<XmlLanguageTranslationItem> Items { get; set; }
    }
}
