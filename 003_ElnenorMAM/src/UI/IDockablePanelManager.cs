/*
 * Dock layout contract: it registers panel extensions inside a host panel, addresses panels by
 * string ID to show, hide, retitle, replace or bring to front, and loads, saves and resets
 * layouts.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.MAM.UI
{
    public interface IDockablePanelManager
    {
        event EventHandler<DockablePanelVisibleChangedEventArgs> PanelVisibleChanged;

        object HostPanel { get; set; }

        IList<IDockablePanelExtension> RegisteredPanels { get; }

        void RegisterPanel(IDockablePanelExtension pnl);

        void PreparePanels();

        bool IsPanelVisible(string panelId);

        IDockablePanel GetPanel(string panelId);

        void ReplacePanel(string panelId, IDockablePanel newPanel);

        void SetPanelTitle(string panelId, string newTitle);

        void ShowPanel(string panelId);
        void HidePanel(string panelId);

        void BringToFront(string panelId);

        void LoadLayout();

        void LoadLayout(string filePath);

        /// <summary>
        /// The flag says whether a failed load falls back to the default layout.
        /// </summary>
        void LoadLayout(string filePath, bool loadDefaultWhenError);

        void SaveLayout();
        void SaveLayout(string filePath);


        void ResetLayout();

        void ApplyLayoutPermissions();
    }
}
