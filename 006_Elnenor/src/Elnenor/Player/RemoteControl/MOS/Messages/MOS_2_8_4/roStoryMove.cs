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
    public class roStoryMove : SubItem
    {
        private string roIDField;

        private string storyIDField;

        private string storyID1Field;

        [XmlElement(Order = 0)]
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

        [XmlElement(Order = 1)]
        public string storyID
        {
            get
            {
                return storyIDField;
            }
            set
            {
                storyIDField = value;
            }
        }

        [XmlElement("storyID", Order = 2)]
        public string storyID1
        {
            get
            {
                return storyID1Field;
            }
            set
            {
                storyID1Field = value;
            }
        }

        public roStoryMove()
        {
        }
    }
}
