using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[GeneratedCode("xsd", "2.0.50727.1432")]
	[XmlType(IncludeInSchema = false)]
	[Serializable]
	public enum ItemsChoiceType
	{
		b,
		em,
		i,
		pi,
		pkg,
		tab,
		u
	}
}
