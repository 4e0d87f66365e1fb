using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	[XmlType(IncludeInSchema = false)]
	public enum deviceType
	{
		MOS,
		NCS
	}
}
