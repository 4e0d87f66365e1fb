/*
 * A user control that lays out a name/value property grid above a playback mode list.
 */
using System.Windows.Forms;
using Project.Settings;

namespace Elnenor.Player.UI
{
    public partial class CtrlPlaylistProperties : UserControl
    {
        private IProjectSettings _settings;
        private bool _changed;
        
        public CtrlPlaylistProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposing the component container also frees the components created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
