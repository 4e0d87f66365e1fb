using System.Windows.Forms;

namespace Elnenor.Forms
{
    /// <summary>
    /// User control base of the suite's pages, such as the Player's Options pages.
    /// Adds nothing to UserControl.
    /// </summary>
    public class MtsUserControl : UserControl
    {
    }
}
