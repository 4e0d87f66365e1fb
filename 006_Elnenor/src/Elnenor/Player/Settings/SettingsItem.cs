/*
 * Holds one settings key and value pair, which XmlSerializer writes as attributes of the item's
 * element rather than as child elements.
 */
using System.Xml.Serialization;

#pragma warning disable 1591
namespace Elnenor.Player.Settings
{
    public struct SettingsItem
    {
        [XmlAttribute]
        public string Key;
        [XmlAttribute]
        public string Value;

        public SettingsItem(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }

    #pragma warning restore 1591
}
