/*
 * Holds a <mosObjList> element for XmlSerializer: a queryID, three int counters, a status text,
 * the mosObj items inside a <list> element, and username as an attribute of the root. Each item
 * uses the same mapping as a standalone mosObj.
 */
namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "2.0.50727.1432"), DesignerCategory("code"), DebuggerStepThrough, XmlType(AnonymousType=true), XmlRoot(Namespace="", IsNullable=false)]
    public class mosObjList : SubItem
    {
        private string queryIDField;
        private int listReturnStartField;
        private int listReturnEndField;
        private int listReturnTotalField;
        private string listReturnStatusField;
        private mosObj[] listField;
        private string usernameField;

        public string queryID
        {
            get
            {
                return this.queryIDField;
            }
            set
            {
                this.queryIDField = value;
            }
        }

        public int listReturnStart
        {
            get
            {
                return this.listReturnStartField;
            }
            set
            {
                this.listReturnStartField = value;
            }
        }

        public int listReturnEnd
        {
            get
            {
                return this.listReturnEndField;
            }
            set
            {
                this.listReturnEndField = value;
            }
        }

        public int listReturnTotal
        {
            get
            {
                return this.listReturnTotalField;
            }
            set
            {
                this.listReturnTotalField = value;
            }
        }

        public string listReturnStatus
        {
            get
            {
                return this.listReturnStatusField;
            }
            set
            {
                this.listReturnStatusField = value;
            }
        }

        /// <summary>
        /// Items go inside a &lt;list&gt; wrapper, each as a &lt;mosObj&gt; element.
        /// IsNullable=false means null entries are skipped rather than written with xsi:nil.
        /// </summary>
        [XmlArrayItem("mosObj", IsNullable=false)]
        public mosObj[] list
        {
            get
            {
                return this.listField;
            }
            set
            {
                this.listField = value;
            }
        }

        /// <summary>
        /// Written as an attribute on &lt;mosObjList&gt;, not as a child element, and left off when
        /// null.
        /// </summary>
        [XmlAttribute]
        public string username
        {
            get
            {
                return this.usernameField;
            }
            set
            {
                this.usernameField = value;
            }
        }

        public mosObjList()
        {
            // A fresh list has start 1, end 0, total 0, status "OK" and a null list. The ints have
            // no Specified flags, so all three are always written even when the caller never sets
            // them.
            this.listReturnStartField = 1;
            this.listReturnEndField = 0;
            this.listReturnTotalField = 0;
            this.listReturnStatusField = "OK";
        }
    }
}
