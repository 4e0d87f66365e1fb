namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(IsNullable=false, Namespace="")]
    public class mosListAll : SubItem {
        
        private mosObj[] mosObjField;
        
        [System.Xml.Serialization.XmlElementAttribute("mosObj")]
        public mosObj[] mosObj {
            get {
                return this.mosObjField;
            }
            set {
                this.mosObjField = value;
            }
        }
    }
}
