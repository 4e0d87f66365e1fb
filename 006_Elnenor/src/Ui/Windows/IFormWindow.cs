/*
 * Declares a Windows Forms window that can be shown modeless or modal, closed, and watched while
 * closing.
 */
using System.Windows.Forms;

namespace Ui.Windows
{
    internal interface IFormWindow
    {
        event FormClosingEventHandler FormClosing;

        void Show();

        DialogResult ShowDialog();

        void Close();
    }
}
