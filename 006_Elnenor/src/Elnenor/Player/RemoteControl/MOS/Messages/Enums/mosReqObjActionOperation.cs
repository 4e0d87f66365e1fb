using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	[GeneratedCode("xsd", "2.0.50727.1432")]
	[XmlType(AnonymousType = true)]
	[Serializable]
	public enum mosReqObjActionOperation
	{
		NEW,
		UPDATE,
		DELETE
	}
}
