using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [GeneratedCode("xsd", "2.0.50727.1432")]
    [XmlRoot(IsNullable = false, Namespace = "")]
    public class roStat : SubItem
    {
        private string roIDField;

        private string statusField;

        private string timeField;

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

        public string status
        {
            get
            {
                return statusField;
            }
            set
            {
                statusField = value;
            }
        }

        public string time
        {
            get
            {
                return timeField;
            }
            set
            {
                timeField = value;
            }
        }

        public roStat()
        {
        }
    }
}
