/*
 * Maps a <mosReqAll> element whose only content is the int pause.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "2.0.50727.1432"), DebuggerStepThrough, XmlType(AnonymousType=true), XmlRoot(Namespace="", IsNullable=false), DesignerCategory("code")]
    public class mosReqAll : SubItem
    {
        private int pauseField;

        public int pause
        {
            get
            {
                return this.pauseField;
            }
            set
            {
                this.pauseField = value;
            }
        }

        public mosReqAll()
        {
            // pause starts at 0 and, with no Specified flag, is always written, so an untouched
            // request carries <pause>0</pause>.
            this.pauseField = 0;
        }
    }
}
