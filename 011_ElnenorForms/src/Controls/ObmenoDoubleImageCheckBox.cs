/*
 * Check box that swaps its Image between two images whenever Checked changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Elnenor.Forms.Controls;
using System.ComponentModel;

namespace Elnenor.Forms.Controls
{
    public class ObmenoDoubleImageCheckBox : ObmenoCheckBox
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image UncheckedImage { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image CheckedImage { get; set; }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // Image changes only on a Checked change, so the image set at start stays until the
            // first toggle; the two images are not serialized by the designer.
            Image = Checked ? CheckedImage : UncheckedImage;
        }
    }
}
