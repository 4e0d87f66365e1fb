using Elnenor.Player.Settings;
using Elnenor.Player.UI.Options;

namespace App.SettingsWindow
{
    internal class ApplicationSettingsWindowManager : IApplicationSettingsWindowManager
    {
        private FrmOptions optionsForm;

        /// <summary>
        /// Provides a list of setting pages extensions that have been loaded with the application.
        /// </summary>
        private System.Collections.Generic.List<IApplicationSettingsPageExtension> pages = new System.Collections.Generic.List<IApplicationSettingsPageExtension>();

        public ApplicationSettingsWindowManager()
        {
            // RegisteredPages is this same list, not a copy, so pages registered later show
            // through it too.
            this.RegisteredPages = this.pages;
        }

        /// <inheritdoc />
        public System.Collections.Generic.IList<IApplicationSettingsPageExtension> RegisteredPages
        {
            get
            {
                return this.registeredPages;
            }
            private set
            {
                this.registeredPages = value;
            }
        }
        private System.Collections.Generic.IList<IApplicationSettingsPageExtension> registeredPages;

        /// <summary>
        /// There is no duplicate check, so a page registered twice appears twice in the window.
        /// </summary>
        public void RegisterPage(IApplicationSettingsPageExtension page)
        {
            this.pages.Add(page);
        }

        /// <summary>
        /// Shows the options window with the registered pages, in the order they were registered,
        /// until it is closed.
        /// </summary>
        public void ShowSettingsWindow()
        {
            // The form is disposed once the modal dialog returns. Clearing the field afterwards
            // keeps it from holding the disposed form.
            using (optionsForm = new FrmOptions(this.pages))
                optionsForm.ShowDialog();
            optionsForm = null;
        }
    }
}
