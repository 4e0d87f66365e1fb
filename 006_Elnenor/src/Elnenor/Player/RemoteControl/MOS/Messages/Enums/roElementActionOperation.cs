using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[Serializable]
	[XmlType(AnonymousType = true)]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	public enum roElementActionOperation
	{
		INSERT,
		REPLACE,
		MOVE,
		DELETE,
		SWAP
	}
}
