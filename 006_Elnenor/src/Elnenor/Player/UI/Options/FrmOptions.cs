using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Elnenor.Player.Settings;

namespace Elnenor.Player.UI.Options
{
    /// <summary>
    /// The options window: the registered pages listed by their text, the chosen one shown beside
    /// the list. Every page loads its settings when the window opens; OK applies every page, and
    /// when one refuses, cancels them all; Cancel cancels them all. A page that fails to load or
    /// apply its settings (an empty or bad value) says so under the pages, and OK leaves the window
    /// open.
    /// </summary>
    public class FrmOptions : Form
    {
        private readonly List<IApplicationSettingsPage> pages = new List<IApplicationSettingsPage>();
        private readonly ListBox pageList = new ListBox();
        private readonly Panel pagePanel = new Panel();
        private readonly Label errorLabel = new Label();
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();

        public FrmOptions(IEnumerable<IApplicationSettingsPageExtension> extensions)
        {
            Text = "Options";
            ClientSize = new Size(660, 400);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;

            pageList.Dock = DockStyle.Left;
            pageList.Width = 160;
            pageList.SelectedIndexChanged += (sender, e) => ShowPage(pageList.SelectedIndex);
            pagePanel.Dock = DockStyle.Fill;
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            errorLabel.SetBounds(8, 2, 470, 36);
            errorLabel.ForeColor = Color.DarkRed;
            btnOk.Text = "OK";
            btnOk.SetBounds(490, 8, 75, 24);
            btnOk.Click += (sender, e) => Apply();
            btnCancel.Text = "Cancel";
            btnCancel.SetBounds(575, 8, 75, 24);
            btnCancel.DialogResult = DialogResult.Cancel;
            bottom.Controls.AddRange(new Control[] { errorLabel, btnOk, btnCancel });
            Controls.Add(pagePanel);
            Controls.Add(pageList);
            Controls.Add(bottom);
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            foreach (var extension in extensions)
            {
                var page = extension.CreatePage();
                var control = (Control)page;
                control.Dock = DockStyle.Fill;
                control.Visible = false;
                pagePanel.Controls.Add(control);
                pages.Add(page);
                pageList.Items.Add(extension.Text);
                Run(extension.Text, page.LoadSettings);
            }
            if (pages.Count > 0)
                pageList.SelectedIndex = 0;
        }

        /// <summary>
        /// The pages, in the order they are listed.
        /// </summary>
        public IList<IApplicationSettingsPage> Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// What the pages that failed said, a line each; empty when none has.
        /// </summary>
        public string ErrorText
        {
            get { return errorLabel.Text; }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                foreach (var page in pages)
                    page.CancelChanges();
            base.OnFormClosed(e);
        }

        private void ShowPage(int index)
        {
            for (int i = 0; i < pages.Count; i++)
                ((Control)pages[i]).Visible = i == index;
        }

        /// <summary>
        /// Applies every page; closes the window with OK when all have applied.
        /// </summary>
        internal void Apply()
        {
            errorLabel.Text = "";
            bool applied = true;
            for (int i = 0; i < pages.Count; i++)
            {
                bool pageApplied = false;
                if (!Run((string)pageList.Items[i], () => pageApplied = pages[i].ApplyChanges()))
                    return;
                applied &= pageApplied;
            }
            DialogResult = applied ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private bool Run(string pageText, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                errorLabel.Text += (errorLabel.Text.Length > 0 ? Environment.NewLine : "") + pageText + ": " + ex.Message;
                return false;
            }
        }
    }
}
