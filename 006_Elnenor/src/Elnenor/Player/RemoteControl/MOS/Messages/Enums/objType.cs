using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[XmlType(AnonymousType = true)]
	[XmlRoot(IsNullable = false, Namespace = "")]
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	public enum objType
	{
		[Description("STILL")]
		STILL,
		[Description("AUDIO")]
		AUDIO,
		[Description("VIDEO")]
		VIDEO,
		[Description("NONE")]
		NONE
	}
}
