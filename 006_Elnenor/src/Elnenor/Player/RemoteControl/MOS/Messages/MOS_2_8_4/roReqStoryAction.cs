using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4
{
    [Serializable]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [GeneratedCode("xsd", "2.0.50727.1432")]
    [XmlRoot(IsNullable = false, Namespace = "")]
    [DesignerCategory("code")]
    public class roReqStoryAction : SubItem
    {
        private roStorySend roStorySendField;

        private roReqStoryActionOperation operationField;

        private string leaseLockField;

        private string usernameField;

        public roStorySend roStorySend
        {
            get
            {
                return roStorySendField;
            }
            set
            {
                roStorySendField = value;
            }
        }

        [XmlAttribute]
        public roReqStoryActionOperation operation
        {
            get
            {
                return operationField;
            }
            set
            {
                operationField = value;
            }
        }

        [XmlAttribute]
        public string leaseLock
        {
            get
            {
                return leaseLockField;
            }
            set
            {
                leaseLockField = value;
            }
        }

        [XmlAttribute]
        public string username
        {
            get
            {
                return usernameField;
            }
            set
            {
                usernameField = value;
            }
        }

        public roReqStoryAction()
        {
        }
    }
}
