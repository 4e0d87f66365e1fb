using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
	[Serializable]
	[XmlType(AnonymousType = true)]
	[XmlRoot(IsNullable = false, Namespace = "")]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	public enum mode
	{
		MODALDIALOG,
		MODELESS,
		CONTAINED,
		TOOLBAR
	}
}
