using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Elnenor.Forms
{
    /// <summary>
    /// Form base of the suite. Each form takes DefaultIcon when it is created, so the program
    /// sets DefaultIcon once at start, before its first form.
    /// </summary>
    public class ObmenoForm : Form
    {
        public static Icon DefaultIcon { get; set; }

        public ObmenoForm()
        {
            if (DefaultIcon != null)
                Icon = DefaultIcon;
        }

        /// <summary>
        /// The client area grows to hold the controls placed (not docked) on the form, so that a
        /// row of buttons laid out below a smaller form's bottom edge shows.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            int bottom = Controls.Cast<Control>().Where(control => control.Dock == DockStyle.None).Select(control => control.Bottom + control.Margin.Bottom).DefaultIfEmpty(0).Max();
            if (bottom > ClientSize.Height)
                ClientSize = new Size(ClientSize.Width, bottom);
            base.OnLoad(e);
        }
    }
}
