/*
 * Message box abstraction over WinForms types, initialized with a language provider and three icon
 * images, then shown through many Show overloads that combine message, caption, icon, buttons,
 * default button, a manual-unload flag and check-box text, or through ShowAsync.
 */
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Player.Localization;

namespace Elnenor.Player.UI.Common
{
	public interface IMessageBox
	{
		int AutoCloseTimeOut { get; set; }

		bool CheckValue { get; set; }

		void Initialize(IMultiLanguageProvider langProvider, Image informationIcon, Image warningImage, Image errorIcon);

		DialogResult Show(string _message);

		/// <summary>
		/// ShowAsync returns void, so no DialogResult comes back to the caller.
		/// </summary>
		void ShowAsync(string _message);

		DialogResult Show(string _message, MessageBoxIcon _icon, bool _manualUnload);

		void ShowAsync(string _message, MessageBoxIcon _icon, bool _manualUnload);

		DialogResult Show(string _message, MessageBoxButtons _buttons, bool _manualUnload);

		/// <summary>
		/// The next overload takes the same parameters with icon and buttons swapped, so the
		/// argument order picks which one is called.
		/// </summary>
		DialogResult Show(string _message, MessageBoxIcon _icon, MessageBoxButtons _buttons, bool _manualUnload);

		DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon, bool _manualUnload);

		DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon);

		DialogResult Show(string _message, MessageBoxButtons _buttons, MessageBoxIcon _icon, MessageBoxDefaultButton _default);

		DialogResult Show(string _message, string _caption, MessageBoxButtons _buttons, MessageBoxIcon _icon, MessageBoxDefaultButton _default);

		DialogResult Show(string _message, string _caption);

		DialogResult Show(string _message, string _caption, MessageBoxIcon _icon);

		DialogResult Show(string _message, string _caption, MessageBoxButtons _buttons);

		/// <summary>
		/// Same pairing as above: the previous overload takes a caption with buttons, while this
		/// one takes a caption with both icon and buttons.
		/// </summary>
		DialogResult Show(string _message, string _caption, MessageBoxIcon _icon, MessageBoxButtons _buttons);

		DialogResult Show(string _message, string caption, MessageBoxIcon _icon, MessageBoxButtons _buttons, string checkText);

		DialogResult Show(string _message, string _caption, MessageBoxIcon _icon, MessageBoxButtons _buttons, MessageBoxDefaultButton _default, string _chkText);
	}
}
