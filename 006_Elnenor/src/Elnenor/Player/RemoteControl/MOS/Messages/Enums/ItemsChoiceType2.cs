using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[XmlType(IncludeInSchema = false)]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	[Serializable]
	public enum ItemsChoiceType2
	{
		item,
		itemID,
		story,
		storyID
	}
}
