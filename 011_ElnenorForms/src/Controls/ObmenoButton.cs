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

        /// <summary>
        /// A button given a dialog result and no text is labelled with its result (OK, No, Cancel).
        /// </summary>
        protected override void OnCreateControl()
        {
            if (Text.Length == 0 && DialogResult != DialogResult.None)
                Text = DialogResult.ToString();
            base.OnCreateControl();
        }
    }
}
