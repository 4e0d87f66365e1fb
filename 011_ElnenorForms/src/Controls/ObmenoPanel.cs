using System.Windows.Forms;

namespace Elnenor.Forms.Controls
{
    /// <summary>
    /// Adds nothing to Panel and behaves exactly like the base control.
    /// </summary>
    public class ObmenoPanel : Panel
    {
    }
}
