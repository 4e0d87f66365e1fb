/*
 * Maps a <mosProfile> element whose number attribute holds an int and whose text content is Value.
 * For example, number 3 with Value "YES" writes <mosProfile number="3">YES</mosProfile>.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "2.0.50727.1432"), DesignerCategory("code"), DebuggerStepThrough, XmlType(AnonymousType=true), XmlRoot(Namespace="", IsNullable=false)]
    public class mosProfile
    {
        private int numberField;
        private string valueField;

        [XmlAttribute]
        public int number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        /// <summary>
        /// [XmlText] places Value as the element's character content; a null Value leaves the
        /// element empty.
        /// </summary>
        [XmlText]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
