using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[Serializable]
	[XmlRoot(IsNullable = false, Namespace = "")]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	[XmlType(AnonymousType = true)]
	public enum roAir
	{
		[Description("READY")]
		READY,
		[Description("NOT READY"), XmlEnum("NOT READY")]
		NOTREADY
	}
}
