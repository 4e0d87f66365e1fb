namespace Elnenor.Player.UI.ClipInfo
{
    using System.Windows.Forms;

    public partial class CtrlAudioInfo
    {
        /// <summary>
        /// Puts the text into the cell, in the style given when there is one.
        /// </summary>
        private static void PasteCellText(string text, DataGridViewCellStyle style, DataGridViewCell cell)
        {
            cell.Value = text;
            if (style != null)
                cell.Style = style;
        }
    }

    public partial class CtrlVideoInfo
    {
        private static void PasteCellText(string text, DataGridViewCellStyle style, DataGridViewCell cell)
        {
            cell.Value = text;
            if (style != null)
                cell.Style = style;
        }
    }
}
