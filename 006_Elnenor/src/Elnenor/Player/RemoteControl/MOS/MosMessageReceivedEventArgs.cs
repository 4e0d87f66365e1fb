/*
 * Carries the adapter's reply to an incoming MOS message from MosReceiver to the listener, which
 * sends it back; a null reply raises no event.
 */
namespace Elnenor.Player.RemoteControl.MOS
{
    using System;
    using Messages;

    public class MosMessageReceivedEventArgs : EventArgs
    {
        #region Fields

        private IMOS message;

        #endregion

        public MosMessageReceivedEventArgs(IMOS message)
        {
            this.message = message;
        }

        public IMOS Message
        {
            get { return this.message; }
            set { this.message = value; }
        }
    }
}
