using System.Windows.Forms;
using Elnenor.Forms.Utils;

namespace Elnenor.Forms
{
    /// <summary>
    /// Adds no overrides, so it renders exactly as the base ToolStripRenderer.
    /// </summary>
    public class ElnenorToolStripRender : ToolStripRenderer
    {
        public ElnenorToolStripRender()
            : base()
        { }
    }
}
