/*
 * Maps the IMessageBox overloads onto MessageForm's static show methods, one call each. The two
 * properties read and write MessageForm's static state rather than anything kept here. Show
 * overloads wait on the form and return its DialogResult. ShowAsync opens a new MessageForm
 * modelessly and returns at once, so no answer comes back from it.
 */
namespace Playout
{
    using System.Drawing;
    using System.Windows.Forms;
    using Elnenor.Player.Localization;
    using Elnenor.Player.UI.Common;

    /// <summary>
    /// The Player's message box: every Show opens a MessageForm. AutoCloseTimeOut is the message
    /// form's countdown in seconds, and CheckValue is set when a box closes with its check box
    /// ticked.
    /// </summary>
    internal class MessageBoxService : IMessageBox
    {
        /// <summary>
        /// Reads and writes MessageForm's static open-dialog count, so the value is shared by every
        /// MessageBoxService and every form.
        /// </summary>
        public int AutoCloseTimeOut
        {
            get { return MessageForm.GetOpenDialogCount(); }
            set { MessageForm.SetOpenDialogCount(value); }
        }

        /// <summary>
        /// Maps onto MessageForm.IsDialogOpen, a static flag shared across instances.
        /// </summary>
        public bool CheckValue
        {
            get { return MessageForm.IsDialogOpen; }
            set { MessageForm.IsDialogOpen = value; }
        }

        /// <summary>
        /// The message form picks its icon from the MessageBoxIcon of each call and holds its own
        /// texts, so nothing is kept from here.
        /// </summary>
        public void Initialize(IMultiLanguageProvider langProvider, Image informationIcon, Image warningImage, Image errorIcon)
        {
        }

        public DialogResult Show(string _message)
        {
            return MessageForm.ShowMessage(_message);
        }

        /// <summary>
        /// Form.Show is modeless: the call returns before the user answers, and no DialogResult is
        /// reported.
        /// </summary>
        public void ShowAsync(string _message)
        {
            new MessageForm(_message, true).Show();
        }

        /// <summary>
        /// The _manualUnload argument is not passed on; this overload hands MessageForm a fixed
        /// true, as the icon ShowAsync below does.
        /// </summary>
        public DialogResult Show(string _message, MessageBoxIcon _icon, bool _manualUnload)
        {
            return MessageForm.ShowMessageWithIcon(_message, _icon, true);
        }

        public void ShowAsync(string _message, MessageBoxIcon _icon, bool _manualUnload)
        {
            new MessageForm(_message, _icon, true).Show();
        }

        /// <summary>
        /// Here the fixed flag is false, and _manualUnload again goes unused.
        /// </summary>
        public DialogResult Show(string _message, MessageBoxButtons _buttons, bool _manualUnload)
        {
            return MessageForm.ShowMessageWithButtons(_message, _buttons, false);
        }

        public DialogResult Show(string _message, MessageBoxIcon _icon, MessageBoxButtons _buttons, bool _manualUnload)
        {
            return MessageForm.ShowMessageWithIconAndButtons(_message, _icon, _buttons, false);
        }

        /// <summary>
        /// Reaches the same MessageForm method as the overload above, with buttons and icon in
        /// swapped order; the project's save-before-close question comes through this overload.
        /// </summary>
        public DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon, bool _manualUnload)
        {
            return MessageForm.ShowMessageWithIconAndButtons(_message, _icon, _buttons, false);
        }

        /// <summary>
        /// Without the bool this goes to a different MessageForm method; the playlist's clear
        /// question comes through this overload.
        /// </summary>
        public DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon)
        {
            return MessageForm.ShowMessageWithButtonsAndIcon(_message, _buttons, _icon);
        }

        public DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon, MessageBoxDefaultButton _default)
        {
            return MessageForm.ShowMessageWithDefaultButton(_message, _buttons, _icon, _default);
        }

        public DialogResult Show(string _message, string _caption, MessageBoxButtons _buttons, MessageBoxIcon _icon, MessageBoxDefaultButton _default)
        {
            return MessageForm.ShowCaptionedMessageWithDefaultButton(_message, _caption, _buttons, _icon, _default);
        }

        public DialogResult Show(string _message, string _caption)
        {
            return MessageForm.ShowCaptionedMessage(_message, _caption);
        }

        public DialogResult Show(string _message, string _caption, MessageBoxIcon _icon)
        {
            return MessageForm.ShowCaptionedMessageWithIcon(_message, _caption, _icon);
        }

        public DialogResult Show(string _message, string _caption, MessageBoxButtons _buttons)
        {
            return MessageForm.ShowCaptionedMessageWithButtons(_message, _caption, _buttons);
        }

        public DialogResult Show(string _message, string _caption, MessageBoxIcon _icon, MessageBoxButtons _buttons)
        {
            return MessageForm.ShowCaptionedMessageWithIconAndButtons(_message, _caption, _icon, _buttons);
        }

        /// <summary>
        /// checkText is forwarded as the form's check box text; no default button is given here,
        /// unlike the six-argument overload below.
        /// </summary>
        public DialogResult Show(string _message, string caption, MessageBoxIcon _icon, MessageBoxButtons _buttons, string checkText)
        {
            return MessageForm.ShowCaptionedMessageWithDetails(_message, caption, _icon, _buttons, checkText);
        }

        public DialogResult Show(string _message, string _caption, MessageBoxIcon _icon, MessageBoxButtons _buttons, MessageBoxDefaultButton _default, string _chkText)
        {
            return MessageForm.ShowFullMessage(_message, _caption, _icon, _buttons, _default, _chkText);
        }
    }
}
