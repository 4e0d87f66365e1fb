using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
	[XmlType(AnonymousType = true)]
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.1432")]
	public enum ncsReqStoryActionOperation
	{
		NEW,
		UPDATE,
		REPLACE
	}
}
