/*
 * Central UI service: it exposes the UI synchronization context, message box, dialogs, and the
 * menu, toolbar, settings, dock panel and status bar managers, plus calls for messages, questions,
 * transcoding settings, bin and field selection, and viewer editing.
 */
using Elnenor.MAM.UI.StatusBar;
using System;
using System.ComponentModel;
using System.Threading;

namespace Elnenor.MAM.UI
{
    public interface IUserInterfaceService
    {
        SynchronizationContext UISynchronizationContext { get; }

        IToolTipProvider ToolTipProvider { get; }


        IMessageBox MessageBox { get; }

        IFileDialog FileDialog { get; }


        IMenuManager MenuManager { get; }

        IToolBarManager ToolBarManager { get; }

        IApplicationSettingsWindowManager ApplicationSettingsWindowManager { get; }

        IProjectPropertiesWindowManager ProjectPropertiesWindowManager { get; }
       
        IDockablePanelManager DockablePanelManager { get; }

        IStatusBarManager StatusBarManager { get; }


        /// <summary>
        /// prms is a params array, so extra values can be passed inline after msgType.
        /// </summary>
        void InfoMessage(object sender, string msg, int msgType, params object[] prms);

        void ExceptionMessage(object sender, string msg, Exception ex);

        object ShowTranscodeSettingsForm(object transcodeSettings);

        void ShowRequestQuestion(object sender, object requestParam
                , string caption, string message);

        /// <summary>
        /// dlgOKClicked is a CancelEventHandler, so its handler receives CancelEventArgs carrying a
        /// Cancel flag.
        /// </summary>
        IBinDialog ShowBinSelectionDialog(object project, object defaultBin
                , int filterOptions, bool showNameInput
                , string defName, string title, bool showCreateBin
                , CancelEventHandler dlgOKClicked);


        IFieldSelectionDialog CreateFieldSelectionDialog(object project);

        void EditInViewer(object item, object asset);
    }
}
