namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(IsNullable=false, Namespace="")]
    public class mosAck : SubItem {
        
        private string objIDField;
        
        private string objRevField;
        
        private string statusField;
        
        private string statusDescriptionField;
        
        public string objID {
            get {
                return this.objIDField;
            }
            set {
                this.objIDField = value;
            }
        }
        
        public string objRev {
            get {
                return this.objRevField;
            }
            set {
                this.objRevField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string statusDescription {
            get {
                return this.statusDescriptionField;
            }
            set {
                this.statusDescriptionField = value;
            }
        }
    }
}
