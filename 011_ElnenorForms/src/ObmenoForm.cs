using System.Drawing;
using System.Windows.Forms;

namespace Elnenor.Forms
{
    /// <summary>
    /// Form base of the suite. Each form takes DefaultIcon when it is created, so the program
    /// sets DefaultIcon once at start, before its first form.
    /// </summary>
    public class ObmenoForm : Form
    {
        public static Icon DefaultIcon { get; set; }

        public ObmenoForm()
        {
            if (DefaultIcon != null)
                Icon = DefaultIcon;
        }
    }
}
