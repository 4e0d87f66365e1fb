/*
 * Shows a fixed-size dialog with a message above a progress bar, and passes the IProgressDialog
 * calls straight to that form and bar. The caller sets the range, steps the value with
 * IncreaseValue and closes the form when the work is done.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Selections
{
    /// <summary>
    /// A small window with a message and a progress bar.
    /// </summary>
    internal class ProgressDialog : Form, IProgressDialog
    {
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 24 };

        public ProgressDialog(string title, string message, int maximum)
        {
            Text = title;
            ClientSize = new Size(360, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            // The bar is added last, so it is docked to the bottom first, and the label then fills
            // the space left above it.
            Controls.Add(progressBar);
            progressBar.Maximum = maximum;
        }

        public int MaxValue
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        public int CurrentValue
        {
            get { return progressBar.Value; }
            // Values above Maximum are capped, so IncreaseValue at the end leaves the bar full
            // instead of throwing.
            set { progressBar.Value = Math.Min(value, progressBar.Maximum); }
        }

        public void IncreaseValue()
        {
            CurrentValue = CurrentValue + 1;
        }

        public void ShowNormal()
        {
            Show();
        }

        public void ShowAsDialog()
        {
            ShowDialog();
        }

        public void CloseDialog()
        {
            Close();
        }
    }
}
