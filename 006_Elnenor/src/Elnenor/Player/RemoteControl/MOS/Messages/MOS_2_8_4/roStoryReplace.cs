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
    public class roStoryReplace : SubItem
    {
        private string roIDField;

        private string storyIDField;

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

        public roStoryReplace()
        {
        }
    }
}
