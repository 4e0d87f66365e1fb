namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(IsNullable=false, Namespace="")]
    public class mosItemReplace : SubItem {
        private string roIDField;

        private string storyIDField;

        private item itemField;

        public string roID
        {
            get
            {
                return this.roIDField;
            }
            set
            {
                this.roIDField = value;
            }
        }

        public string storyID
        {
            get
            {
                return this.storyIDField;
            }
            set
            {
                this.storyIDField = value;
            }
        }

        public item item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }
}
