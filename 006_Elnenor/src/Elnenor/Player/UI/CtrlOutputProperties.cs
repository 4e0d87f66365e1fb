using System.Windows.Forms;

namespace Elnenor.Player.UI
{
    /// <summary>
    /// The OUTPUT page of the properties control: an empty page, as no output editor is given.
    /// </summary>
    public class CtrlOutputProperties : UserControl
    {
        public CtrlOutputProperties()
        {
            Name = "CtrlOutputProperties";
        }
    }
}
