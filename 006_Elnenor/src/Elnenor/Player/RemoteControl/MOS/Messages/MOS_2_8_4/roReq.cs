using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    [Serializable]
    [DesignerCategory("code")]
    [XmlRoot(IsNullable = false, Namespace = "")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [GeneratedCode("xsd", "2.0.50727.1432")]
    public class roReq : SubItem
    {
        private string roIDField;

        public string roID
        {
            get
            {
                return roIDField;
            }
            set
            {
                roIDField = value;
            }
        }

        public roReq()
        {
        }
    }
}
