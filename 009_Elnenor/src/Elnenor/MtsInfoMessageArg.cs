using System;
using System.Globalization;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor
{
    /// <summary>
    /// A message for the user: one of the known InfoMessage codes (shown in the user's language)
    /// with the values that go into its text, or a text of its own.
    /// </summary>
    [Serializable]
    public class MtsInfoMessageArg : EventArgs
    {
        private string m_Message;

        public MtsInfoMessageArg()
        {
            InfoMsg = InfoMessage.None;
            Args = new object[0];
        }

        public MtsInfoMessageArg(InfoMessage infoMessage, params object[] args)
        {
            InfoMsg = infoMessage;
            Args = args ?? new object[0];
        }

        /// <summary>A text of its own; the args are put into its {0}, {1}... places.</summary>
        public MtsInfoMessageArg(string message, params object[] args)
        {
            InfoMsg = InfoMessage.None;
            Args = args ?? new object[0];
            m_Message = Format(message, Args);
        }

        public InfoMessage InfoMsg { get; set; }

        public object[] Args { get; set; }

        /// <summary>
        /// The text: the one set, else the statement of InfoMsg in the user's language with the
        /// args put in.
        /// </summary>
        public string Message
        {
            get
            {
                if (m_Message != null)
                    return m_Message;
                if (InfoMsg == InfoMessage.None)
                    return string.Empty;
                string text = CasLang.GetStatement(typeof(InfoMessage).Name, InfoMsg.ToString());
                return Format(text, Args);
            }
            set
            {
                m_Message = value;
            }
        }

        private static string Format(string text, object[] args)
        {
            if (text == null || args == null || args.Length == 0)
                return text;
            try
            {
                return string.Format(CultureInfo.CurrentCulture, text, args);
            }
            catch (FormatException)
            {
                return text + " " + string.Join(" ", Array.ConvertAll(args, a => Convert.ToString(a)));
            }
        }

        public override string ToString()
        {
            return Message;
        }
    }

    /// <summary>
    /// The same message under the name the synchronizer code uses.
    /// </summary>
    [Serializable]
    public class ObmenoInfoMessageArg : MtsInfoMessageArg
    {
        public ObmenoInfoMessageArg()
        {
        }

        public ObmenoInfoMessageArg(InfoMessage infoMessage, params object[] args)
            : base(infoMessage, args)
        {
        }

        public ObmenoInfoMessageArg(string message, params object[] args)
            : base(message, args)
        {
        }
    }
}
