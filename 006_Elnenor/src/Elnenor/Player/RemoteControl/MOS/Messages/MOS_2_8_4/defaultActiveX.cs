using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class defaultActiveX
    {

        private string modeField;

        private string controlFileLocationField;

        private string controlSlugField;

        private string controlNameField;

        private string controlDefaultParamsField;

        /// <remarks/>
        public string mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        /// <remarks/>
        public string controlFileLocation
        {
            get
            {
                return this.controlFileLocationField;
            }
            set
            {
                this.controlFileLocationField = value;
            }
        }

        /// <remarks/>
        public string controlSlug
        {
            get
            {
                return this.controlSlugField;
            }
            set
            {
                this.controlSlugField = value;
            }
        }

        /// <remarks/>
        public string controlName
        {
            get
            {
                return this.controlNameField;
            }
            set
            {
                this.controlNameField = value;
            }
        }

        /// <remarks/>
        public string controlDefaultParams
        {
            get
            {
                return this.controlDefaultParamsField;
            }
            set
            {
                this.controlDefaultParamsField = value;
            }
        }
    }
}
