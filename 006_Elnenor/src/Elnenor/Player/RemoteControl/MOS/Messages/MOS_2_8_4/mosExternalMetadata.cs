namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(IsNullable=false, Namespace="")]
    public class mosExternalMetadata {
        
        private string mosScopeField;
        
        private string mosSchemaField;
        
        private System.Xml.XmlElement mosPayloadField;
        
        public string mosScope {
            get {
                return this.mosScopeField;
            }
            set {
                this.mosScopeField = value;
            }
        }
        
        public string mosSchema {
            get {
                return this.mosSchemaField;
            }
            set {
                this.mosSchemaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement mosPayload {
            get {
                return this.mosPayloadField;
            }
            set {
                this.mosPayloadField = value;
            }
        }
    }
}
