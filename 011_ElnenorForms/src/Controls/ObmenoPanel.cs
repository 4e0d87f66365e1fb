using System.Drawing;
using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    /// <summary>
    /// Panel whose Image is its background image.
    /// </summary>
    public class ObmenoPanel : Panel
    {
        public Image Image
        {
            get { return BackgroundImage; }
            set { BackgroundImage = value; }
        }
    }
}
