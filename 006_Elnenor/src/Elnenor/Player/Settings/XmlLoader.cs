using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Elnenor.Player.Settings
{
	/// <summary>
	/// Reads and writes name/value settings as an XML file of &lt;setting name="" value=""/&gt;
	/// elements.
	/// </summary>
	internal static class XmlLoader
	{
		/// <summary>
		/// A file that does not exist yet loads nothing.
		/// </summary>
		public static void Load(IDictionary<string, string> values, string path)
		{
			if (!File.Exists(path))
				return;

			foreach (var element in XDocument.Load(path).Root.Elements("setting"))
				values[(string)element.Attribute("name")] = (string)element.Attribute("value");
		}

		public static void Save(IDictionary<string, string> values, string path)
		{
			new XDocument(new XElement("settings",
				values.Select(pair => new XElement("setting", new XAttribute("name", pair.Key), new XAttribute("value", pair.Value ?? "")))))
				.Save(path);
		}
	}
}
