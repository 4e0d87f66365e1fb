using System.Windows.Forms;

namespace Elnenor.Player.UI.Controls
{
    /// <summary>
    /// A panel drawn with a sunken 3D border, as the header of the Player's lists.
    /// </summary>
    public class Panel3D : Panel
    {
        public Panel3D()
        {
            BorderStyle = BorderStyle.Fixed3D;
        }
    }
}
