#region Using Directives

using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Elnenor.Forms.Utils;

#endregion

namespace Elnenor.Forms.Controls
{
    /// <summary>
    /// Button kept as its own type so later customisation can be added in one place.
    /// </summary>
    public class ObmenoButton : Button
    {
        public ObmenoButton()
        {
            
        }
    }
}
