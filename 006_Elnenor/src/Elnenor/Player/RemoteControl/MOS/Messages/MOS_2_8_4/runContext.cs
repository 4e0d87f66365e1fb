using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
	[Serializable]
	[XmlRoot(IsNullable = false, Namespace = "")]
	[XmlType(AnonymousType = true)]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	public enum runContext
	{
		BROWSE,
		EDIT,
		CREATE
	}
}
