namespace Elnenor.Player.RemoteControl.MOS
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Splits a character stream into messages on the '?' delimiter, keeping an unterminated tail
    /// until later writes complete it. Not synchronized; MosReceiver calls it only under its own
    /// lock.
    /// </summary>
    public class MosMessageBuffer
    {
        #region Fields

        private readonly Queue<string> messages;
        private readonly StringBuilder buffer;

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
            // Each delimiter closes one message. For "ab?cd?e", "ab" and "cd" are queued and "e"
            // waits; a later "f?" then yields "ef". Two delimiters in a row queue an empty
            // message.
            while (data.IndexOf('?') > -1)
            {
                this.buffer.Append(data.Substring(0, data.IndexOf('?')));
                this.messages.Enqueue(this.buffer.ToString());
                this.buffer.Length = 0;
                data = data.Substring(data.IndexOf('?') + 1);
            }

            this.buffer.Append(data);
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
