/*
 * Maps a <mosReqObj> element whose only content is the objID string.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "2.0.50727.1432"), XmlType(AnonymousType=true), DesignerCategory("code"), DebuggerStepThrough, XmlRoot(Namespace="", IsNullable=false)]
    public class mosReqObj : SubItem
    {
        private string objIDField;

        /// <summary>
        /// A null objID writes no &lt;objID&gt; element, so the request then goes out with no ID at
        /// all.
        /// </summary>
        public string objID
        {
            get
            {
                return this.objIDField;
            }
            set
            {
                this.objIDField = value;
            }
        }
    }
}
