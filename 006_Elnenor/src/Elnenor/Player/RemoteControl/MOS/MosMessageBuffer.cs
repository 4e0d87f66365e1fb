namespace Elnenor.Player.RemoteControl.MOS
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Splits a character stream into messages, each ending with the closing mos tag, keeping an
    /// unterminated tail until later writes complete it. Not synchronized; MosReceiver calls it
    /// only under its own lock.
    /// </summary>
    public class MosMessageBuffer
    {
        #region Fields

        private readonly Queue<string> messages;
        private readonly StringBuilder buffer;

        private const string EndTag = "</mos>";

        #endregion

        #region Constructors

        public MosMessageBuffer()
        {
            this.messages = new Queue<string>();
            this.buffer = new StringBuilder();
        }

        #endregion

        public void Write(string data)
        {
            // Each closing tag ends one message. For "<mos>a</mos><mos>b</mos><mo", two messages
            // are queued and "<mo" waits; a later "s>c</mos>" then yields "<mos>c</mos>".
            this.buffer.Append(data);
            var text = this.buffer.ToString();
            int end;
            while ((end = text.IndexOf(EndTag, StringComparison.Ordinal)) > -1)
            {
                end += EndTag.Length;
                this.messages.Enqueue(text.Substring(0, end));
                text = text.Substring(end);
            }

            this.buffer.Length = 0;
            this.buffer.Append(text);
        }

        public bool HasMessage()
        {
            return this.messages.Count > 0;
        }

        public string GetMessage()
        {
            // Throws InvalidOperationException when the queue is empty, so call HasMessage first.
            return this.messages.Dequeue();
        }
    }
}
