using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    /// <summary>
    /// Text box of the suite; SingleLine is the inverse of TextBox.Multiline.
    /// </summary>
    public class ObmenoTextBox : TextBox
    {
        public bool SingleLine
        {
            get { return !Multiline; }
            set { Multiline = !value; }
        }
    }
}
