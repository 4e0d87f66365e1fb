/*
 * Message box contract built on the Windows Forms result, button, icon and default button types;
 * the overloads take the message with any mix of caption, buttons, icon, default button and check
 * box text, and CheckValue is a settable flag alongside the overloads that take check text.
 */
using Elnenor.MAM.Enums;
using System.Drawing;
using System.Windows.Forms;

namespace Elnenor.MAM.UI
{
    public interface IMessageBox
    {

        bool CheckValue { get; set; }

        Image Warning { get; }



        /// <summary>
        /// Takes a language string and an image folder path.
        /// </summary>
        void Initialize(string _language, string _imageFolder);

        DialogResult Show(string _message);
        DialogResult Show(string _message, MessageBoxButtons _buttons);

        /// <summary>
        /// Icon comes before buttons here, while the next overload takes them in the opposite
        /// order, so the argument types choose the overload.
        /// </summary>
        DialogResult Show(string _message, MessageBoxIcon _icon, MessageBoxButtons _buttons);

        DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon);

        DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon
                                , MessageBoxDefaultButton _default);

        DialogResult Show(string _message, string _caption
                            , MessageBoxButtons _buttons, MessageBoxIcon _icon
                            , MessageBoxDefaultButton _default);




        DialogResult Show(string _message, MessageBoxIcon _icon);

        DialogResult Show(string _message, string _caption);

        DialogResult Show(string _message, string _caption, MessageBoxIcon _icon);

        DialogResult Show(string _message, string _caption, MessageBoxButtons _buttons);

        DialogResult Show(string _message, string _caption
                            , MessageBoxIcon _icon, MessageBoxButtons _buttons);

        /// <summary>
        /// Adds check box text to the caption, icon and buttons form.
        /// </summary>
        DialogResult Show(string _message, string caption, MessageBoxIcon _icon
                            , MessageBoxButtons _buttons, string checkText);

        DialogResult Show(string _message, string _caption
                            , MessageBoxIcon _icon, MessageBoxButtons _buttons
                            , MessageBoxDefaultButton _default, string _chkText);
    }
}
