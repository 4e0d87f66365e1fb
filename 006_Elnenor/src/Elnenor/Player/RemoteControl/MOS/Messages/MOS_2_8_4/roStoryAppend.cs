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
    public class roStoryAppend : SubItem
    {
        private string roIDField;

        private story[] storyField;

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

        [XmlElement("story")]
        public story[] story
        {
            get
            {
                return storyField;
            }
            set
            {
                storyField = value;
            }
        }

        public roStoryAppend()
        {
        }
    }
}
